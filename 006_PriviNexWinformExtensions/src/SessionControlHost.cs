/*
 * Wraps an ISessionControl, forwarding close confirmation unchanged. Initialize is guarded so the
 * wrapped control initializes only once, or on every call when reInitialize is set.
 */
using System.Windows.Forms;

namespace PriviNex.WinformExtensions
{
    public class SessionControlHost : ISessionControl
    {
        private readonly object _initLock = new object();
        private readonly bool _reInitialize;
        private readonly ISessionControl _sessionControl;
        private bool _initialized;

        public SessionControlHost(ISessionControl sessionControl, bool reInitialize)
        {
            _sessionControl = sessionControl;
            _reInitialize = reInitialize;
        }

        #region ISessionControl Members

        public Control SessionControl
        {
            // The cast throws InvalidCastException if the wrapped object is not a Control.
            get { return (Control)_sessionControl; }
        }

        public void Initialize()
        {
            lock (_initLock)
            {
                // The condition reduces to !_initialized || _reInitialize. With reInitialize
                // false, only the first successful call initializes. If Initialize throws, the
                // flag stays false and the next call retries.
                if (!_initialized || _reInitialize && _initialized)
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
        #endregion

    }
}
