using System;
using System.Net;

namespace VelleLia.Common.Communication.TFTP
{
	/// <summary>
	/// File transfer server the device sends its files to and fetches its firmware from.
	/// </summary>
	public interface IFtpServer
	{
		/// <summary>
		/// Raised on a transfer thread once a written file has arrived completely.
		/// </summary>
		event EventHandler<FileReceivedEventArgs> FileReceived;

		/// <summary>
		/// Binds the given local address and port and starts serving. A running server is stopped first.
		/// </summary>
		void Start(IPAddress localAddress, int port);

		/// <summary>
		/// Closes the sockets so the port can be bound again. Does nothing when not started.
		/// </summary>
		void Stop();
	}
}
