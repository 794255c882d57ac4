/*
 * Builds a table cell name by appending a row index after a dot; for example, "x" and 3 give
 * "x.3".
 */
namespace VelleLia.Common.Communication.Snmp
{
    public class SnmpHelper
    {
        public static string GetTableSignal(string signal, int rowIndex)
        {
            return $"{signal}.{rowIndex}";
        }

        public static string GetTableSignal(string signal, uint rowIndex)
        {
            return $"{signal}.{rowIndex}";
        }
    }
}
