namespace Bririnia.Gimbal
{
    /// <summary>
    /// The licence check. Its key scheme is not part of this tree, so every key is refused.
    /// </summary>
    public static class Activation
    {
        public static bool IsActivated
        {
            get { return false; }
        }

        public static void Activate(string key)
        {
        }

        public static bool KeyMatchesSerial(string key, uint serialNumber)
        {
            return false;
        }

        /// <summary>
        /// Keys are typed into caps-only boxes; anything else, such as dashes, is dropped.
        /// </summary>
        public static bool IsLegalKeyCharacter(char c)
        {
            return (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9');
        }
    }
}
