/*
 * Holds four alarm levels, customer and manufacturer, high and low, each as an OfflineValue of the
 * same type, either converted from a DefaultValueGroup or set one by one.
 */
using System;
using VelleLia.Common.Model.Communication;
using VelleLia.Common.Model.SignalValues.Groups;

namespace VelleLia.AdsDiagnostics.Core.Sessions
{
  [Serializable]
  public class OfflineValueGroup<T>
  {

    OfflineValue<T> _customerAlarmLevelHigh;
    OfflineValue<T> _customerAlarmLevelLow;
    OfflineValue<T> _manufacturerAlarmLevelHigh;
    OfflineValue<T> _manufacturerAlarmLevelLow;


    /// <summary>
    /// Leaves all four levels null; OfflineTimeSpan uses this with an object initializer to fill
    /// them.
    /// </summary>
    public OfflineValueGroup()
    {
    }
    /// <summary>
    /// Each level takes its own visibility and unit from its own signal, so for example a defined
    /// and enabled customer high can be visible while the customer low beside it is hidden.
    /// </summary>
    public OfflineValueGroup(DefaultValueGroup<T> defaultValueGroup)
    {
      CustomerAlarmLevelHigh = new OfflineValue<T>(defaultValueGroup.CustomerAlarmLevelHigh);
      CustomerAlarmLevelLow = new OfflineValue<T>(defaultValueGroup.CustomerAlarmLevelLow);
      ManufacturerAlarmLevelHigh = new OfflineValue<T>(defaultValueGroup.ManufacturerAlarmLevelHigh);
      ManufacturerAlarmLevelLow = new OfflineValue<T>(defaultValueGroup.ManufacturerAlarmLevelLow);
    }


    public OfflineValue<T> CustomerAlarmLevelHigh
    {
      get { return _customerAlarmLevelHigh; }
      set
      {
        _customerAlarmLevelHigh = value;
      }
    }
    public OfflineValue<T> CustomerAlarmLevelLow
    {
      get { return _customerAlarmLevelLow; }
      set
      {
        _customerAlarmLevelLow = value;
      }
    }
    public OfflineValue<T> ManufacturerAlarmLevelHigh
    {
      get { return _manufacturerAlarmLevelHigh; }
      set
      {
        _manufacturerAlarmLevelHigh = value;
      }
    }
    public OfflineValue<T> ManufacturerAlarmLevelLow
    {
      get { return _manufacturerAlarmLevelLow; }
      set
      {
        _manufacturerAlarmLevelLow = value;
      }
    }
  }
}
