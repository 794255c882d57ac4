/*
 * Custom exception type that offers the four usual Exception constructors and passes each one
 * through to the base class.
 */
using System;
using System.Runtime.Serialization;

namespace VelleLia.Common.Communication.Exceptions
{
	[Serializable]
	public class AlreadyListeningException : Exception
	{
		public AlreadyListeningException()
		{
		}

		public AlreadyListeningException(string message) : base(message)
		{
		}

		public AlreadyListeningException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// This serialization constructor rebuilds the base Exception state, so the Serializable
		/// type can be deserialized.
		/// </summary>
		public AlreadyListeningException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
