using VelleLia.Common.Communication.Interfaces;
using VelleLia.Common.Communication.Snmp.SignalImplementations;
using SnmpSharpNet;
using System;
using System.Collections.Generic;

namespace VelleLia.Common.Communication.Snmp.Helpers
{
  internal static partial class AsnConverter
  {
    #region Update

    /// <summary>
    /// One received trap varbind as an update. A trailing instance ".0" is cut from the OID, so the
    /// name equals the configured SignalName (without index) that DeviceMessageHandler compares
    /// with. Integer32 gives int, the unsigned 32-bit types uint, Counter64 ulong and any other
    /// value (OctetString) its text.
    /// </summary>
    internal static ISignalUpdate GetUpdateFromVb(Vb vb)
    {
      string name = vb.Oid.ToString();
      if (name.EndsWith(".0")) name = name.Substring(0, name.Length - 2);

      if (vb.Value is Integer32) return new SignalValueUpdate<int>(default(int), DateTime.Now, name) { Value = (vb.Value as Integer32).Value };
      if (vb.Value is UInteger32) return new SignalValueUpdate<uint>(default(uint), DateTime.Now, name) { Value = (vb.Value as UInteger32).Value };
      if (vb.Value is Counter64) return new SignalValueUpdate<ulong>(default(ulong), DateTime.Now, name) { Value = (vb.Value as Counter64).Value };
      return new SignalValueUpdate<string>(null, DateTime.Now, name) { Value = vb.Value.ToString() };
    }

    /// <summary>
    /// Writes one reply variable into the signal; SignalUpdater does the typed copy and the signal
    /// raises ValueChanged. A default pair (empty reply) or a value without signal type (Null,
    /// noSuchObject) leaves the signal unchanged.
    /// </summary>
    internal static void UpdateSignalFromResult(ISignal signal, KeyValuePair<Oid, AsnType> result)
    {
      if (result.Key == null) return;
      ISignal source = GetSignalFromAsnType(result.Value);
      if (source == null) return;

      SignalUpdater.UpdateSignal(signal, source);
      // The value just written is stored once more silently, so the write also counts as a silent
      // update: a device collects those while IsUpdating and raises Updated when the cycle ends.
      ((dynamic)signal).UpdateValueSilently(((dynamic)signal).Value);
    }

    /// <summary>
    /// A reply value as an unnamed signal: Integer32 gives int, UInteger32/Gauge32/Counter32/
    /// TimeTicks uint, Counter64 ulong, OctetString string; any other type gives null.
    /// </summary>
    internal static ISignal GetSignalFromAsnType(AsnType value)
    {
      if (value is Integer32) return new SignalValue<int>(null, (value as Integer32).Value);
      if (value is UInteger32) return new SignalValue<uint>(null, (value as UInteger32).Value);
      if (value is Counter64) return new SignalValue<ulong>(null, (value as Counter64).Value);
      if (value is OctetString) return new SignalValue<string>(null, value.ToString());
      return null;
    }

    #endregion
  }
}
