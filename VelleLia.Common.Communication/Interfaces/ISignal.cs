/*
 * Layered signal contracts: a named signal with a string form and change event, a timestamped
 * update, a typed value, and a typed update that also keeps the prior value.
 */
using System;

namespace VelleLia.Common.Communication.Interfaces
{
	public interface ISignal
	{
		// Signal Data
		string SignalName { get; set; }
		string StringValue { get; }

		event EventHandler ValueChanged;
	}

	public interface ISignalUpdate : ISignal
	{
		DateTime TimeStamp { get; }
	}

	public interface ISignalValueUpdate<T> : ISignalValue<T>, ISignalUpdate
	{
		T OldValue { get; }
	}

	public interface ISignalValue<T> : ISignal
	{
		T Value { get; set; }
		void UpdateValueSilently(T value);
	}

}
