/*
 * Simulates looping progress that rises by a fixed step on each tick. Once it passes 1 it wraps to
 * 0, and that tick reports 0.
 */
using System;
using System.Timers;

namespace PriviNex.WinformExtensions.Threading.AsyncProcess
{
	public class RollingProgressPercentageGenerator : ProgressPercentageGenerator
	{
		private readonly double _incrementPerInterval;

		public RollingProgressPercentageGenerator(TimeSpan duration, TimeSpan interval)
		{
			_timer.Interval = interval.TotalMilliseconds;
			// Example: a duration of 5 s and an interval of 250 ms give 0.05 per tick, about 20
			// ticks per cycle.
			_incrementPerInterval = interval.TotalMilliseconds/(duration.TotalMilliseconds);
		}

		public override void Start()
		{
			_percentage = 0;
			_timer.Start();
			
		}

		protected override void TimerElapsed(object sender, ElapsedEventArgs e)
		{
			_percentage += _incrementPerInterval;
			if (_percentage > 1)
				_percentage = 0;

			RaiseIncrement();
		}

		public override void Stop()
		{
			_timer.Stop();
		}
	}
}
