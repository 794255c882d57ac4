/*
 * Collects Signal objects from a device model by reflection: each walker reads every public,
 * non-indexed property of an object, keeps values that are Signal instances and descends into
 * values that are value groups or DeviceData. The walkers differ in the filter applied to each
 * signal (configured, MibName substring, non-empty name) and in which container types they descend
 * into. For example, a signal reachable only through a RecordingValueGroup is found by GetSignals
 * but not by GetSignalNames. UpdateSignalValue writes a received string into a typed signal, and
 * GetProperty maps a signal instance back to the property that holds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelleLia.Common.Communication.Interfaces;
using VelleLia.Common.Model.SignalValues;
using System.Reflection;
using VelleLia.Common.ErrorHandling;
using VelleLia.Common.Model.SignalValues.Groups;

namespace VelleLia.Common.Model.Helpers
{
    public static class SignalHelper
    {

        /// <summary>
        /// Gets the signals recursively from the specified object obj, and returns them in a list.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        public static List<ISignal> GetSignals(object obj)
        {
            // Calls the private walker with configuredOnly false, so every reachable Signal is
            // returned, whether defined or not.
            List<ISignal> res = new List<ISignal>();
            GetSignals(obj, res, false);
            return res;
        }
        /// <summary>
        /// Gets the configured signals only recursively from the specified object obj, and returns them in a list.
        /// This means signals not defined locally in the factory, will not be found.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        /// <remarks>
        /// Remote factories will always define signals locally.
        /// </remarks>
        public static List<ISignal> GetConfiguredSignals(object obj)
        {
            List<ISignal> res = new List<ISignal>();
            // With configuredOnly true, only signals whose MibName and SignalName are both
            // non-empty are kept.
            GetSignals(obj, res, true);

            return res;
        }

        /// <summary>
        /// Gets the signals recursively from the specified object obj, and returns them in a list.
        /// This means signals not defined locally in the factory, will not be found.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        public static List<string> GetSignalNames(object obj)
        {
            List<string> res = new List<string>();
            // Uses the string-list walker, which stores indexed names such as 'Actual.0' and
            // descends only into ValueGroupBase and DeviceData, not into recording groups.
            GetSignals(obj, res);
            return res;
        }

        /// <summary>
        /// Keys configured signals either by indexed name ('Actual.0') or by bare name ('Actual').
        /// Dictionary.Add throws ArgumentException on a repeated key, so without the index,
        /// 'Actual.0' and 'Actual.1' under the same bare name make the call fail.
        /// </summary>
        public static Dictionary<string, Signal> GetConfiguredSignalsDictionary(object obj, bool includeIndex)
        {
            List<ISignal> signals = GetConfiguredSignals(obj);

            Dictionary<string, Signal> dic = new Dictionary<string, Signal>();

            if (includeIndex) {
                foreach (ISignal sig in signals) {
                    if (!string.IsNullOrEmpty(sig.SignalName)) dic.Add(sig.SignalName, sig as Signal);
                }

            } else {
                // The implicit cast to Signal in this foreach succeeds because the walker only
                // ever adds Signal instances.
                foreach (Signal sig in signals) {
                    if (!string.IsNullOrEmpty(sig.SignalNameWithoutIndex)) dic.Add(sig.SignalNameWithoutIndex, sig);
                }
            }
            return dic;
        }


        /// <summary>
        /// Depth-first walk that appends to the caller's list. Signals of a nested group are
        /// inserted at the point where that group's property is met, in the order GetProperties
        /// returns properties.
        /// </summary>
        private static void GetSignals(object obj, List<ISignal> signals, bool configuredOnly)
        {
            if (obj == null) return;

            foreach (PropertyInfo pi in obj.GetType().GetProperties()) {
                ParameterInfo[] indexParameters = pi.GetIndexParameters();

                // Indexers are skipped because GetValue with no index arguments cannot read them.
                if (indexParameters.Count() == 0) {
                    object signal = pi.GetValue(obj, null);

                    if (signal is Signal) {
                        // && binds tighter than ||, so this reads as (MibName and SignalName set)
                        // or not configuredOnly. Without the filter, every Signal is added.
                        if (!string.IsNullOrEmpty((signal as Signal).MibName)
                            && !string.IsNullOrEmpty((signal as Signal).SignalName)
                             || !configuredOnly) {
                            signals.Add(signal as Signal);
                        }
                    } else if (signal is ValueGroupBase || signal is DeviceData || signal is RecordingValueGroup || signal is RecordingSlotValueGroup) {
                        GetSignals(signal, signals, configuredOnly);
                    }
                }
            }
        }

        private static void GetSignals(object obj, List<string> signalNames)
        {
            if (obj == null) return;

            foreach (PropertyInfo pi in obj.GetType().GetProperties()) {
                ParameterInfo[] indexParameters = pi.GetIndexParameters();

                if (indexParameters.Count() == 0) {
                    object signal = pi.GetValue(obj, null);

                    if (signal is Signal) {
                        if (!string.IsNullOrEmpty((signal as Signal).SignalName)) {
                            signalNames.Add((signal as Signal).SignalName);
                        }
                    } else if (signal is ValueGroupBase || signal is DeviceData)
                        GetSignals(signal, signalNames);
                }
            }
        }

        /// <summary>
        /// Fills two caller-owned lists at once. Every Signal goes into signals, but a name is
        /// added only when SignalNameWithoutIndex is non-empty. The two lists can therefore differ
        /// in length, and their positions need not correspond.
        /// </summary>
        public static void GetSignals(object obj, 
            List<Signal> signals,
            List<string> signalNames)
        {
            if (obj == null) return;

            foreach (PropertyInfo pi in obj.GetType().GetProperties()) {
                ParameterInfo[] indexParameters = pi.GetIndexParameters();

                if (indexParameters.Count() == 0) {
                    object signal = pi.GetValue(obj, null);

                    if (signal is Signal) {
                        signals.Add(signal as Signal);
                        if (!string.IsNullOrEmpty((signal as Signal).SignalNameWithoutIndex)) {
                            // Stores the indexed form, e.g. 'Actual.0', while the test above
                            // checks the bare name.
                            signalNames.Add((signal as Signal).SignalName);
                        }
                    } else if (signal is ValueGroupBase || signal is DeviceData) {
                        GetSignals(signal, signals, signalNames);
                    }
                }
            }
        }

        /// <summary>
        /// Parses a received decimal string into the signal's value type and assigns it through
        /// Value, so ValueChanged fires for the listed types. A signal of any other type is left
        /// unchanged without error.
        /// </summary>
        public static void UpdateSignalValue(Signal signal, string value)
        {
            try {
                // TimeSpan values count units of six minutes ('10' gives 60 minutes). DateTime
                // values count seconds after DefinedValues.START_DATE ('3600' gives one hour after
                // it). Only FormatException is caught: a negative number for an unsigned type
                // raises OverflowException, and a null string for a numeric type raises
                // ArgumentNullException, both reaching the caller.
                if (signal is SignalValue<int>) {
                    (signal as SignalValue<int>).Value = int.Parse(value);
                } else if (signal is SignalValue<uint>) {
                    (signal as SignalValue<uint>).Value = uint.Parse(value);
                } else if (signal is SignalValue<string>) {
                    (signal as SignalValue<string>).Value = value;
                } else if (signal is SignalValue<ulong>) {
                    (signal as SignalValue<ulong>).Value = ulong.Parse(value);
                } else if (signal is SignalValue<TimeSpan>) {
                    (signal as SignalValue<TimeSpan>).Value = TimeSpan.FromMinutes( uint.Parse(value) * 6 );
                } else if (signal is SignalValue<DateTime>) {
                    (signal as SignalValue<DateTime>).Value = DefinedValues.START_DATE + TimeSpan.FromSeconds(uint.Parse(value));
                }
            } catch (FormatException e) {
                // A parse failure is reported to the error handler with the raw text and target
                // type instead of propagating. The signal keeps its previous value, since no
                // assignment took place.
                ErrorHandler.HandleError(e,"SignalHelper.UpdateSignalValue", string.Format("Failed to parse [{0}]. Target type was [{1}].", value, signal.GetType()),true,true, false);
            }
        }

        /// <summary>
        /// Returns the PropertyInfo whose current value is this exact instance, compared by
        /// reference, searching nested groups depth-first, or null if none matches. The property
        /// may belong to a nested group rather than to obj itself, and obj must not be null.
        /// </summary>
        public static PropertyInfo GetProperty(Signal s, object obj)
        {
            foreach (PropertyInfo pi in obj.GetType().GetProperties()) {
                if (pi.GetIndexParameters().Count() != 0) continue;
                object val = pi.GetValue(obj, null);

                if (val is Signal) {
                    if (val == s) {
                        return pi;
                    }
                } else if (val is ValueGroupBase || val is DeviceData || val is RecordingSlotValueGroup) {
                    PropertyInfo found = GetProperty(s, val);
                    if (found != null) return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps defined signals whose MibName contains 'Actual' or 'Average', using an ordinal,
        /// case-sensitive match. IsDefined ensures MibName is non-empty before Contains runs.
        /// Unlike GetSignals, obj is not checked for null.
        /// </summary>
        public static List<ISignal> GetValueSignals(object obj)
        {
            List<ISignal> res = new List<ISignal>();

            foreach (PropertyInfo pi in obj.GetType().GetProperties()) {
                ParameterInfo[] indexParameters = pi.GetIndexParameters();

                if (indexParameters.Count() == 0) {
                    object signal = pi.GetValue(obj, null);

                    if (signal is Signal) {
                        Signal s = signal as Signal;
                        if (s.IsDefined) {
                            if (s.MibName.Contains("Actual") || s.MibName.Contains("Average")) res.Add(s);
                        }
                    } else if (signal is ValueGroupBase || signal is DeviceData) res.AddRange(GetValueSignals(signal));
                }
            }

            return res;
        }

        /// <summary>
        /// Returns the measurement set: value signals plus the encoder status, minus the light unit
        /// current actual. List.Remove drops only the first matching entry and does nothing if it
        /// is absent.
        /// </summary>
        public static List<ISignal> GetDynamicSignals(Device device)
        {
            List<ISignal> res = GetValueSignals(device);

            res.Add(device.Data.EncoderStatus);
            

            res.Remove(device.Data.LightUnitCurrent.Actual);

            return res;
        }

        public static List<ISignal> GetStaticSignals(Device device)
        {
            // Builds a fixed list of signals that describe the device rather than its
            // measurements, in the order added here. Alarm levels are matched by MibName
            // substring, not by property name. Recording signals come from the unfiltered
            // GetSignals, so undefined ones are included too.
            List < ISignal > res = new List<ISignal>();

            // Device data
            res.Add(device.Data.CommissioningDate);
            res.Add(device.Data.CustomerLabel);
            res.Add(device.Data.FirmwareVersion);
            res.Add(device.Data.HardwareVersion);
            res.Add(device.ManufacturerParameters.PCBHardwareNumber);
            res.Add(device.ManufacturerParameters.FirmwarePartNumber);
            res.Add(device.Data.LineCount);
            res.Add(device.Data.ManufacturingDate);
            res.Add(device.Data.Output);
            res.Add(device.Data.PartNumber);
            res.Add(device.Data.PartNumberChild1);
            res.Add(device.Data.SerialNumber);
            res.Add(device.Data.SerialNumberChild1);
            res.Add(device.Data.SupplyVoltage);
            res.Add(device.Data.ModelName);
            res.AddRange(GetManufacturerAlarmLevelSignals(device));
            res.AddRange(GetCustomerAlarmLevelSignals(device));

            res.Add(device.Data.CustomerEnabledAlarms);
            res.Add(device.Data.ManufacturerEnabledAlarms);

           

            // Communication
            res.Add(device.CommunicationInterface.MacAddress);
            res.Add(device.CommunicationInterface.SubnetMask);

            // Recording
            res.AddRange(GetSignals(device.Recording));

            res.Add(device.ManufacturerParameters.MibFileVersion);

            return res;
        }

        /// <summary>
        /// Same walk as GetValueSignals, but keeps defined signals whose MibName contains
        /// 'ManufacturerAlarmLevel'.
        /// </summary>
        public static List<ISignal> GetManufacturerAlarmLevelSignals(object obj)
        {
            List<ISignal> res = new List<ISignal>();

            foreach (PropertyInfo pi in obj.GetType().GetProperties()) {
                ParameterInfo[] indexParameters = pi.GetIndexParameters();

                if (indexParameters.Count() == 0) {
                    object signal = pi.GetValue(obj, null);

                    if (signal is Signal) {
                        Signal s = signal as Signal;
                        if (s.IsDefined) {
                            if (s.MibName.Contains("ManufacturerAlarmLevel")) res.Add(s);
                        }
                    } else if (signal is ValueGroupBase || signal is DeviceData) res.AddRange(GetManufacturerAlarmLevelSignals(signal));
                }
            }

            return res;
        }

        /// <summary>
        /// Same walk, keeping defined signals whose MibName contains 'CustomerAlarmLevel'.
        /// </summary>
        public static List<ISignal> GetCustomerAlarmLevelSignals(object obj)
        {
            List<ISignal> res = new List<ISignal>();

            foreach (PropertyInfo pi in obj.GetType().GetProperties()) {
                ParameterInfo[] indexParameters = pi.GetIndexParameters();

                if (indexParameters.Count() == 0) {
                    object signal = pi.GetValue(obj, null);

                    if (signal is Signal) {
                        Signal s = signal as Signal;
                        if (s.IsDefined) {
                            if (s.MibName.Contains("CustomerAlarmLevel")) res.Add(s);
                        }
                    } else if (signal is ValueGroupBase || signal is DeviceData) res.AddRange(GetCustomerAlarmLevelSignals(signal));
                }
            }

            return res;
        }
    }
}
