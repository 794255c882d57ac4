/*
 * Holds one value with a visibility flag and a unit, built from plain arguments or from an
 * alarm-level signal.
 */
using System;
using VelleLia.Common.Model.Communication;

namespace VelleLia.AdsDiagnostics.Core.Sessions
{
  [Serializable]
  public class OfflineValue<T>
  {
    public OfflineValue()
    {
    }
    /// <summary>
    /// Sets Unit to an empty string, whereas the parameterless constructor leaves it null.
    /// </summary>
    public OfflineValue(T value, bool isVisible)
    {
      Value = value;
      IsVisible = isVisible;
      Unit = string.Empty;
    }
    public OfflineValue(T value, bool isVisible, string unit)
    {
      Value = value;
      IsVisible = isVisible;
      Unit = unit;
    }
    /// <summary>
    /// Visible only when the signal is both defined and enabled, e.g. a defined but disabled level
    /// gives IsVisible false.
    /// </summary>
    public OfflineValue(AlarmLevelSignalValue<T> value)
    {
      Value = value.Value;
      IsVisible = value.IsDefined && value.IsEnabled;
      Unit = value.Unit;
    }
    public T Value
    {
      get { return _value; }
      set { _value = value; }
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

    private T _value;
    private bool _isVisible;
    private string _unit;
  }
}
