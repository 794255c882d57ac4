namespace VelleLia.Common.Communication.TFTP
{
	/// <summary>
	/// Creates the file transfer server.
	/// </summary>
	public static class FtpServerFactory
	{
		/// <summary>
		/// Creates a TFTP server that stores and serves files in rootFolder. Nothing is bound until Start.
		/// </summary>
		/// <param name="rootFolder">Folder that written files are stored in and read files are served from.</param>
		/// <param name="port">Port used when Start is given no port (0).</param>
		public static IFtpServer CreateServer(string rootFolder, int port)
		{
			return new TftpServer(rootFolder, port);
		}
	}
}
