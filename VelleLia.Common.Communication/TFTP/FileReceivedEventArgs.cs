using System;
using System.IO;

namespace VelleLia.Common.Communication.TFTP
{
	/// <summary>
	/// Carries a file that the TFTP server has received completely.
	/// </summary>
	public class FileReceivedEventArgs : EventArgs
	{
		public FileReceivedEventArgs(FileInfo file)
		{
			File = file;
		}

		FileInfo _file;
		/// <summary>
		/// The received file, stored in the server's root folder.
		/// </summary>
		public FileInfo File
		{
			get { return _file; }
			private set { _file = value; }
		}
	}
}
