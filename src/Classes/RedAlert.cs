
/*
 * Tracks one alert as on or off, together with its type and reason. TurnOn sets all three, TurnOff
 * resets them to off and None, and the constructor calls TurnOff so a new alert starts cleared.
 */
namespace Classes
{
    public class RedAlert
    {
        /// <summary>
        /// Public fields, so code can also change them directly without going through TurnOn or
        /// TurnOff.
        /// </summary>
        public bool Lit;
        public Enums.RedAlertType Type;
        public Enums.RedAlertReason Reason;

        public void TurnOn(Enums.RedAlertType type, Enums.RedAlertReason reason)
        {
            Lit = true;
            Type = type;
            Reason = reason;
        }

        public void TurnOff()
        {
            Lit = false;
            Type = Enums.RedAlertType.None;
            Reason = Enums.RedAlertReason.None;
        }

        public RedAlert() => TurnOff();
    }
}
