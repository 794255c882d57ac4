/*
 * Copies the value of one signal into another. The source's runtime value type picks the branch,
 * checked in order from int to string. A signal that implements several ISignalValue types
 * therefore takes the first branch that matches. Source types outside these branches throw
 * InvalidCastException, which is not caught here.
 */
using System;
using System.Net;
using VelleLia.Common.Communication.ValueConversion;
using VelleLia.Common.ErrorHandling;

namespace VelleLia.Common.Communication.Interfaces
{
	public static class SignalUpdater
	{
		public static void UpdateSignal(ISignal target, ISignal source)
		{
			// The target is cast with "as", so a target of the wrong type becomes null and the
			// assignment throws NullReferenceException. For example, a uint source with a string
			// target reaches the uint branch's last case, where the cast gives null and the catch
			// handles it.
			try
			{
				if (source is ISignalValue<int>)
					(target as ISignalValue<int>).Value = (source as ISignalValue<int>).Value;
				
				else if (source is ISignalValue<uint>)
				{
					// A uint source is routed by the target's type. It is converted to DateTime or
					// TimeSpan when the target holds one, and otherwise copied as a uint.
					if (target is ISignalValue<DateTime>)
						(target as ISignalValue<DateTime>).Value = ValueConverter.UIntToDateTime((source as ISignalValue<uint>).Value);
					else if (target is ISignalValue<TimeSpan>)
						(target as ISignalValue<TimeSpan>).Value = ValueConverter.UIntToTimeSpan((source as ISignalValue<uint>).Value);
					else
						(target as ISignalValue<uint>).Value = (source as ISignalValue<uint>).Value;
				}
				
				else if (source is ISignalValue<DateTime>)
					(target as ISignalValue<DateTime>).Value = (source as ISignalValue<DateTime>).Value;
				
				else if (source is ISignalValue<TimeSpan>)
					(target as ISignalValue<TimeSpan>).Value = (source as ISignalValue<TimeSpan>).Value;
				
				else if (source is ISignalValue<double>)
					(target as ISignalValue<double>).Value = (source as ISignalValue<double>).Value;
				
				else if (source is ISignalValue<ulong>)
					(target as ISignalValue<ulong>).Value = (source as ISignalValue<ulong>).Value;
				
				else if (source is ISignalValue<string>)
				{
					// A string source is parsed when the target holds an IPAddress, each part as
					// decimal, so zero-padded text such as the program's own echoed addresses keeps
					// its value. Bad text throws FormatException, which the catch does not handle.
					if (target is ISignalValue<IPAddress>)
						(target as ISignalValue<IPAddress>).Value = ValueConverter.StringToIPAddress((source as ISignalValue<string>).Value);
					else
						(target as ISignalValue<string>).Value = (source as ISignalValue<string>).Value;
				}
				
				else
					throw new InvalidCastException("SignalHelper.UpdateSignal: Unsupported type: " + source.GetType().Name);
			}
			catch (NullReferenceException e)
			{
				// Reports the failed copy and names the source's runtime type. The method then
				// returns normally, with no exception.
				ErrorHandler.HandleError(e, "SignalUpdater.UpdateSignal", string.Format("Failed to handle signal type: {0}", source.GetType()), true, false, false);
			}

		}
	}
}
