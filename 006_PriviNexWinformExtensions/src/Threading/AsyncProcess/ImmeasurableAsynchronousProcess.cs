using System.ComponentModel;

namespace PriviNex.WinformExtensions.Threading.AsyncProcess
{
	/// <summary>
	/// This class exists to allow a transparent progress meter (or text display e.g.: Database Loading ...) 
	/// to be used when no true percentage can be calculated.
	/// </summary>
	public class ImmeasurableAsynchronousProcess : AsynchronousProcess
	{
		private readonly ProgressPercentageGenerator _progressPercentageGenerator;
		private string _progressText = string.Empty;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Text and percentage are both reported; the percentage comes from the generator's timer,
		/// not from the work itself.
		/// </summary>
		protected ImmeasurableAsynchronousProcess(ProgressPercentageGenerator progressPercentageGenerator, string title) : base(ProgressReportType.TextAndPercentage, title)
		{
			_progressPercentageGenerator = progressPercentageGenerator;
			_progressPercentageGenerator.OnIncrement += _progressPercentageGenerator_OnIncrement;
			InitializeComponent();
		}

		/// <summary>
		/// This constructor leaves the generator unset, so the process runs without simulated
		/// progress and its reports carry a percentage of 0.
		/// </summary>
		protected ImmeasurableAsynchronousProcess(IContainer container)
		{
			container.Add(this);
			InitializeComponent();
		}

		/// <summary>
		/// Each timer tick reposts the most recent text with the new simulated percentage.
		/// </summary>
		void _progressPercentageGenerator_OnIncrement(object sender, ProgressPercentageGenerator.IncrementEventArgs e)
		{
			base.ReportProgress(new ProgressReportEventArgs(_progressText, e.Percentage));
		}

		public override void Start()
		{
			// The generator resets to zero and begins ticking before the base starts the worker,
			// so the CleanUp of work that ends at once stops it.
			_progressPercentageGenerator?.Start();
			base.Start();
		}

		/// <summary>
		/// Sealed so subclasses must report text only; the percentage is always taken from the
		/// generator.
		/// </summary>
		protected sealed override void ReportProgress(ProgressReportEventArgs eventArgs)
		{
			throw new System.NotImplementedException("Use ImmeasurableAsynchronousProcess.ReportProgress(string text)");
		}

		protected void ReportProgress(string text)
		{
			_progressText = text;
			base.ReportProgress( new ProgressReportEventArgs(text, _progressPercentageGenerator?.Percentage ?? 0));
		}

		protected override void CleanUp()
		{
			// Called on abort and on completion so the timer stops ticking once the work ends.
			_progressPercentageGenerator?.Stop();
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
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
