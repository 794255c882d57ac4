/*
 * Keeps a TimeSpan value group in reduced form: the customer high alarm as ticks, its visibility
 * and the unit, from which OfflineValueGroup rebuilds a four-level group on demand.
 */
using System;
using VelleLia.Common.Model.SignalValues.Groups;

namespace VelleLia.AdsDiagnostics.Core.Sessions
{
  [Serializable]
  public class OfflineTimeSpan
  {
    public OfflineTimeSpan()
    {
    }
    /// <summary>
    /// Visible only when the customer high alarm is both defined and enabled; the unit comes from
    /// the Actual signal.
    /// </summary>
    public OfflineTimeSpan(DefaultValueGroup<TimeSpan> defaultValueGroup)
    {
      Ticks = defaultValueGroup.CustomerAlarmLevelHigh.Value.Ticks;
      IsVisible = defaultValueGroup.CustomerAlarmLevelHigh.IsDefined && defaultValueGroup.CustomerAlarmLevelHigh.IsEnabled;
      Unit = defaultValueGroup.Actual.Unit;
    }

    /// <summary>
    /// Builds a new group on each read, so changes to the result do not reach this object; the
    /// three other levels are zero, hidden and have an empty unit. For example, Ticks 36000000000
    /// gives a customer high of one hour.
    /// </summary>
    public OfflineValueGroup<TimeSpan> OfflineValueGroup
    { 
      get { 
        return new OfflineValueGroup<TimeSpan>() 
        { 
          CustomerAlarmLevelHigh = new OfflineValue<TimeSpan>(TimeSpan.FromTicks(this.Ticks), IsVisible, Unit),
          CustomerAlarmLevelLow = new OfflineValue<TimeSpan>(TimeSpan.FromTicks(0), false),
          ManufacturerAlarmLevelHigh = new OfflineValue<TimeSpan>(TimeSpan.FromTicks(0), false),
          ManufacturerAlarmLevelLow = new OfflineValue<TimeSpan>(TimeSpan.FromTicks(0), false),
        };
      } 
    }
    public long Ticks
    {
      get { return _ticks; }
      set { _ticks = value; }
    }
    public bool IsVisible
    {
      get { return _isVisible; }
      set { _isVisible = value; }
    }
    public string Unit
    {
      get { return _unit; }
      set { _unit = value; }
    }

    private long _ticks;
    private bool _isVisible;
    private string _unit;
  }
}
