/*
 * Maps the text of a MIB SYNTAX clause to a signal data type by substring tests tried in a fixed
 * order, so the first keyword found decides the type. OCTET STRING types also get a size read from
 * their SIZE clause. Any other syntax throws ArgumentException.
 */
using System;
using System.Linq;
using VelleLia.Common.Configuration.Signals;

namespace VelleLia.Common.Communication.Snmp.Mib
{
    static public class SnmpTypeFactory
    {
        static public string INTEGER = "INTEGER";
        static public string INTEGER32 = "Integer32";
        static public string GAUGE32 = "Gauge32";
        static public string UNSIGNED32 = "Unsigned32";
        static public string COUNTER32 = "Counter32";
        static public string COUNTER64 = "Counter64";
        static public string OCTETSTRING = "OCTET STRING";
        static public string OCTETSTRING_SIZE = "SIZE";

        static public ISignalDataType GetSnmpType(string syntaxString)
        {
            // The INTEGER test matches any clause containing that word; for example, the
            // enumeration "INTEGER { up(1), down(2) }" also yields Integer32. The tests are
            // case-sensitive, so "Integer32" needs a test of its own.
            if (syntaxString.Contains(INTEGER32) || syntaxString.Contains(INTEGER))
                return new Integer32();
            else if (syntaxString.Contains(GAUGE32))
                return new Gauge32();
            else if (syntaxString.Contains(UNSIGNED32))
                return new Unsigned32();
            else if (syntaxString.Contains(COUNTER32))
                return new Counter32();
            else if (syntaxString.Contains(COUNTER64))
                return new Counter64();
            else if (syntaxString.Contains(OCTETSTRING))
            {
                // Reads the number or range inside the parentheses of a SIZE clause after OCTET
                // STRING; without one the string may hold up to 65535 octets, the SMI limit.
                if (!syntaxString.Contains(OCTETSTRING_SIZE))
                    return new OctetString(65535);
                // Cutting from SIZE onward makes the next '(' the one after SIZE. For example,
                // "OCTET STRING (SIZE (0..255))" gives "SIZE (0..255))", and then the subtype text
                // "0..255".
                string sizeString = syntaxString.Substring(syntaxString.IndexOf(OCTETSTRING_SIZE));
                int sizeStringBegin = sizeString.IndexOf('(') + 1;
                string subtypeString = sizeString.Substring(sizeStringBegin, sizeString.IndexOf(')') - sizeStringBegin).Trim();
                if (subtypeString.Contains(".."))
                {
                    string[] sizes = subtypeString.Split(new string[] { ".." }, StringSplitOptions.RemoveEmptyEntries);
                    // For a range, the size is the upper bound, e.g. "SIZE (1..255)" gives 255.
                    return new OctetString(int.Parse(sizes[1]));
                }
                else
                {
                    // A fixed size is used as it stands; for example, "SIZE (4)" gives 4.
                    return new OctetString(int.Parse(subtypeString));
                }
            }
            else
                throw new ArgumentException("Invalid syntax string found in .mib-file: " + syntaxString);
        }
    }
}
