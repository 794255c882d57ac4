/*
 * Event arguments that carry one updated ISignal. It is set only through the constructor, and the
 * private setter keeps it read-only to other code.
 */
using System;
using VelleLia.Common.Communication.Interfaces;

namespace VelleLia.Common.Communication
{
	public class DataUpdatedEventArgs<T> : EventArgs
	{
		public DataUpdatedEventArgs(ISignal data)
		{
			Data = data;
		}

		ISignal _data;
		/// <summary>
		/// The updated data signal.
		/// </summary>
		public ISignal Data
		{
			get { return _data; }
			private set { _data = value; }
		}
	}
}
