using System.Collections.Generic;
using VelleLia.Common.Communication.Interfaces;

namespace VelleLia.Common.Communication
{
	/// <summary>
	/// An entry in the code table.
	/// </summary>
	public class TableEntry
	{
		/// <summary>
		/// Starts with an empty list so SignalValues is never null for this constructor.
		/// </summary>
		public TableEntry()
		{
			SignalValues = new List<ISignal>();
		}

		/// <summary>
		/// Keeps the caller's list itself, not a copy, so later changes to it are visible here.
		/// </summary>
		public TableEntry(List<ISignal> signalValues)
		{
			SignalValues = signalValues;
		}
		/// <summary>
		/// The list of ISignal at that code.
		/// </summary>
		List<ISignal> _signalValues;
		/// <summary>
		/// The list of ISignal at that code.
		/// </summary>
		public List<ISignal> SignalValues
		{
			get { return _signalValues; }
			private set { _signalValues = value; }
		}
	}
}
