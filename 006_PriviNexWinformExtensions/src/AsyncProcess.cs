/*
 * Runs a subclass's DoWork on a thread-pool thread and raises its events on the synchronization
 * context of the thread that called Start. Start creates an AsyncOperation, which captures that
 * context. It then queues DoWorkWrapper, which posts Started, runs DoWork and posts any exception
 * it throws. WorkComplete posts Complete. Every cross-thread hand-off goes through _asyncOp, and
 * _runLock with _running keeps one run at a time.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace PriviNex.WinformExtensions
{
    public abstract class AsynchronousProcess : Component
    {
        /// <summary>
        /// Parameterless delegate used only so DoWorkWrapper can be queued with BeginInvoke, with
        /// WorkComplete as its completion callback.
        /// </summary>
        private delegate void WorkerEventHandler();

        #region Start/Complete Events

        private EventHandler _onStarted;
        public event EventHandler OnStarted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _onStarted = (EventHandler)Delegate.Combine(_onStarted, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _onStarted = (EventHandler)Delegate.Remove(_onStarted, value); }
        }

        /// <summary>
        /// Built once in the constructor and passed to AsyncOperation.Post, which invokes the
        /// wrapped raiser on the captured context.
        /// </summary>
        private readonly SendOrPostCallback _onStartedDelegate;
        private void Started(object eventArgs)
        {
            if (_onStarted != null) _onStarted(this, EventArgs.Empty);
        }

        private EventHandler _onComplete;
        public event EventHandler OnComplete
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _onComplete = (EventHandler)Delegate.Combine(_onComplete, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _onComplete = (EventHandler)Delegate.Remove(_onComplete, value); }
        }

        private readonly SendOrPostCallback _onCompleteDelegate;
        private void Complete(object eventArgs)
        {
            if (_onComplete != null) _onComplete(this, EventArgs.Empty);
        }

        #endregion

        #region ReportProgress Event

        private EventHandler<ProgressReportEventArgs> _onProgressReport;

        public event EventHandler<ProgressReportEventArgs> OnProgressReport
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _onProgressReport = (EventHandler<ProgressReportEventArgs>)Delegate.Combine(_onProgressReport, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _onProgressReport = (EventHandler<ProgressReportEventArgs>)Delegate.Remove(_onProgressReport, value); }
        }

        private readonly SendOrPostCallback _onProgressReportDelegate;

        /// <summary>
        /// Runs on the captured context. SendOrPostCallback carries only an object, so the args are
        /// cast back here.
        /// </summary>
        private void ReportProgress(object eventArgs)
        {
            if (_onProgressReport != null) 
                _onProgressReport(this, (ProgressReportEventArgs)eventArgs);
        }

        #endregion

        #region ReportProgress Method

        /// <summary>
        /// Called from DoWork on the worker thread. A call with ProgressReportEventArgs binds to
        /// this overload rather than the private object one, and only posts. It needs the _asyncOp
        /// created by the current Start.
        /// </summary>
        protected void ReportProgress(ProgressReportEventArgs eventArgs)
        {
            _asyncOp.Post(_onProgressReportDelegate, eventArgs);
        }

        #endregion

        #region OnTerminalException Event
        
        private EventHandler<ExceptionEventArgs> _onTerminalException;

        public event EventHandler<ExceptionEventArgs> OnTerminalException
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _onTerminalException = (EventHandler<ExceptionEventArgs>)Delegate.Combine(_onTerminalException, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _onTerminalException = (EventHandler<ExceptionEventArgs>)Delegate.Remove(_onTerminalException, value); }
        }
    
        private readonly SendOrPostCallback _onTerminalExceptionDelegate;

        private void TerminalException(object eventArgs)
        {
            if (_onTerminalException != null) 
                _onTerminalException(this, (ExceptionEventArgs)eventArgs);
        }

        #endregion

        private readonly object _runLock = new object();
        private readonly ProgressReportType _progressReportType;
        /// <summary>
        /// Replaced on every Start and used by all posts of that run.
        /// </summary>
        private AsyncOperation _asyncOp;
        /// <summary>
        /// Read and written under _runLock in Start and WorkComplete.
        /// </summary>
        private bool _running;

        protected AsynchronousProcess(ProgressReportType progressReportType)
        {
            _progressReportType = progressReportType;
            _onCompleteDelegate = new SendOrPostCallback(Complete);
            _onStartedDelegate = new SendOrPostCallback(Started);
            _onProgressReportDelegate = new SendOrPostCallback(ReportProgress);
            _onTerminalExceptionDelegate = new SendOrPostCallback(TerminalException);
        }

        public ProgressReportType ProgressReportType
        {
            get { return _progressReportType; }
        }

        public void Start()
        {
            lock (_runLock)
            {
                if (_running)
                    throw new Exception("Process currently running; can not run mutiple instances of this process");

                _running = true;

                // CreateOperation captures SynchronizationContext.Current of the caller. Started
                // from a WinForms UI thread, every event handler therefore runs on that UI thread.
                // _runLock is only the operation's user state here.
                _asyncOp = AsyncOperationManager.CreateOperation(_runLock);
                // DoWorkWrapper runs on a thread-pool thread and WorkComplete runs after it
                // returns. Start itself returns at once and releases the lock.
                new WorkerEventHandler(DoWorkWrapper).BeginInvoke(WorkComplete, null);
            }
        }

        /// <summary>
        /// Indicates whether or not this process is currently running.
        /// </summary>
        public bool Running
        {
            get { return _running; }
            set { _running = value; }
        }

        /// <summary>
        /// Runs after DoWork ends, failed or not, so OnComplete is raised even after
        /// OnTerminalException. PostOperationCompleted ends the operation, and nothing can be
        /// posted on it afterwards. Running stays true until then, and a Start, even from an
        /// event handler, waits on the run lock until this run has ended.
        /// </summary>
        private void WorkComplete(IAsyncResult result)
        {
            lock (_runLock)
            {
                _asyncOp.PostOperationCompleted(_onCompleteDelegate, null);
                _running = false;
            }
        }

        /// <summary>
        /// Started is posted before DoWork begins, ahead of any progress reports. Catching here
        /// lets the worker end normally, so WorkComplete still follows a failure.
        /// </summary>
        protected void DoWorkWrapper()
        {
            try
            {
                _asyncOp.Post(_onStartedDelegate, null);
                DoWork();
            }
            catch (Exception e)
            {
                // The exception is not rethrown. It reaches callers only as OnTerminalException
                // args.
                _asyncOp.Post(_onTerminalExceptionDelegate, new ExceptionEventArgs(e));
            }
        }

        /// <summary>
        /// Runs off the UI thread, so it should not touch controls directly and should report
        /// through ReportProgress. Any exception it throws becomes OnTerminalException.
        /// </summary>
        protected abstract void DoWork();
    }

    public class ProgressReportEventArgs : EventArgs
    {
        /// <summary>
        /// A text-only report carries Percentage 0.
        /// </summary>
        public ProgressReportEventArgs(string text)
            : this(text, 0)
        { }

        /// <summary>
        /// A percentage-only report carries an empty Text.
        /// </summary>
        public ProgressReportEventArgs(int percentage)
            : this(string.Empty, percentage)
        { }
        private readonly string _text = string.Empty;

        /// <summary>
        /// Every constructor ends here, so _text's initializer is always overwritten, and a null
        /// text stays null.
        /// </summary>
        public ProgressReportEventArgs(string text, int percentage)
        {
            _text = text;
            _percentage = percentage;
        }

        public string Text
        {
            get { return _text; }
        }
        private readonly int _percentage;

        public int Percentage
        {
            get { return _percentage; }
        }
    }

    public class ExceptionEventArgs : EventArgs
    {
        private readonly Exception _exception;

        /// <summary>
        /// Holds the exception that DoWorkWrapper caught from DoWork.
        /// </summary>
        public ExceptionEventArgs(Exception exception)
        {
            _exception = exception;
        }

        public Exception Exception
        {
            get { return _exception; }
        }
    }
}
