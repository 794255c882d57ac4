/*
 * Contract for errors that ErrorState shows and removes once acknowledged.
 */
using System;

namespace VelleLia.Common.ErrorHandling
{
	public interface IError
	{
		string Caption { get; }
		string Description {get; }
		bool IsAcknowledged {get;}

		void Acknowledge();

		event EventHandler Acknowledged;
	}
}
