/*
 * Base for timer-driven simulated progress. Subclasses update the fraction _percentage on each
 * tick of a System.Timers.Timer and call RaiseIncrement, which passes it to OnIncrement
 * subscribers as a whole percentage. Ticks arrive on a thread-pool thread, so handlers run off the
 * UI thread.
 */
using System;
using System.Timers;

namespace PriviNex.WinformExtensions.Threading.AsyncProcess
{
	public abstract class ProgressPercentageGenerator 
	{
		public class IncrementEventArgs : EventArgs
		{
			public IncrementEventArgs(int percentage)
			{
				Percentage = percentage;
			}
			public int Percentage { get; private set; }
		}
		protected readonly System.Timers.Timer _timer;
		protected double _percentage = 0;
		protected abstract void TimerElapsed(object sender, ElapsedEventArgs e);

		/// <summary>
		/// Turns the fraction into a rounded percent, so 0.4567 becomes 46.
		/// </summary>
		public int Percentage { get { return (int)Math.Round(_percentage * 100, 0); } }

		private event EventHandler<IncrementEventArgs> _OnIncrement;
		public event EventHandler<IncrementEventArgs> OnIncrement { add { _OnIncrement += value; } remove { _OnIncrement -= value; } }

		public abstract void Start();
		public abstract void Stop();

		protected ProgressPercentageGenerator()
		{
			_timer = new Timer();
			_timer.Elapsed += TimerElapsed;
		}

		protected void RaiseIncrement()
		{
			if (_OnIncrement != null) _OnIncrement(this, new ProgressPercentageGenerator.IncrementEventArgs(Percentage));
		}
	}
}
