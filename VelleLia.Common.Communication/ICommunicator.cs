/*
 * Contract for reading and writing device signal values, either one at a time, by generic typed
 * value or in batches. Each call reports its outcome as a bool. It also covers listening on a
 * local endpoint, and MessageReceived hands subscribers lists of ISignalUpdate. Implementations
 * are disposable.
 */
using System;
using System.Collections.Generic;
using System.Net;
using VelleLia.Common.Communication.Interfaces;

namespace VelleLia.Common.Communication
{
	public interface ICommunicator : IDisposable
	{
		bool GetValue(IDevice device, ISignal signal);
		bool GetValue<T>(IDevice device, ISignalValue<T> signal);
		bool GetValues(IDevice device, List<ISignal> signals);
		bool SetValue(IDevice device, ISignal signal, object newValue);
		bool SetValue<T>(IDevice device, ISignalValue<T> signal, T newValue);
		bool SetValues<T>(IDevice device, Dictionary<ISignalValue<T>, T> newValues);
		bool SetValues(IDevice device, Dictionary<ISignal, object> newValues);

		event EventHandler<MessageReceivedEventArgs> MessageReceived;

		IPEndPoint LocalEndpoint { get; }
		
		void StopListening();
		void BeginListening(IPEndPoint localEndpoint);
	}
}
