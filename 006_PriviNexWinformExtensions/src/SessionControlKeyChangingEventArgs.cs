using System.ComponentModel;

namespace PriviNex.WinformExtensions 
{
	/// <summary>
	/// Event argument object for the OnSessionControlKeyChanging events
	/// </summary>
	public class SessionControlKeyChangingEventArgs<KeyType> : CancelEventArgs
	{
		/// <summary>
		/// Carries the key being left, so handlers can ask that page whether it may close.
		/// </summary>
		public SessionControlKeyChangingEventArgs(KeyType previousKey)
		{
			PreviousKey = previousKey;
		}

		public KeyType PreviousKey { get; private set; }
	}
}
