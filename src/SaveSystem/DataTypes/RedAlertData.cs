/*
 * Serializable save record for one red alert: whether it is lit, plus its type and reason.
 */
using Enums;

namespace SaveSystem.DataTypes
{
    [System.Serializable]
    public class RedAlertData : SaveData
    {
        public bool lit;
        public RedAlertType type;
        public RedAlertReason reason;
    }
}
