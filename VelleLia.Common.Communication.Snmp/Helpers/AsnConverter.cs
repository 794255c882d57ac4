/*
 * Converts between the program's signals and SnmpSharpNet variable bindings, in both directions.
 * For reads, each signal becomes a Vb whose OID is the signal's name and whose value comes from
 * the signal's current typed value. Replies arrive as an Oid-to-AsnType dictionary and are matched
 * back to signals by comparing the name with the OID's string form. For writes, each Vb instead
 * carries a separate new value. That value is cast or parsed into the ASN type implied by the
 * signal's generic interface.
 */
using VelleLia.Common.Communication.Interfaces;
using VelleLia.Common.Communication.ValueConversion;
using SnmpSharpNet;
using System;
using System.Collections.Generic;
using System.Net;
using VelleLia.Common.ErrorHandling;

namespace VelleLia.Common.Communication.Snmp.Helpers
{
  internal static partial class AsnConverter
  {
    #region Read

    internal static VbCollection GetVbCollectionFromSignal(ISignal signal)
    {
      return GetVbCollectionFromSignals(new List<ISignal>() { signal });
    }
    /// <summary>
    /// Vbs follow the list order. Conversion errors are not caught here, so one unsupported signal
    /// aborts the whole collection with an exception.
    /// </summary>
    internal static VbCollection GetVbCollectionFromSignals(List<ISignal> signals)
    {
      VbCollection vbColl = new VbCollection();
      signals.ForEach(s =>
      {
        vbColl.Add(GetVbFromSignal(s));
      });
      return vbColl;
    }
    internal static Vb GetVbFromSignal(ISignal s)
    {
      return new Vb(new Oid(s.SignalName), GetAsnTypeFromSignal(s));
    }
    /// <summary>
    /// The first matching ISignalValue&lt;T&gt; test decides the ASN type. DateTime and TimeSpan go
    /// out as UInteger32 through ValueConverter, a null string becomes an empty OctetString, and
    /// UInt64 becomes Counter64. Any other type throws InvalidCastException.
    /// </summary>
    internal static AsnType GetAsnTypeFromSignal(ISignal s)
    {
      if (s is ISignalValue<int>) return new Integer32((s as ISignalValue<int>).Value);
      if (s is ISignalValue<uint>) return new UInteger32((s as ISignalValue<uint>).Value);
      if (s is ISignalValue<DateTime>) return new UInteger32(ValueConverter.DateTimeToUint((s as ISignalValue<DateTime>).Value));
      if (s is ISignalValue<TimeSpan>) return new UInteger32(ValueConverter.TimeSpanToUint((s as ISignalValue<TimeSpan>).Value));
      if (s is ISignalValue<string>) return new OctetString((s as ISignalValue<string>).Value ?? string.Empty);
      if (s is ISignalValue<IPAddress>) return new OctetString(ValueConverter.IPAddressToString((s as ISignalValue<IPAddress>).Value));
      if (s is ISignalValue<UInt64>) return new Counter64((s as ISignalValue<UInt64>).Value);
      throw new InvalidCastException(string.Format("AsnConverter.GetAsnTypeFromSignal(): Failed to convert type \"{0}\" to AsnType!", s.GetType()));
    }

    /// <summary>
    /// A null result gives an empty list rather than an error. Each entry yields a freshly built
    /// signal named after the OID's string form.
    /// </summary>
    internal static List<ISignal> GetSignalsFromResult(Dictionary<Oid, AsnType> result)
    {
      var signals = new List<ISignal>();
      if (result != null)
      {
        ISignal s;
        foreach (KeyValuePair<Oid, AsnType> kvp in result)
        {
          s = GetSignalFromAsnType(kvp.Value);
          s.SignalName = kvp.Key.ToString();
          signals.Add(s);
        }
      }
      return signals;
    }
    /// <summary>
    /// string.Equals here is an ordinal, case-sensitive comparison of the signal name with the OID
    /// text.
    /// </summary>
    internal static bool SignalMatchesOid(string signal, Oid oid)
    { return string.Equals(signal, oid.ToString()); }
    /// <summary>
    /// Every signal is compared with every result entry, so the cost is signals times entries. A
    /// signal with no matching OID is left unchanged. Unlike GetSignalsFromResult, a null result
    /// throws here.
    /// </summary>
    internal static void UpdateSignalsFromResult(List<ISignal> signals, Dictionary<Oid, AsnType> result)
    {
      foreach (ISignal s in signals)
        foreach (KeyValuePair<Oid, AsnType> kvp in result)
          if (SignalMatchesOid(s.SignalName, kvp.Key))
            UpdateSignalFromResult(s, kvp);
    }

    #endregion

    #region Write

    internal static Vb GetVbFromSignal(ISignal signal, dynamic newValue)
    {
      return new Vb(new Oid(signal.SignalName),
        GetAsnTypeFromSignal(signal, newValue));
    }
    /// <summary>
    /// newValue is dynamic, so constructor overloads are chosen at run time. For example, a long 5
    /// for an int signal is cast to Integer32(5), while a string there fails at run time. DateTime,
    /// TimeSpan and IPAddress values pass through ToString and Parse, so both typed values and
    /// their text forms are accepted. UInt64 signals have no branch here and throw.
    /// </summary>
    internal static AsnType GetAsnTypeFromSignal(ISignal s, dynamic newValue)
    {

      if (s is ISignalValue<int>)
        return (newValue is int) ? new Integer32(newValue) :
                   new Integer32((int)newValue);
      if (s is ISignalValue<uint>)
        return (newValue is uint) ? new UInteger32(newValue) :
                   new UInteger32((uint)newValue);
      if (s is ISignalValue<DateTime>)
        return new UInteger32(ValueConverter.DateTimeToUint(
            DateTime.Parse(newValue.ToString())));
      if (s is ISignalValue<TimeSpan>)
        return new UInteger32(ValueConverter.TimeSpanToUint(
            TimeSpan.Parse(newValue.ToString())));
      if (s is ISignalValue<string>)
        return new OctetString(newValue);
      if (s is ISignalValue<IPAddress>)
        return new OctetString(ValueConverter.IPAddressToString(
            IPAddress.Parse(newValue.ToString())));
      throw new InvalidCastException(string.Format(
        "Failed to convert type \"{0}\" to AsnType using new value [{1}]!",
        s.GetType(), newValue));
    }
    internal static VbCollection GetVbCollectionFromNewValues(Dictionary<ISignal, object> newValues)
    {
      VbCollection vbColl = new VbCollection();
      try
      {
        foreach (KeyValuePair<ISignal, object> kvp in newValues)
          vbColl.Add(GetVbFromSignal(kvp.Key, kvp.Value));
      }
      // A value that cannot be converted fails the whole set: null, so nothing is sent.
      catch (Exception ex)
      {
        ErrorHandler.HandleError(ex, "AsnConverter.GetVbCollectionFromNewValues", ex.Message, true, false, false);
        return null;
      }
      return vbColl;
    }
    /// <summary>
    /// Only the keys are used. The signals are refreshed from the returned result, not from the
    /// values that were sent.
    /// </summary>
    internal static void UpdateSignalsFromResult(Dictionary<ISignal, object> newValues,
      Dictionary<Oid, AsnType> result)
    {
      List<ISignal> signals =
        new List<ISignal>(newValues.Keys);
      UpdateSignalsFromResult(signals, result);
    }

    #endregion

    #region GenericsHelpers

    /// <summary>
    /// Routing a single pair through GetVbCollectionFromNewValues means an unconvertible value
    /// yields null instead of an exception.
    /// </summary>
    internal static VbCollection GetVbCollectionFromSignal(ISignal signal, dynamic newValue)
    {
      Dictionary<ISignal, object> dict =
        new Dictionary<ISignal, object>();
      dict.Add(signal, newValue);

      return GetVbCollectionFromNewValues(dict);
    }
    /// <summary>
    /// Unlike the non-generic overload, this one has no catch. A conversion failure propagates as
    /// an exception instead of returning null.
    /// </summary>
    internal static VbCollection GetVbCollectionFromNewValues<T>(Dictionary<ISignalValue<T>, T> newValues)
    {
      VbCollection vbColl = new VbCollection();
      foreach (KeyValuePair<ISignalValue<T>, T> kvp in newValues)
        vbColl.Add(GetVbFromSignal(kvp.Key, kvp.Value));
      return vbColl;
    }
    internal static void UpdateSignalsFromResult<T>(Dictionary<ISignalValue<T>, T> newValues,
      Dictionary<Oid, AsnType> result)
    {
      List<ISignal> signals =
        new List<ISignal>(newValues.Keys);
      UpdateSignalsFromResult(signals, result);
    }

    #endregion
  }
}
