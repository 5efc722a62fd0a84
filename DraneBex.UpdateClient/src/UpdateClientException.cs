using System;

namespace DraneBex.UpdateClient
{
	/// <summary>
	/// Raised when an update-client record cannot be read or written; the original error is kept
	/// as the inner exception.
	/// </summary>
	public class UpdateClientException : ApplicationException
	{
		public UpdateClientException(string Message, Exception InnerException) : base(Message, InnerException)
		{
		}
	}
}
