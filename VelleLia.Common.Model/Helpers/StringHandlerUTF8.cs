namespace VelleLia.Common.Model.Helpers
{
    public class StringHandlerUTF8
    {
        /// <summary>
        /// Checks if the string only contains printable characters
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static bool IsValidString(byte[] bytes)
        {
            // A null or empty array counts as valid.
            if (bytes != null)
            {
                foreach (byte b in bytes)
                {
                    // Only bytes 0x20 to 0x7E, printable ASCII, pass. Any other byte, including
                    // multi-byte UTF-8, fails.
                    if (b < 0x20 || b > 0x7E)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
