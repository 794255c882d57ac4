using System;
using System.Collections.Generic;

namespace VelleLia.Common.Model.Helpers
{
    /// <summary>
    /// Compares to alarm entries
    /// </summary>
    public class AlarmComparerDescending : IComparer<Alarm>
    {
        #region IComparer<Alarm> Members
        /// <summary>
        /// Compares to alarm entries
        /// </summary>
        /// <param name="x">Alarm 1</param>
        /// <param name="y">Alarm 2</param>
        /// <returns>Comparison result</returns>
        public int Compare(Alarm x, Alarm y)
        {
            // The operands are swapped relative to AlarmComparer, which makes this sort descending
            // by IdentificationNumberFile.
            return (int)(y.IdentificationNumberFile - x.IdentificationNumberFile);
        }
        #endregion
    }
}
