/*
 * Simulates progress that climbs linearly to one half. After that, each tick closes a fixed share
 * of the remaining gap, so the value nears 1 ever more slowly.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Timers;

namespace PriviNex.WinformExtensions.Threading.AsyncProcess
{
	public class AsymptoticProgressPercentageGenerator : ProgressPercentageGenerator
	{
		private readonly double _linearIncrement;

		public AsymptoticProgressPercentageGenerator(TimeSpan halflife, TimeSpan interval)
		{
			_timer.Interval = interval.TotalMilliseconds;
			// Example: a halflife of 10 s and an interval of 100 ms give 0.005 per tick, reaching
			// 0.5 after 100 ticks, which is 10 s.
			_linearIncrement = interval.TotalMilliseconds/(halflife.TotalMilliseconds*2);
		}

		public override void Start()
		{
			_percentage = 0;
			_timer.Start();
		}

		protected override void TimerElapsed(object sender, ElapsedEventArgs e)
		{
			if (_percentage < .5)
				_percentage += _linearIncrement;
			else
				_percentage += (1 - _percentage) * _linearIncrement;

			Debug.Write("PC: " + _percentage);

			RaiseIncrement();
		}

		public override void Stop()
		{
			_timer.Stop();
		}
	}
}
