/*
 * Runs a Worker on a UI-thread helper and checks the order in which its four events arrive. Worker
 * reports one progress step and then, when told to, throws, so the two cases differ only by the
 * exception event.
 */
using System;
using NUnit.Framework;
using PriviNex.WinformExtensions;

namespace PriviNex.Tests
{
    /// <summary>
    /// The other version of the process, in the root namespace of the Windows Forms part.
    /// </summary>
    [TestFixture]
    public class RootAsynchronousProcessTests
    {
        private class Worker : AsynchronousProcess
        {
            private readonly bool _fail;
            public Worker(bool fail) : base(ProgressReportType.TextAndPercentage) { _fail = fail; }

            protected override void DoWork()
            {
                ReportProgress(new ProgressReportEventArgs("half", 50));
                if (_fail) throw new InvalidOperationException("broken");
            }
        }

        [TestCase(false, new[] { "started", "progress half 50", "complete" })]
        [TestCase(true, new[] { "started", "progress half 50", "exception broken", "complete" })]
        public void EventsArriveInOrderOnTheStartingThread(bool fail, string[] expected)
        {
            var worker = new Worker(fail);
            var log = AsynchronousProcessTests.RunOnUiThread((record, finish) =>
            {
                worker.OnStarted += (s, e) => record("started");
                worker.OnProgressReport += (s, e) => record("progress " + e.Text + " " + e.Percentage);
                worker.OnTerminalException += (s, e) => record("exception " + e.Exception.Message);
                // finish is called from the last event in both cases, so the log is read only once
                // everything has been recorded.
                worker.OnComplete += (s, e) => { record("complete"); finish(); };
            }, worker.Start);

            CollectionAssert.AreEqual(expected, log);
        }
    }
}
