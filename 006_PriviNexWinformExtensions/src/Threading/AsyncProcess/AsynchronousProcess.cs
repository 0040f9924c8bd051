using System;
using System.ComponentModel;
using System.Threading;

namespace PriviNex.WinformExtensions.Threading.AsyncProcess
{
	/// <summary>
	/// Base component that runs work on a background thread and reports its start, progress,
	/// completion, abort and failure on the thread that started it.
	/// </summary>
	public class AsynchronousProcess : Component
	{
		#region Events
		private readonly SendOrPostCallback _onStartedDelegate;
		private event EventHandler _onStarted;
		public event EventHandler OnStarted { add { _onStarted += value; } remove { _onStarted -= value;  }}
		private void Started(object eventArgs)
		{
			if (_onStarted != null) _onStarted(this, EventArgs.Empty);
		}

		private readonly SendOrPostCallback _onCompleteDelegate;
		private event EventHandler _onComplete;
		public event EventHandler OnComplete { add { _onComplete += value; } remove { _onComplete -= value;  }}
		private void Complete(object eventArgs)
		{
			if (_onComplete != null) _onComplete(this, EventArgs.Empty);
		}

		private readonly SendOrPostCallback _onAbortDelegate;
		private event EventHandler _onAbort;
		public event EventHandler OnAbort { add { _onAbort += value; } remove { _onAbort -= value;  }}
		private void Abort(object eventArgs)
		{
			if (_onAbort != null) _onAbort(this, EventArgs.Empty);
		}

		private readonly SendOrPostCallback _onProgressReportDelegate;
		private event System.EventHandler<ProgressReportEventArgs> _onProgressReport;
		public event System.EventHandler<ProgressReportEventArgs> OnProgressReport { add { _onProgressReport += value; } remove { _onProgressReport -= value;  }}
		private void ReportProgress(object eventArgs)
		{
			if (_onProgressReport != null) _onProgressReport(this, (ProgressReportEventArgs)eventArgs);
		}

		protected virtual void ReportProgress(ProgressReportEventArgs eventArgs)
		{
			// Posted asynchronously, so handlers may run after the worker has moved on.
			_asyncOp.Post(_onProgressReportDelegate, eventArgs);
		}


		private readonly SendOrPostCallback _onTerminalExceptionDelegate;
		private event System.EventHandler<ExceptionEventArgs> _onTerminalException;
		public event System.EventHandler<ExceptionEventArgs> OnTerminalException { add { _onTerminalException += value; } remove { _onTerminalException -= value;  }}
		private void TerminalException(object eventArgs)
		{
			if (_onTerminalException != null) _onTerminalException(this, (ExceptionEventArgs)eventArgs);
		}
		#endregion

		#region Fields
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private bool _aborted;
		private readonly object _abortLock = new object();
		private bool _abortRequested;
		private AsyncOperation _asyncOp;
		private readonly ProgressReportType _progressReportType = ProgressReportType.None;
		private readonly object _runLock = new object();
		private bool _running;
		#endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		protected AsynchronousProcess(ProgressReportType progressReportType, string title)
		{
			Title = title;
			_progressReportType = progressReportType;
			_onCompleteDelegate = Complete;
			_onStartedDelegate = Started;
			_onProgressReportDelegate = ReportProgress;
			_onTerminalExceptionDelegate = TerminalException;
			_onAbortDelegate = Abort;
		}

		protected AsynchronousProcess()
		{
			_onCompleteDelegate = Complete;
			_onStartedDelegate = Started;
			_onProgressReportDelegate = ReportProgress;
			_onTerminalExceptionDelegate = TerminalException;
			_onAbortDelegate = Abort;
			
			InitializeComponent();
		}

		protected AsynchronousProcess(IContainer container)
		{
			_onCompleteDelegate = Complete;
			_onStartedDelegate = Started;
			_onProgressReportDelegate = ReportProgress;
			_onTerminalExceptionDelegate = TerminalException;
			_onAbortDelegate = Abort;
			container.Add(this);
			InitializeComponent();
		}

		public string Title
		{
			get; private set;
		}

		public ProgressReportType ProgressReportType
		{
			get { return _progressReportType; }
		}

		public bool Running
		{
			get { return _running; }
			set { _running = value; }
		}

		public void RequestAbort()
		{
			_abortRequested = true;
		}

		/// <summary>
		/// Checks to see if an abort has been called on the process
		/// </summary>
		/// <returns>
		/// true if <see cref="_abortRequested"/> is true; otherwise false.
		/// </returns>
		public bool CheckAbortRequest()
		{
			// Shares the abort lock with WorkComplete so the completion post and the abort post
			// cannot both run for one start.
			lock( _abortLock )
			{
				if( _abortRequested && !_aborted )
				{
					// Posts the abort event, then ends the operation and marks it aborted so
					// WorkComplete skips the completion event.
					CleanUp();
					_asyncOp.Post(_onAbortDelegate, null);
					_asyncOp.OperationCompleted();
					_aborted = true;
				}
				// DoWork should poll this and return when it is true; the flag stays set until the
				// next Start, so every later check in this run also reports an abort, and only the
				// first one posts it.
				return _abortRequested;
			}
		}

		protected virtual void CleanUp()
		{
			
		}

		/// <summary>
		/// Begins the asynchronous operation.
		/// </summary>
		public virtual void Start()
		{
			lock (_runLock)
			{
				// Only one run per instance at a time; Start throws while Running is true.
				if (_running) throw new System.Exception("Process currently running; can not run mutiple instances of this process");
				_running = true;
				_abortRequested = _aborted = false;
				// Captures the caller's synchronization context so every event is posted back to
				// the starting thread.
				_asyncOp = AsyncOperationManager.CreateOperation(_runLock);
				// Runs the worker on a thread-pool thread through the delegate's asynchronous
				// invoke; WorkComplete is its callback.
				new WorkerEventHandler(DoWorkWrapper).BeginInvoke(WorkComplete, null);
			}
		}

		private void WorkComplete(IAsyncResult result)
		{
			// Holds the run lock too, so a Start, even from an OnComplete handler, waits until
			// this run has ended.
			lock( _runLock )
			lock( _abortLock )
			{
				CleanUp();
				
				// After an abort the operation is already completed, so posting completion again
				// is skipped.
				if (!_aborted)
					_asyncOp.PostOperationCompleted(_onCompleteDelegate, null);

				_running = false;
			}
		}

		private void DoWorkWrapper()
		{
			try
			{
				_asyncOp.Post(_onStartedDelegate, null);
				DoWork();
			}
			catch( System.Exception exception )
			{
				// A failure is reported as a terminal exception; WorkComplete still runs
				// afterwards, so OnComplete is still posted. After an abort the operation is
				// completed, and nothing more is posted.
				if (!_aborted)
					_asyncOp.Post(_onTerminalExceptionDelegate, new ExceptionEventArgs(exception));
			}
		}

		protected virtual void DoWork()
		{
		}

		private delegate void WorkerEventHandler();
	}
}
