using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace VelleLia.Common.Communication.TFTP
{
	/// <summary>
	/// TFTP server (RFC 1350) over UDP. A write request stores the file in the root folder and raises FileReceived
	/// once the last block has arrived; a read request serves a file from the root folder. Every mode is handled as
	/// octet. Each transfer runs on its own thread and socket, whose port is the server's transfer ID.
	/// </summary>
	internal class TftpServer : IFtpServer
	{
		#region Constants

		private const int OP_RRQ = 1;
		private const int OP_WRQ = 2;
		private const int OP_DATA = 3;
		private const int OP_ACK = 4;
		private const int OP_ERROR = 5;

		private const int ERR_UNDEFINED = 0;
		private const int ERR_FILE_NOT_FOUND = 1;
		private const int ERR_ACCESS_VIOLATION = 2;
		private const int ERR_ILLEGAL_OPERATION = 4;
		private const int ERR_UNKNOWN_TID = 5;

		private const int BLOCK_SIZE = 512;
		/// <summary>
		/// Milliseconds to wait for the peer before a packet is sent again.
		/// </summary>
		private const int TIMEOUT = 3000;
		/// <summary>
		/// Number of times a packet is sent before the transfer is given up.
		/// </summary>
		private const int RETRIES = 5;

		#endregion

		private readonly string _rootFolder;
		private readonly int _defaultPort;
		private readonly object _lock = new object();
		private readonly List<UdpClient> _transfers = new List<UdpClient>();
		private UdpClient _listener;
		private IPAddress _localAddress;

		public TftpServer(string rootFolder, int port)
		{
			_rootFolder = rootFolder;
			_defaultPort = port;
		}

		public event EventHandler<FileReceivedEventArgs> FileReceived = delegate { };

		#region Public methods

		public void Start(IPAddress localAddress, int port)
		{
			Stop();

			UdpClient listener = new UdpClient(new IPEndPoint(localAddress, port > 0 ? port : _defaultPort));
			lock (_lock)
			{
				_listener = listener;
				_localAddress = localAddress;
			}

			Thread thread = new Thread(() => Listen(listener));
			thread.Name = "TFTP server";
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			lock (_lock)
			{
				if (_listener != null)
					_listener.Close();
				_listener = null;

				// Running transfers end with an exception on their closed sockets.
				foreach (UdpClient transfer in _transfers)
					transfer.Close();
				_transfers.Clear();
			}
		}

		#endregion

		#region Private methods

		private bool IsListening(UdpClient listener)
		{
			lock (_lock)
				return _listener == listener;
		}

		/// <summary>
		/// Receives requests on the server port and hands each to a transfer thread with its own socket.
		/// </summary>
		private void Listen(UdpClient listener)
		{
			while (IsListening(listener))
			{
				try
				{
					IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
					byte[] request = listener.Receive(ref remote);

					UdpClient socket;
					lock (_lock)
					{
						if (_listener != listener)
							return;
						socket = new UdpClient(new IPEndPoint(_localAddress, 0));
						_transfers.Add(socket);
					}

					Thread thread = new Thread(() => Transfer(socket, remote, request));
					thread.Name = "TFTP transfer";
					thread.IsBackground = true;
					thread.Start();
				}
				catch (SocketException)
				{
					// Stop closed the socket (the loop ends), or on Windows an earlier reply hit a closed port.
				}
				catch (ObjectDisposedException)
				{
				}
			}
		}

		/// <summary>
		/// Serves one read or write request from the transfer socket, then closes it.
		/// </summary>
		private void Transfer(UdpClient socket, IPEndPoint remote, byte[] request)
		{
			try
			{
				int opcode = GetNumber(request, 0);
				if (opcode != OP_RRQ && opcode != OP_WRQ)
				{
					SendError(socket, remote, ERR_ILLEGAL_OPERATION, "Illegal TFTP operation");
					return;
				}

				string fileName = GetFileName(request);
				if (fileName == null)
				{
					SendError(socket, remote, ERR_ACCESS_VIOLATION, "Access violation");
					return;
				}

				string path = Path.Combine(_rootFolder, fileName);
				if (opcode == OP_RRQ)
				{
					SendFile(socket, remote, path);
				}
				else if (ReceiveFile(socket, remote, path))
				{
					FileReceived(this, new FileReceivedEventArgs(new FileInfo(path)));
					Dally(socket, remote);
				}
			}
			catch (SocketException)
			{
				// Stop closed the socket or the peer is unreachable.
			}
			catch (ObjectDisposedException)
			{
			}
			catch (Exception ex)
			{
				// File errors (or a FileReceived handler's) are reported to the peer, which ends the transfer.
				try
				{
					SendError(socket, remote, ERR_UNDEFINED, ex.Message);
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				lock (_lock)
					_transfers.Remove(socket);
				socket.Close();
			}
		}

		/// <summary>
		/// Receives the blocks of a write request into path. A file left incomplete is deleted.
		/// </summary>
		/// <returns>True when the last block has arrived and been acknowledged.</returns>
		private bool ReceiveFile(UdpClient socket, IPEndPoint remote, string path)
		{
			Directory.CreateDirectory(_rootFolder);

			bool complete = false;
			FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
			try
			{
				ushort block = 0;
				while (!complete)
				{
					// Acknowledges the previous block (block 0 accepts the request) and waits for the next one.
					byte[] data = Exchange(socket, remote, CreatePacket(OP_ACK, block), OP_DATA, (ushort)(block + 1), true);
					if (data == null)
						return false;

					stream.Write(data, 4, data.Length - 4);
					block++;
					complete = data.Length - 4 < BLOCK_SIZE;
				}

				stream.Close();
				Send(socket, remote, CreatePacket(OP_ACK, block));
				return true;
			}
			finally
			{
				stream.Close();
				if (!complete)
					File.Delete(path);
			}
		}

		/// <summary>
		/// Sends path block by block for a read request; a file whose length is a multiple of 512 ends with an
		/// empty block.
		/// </summary>
		private void SendFile(UdpClient socket, IPEndPoint remote, string path)
		{
			if (!File.Exists(path))
			{
				SendError(socket, remote, ERR_FILE_NOT_FOUND, "File not found");
				return;
			}

			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				byte[] buffer = new byte[BLOCK_SIZE];
				ushort block = 0;
				int count;
				do
				{
					count = 0;
					int read;
					while (count < BLOCK_SIZE && (read = stream.Read(buffer, count, BLOCK_SIZE - count)) > 0)
						count += read;

					block++;
					// A repeated ACK is not answered, only a time-out resends the block (RFC 1350, Sorcerer's Apprentice).
					if (Exchange(socket, remote, CreatePacket(OP_DATA, block, buffer, count), OP_ACK, block, false) == null)
						return;
				}
				while (count == BLOCK_SIZE);
			}
		}

		/// <summary>
		/// After the final ACK, answers a repeated last block for one time-out, in case the ACK was lost.
		/// </summary>
		private static void Dally(UdpClient socket, IPEndPoint remote)
		{
			DateTime deadline = DateTime.UtcNow.AddMilliseconds(TIMEOUT);
			byte[] packet;
			while ((packet = Receive(socket, remote, deadline)) != null)
			{
				if (GetNumber(packet, 0) == OP_DATA)
					Send(socket, remote, CreatePacket(OP_ACK, (ushort)GetNumber(packet, 2)));
			}
		}

		/// <summary>
		/// Sends packet and waits for the reply with the expected opcode and block number, sending packet again on
		/// each time-out.
		/// </summary>
		/// <param name="repeatOnDuplicate">Whether another block from the peer (a repeat) is answered with packet again.</param>
		/// <returns>The reply, or null when the peer sent an error or did not answer.</returns>
		private static byte[] Exchange(UdpClient socket, IPEndPoint remote, byte[] packet, int opcode, ushort block, bool repeatOnDuplicate)
		{
			for (int attempt = 0; attempt < RETRIES; attempt++)
			{
				Send(socket, remote, packet);

				DateTime deadline = DateTime.UtcNow.AddMilliseconds(TIMEOUT);
				byte[] reply;
				while ((reply = Receive(socket, remote, deadline)) != null)
				{
					int replyOpcode = GetNumber(reply, 0);
					if (replyOpcode == OP_ERROR)
						return null;
					if (replyOpcode != opcode)
						continue;
					if (GetNumber(reply, 2) == block)
						return reply;
					if (repeatOnDuplicate)
						Send(socket, remote, packet);
				}
			}
			return null;
		}

		/// <summary>
		/// Waits until deadline for a packet of at least 4 bytes from remote. Packets from other ports or hosts get
		/// an "Unknown transfer ID" error.
		/// </summary>
		/// <returns>The packet, or null on time-out.</returns>
		private static byte[] Receive(UdpClient socket, IPEndPoint remote, DateTime deadline)
		{
			while (true)
			{
				int wait = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
				if (wait <= 0)
					return null;
				socket.Client.ReceiveTimeout = wait;

				IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
				byte[] packet;
				try
				{
					packet = socket.Receive(ref sender);
				}
				catch (SocketException ex)
				{
					if (ex.SocketErrorCode == SocketError.TimedOut || ex.SocketErrorCode == SocketError.WouldBlock)
						return null;
					throw;
				}

				if (!sender.Equals(remote))
					SendError(socket, sender, ERR_UNKNOWN_TID, "Unknown transfer ID");
				else if (packet.Length >= 4)
					return packet;
			}
		}

		/// <summary>
		/// Returns the requested file name without any folder part, or null if it names no file in the root folder.
		/// </summary>
		private static string GetFileName(byte[] request)
		{
			int end = Array.IndexOf(request, (byte)0, 2);
			if (end < 0)
				return null;

			string name = Encoding.ASCII.GetString(request, 2, end - 2);
			name = name.Substring(name.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
			if (name.Length == 0 || name == "." || name == ".." || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
				return null;
			return name;
		}

		/// <summary>
		/// Reads the big-endian 16-bit number at offset (opcode, block number or error code); -1 if the packet is too short.
		/// </summary>
		private static int GetNumber(byte[] packet, int offset)
		{
			if (packet.Length < offset + 2)
				return -1;
			return (packet[offset] << 8) | packet[offset + 1];
		}

		private static byte[] CreatePacket(int opcode, ushort number, byte[] payload = null, int count = 0)
		{
			byte[] packet = new byte[4 + count];
			packet[0] = (byte)(opcode >> 8);
			packet[1] = (byte)opcode;
			packet[2] = (byte)(number >> 8);
			packet[3] = (byte)number;
			if (count > 0)
				Array.Copy(payload, 0, packet, 4, count);
			return packet;
		}

		private static void SendError(UdpClient socket, IPEndPoint remote, int errorCode, string message)
		{
			byte[] text = Encoding.ASCII.GetBytes(message + "\0");
			Send(socket, remote, CreatePacket(OP_ERROR, (ushort)errorCode, text, text.Length));
		}

		private static void Send(UdpClient socket, IPEndPoint remote, byte[] packet)
		{
			socket.Send(packet, packet.Length, remote);
		}

		#endregion
	}
}
