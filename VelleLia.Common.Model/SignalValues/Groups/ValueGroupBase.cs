namespace VelleLia.Common.Model.SignalValues.Groups
{
    /// <summary>
    /// Base class for the value groups
    /// A valuegroup is a collection of signals, e.g. 1 initial, 3 actuals (one for distance, one for speed and one for total distance)
    /// A valuegroup can support different kind of subsets of these signals, e.g. BasicValueGroup<T, TAlarmLevel> is a
    /// initial, actual and alarmlevels (customer and manufacturer)
    /// This class is the root class that that all specific value groups is inherited from
    /// </summary>
    public class ValueGroupBase
    {
    }
}
