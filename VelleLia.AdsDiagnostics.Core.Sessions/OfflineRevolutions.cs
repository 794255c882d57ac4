/*
 * Reduces a revolutions value group to its customer and manufacturer alarm values, each with
 * visibility and unit, for storing in a DeviceState.
 */
using System;
using VelleLia.Common.Model.SignalValues.Groups;

namespace VelleLia.AdsDiagnostics.Core.Sessions
{
  [Serializable]
  public class OfflineRevolutions
  {
    public OfflineRevolutions() { }
    /// <summary>
    /// Each value is visible only when its matching high alarm level is both defined and enabled,
    /// and both take the unit of the Actual signal rather than of the alarm levels.
    /// </summary>
    public OfflineRevolutions(RevolutionsValueGroup revolutionsValueGroup)
    {
      CustomerAlarmLevelValue = new OfflineValue<ulong>(revolutionsValueGroup.CustomerAlarmLevelValue,
        revolutionsValueGroup.CustomerAlarmLevelHigh.IsDefined && revolutionsValueGroup.CustomerAlarmLevelHigh.IsEnabled,
        revolutionsValueGroup.Actual.Unit);
      ManufacturerAlarmLevelValue = new OfflineValue<ulong>(revolutionsValueGroup.ManufacturerAlarmLevelValue,
        revolutionsValueGroup.ManufacturerAlarmLevelHigh.IsDefined && revolutionsValueGroup.ManufacturerAlarmLevelHigh.IsEnabled,
        revolutionsValueGroup.Actual.Unit);
    }

    OfflineValue<ulong> _customerAlarmLevelValue;
    OfflineValue<ulong> _manufacturerAlarmLevelValue;

    public OfflineValue<ulong> CustomerAlarmLevelValue
    {
      get { return _customerAlarmLevelValue; }
      set { _customerAlarmLevelValue = value; }
    }
    public OfflineValue<ulong> ManufacturerAlarmLevelValue
    {
      get { return _manufacturerAlarmLevelValue; }
      set { _manufacturerAlarmLevelValue = value; }
    }
  }
}
