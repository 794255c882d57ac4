/*
 * Shared constants: the output event values EXECUTE (1) and WAIT (0), and a fixed reference date
 * whose DateTimeKind is Unspecified.
 */
using System;

namespace VelleLia.Common.Model.SignalValues
{
    public class DefinedValues
    {
        #region OutputEvents
        public static readonly Int32 EXECUTE = 1;
        public static readonly Int32 WAIT = 0;
        #endregion

        #region DateTime
        public static readonly DateTime START_DATE = new DateTime(2000, 1, 1);
        #endregion
    }
}
