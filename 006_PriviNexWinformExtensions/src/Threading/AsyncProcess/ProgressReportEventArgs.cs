/*
 * Progress data holding text and a whole percentage. The int constructor keeps the percentage as
 * given, while the double constructor treats its input as a fraction.
 */
using System;

namespace PriviNex.WinformExtensions.Threading.AsyncProcess
{
	public class ProgressReportEventArgs : EventArgs
	{
		public ProgressReportEventArgs(string text)
			: this(text, 0)
		{
		}

		public ProgressReportEventArgs(int percentage)
			: this(string.Empty, percentage)
		{
		}

		private readonly string _text = string.Empty;
		public ProgressReportEventArgs(string text, int percentage)
		{
			_text = text;
			_percentage = percentage;
		}

		public ProgressReportEventArgs(string text, double percentage)
		{
			_text = text;
			// Example: 0.456 becomes 46.
			_percentage = (int)Math.Round(percentage * 100, 0);
		}

		public string Text
		{
			get { return _text;}
		}

		public int Percentage
		{
			get { return _percentage;}
		}

		private readonly int _percentage;
	}
}
