/*
 * Event data that carries one edited value of any type, fixed once when the event is created.
 */
#region Using directives

using System;

#endregion

namespace VelleLia.Common.VisualComponents.Accessories
{
  public class ValueEditedEventArgs<T> : EventArgs
  {
    public ValueEditedEventArgs(T value)
      : base()
    {
      NewValue = value;
    }

    public T NewValue
    {
      get;
      private set;
    }
  }
}
