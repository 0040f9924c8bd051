/*
 * These tests exercise AsynchronousProcess, ImmeasurableAsynchronousProcess and the two progress
 * percentage generators. Each process runs from one shared background thread with a Windows Forms
 * message loop, and every event it raises is logged with a mark when it arrives off that thread.
 * The logs are then compared in order. The generators are subclassed with timers of hours, so a
 * test moves them only by calling Tick by hand, and the percentages that follow are exact.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using PriviNex.WinformExtensions.Threading.AsyncProcess;

namespace PriviNex.Tests
{
    [TestFixture]
    public class AsynchronousProcessTests
    {
        /// <summary>
        /// Both fields are static, so every test in the fixture shares one thread and one control.
        /// The first call to RunOnUiThread creates them.
        /// </summary>
        private static Control _ui;
        private static Thread _uiThread;

        /// <summary>
        /// Runs start on one Windows Forms message loop thread that all tests share, after wire has
        /// hooked the process's events, and waits until a moment after wire's finish is called, so
        /// late events still arrive. Each logged event is marked when it arrives off that thread.
        /// </summary>
        public static List<string> RunOnUiThread(Action<Action<string>, Action> wire, Action start)
        {
            if (_ui == null)
            {
                var ready = new ManualResetEventSlim();
                (_uiThread = new Thread(() =>
                {
                    _ui = new Control();
                    // CreateControl gives the control its handle on this thread. Invoke below
                    // needs that handle to marshal work onto the thread.
                    _ui.CreateControl();
                    ready.Set();
                    // Application.Run() with no form keeps the loop alive for the rest of the run.
                    // IsBackground keeps the thread from holding the test process open.
                    Application.Run();
                }) { IsBackground = true }).Start();
                Assert.IsTrue(ready.Wait(20000), "the UI thread did not start: its control could not be made");
            }

            var log = new List<string>();
            var done = new ManualResetEventSlim();
            // Wiring and starting on the UI thread makes that thread the one the process's events
            // are measured against.
            _ui.Invoke((Action)(() =>
            {
                Action finish = () =>
                {
                    // A Windows Forms timer ticks on the UI thread. Waiting 300 ms for it lets
                    // events queued just behind OnComplete or OnAbort reach the log before done is
                    // set.
                    var timer = new System.Windows.Forms.Timer { Interval = 300 };
                    // The timer is disposed on its first tick, so done is set only once.
                    timer.Tick += (s, e) => { timer.Dispose(); done.Set(); };
                    timer.Start();
                };
                wire(name => log.Add(Thread.CurrentThread == _uiThread ? name : name + " off the UI thread"), finish);
                start();
            }));
            // A hung process fails after 20 seconds, and the message shows how far the log got.
            Assert.IsTrue(done.Wait(20000), "the process did not end: " + string.Join(", ", log));
            return log;
        }

        private class Worker : AsynchronousProcess
        {
            public Action<Worker> Work;
            public Thread WorkThread;
            /// <summary>
            /// TextOnly is used, which the tests below expect to report every percentage as 0.
            /// </summary>
            public Worker() : base(ProgressReportType.TextOnly, "worker") { }

            protected override void DoWork()
            {
                WorkThread = Thread.CurrentThread;
                Work(this);
            }

            public void Report(string text) { ReportProgress(new ProgressReportEventArgs(text)); }
        }

        /// <summary>
        /// finish is tied to both OnComplete and OnAbort, so a run ends the wait whichever way the
        /// process stops.
        /// </summary>
        private static List<string> Run(AsynchronousProcess process)
        {
            return RunOnUiThread((log, finish) =>
            {
                process.OnStarted += (s, e) => log("started");
                process.OnProgressReport += (s, e) => log("progress " + e.Text + " " + e.Percentage);
                process.OnTerminalException += (s, e) => log("exception " + e.Exception.Message);
                process.OnComplete += (s, e) => { log("complete"); finish(); };
                process.OnAbort += (s, e) => { log("abort"); finish(); };
            }, process.Start);
        }

        [Test]
        public void StartRunsTheWorkOffTheCallingThreadAndPostsEventsBackToIt()
        {
            var worker = new Worker { Work = w => { w.Report("half"); w.Report("all"); } };
            var log = Run(worker);

            CollectionAssert.AreEqual(new[] { "started", "progress half 0", "progress all 0", "complete" }, log);
            Assert.IsNotNull(worker.WorkThread);
            Assert.AreNotEqual(_uiThread, worker.WorkThread);
            // Running is false once the complete event has come back.
            Assert.IsFalse(worker.Running);
        }

        [Test]
        public void AnExceptionInTheWorkIsReportedAndTheProcessStillCompletes()
        {
            var log = Run(new Worker { Work = w => { throw new InvalidOperationException("broken"); } });

            // The expected log has the exception followed by complete, with no abort.
            CollectionAssert.AreEqual(new[] { "started", "exception broken", "complete" }, log);
        }

        [Test]
        public void StartWhileRunningThrows()
        {
            // This test calls Start straight from the test thread and never uses the UI thread.
            using (var release = new ManualResetEventSlim())
            {
                // Work blocks on release for up to 10 seconds, so the process is still running
                // when Start is called a second time.
                var worker = new Worker { Work = w => release.Wait(10000) };
                worker.Start();
                try
                {
                    Assert.IsTrue(worker.Running);
                    // NUnit's Assert.Throws<Exception> needs the exact type Exception, not a
                    // subclass.
                    Assert.Throws<Exception>(worker.Start);
                }
                finally
                {
                    // Setting release in finally ends the blocked work even when an assertion
                    // fails.
                    release.Set();
                }
            }
        }

        [Test]
        public void AnAbortRequestSeenByTheWorkGivesAbortAndNoCompletionForThatRunOnly()
        {
            var reachedAfterCheck = false;
            var worker = new Worker();
            worker.Work = w =>
            {
                Assert.IsFalse(w.CheckAbortRequest());
                w.RequestAbort();
                // reachedAfterCheck stays false only if this check returns true after
                // RequestAbort.
                if (w.CheckAbortRequest()) return;
                reachedAfterCheck = true;
            };
            var log = Run(worker);

            // The expected log stops at abort, with no complete.
            CollectionAssert.AreEqual(new[] { "started", "abort" }, log);
            Assert.IsFalse(reachedAfterCheck);

            worker.Work = w => { Assert.IsFalse(w.CheckAbortRequest()); w.Report("again"); };
            // Run subscribes again to the same worker. The first run's handlers still fire, but
            // into the first log, so this log holds only the second run's entries. The first check
            // returning false shows that the earlier abort request was not carried over.
            CollectionAssert.AreEqual(new[] { "started", "progress again 0", "complete" }, Run(worker));
        }

        private class SteppedRolling : RollingProgressPercentageGenerator
        {
            // A quarter a tick, with a timer that does not fire within a test: Tick steps it.
            public SteppedRolling() : base(TimeSpan.FromHours(4), TimeSpan.FromHours(1)) { }
            public int StartDelay;
            /// <summary>
            /// StartDelay holds the generator back before its timer starts. This gives the process
            /// time to end first.
            /// </summary>
            public override void Start() { Thread.Sleep(StartDelay); base.Start(); }
            /// <summary>
            /// TimerElapsed is called with null arguments, standing in for a real timer tick.
            /// </summary>
            public void Tick() { TimerElapsed(this, null); }
            public bool Ticking { get { return _timer.Enabled; } }
        }

        /// <summary>
        /// Eight ticks to reach half, with one-hour ticks so that only Tick moves it.
        /// </summary>
        private class SteppedAsymptotic : AsymptoticProgressPercentageGenerator
        {
            // A sixteenth a tick: half after the eight ticks of one half-life.
            public SteppedAsymptotic() : base(TimeSpan.FromHours(8), TimeSpan.FromHours(1)) { }
            public void Tick() { TimerElapsed(this, null); }
        }

        private class Loader : ImmeasurableAsynchronousProcess
        {
            public Action<Loader> Work;
            public Loader(SteppedRolling generator) : base(generator, "loader") { }
            /// <summary>
            /// A loader built from a container has no generator; the test below expects its reports
            /// to carry 0.
            /// </summary>
            public Loader(IContainer container) : base(container) { }

            protected override void DoWork()
            {
                Work(this);
            }

            public void Report(string text) { ReportProgress(text); }
            /// <summary>
            /// This passes an event args object through the base ReportProgress, which the test
            /// below expects to throw for this process type.
            /// </summary>
            public void Report(ProgressReportEventArgs eventArgs) { ReportProgress(eventArgs); }
        }

        [Test]
        public void ImmeasurableReportsCarryTheGeneratorsPercentageAndTicksRepostTheText()
        {
            var generator = new SteppedRolling();
            var loader = new Loader(generator);
            loader.Work = l =>
            {
                l.Report("loading");
                generator.Tick();
                generator.Tick();
                l.Report("saving");
                l.Report(new ProgressReportEventArgs("text", 50));
            };
            var log = Run(loader);

            // Traced: "loading" is reported before any tick, so it carries 0. Two ticks repost
            // "loading" at 25 and 50. "saving" keeps 50. The event args overload then throws
            // inside the work, which gives exception and then complete.
            CollectionAssert.AreEqual(new[] { "started", "progress loading 0", "progress loading 25", "progress loading 50",
                "progress saving 50", "exception Use ImmeasurableAsynchronousProcess.ReportProgress(string text)", "complete" }, log);
            Assert.IsFalse(generator.Ticking);
        }

        [Test]
        public void ImmeasurableStopsTheGeneratorOnAbort()
        {
            var generator = new SteppedRolling();
            var loader = new Loader(generator);
            loader.Work = l =>
            {
                l.RequestAbort();
                l.CheckAbortRequest();
            };
            var log = Run(loader);

            CollectionAssert.AreEqual(new[] { "started", "abort" }, log);
            Assert.IsFalse(generator.Ticking);
        }

        [Test]
        public void ImmeasurableWorkThatEndsBeforeTheGeneratorWouldStartLeavesItStopped()
        {
            // The work is empty and ends well inside the 300 ms delay, so the generator must stay
            // off even though its Start still runs afterwards.
            var generator = new SteppedRolling { StartDelay = 300 };
            var log = Run(new Loader(generator) { Work = l => { } });

            CollectionAssert.AreEqual(new[] { "started", "complete" }, log);
            Assert.IsFalse(generator.Ticking);
        }

        [Test]
        public void ImmeasurableMadeInAContainerRunsWithoutAGenerator()
        {
            var log = Run(new Loader(new Container()) { Work = l => l.Report("loading") });

            CollectionAssert.AreEqual(new[] { "started", "progress loading 0", "complete" }, log);
        }

        [Test]
        public void RollingWrapsToZeroOncePastFull()
        {
            var generator = new SteppedRolling();
            var percentages = new List<int>();
            generator.OnIncrement += (s, e) => percentages.Add(e.Percentage);
            for (var i = 0; i < 6; i++) generator.Tick();

            // At 25 each tick, the fifth tick goes past 100 and wraps to 0 instead of climbing
            // further.
            CollectionAssert.AreEqual(new[] { 25, 50, 75, 100, 0, 25 }, percentages);
        }

        [Test]
        public void AsymptoticRisesLinearlyToHalfInOneHalfLifeThenClosesInOnFull()
        {
            var generator = new SteppedAsymptotic();
            var percentages = new List<int>();
            generator.OnIncrement += (s, e) => percentages.Add(e.Percentage);
            for (var i = 0; i < 200; i++) generator.Tick();

            // Index 3 is the fourth tick: 4 sixteenths is 25. Index 7 is the eighth: 8 sixteenths
            // is 50.
            Assert.AreEqual(25, percentages[3]);
            Assert.AreEqual(50, percentages[7]);
            // then a sixteenth of what is left: 1 - 0.5 * (15/16)^8
            Assert.AreEqual(70, percentages[15]);
            // After 200 ticks what is left is too small to show, so the value reads 100. IsOrdered
            // checks that no step went down.
            Assert.AreEqual(100, percentages[199]);
            CollectionAssert.IsOrdered(percentages);
        }
    }
}
