/*
 * Which parts of progress a process reports: text, percentage, both, or neither.
 */
namespace PriviNex.WinformExtensions.Threading.AsyncProcess
{
	public enum ProgressReportType
	{
		None,
		TextOnly,
		PercentageOnly,
		TextAndPercentage
	}
}
