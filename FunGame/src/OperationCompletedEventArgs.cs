using System;

namespace FunGame
{
	/// <summary>
	/// Used to provide an argument to a OperationCompleted event.
	/// </summary>
	class OperationCompletedEventArgs : EventArgs
	{
		/// <summary>
		/// Holds the async handle so a listener can end the operation it belongs to.
		/// </summary>
		public IAsyncResult AsyncResult { get; set; }

		/// <summary>
		/// Constructor.
		/// </summary>
		public OperationCompletedEventArgs(IAsyncResult asyncResult)
		{
			this.AsyncResult = asyncResult;
		}
	}
}
