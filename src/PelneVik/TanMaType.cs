/*
 * Declares a four-value enum for up, down, left and right directions.
 */
namespace PelneVik
{
    public enum TanMaType
    {
        FromUp = 0,
        FromDown = 1,
        FromLeft = 2,
        FromRight = 3,
    }
}
