using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Threading;
using System.Net.NetworkInformation;

namespace VelleLia.Common.Communication.Accessories
{
	/// <summary>
	/// Helper methods for the Communication tasks.
	/// </summary>
	public static class CommunicationHelper
	{
		#region Local IP

		/// <summary>
		/// Finds the local IP address.
		/// </summary>
		/// <returns>The local matching IP</returns>
		public static IPAddress GetLocalIP()
		{
			// Polls every 250 ms until a non-loopback IPv4 address exists. Only a thread interrupt
			// ends the wait, and it then returns null.
			while (true)
			{
				try
				{
					IPAddress[] ips = Dns.GetHostAddresses(Dns.GetHostName());
					foreach (IPAddress ip in ips)
						if (ip.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ip))
							return ip;

					Thread.Sleep(250);
				}
				catch(ThreadInterruptedException)
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Finds a local IP whose subnet matches the given filter parameter.
		/// </summary>
		/// <param name="filterIP">The IP-string to match.</param>
		/// <returns>The local matching IP</returns>
		public static IPAddress GetLocalMatchingIP(string filterIP)
		{
			// A null or empty filter falls back to the first non-loopback IPv4 address, waiting if
			// there is none.
			if (filterIP == null || filterIP == "")
				return CommunicationHelper.GetLocalIP();
			else
				return GetLocalMatchingIP(IPAddress.Parse(filterIP));
		}

		/// <summary>
		/// Finds a local IP whose subnet matches the given filter parameter.
		/// </summary>
		/// <param name="filterAddress">The IPAddress to match.</param>
		/// <returns>The local matching IP</returns>
		public static IPAddress GetLocalMatchingIP(IPAddress filterAddress)
		{
			return GetClosestMatchingIP(Dns.GetHostAddresses(Dns.GetHostName()),filterAddress);
		}

		public static IPAddress GetClosestMatchingIP(ICollection<IPAddress> ipCollection, IPAddress address)
		{
			// Returns IPAddress.Any if the collection holds no non-loopback IPv4 address.
			IPAddress returnAddress = IPAddress.Any;
			int maxMatch = 0;
			byte[] filterBytes = address.GetAddressBytes();
			int matchBytes = 0;
			foreach(IPAddress ip in ipCollection)
			{
				if (IPAddress.IsLoopback(ip) || ip.AddressFamily != AddressFamily.InterNetwork)
					continue;

				// Defaults to the first candidate, so a result exists even when no byte matches.
				if (returnAddress == IPAddress.Any) // If returnAddress has not yet been set
					returnAddress = ip;

				byte[] ipBytes = ip.GetAddressBytes();

				for (int byteIndex = 0; byteIndex < 4; byteIndex++)
				{
					if (filterBytes[byteIndex] == ipBytes[byteIndex])
					{
						matchBytes++;
						// Three matching leading bytes end the search at once. Only the last byte
						// would remain.
						if (matchBytes == 3) // It's not possible to get a better match
						{
							return ip;
						}
					}
					else
					{
						// A tie keeps the earlier address because the comparison is strict.
						if (matchBytes > maxMatch)
						{
							maxMatch = matchBytes;
							returnAddress = ip;
							matchBytes = 0;
						}
						else
							matchBytes = 0;
						break;
					}
				}
			}
			return returnAddress;
		}
		#endregion
		private static Thread _thread;

		private static Dispatcher _uiThreadDispatcher = null;

		/// <summary>
		/// Captures the caller's dispatcher once, so the callback runs on that thread. Each call
		/// replaces the shared thread, so only the latest request is stoppable.
		/// </summary>
		public static void GetLocalIPAsync(Action<IPAddress> callback)
		{
			if (_uiThreadDispatcher == null)
				_uiThreadDispatcher = Dispatcher.FromThread(Thread.CurrentThread);
				
			_thread = new Thread(() => Execute(callback));
			_thread.Priority = ThreadPriority.BelowNormal;
			_thread.Start();
		}

		/// <summary>
		/// Interrupting breaks GetLocalIP's sleep, and the callback then receives null. Calling
		/// this before GetLocalIPAsync has run throws, because _thread is null.
		/// </summary>
		public static void Stop()
		{
			_thread.Interrupt();
		}

		private static void Execute(Action<IPAddress> callback)
		{
			IPAddress currentAddress = CommunicationHelper.GetLocalIP();

			// Dispatcher.Invoke blocks this worker until the callback finishes on the dispatcher
			// thread.
			if (_uiThreadDispatcher != null)
				_uiThreadDispatcher.Invoke(callback, currentAddress);
			else
				callback(currentAddress);
		}

		#region CollectionUpdate

		/// <summary>
		/// Removes/Adds IPs from the collection to match those of the host.
		/// </summary>
		/// <param name="ipCollection">The collection of IPs to refresh</param>
		public static void RefreshIPCollection(ICollection<IPAddress> ipCollection)
		{
			IPAddress[] ips = Dns.GetHostAddresses(Dns.GetHostName()); // Find local IPs
			
			foreach(IPAddress ip in ips)
			{
				if (ip.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ip))
					if (ipCollection.Count(existingIP => existingIP.Equals(ip)) == 0) // Is ip not found in existing options
						ipCollection.Add(ip);
			}

			// The index advances only when nothing was removed, so the element shifted into slot i
			// is checked too.
			for (int i = 0; i < ipCollection.Count; )
				if (ips.Count(ip => ip.Equals(ipCollection.ElementAt<IPAddress>(i))) == 0) // Is ip no longer found in existing options
					ipCollection.Remove(ipCollection.ElementAt<IPAddress>(i)); // Remove it
				else
					i++;
		}

		#endregion

		/// <summary>
		/// Returns IPAddress.Any when no interface owns ip.
		/// </summary>
		public static IPAddress GetLocalSubnetMask(IPAddress ip)
		{
			foreach(NetworkInterface netInterface in NetworkInterface.GetAllNetworkInterfaces())
			{
				foreach(UnicastIPAddressInformation ipInfo in netInterface.GetIPProperties().UnicastAddresses)
				{
					if (ipInfo.Address.Equals(ip))
						return ipInfo.IPv4Mask;
				}
			}

			return IPAddress.Any;
		}

		public static bool AreInSameSubnet(IPAddress ip1, IPAddress ip2, IPAddress subnetMask)
		{
			byte[] address = new byte[4];
			byte[] network = new byte[4];
			byte[] ip1Bytes = ip1.GetAddressBytes();
			byte[] ip2Bytes = ip2.GetAddressBytes();
			byte[] subnetBytes = subnetMask.GetAddressBytes();
			
			for(int i = 0; i < 4; i++)
				address[i] = (byte)(ip1Bytes[i] & subnetBytes[i]);
			
			for(int i = 0; i < 4; i++)
				network[i] = (byte)(ip2Bytes[i] & subnetBytes[i]);
			
			for(int i = 0; i < 4; i++)
				if (address[i] != network[i])
					return false;
			
			return true;
		}

		public static bool AreInSameSubnet(string ip1, string ip2, string subnetMask = "255.255.0.0")
		{
			return AreInSameSubnet(IPAddress.Parse(ip1), IPAddress.Parse(ip2),IPAddress.Parse(subnetMask));
		}
	}
}
