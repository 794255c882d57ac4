using System;

namespace VelleLia.Common.Communication.ValueConversion
{
    /// <summary>
    /// Class ValueConverter provides base converter methods for KOLOS Protocol values.
    /// </summary>
    public class ValueConverter
    {
        /// <summary>
        /// Startdate for the time conversion.
        /// </summary>
        private static DateTime START_DATE = new DateTime(2000, 1, 1);

        #region Date

        /// <summary>
        /// Converts a uint value to a DateTime object
        /// </summary>
        public static DateTime UIntToDateTime(uint value)
        {
            // The result is marked as UTC, and the count is taken from midnight 1 January 2000.
            // For example, 86400 becomes 2 January 2000, 00:00.
            return new DateTime( START_DATE.Ticks, DateTimeKind.Utc ) + TimeSpan.FromSeconds( value );
        }

        /// <summary>
        /// Converts a DateTime object to a uint value
        /// </summary>
        public static uint DateTimeToUint( DateTime value )
        {
            // Fractional seconds are cut off, not rounded. For example, 00:01:30.9 on 1 January
            // 2000 gives 90.
            return (uint) (value - START_DATE).TotalSeconds;
        }

        #endregion

        #region TimeSpan

        /// <summary>
        /// Converts a uint value to a TimeSpan object
        /// </summary>
        public static TimeSpan UIntToTimeSpan( uint value )
        {
            return TimeSpan.FromSeconds( value );
        }

        /// <summary>
        /// Converts a TimeSpan object to a uint value
        /// </summary>
        public static uint TimeSpanToUint( TimeSpan ts )
        {
            // Fractional seconds are cut off, so 2.9 seconds gives 2.
            return (uint) ts.TotalSeconds;
        }

        #endregion

        #region IPAddress

        /// <summary>
        /// Converts an IPv4 address to ksp string.
        /// </summary>
        /// <param name="address">The address.</param>
        public static string IPAddressToString(System.Net.IPAddress address)
        {
            if (address == null)
            {
                // A null address becomes IPAddress.Any, and that text is returned without padding.
                return System.Net.IPAddress.Any.ToString();
            }
            else
            {
                string[] addrArr = address.ToString().Split('.');
                for (int i = 0; i < addrArr.Length; i++)
                {
                    addrArr[i] = addrArr[i].PadLeft(3, '0');
                }
                return String.Format("{0}.{1}.{2}.{3}", addrArr[0], addrArr[1], addrArr[2], addrArr[3]);
            }
        }

        /// <summary>
        /// Converts an ksp string to an IPv4 address.
        /// </summary>
        /// <param name="ipString">The ip string.</param>
        public static System.Net.IPAddress StringToIPAddress(string ipString)
        {
            string[] addrArr = ipString.Split('.');
            for (int i = 0; i < addrArr.Length; i++)
            {
                // The padding zeros are removed before parsing so each part reads as plain
                // decimal. A part written "000" trims to empty and is set back to "0".
                addrArr[i] = addrArr[i].TrimStart('0');
                if (addrArr[i].Length == 0)
                {
                    addrArr[i] = "0";
                }
            }

            // Only the first four parts are used. Fewer than four parts throws an exception.
            string ipStr = String.Format("{0}.{1}.{2}.{3}", addrArr[0], addrArr[1], addrArr[2], addrArr[3]);

            return System.Net.IPAddress.Parse( ipStr );
        }

        #endregion
    }
}
