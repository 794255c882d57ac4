using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Quavono.General.FileHandling;

namespace Quavono.General.FileHandling
{
	/// <summary>
	/// FileTools class contains methods used to serialize objects to and from XML files.
	/// </summary>
	public static class FileTools
	{

		/// <summary>
		/// Deserializes an object from disk
		/// </summary>
		/// <param name="file"></param>
		/// <typeparam name="T"></typeparam>
		public static T DeserializeFile<T>(FileInfo file)
		{
			// A one second limit: if the file stays locked, default(T) is returned, just as it is
			// for a file that cannot be parsed.
			using (var fs = FileProvider.GetFileStreamOrWait(file, FileMode.Open, FileAccess.Read, FileShare.Read, TimeSpan.FromSeconds(1)))
			{
				if (fs == null)
					return default(T);
				try
				{
					var serializer = new XmlSerializer(typeof(T));
					// Bad or malformed XML comes back as an InvalidOperationException whose inner
					// exception says what went wrong, so that message is logged when it is
					// present.
					return (T)serializer.Deserialize(fs);
				}
				catch (InvalidOperationException error)
				{
					if (error.InnerException is XmlException)
						Debug.WriteLine(String.Format("[{0}] Failed to deserialize file {1}\n{2}", DateTime.Now, file.Name, error.InnerException.Message));
					else
						Debug.WriteLine(String.Format("[{0}] Failed to deserialize file {1}\n{2}", DateTime.Now, file.Name, error.Message));

					// Callers cannot tell a locked file, a failed parse and a stored default value
					// apart.
					return default(T);
				}
			}
		}

		/// <summary>
		/// Deserializes an object from disk
		/// </summary>
		/// <param name="path"></param>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public static T DeserializeFile<T>(string path)
		{
			return DeserializeFile<T>(new FileInfo(path));
		}

		/// <summary>
		/// Serializes an object to disk
		/// </summary>
		/// <param name="objectToSerialize"></param>
		/// <param name="file"></param>
		/// <typeparam name="T"></typeparam>
		public static void SerializeObject<T>(FileInfo file, T objectToSerialize)
		{
			// The serializer is built before the old file is deleted, so a type that cannot be
			// serialized throws and leaves the existing file as it was.
			var serializer = new XmlSerializer(typeof(T));

			// The old file is deleted because OpenOrCreate does not truncate. If this delete
			// fails, the open below most likely fails as well and nothing is written.
			if (file.Exists)
				FileProvider.DeleteOrWait(file, TimeSpan.FromSeconds(1));

			// If the file stays locked for more than a second, the object is dropped with no
			// error, so a caller that needs to know should check the file afterwards.
			using (var fs = FileProvider.GetFileStreamOrWait(file, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None, TimeSpan.FromSeconds(1)))
			{
				if (fs != null)
					serializer.Serialize(fs, objectToSerialize);
			}
		}

		/// <summary>
		/// Serializes an object to disk
		/// </summary>
		/// <param name="objectToSerialize"></param>
		/// <param name="path"></param>
		/// <typeparam name="T"></typeparam>
		public static void SerializeObject<T>(string path, T objectToSerialize)
		{
			SerializeObject<T>(new FileInfo(path), objectToSerialize);
		}
	}
}
