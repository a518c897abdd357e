/*
 * Shared types for reporting an operation's outcome and for objects that can be disposed.
 */
namespace RenvaTra.InCommon
{
	public delegate void OperationResultHandler(OperationResultMessage message);

	public class OperationResultMessage
	{
		public bool success;

		public string message;

		public object source;
	}

	public interface IDisposableObject
	{
		bool isDisposed { get; }

		void Dispose();
	}
}
