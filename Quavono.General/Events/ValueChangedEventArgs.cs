using System;

namespace Quavono.General.Events
{
	/// <summary>
	/// A new EventArgs containing the NewValue and the OldValue is required when raise the event value chanched event.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class ValueChangedEventArgs <T> : EventArgs
	{
		private T newValue;
		private T oldValue;

		/// <summary>
		/// The default constructor
		/// </summary>
		/// <param name="newValue"></param>
		/// <param name="oldValue"></param>
		public ValueChangedEventArgs (T newValue, T oldValue)
		{
			// The values are stored as passed. For reference types both properties refer to the
			// same objects the caller holds, not copies.
			NewValue = newValue;
			OldValue = oldValue;
		}

		/// <summary>
		/// The  new value
		/// </summary>
		public T NewValue
		{
			get { return newValue; }
			private set { newValue = value; }
		}

		/// <summary>
		/// The old value
		/// </summary>
		public T OldValue
		{
			get { return oldValue; }
			private set { oldValue = value; }
		}
	}
}
