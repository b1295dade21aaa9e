// Stand-in for Unity.Mathematics: the namespace the bullet and map scripts import (they call none of its members).
namespace Unity.Mathematics
{
    public static partial class math
    {
        public const float PI = 3.14159265358979323846f;
    }
}
