/*
 * Links a host's session keys to wrapped session controls, so a pending switch asks the outgoing
 * control to confirm closing and a completed switch initializes the incoming one. Controls are
 * registered with AddPage. Initialize(host) subscribes to the host's changing and changed events
 * and initializes the control for the current key at once, so a page added after that call is not
 * initialized until a later key change. The previous key's control can veto a switch through the
 * event's Cancel flag. Keys with no registered control are skipped in both directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PriviNex.WinformExtensions
{
	public class SessionControlBinder<KeyType> : Component
	{
		private IMultiSessionControlHost<KeyType> _host;

		/// <summary>
		/// Map's the control objects to the host keys so that the session controllers can be initialized by the SessionControlBinder
		/// </summary>
		private readonly Dictionary<KeyType, SessionControlWrapper> _pageHostMap = new Dictionary<KeyType, SessionControlWrapper>();
		private System.ComponentModel.IContainer components = null;
		
		public SessionControlBinder()
		{
			InitializeComponent();
		}

		public SessionControlBinder(IContainer container)
		{
			container.Add(this);
			InitializeComponent();
		}

		/// <summary>
		/// Get the session control for a particular key.
		/// </summary>
		public SessionControlWrapper this[KeyType key]
		{
			get
			{
				// An unregistered key yields null rather than an exception.
				return _pageHostMap.ContainsKey(key) ? _pageHostMap[key] : null;
			}
		}

		public void AddPage(KeyType page, SessionControlWrapper sessionControl)
		{
			// Dictionary.Add throws on a duplicate key, so each key maps to one wrapper.
			_pageHostMap.Add(page, sessionControl);
		}

		public void Clear()
		{
			_pageHostMap.Clear();
		}

		public void Initialize(IMultiSessionControlHost<KeyType> host)
		{
			_host = host;
			_host.OnSessionControlKeyChanging += SessionControlKeyChanging;
			_host.OnSessionControlKeyChanged += SessionControlKeyChanged;
			InitializeSelectedPage();
		}

		private void SessionControlKeyChanging(object sender, SessionControlKeyChangingEventArgs<KeyType> e)
		{
			if (_pageHostMap.ContainsKey(e.PreviousKey))
				e.Cancel = !_pageHostMap[e.PreviousKey].SessionControl.ConfirmUserClose();
		}
		private void SessionControlKeyChanged(object sender, EventArgs e)
		{
			InitializeSelectedPage();
		}

		private void InitializeSelectedPage()
		{
			// ContainsKey throws on a null key, so the null check has to come first.
			if (_host.ActiveSessionControlKey != null && _pageHostMap.ContainsKey(_host.ActiveSessionControlKey))
				_pageHostMap[_host.ActiveSessionControlKey].Initialize();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
