/*
 * Turns a name written in capitalised words into spaced lower-case words, so "RedLightOn" becomes
 * "Red light on". The first character is copied unchanged.
 */
using System;
using System.Linq;

namespace Quavono.General.Misc
{
    public class EnumHelper
    {
        public static string EnumToString(string enumString)
        {
            string strippedString = string.Empty;

            while (enumString.Count() > 0)
            {
                if (strippedString.Count() == 0)
                    strippedString += enumString[0].ToString();
                else
                {
                    // Any character below 'a' gets a leading space and has 32 added, which turns
                    // 'L' (76) into ' l' (108).
                    if (enumString[0] < 'a')
                        strippedString += " " + (char)(enumString[0] + 32);
                    else
                    {
                        strippedString += enumString[0];
                    }

                }

                enumString = enumString.Remove(0, 1);
            }

            return strippedString;
        }
    }
}
