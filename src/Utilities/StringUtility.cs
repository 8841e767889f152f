/*
 * Normalises model names from the command line by detecting and removing a "(J)" marker and by
 * adding the " (USB)" suffix used for USB registrations.
 */
using System;

namespace CreateSource.Utilities
{
    class StringUtility
    { 
        public static bool IsJapaneseModel(string model)
        {
            int value = model.IndexOf("(J)");
            if (value >= 0)
            {
                // A marker at index 0 does not count. For example, "X100(J)" gives index 4,
                // returns true, and is trimmed to "X100".
                if (value > 0) return true;
            }
            return false;
        }
        public static string TrimJapaneseModel(string model)
        {
           return model.Replace("(J)", "");
        }
        public static string ConcatStringUSB(string model)
        {
            return model + " (USB)";
        }
    }
}
