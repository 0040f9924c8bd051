/*
 * Event data carrying the exception that ended an asynchronous process's work.
 */
using System;

namespace PriviNex.WinformExtensions.Threading.AsyncProcess
{
	public class ExceptionEventArgs : EventArgs
	{
		private readonly Exception _exception;

		public ExceptionEventArgs(Exception exception)
		{
			_exception = exception;
		}

		public Exception Exception
		{
			get { return _exception;}
		}
	}
}
