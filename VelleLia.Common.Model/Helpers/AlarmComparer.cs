using System;
using System.Collections.Generic;

namespace VelleLia.Common.Model.Helpers
{
    /// <summary>
    /// Compares to alarm entries
    /// </summary>
    public class AlarmComparer : IComparer<Alarm>
    {
        #region IComparer<Alarm> Members
        /// <summary>
        /// Compares to alarms
        /// </summary>
        /// <param name="x">Alarm 1</param>
        /// <param name="y">Alarms 2</param>
        /// <returns>Comparison result</returns>
        public int Compare(Alarm x, Alarm y)
        {
            // Sorts ascending by IdentificationNumberFile, computed as the unsigned difference
            // cast to int.
            return (int)(x.IdentificationNumberFile - y.IdentificationNumberFile);
        }
        #endregion
    }
}
