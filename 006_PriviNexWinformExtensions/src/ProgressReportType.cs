namespace PriviNex.WinformExtensions
{
    /// <summary>
    /// Defines options on how the progress bar process will report progress
    /// </summary>
    public enum ProgressReportType
    {
        /// <summary>
        /// No progress is reported; any report posted is still passed to handlers.
        /// </summary>
        None,
        /// <summary>
        /// Reports text associated with progress
        /// </summary>
        TextOnly,
        /// <summary>
        /// Only reports a percentage complete
        /// </summary>
        PercentageOnly,
        /// <summary>
        /// Reports a percentage complete and text
        /// </summary>
        TextAndPercentage
    }
}
