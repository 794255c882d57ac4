/*
 * Event arguments that hold the list of signal updates from one received message.
 */
using System;
using System.Collections.Generic;
using VelleLia.Common.Communication.Interfaces;

namespace VelleLia.Common.Communication
{
	public class MessageReceivedEventArgs : EventArgs
	{
		public MessageReceivedEventArgs(List<ISignalUpdate> dataUpdates)
		{
			// The caller's list reference is stored as given and not copied, so later changes to
			// that list show through ReceivedData.
			ReceivedData = dataUpdates;
		}

		List<ISignalUpdate> _receivedData;
		public List<ISignalUpdate> ReceivedData
		{
			get { return _receivedData; }
			private set { _receivedData = value; }
		}
	}
}
