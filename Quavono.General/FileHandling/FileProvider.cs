using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Quavono.General.FileHandling
{
	/// <summary>
	/// FileProvider class contains methods used for file read and write.
	/// </summary>
	public static class FileProvider
	{
		/// <summary>
		/// Time to Sleep (in milliseconds) so as not to burn the CPU
		/// </summary>
		private static readonly TimeSpan SLEEP_DURATION = TimeSpan.FromMilliseconds(10);

		/// <summary>
		/// Gets the FileStreamIf available - if its time out, file stream will return null
		/// </summary>
		/// <param name="file"></param>
		/// <param name="mode"></param>
		/// <param name="access"></param>
		/// <param name="share"></param>
		/// <returns></returns>
		public static FileStream GetFileStreamOrWait(FileInfo file, FileMode mode, FileAccess access, FileShare share)
		{
			return GetFileStreamOrWait(file, mode, access, share, null);
		}

		/// <summary>
		/// Gets the FileStreamIf available - if its time out, file stream will return null
		/// </summary>
		/// <param name="file"></param>
		/// <param name="mode"></param>
		/// <param name="access"></param>
		/// <param name="share"></param>
		/// <param name="timeOut"></param>
		/// <returns></returns>
		public static FileStream GetFileStreamOrWait(FileInfo file, FileMode mode, FileAccess access, FileShare share, TimeSpan? timeOut)
		{
			// Only IOException is retried, so a missing directory, a denied access or a bad path
			// still throws at once. With no time out the loop never ends while the file stays
			// locked.
			DateTime start = DateTime.Now;
			while (true)
			{
				try
				{
					return file.Open(mode, access, share);
				}
				catch (IOException e)
				{
					Debug.WriteLine(String.Format("[{0}] Tried to open {1} but failed!\n{2}", DateTime.Now, file.Name, e.Message));

					// The elapsed time is checked after a failed attempt, so a zero time out still
					// makes one attempt, and the wait can pass the limit by up to one sleep.
					if (timeOut.HasValue && (DateTime.Now - start) >= timeOut.Value)
						break;

					// A 10 ms pause between attempts gives roughly 100 tries per second, which
					// keeps the wait from spinning the CPU.
					Thread.Sleep(SLEEP_DURATION);
				}
			}
			return null;
		}

		#region -- Read Files --

		/// <summary>
		/// Opens a binary file for reading, waiting while the file is locked.
		/// </summary>
		/// <param name="file"></param>
		/// <returns>Need to manual close the BinaryReader.</returns>
		public static BinaryReader OpenBinaryFileForReadingOrWait(FileInfo file)
		{
			return OpenBinaryFileForReadingOrWait(file, null);
		}

		/// <summary>
		/// Opens a binary file for reading, waiting while the file is locked.
		/// </summary>
		/// <param name="file">Need to manual close the BinaryReader.</param>
		/// <returns>Null if the time out is reached.</returns>
		public static BinaryReader OpenBinaryFileForReadingOrWait(FileInfo file, TimeSpan? timeOut)
		{
			// The caller owns the reader and must dispose it, which also closes the stream. A null
			// return means the time out ran out first.
			var start = DateTime.Now;
			while (true)
			{
				try
				{
					// FileShare.Read lets other readers in, but it fails while another handle has
					// the file open for writing.
					return new BinaryReader(file.Open(FileMode.Open, FileAccess.Read, FileShare.Read));
				}
				catch (IOException e)
				{
					Debug.WriteLine(String.Format("[{0}] Tried to open {1} for reading, but failed!\n{2}", DateTime.Now, file.Name, e.Message));

					if (timeOut.HasValue && (DateTime.Now - start) >= timeOut.Value)
						break;

					Thread.Sleep(SLEEP_DURATION);
				}
			}
			return null;
		}

		/// <summary>
		/// Opens a text file for reading, waiting while the file is locked.
		/// </summary>
		/// <param name="file">Need to manual close the TextReader</param>
		/// <returns>Text need manual reading.</returns>
		public static TextReader OpenTextFileForReadingOrWait(FileInfo file)
		{
			return OpenTextFileForReadingOrWait(file, null);
		}

		/// <summary>
		/// Opens a text file for reading, waiting while the file is locked.
		/// </summary>
		/// <param name="file">Need to manual close the TextReader.</param>
		/// <returns>Text need manual reading.</returns>
		public static TextReader OpenTextFileForReadingOrWait(FileInfo file, TimeSpan? timeOut)
		{
			var start = DateTime.Now;
			while (true)
			{
				try
				{
					// The StreamReader uses its default encoding detection and owns the stream it
					// wraps.
					return new StreamReader(file.Open(FileMode.Open, FileAccess.Read, FileShare.Read));
				}
				catch (IOException e)
				{
					Debug.WriteLine(String.Format("[{0}] Tried to open {1} for reading, but failed!\n{2}", DateTime.Now, file.Name, e.Message));

					if (timeOut.HasValue && (DateTime.Now - start) >= timeOut.Value)
						break;

					Thread.Sleep(SLEEP_DURATION);
				}
			}
			return null;
		}

		#endregion

		#region -- Write file --

		/// <summary>
		/// Opens a file for writing binary data.
		/// </summary>
		/// <param name="file"></param>
		/// <returns>Need to manual close the BinaryWriter.</returns>
		public static BinaryWriter OpenBinaryFileForWritingOrWait(FileInfo file)
		{
			return OpenBinaryFileForWritingOrWait(file, null);
		}

		/// <summary>
		/// Opens a file for writing binary data.
		/// </summary>
		/// <param name="file">Need to manual close the BinaryWriter</param>
		/// <returns>Null if the time out is reached.</returns>
		public static BinaryWriter OpenBinaryFileForWritingOrWait(FileInfo file, TimeSpan? timeOut)
		{
			var start = DateTime.Now;
			while (true)
			{
				try
				{
					// OpenOrCreate does not truncate, so writing fewer bytes than the file already
					// holds leaves the old bytes at the end. FileShare.None keeps every other
					// handle out until this writer is closed.
					return new BinaryWriter(file.Open(FileMode.OpenOrCreate, FileAccess.Write, FileShare.None));
				}
				catch (IOException e)
				{
					Debug.WriteLine(String.Format("[{0}] Tried to open {1} for writing, but failed!\n{2}", DateTime.Now, file.Name, e.Message));

					if (timeOut.HasValue && (DateTime.Now - start) >= timeOut.Value)
						break;

					Thread.Sleep(SLEEP_DURATION);
				}
			}
			return null;
		}

		/// <summary>
		/// Creates or opens a file for writing UTF-8 encoded text.
		/// </summary>
		/// <param name="file"></param>
		/// <returns></returns>
		public static StreamWriter OpenTextFileForWritingOrWait(FileInfo file)
		{
			return OpenTextFileForWritingOrWait(file, null);
		}

		/// <summary>
		/// Creates or opens a file for writing UTF-8 encoded text.
		/// </summary>
		/// <param name="file"></param>
		/// <returns>Need to manual close the StreamWriter.</returns>
		public static StreamWriter OpenTextFileForWritingOrWait(FileInfo file, TimeSpan? timeOut)
		{
			var start = DateTime.Now;
			while (true)
			{
				try
				{
					// The file is not truncated here, so shorter text leaves old content after it.
					// FileTools.SerializeObject deletes the file first for this reason.
					return new StreamWriter(file.Open(FileMode.OpenOrCreate, FileAccess.Write, FileShare.None));
				}
				catch (IOException e)
				{
					Debug.WriteLine(String.Format("[{0}] Tried to open {1} for writing, but failed!\n{2}", DateTime.Now, file.Name, e.Message));

					if (timeOut.HasValue && (DateTime.Now - start) >= timeOut.Value)
						break;

					Thread.Sleep(SLEEP_DURATION);
				}
			}
			return null;
		}

		#endregion

		/// <summary>
		/// Moves a file to new location, if destination already excist this will be removed
		/// </summary>
		/// <param name="source"></param>
		/// <param name="destination"></param>
		/// <returns>Returns true when done; False if something went wrong</returns>
		public static bool MoveFileWhenAvailable(FileInfo source, FileInfo destination)
		{
			return MoveFileWhenAvailable(source, destination, null);
		}

		/// <summary>
		/// Moves a file to new location, if destination already excist this will be removed
		/// </summary>
		/// <param name="source"></param>
		/// <param name="destination"></param>
		/// <returns>Returns true when done; False if something went wrong</returns>
		public static bool MoveFileWhenAvailable(FileInfo source, FileInfo destination, TimeSpan? timeOut)
		{
			// The time out applies to each stage separately. The delete below runs its own time
			// out, so the whole move can take about twice the limit.
			var start = DateTime.Now;
			// The destination folder (e.g. a session folder) is created on first use.
			destination.Directory.Create();
			while (true)
			{
				try
				{
					// Any existing destination is removed first because MoveTo throws when the
					// target already exists.
					if (destination.Exists)
						if (!DeleteOrWait(destination, timeOut))
							return false;

					// If the move fails, the destination has already been deleted and is not
					// restored.
					source.MoveTo(destination.FullName);
					return true;
				}
				catch (IOException e)
				{
					Debug.WriteLine(String.Format("[{0}] Tried to move file {1} but failed, retrying!\n{2}", DateTime.Now, source.Name, e.Message));
					if (timeOut.HasValue && (DateTime.Now - start) >= timeOut.Value)
						break;

					Thread.Sleep(SLEEP_DURATION);
				}
			}
			return false;
		}

		/// <summary>
		/// Deletes the specified file if accessible
		/// </summary>
		/// <param name="file"></param>
		/// <returns>True if delete is successful</returns>
		public static bool DeleteOrWait(FileSystemInfo file)
		{
			return DeleteOrWait(file, null);
		}

		/// <summary>
		/// Deletes the specified file if accessible
		/// </summary>
		/// <param name="file"></param>
		/// <returns>True if delete is successful</returns>
		public static bool DeleteOrWait(FileSystemInfo file, TimeSpan? timeOut)
		{
			// The parameter is typed FileSystemInfo, so an empty directory can be passed here too.
			// A DirectoryInfo argument binds to the recursive overload below instead.
			var start = DateTime.Now;
			while (true)
			{
				try
				{
					file.Delete();
					return true;
				}
				catch (IOException e)
				{
					Debug.WriteLine(String.Format("[{0}] Tried to delete file {1} but failed, retrying!\n{2}", DateTime.Now, file.Name, e.Message));

					if (timeOut.HasValue && (DateTime.Now - start) >= timeOut.Value)
						break;

					Thread.Sleep(SLEEP_DURATION);
				}
			}
			return false;
		}

		/// <summary>
		/// Deletes a directory and all of its content
		/// </summary>
		/// <param name="dir"></param>
		/// <returns>True if delete is successful</returns>
		public static bool DeleteOrWait(DirectoryInfo dir)
		{
			return DeleteOrWait(dir, null);
		}

		/// <summary>
		/// Deletes a directory and all of its content
		/// </summary>
		/// <param name="dir"></param>
		/// <returns>True if delete is successful</returns>
		public static bool DeleteOrWait(DirectoryInfo dir, TimeSpan? timeOut)
		{
			var start = DateTime.Now;
			while (true)
			{
				try
				{
					// true removes every subdirectory and file. A single locked entry fails the
					// whole call and restarts it from the top.
					dir.Delete(true);
					return true;
				}
				catch (IOException e)
				{
					Debug.WriteLine(String.Format("[{0}] Tried to delete directory {1} but failed, retrying!\n [{2}] ", DateTime.Now, dir.Name, e.Message));
					if (timeOut.HasValue && (DateTime.Now - start) >= timeOut.Value)
						break;

					Thread.Sleep(SLEEP_DURATION);
				}
			}
			return false;
		}
	}
}
