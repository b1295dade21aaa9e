/*
 * UI Text subclass that carries an ML_Id string, and setting the ID only stores it without
 * changing the displayed text.
 */
using UnityEngine.UI;
namespace EVLARO.Core
{
    public class ML_Text : Text
    {

        string _ml_Id;
        public string ML_Id
        {
            get
            {
                return _ml_Id;
            }
            set
            {
                _ml_Id = value;
            }
        }
    }
}
