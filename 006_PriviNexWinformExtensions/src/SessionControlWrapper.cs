/*
 * Wraps a session control so its Initialize runs on the first call, and on later calls only when
 * reInitialize was set. The lock makes the check-and-set atomic across threads. ConfirmUserClose
 * is passed straight through.
 */
namespace PriviNex.WinformExtensions
{
	public class SessionControlWrapper : ISessionControl
	{
		private readonly bool _reInitialize;
		private readonly ISessionControl _sessionControl;

		private bool _initialized;
		private readonly object _initLock = new object();

		public SessionControlWrapper(ISessionControl sessionControl, bool reInitialize)
		{
			_sessionControl = sessionControl;
			_reInitialize = reInitialize;
		}

		public ISessionControl SessionControl
		{
			get { return _sessionControl; }
		}

		public void Initialize()
		{
			lock(_initLock)
			{
				if ((_initialized && _reInitialize) || _initialized == false)
				{
					_sessionControl.Initialize();
					_initialized = true;
				}
			}
		}

		public bool ConfirmUserClose()
		{
			return _sessionControl.ConfirmUserClose();
		}
	}
}
