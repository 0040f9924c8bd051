/*
 * Host contract that exposes the active session key and raises a cancellable changing event and a
 * changed event.
 */
using System;

namespace PriviNex.WinformExtensions 
{
	public interface IMultiSessionControlHost<KeyType>
	{
		KeyType ActiveSessionControlKey { get; }
		event EventHandler<SessionControlKeyChangingEventArgs<KeyType>> OnSessionControlKeyChanging;
		event EventHandler OnSessionControlKeyChanged;
	}
}
