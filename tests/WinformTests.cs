/*
 * Exercises Windows Forms helpers: a label highlighter over Field objects, and session pages bound
 * to a host. LabelBoundControlChangeHighlighter is expected to set the label black or red when it
 * is constructed, from the fields' current state, and then to follow each edit and restore.
 * TestHost raises a cancellable changing event before it switches keys and a changed event after.
 * Through these events the test expects SessionControlBinder to block a switch that the active
 * page declines and to initialize the pages it shows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Example;
using NUnit.Framework;
using PriviNex.WinformExtensions;

namespace PriviNex.Tests
{
    [TestFixture]
    public class WinformTests
    {
        [Test]
        public void LabelIsRedWhileAnyFieldDiffersFromItsOriginal()
        {
            var label = new Label { ForeColor = Color.Blue };
            var name = new Field("Ann");
            var city = new Field("Oslo");
            new LabelBoundControlChangeHighlighter(label, name, city);
            // The blue is replaced at once, so the constructor sets the colour even when no field
            // has changed.
            Assert.AreEqual(Color.Black, label.ForeColor);

            city.Edit("Rome");
            Assert.AreEqual(Color.Red, label.ForeColor);
            name.Edit("Bob");
            city.RestoreOriginalValue();
            // name still differs after city is restored, so the label stays red.
            Assert.AreEqual(Color.Red, label.ForeColor);
            name.RestoreOriginalValue();
            Assert.AreEqual(Color.Black, label.ForeColor);

            var edited = new Field("Ann");
            edited.Edit("Eve");
            new LabelBoundControlChangeHighlighter(label, edited);
            // A field edited before the highlighter exists turns the label red at construction.
            Assert.AreEqual(Color.Red, label.ForeColor);
        }

        private class TestHost : IMultiSessionControlHost<string>
        {
            public TestHost(string key) { ActiveSessionControlKey = key; }
            public string ActiveSessionControlKey { get; private set; }
            public event EventHandler<SessionControlKeyChangingEventArgs<string>> OnSessionControlKeyChanging;
            public event EventHandler OnSessionControlKeyChanged;

            public void Select(string key)
            {
                var changing = new SessionControlKeyChangingEventArgs<string>(ActiveSessionControlKey);
                OnSessionControlKeyChanging?.Invoke(this, changing);
                // A handler that sets Cancel keeps the active key and skips the changed event.
                if (changing.Cancel) return;
                ActiveSessionControlKey = key;
                OnSessionControlKeyChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private class TestPage : ISessionControl
        {
            public int Initialized;
            public bool MayClose = true;
            public void Initialize() { Initialized++; }
            public bool ConfirmUserClose() { return MayClose; }
        }

        [Test]
        public void BinderInitializesTheActivePageAndHonoursARefusedClose()
        {
            var once = new TestPage();
            var always = new TestPage();
            var binder = new SessionControlBinder<string>();
            // The flag is expected to decide whether a page is initialized each time it is shown
            // (true) or only the first time (false), as the counts below check.
            binder.AddPage("once", new SessionControlWrapper(once, false));
            binder.AddPage("always", new SessionControlWrapper(always, true));
            var host = new TestHost("once");

            binder.Initialize(host);
            Assert.AreEqual(1, once.Initialized);

            host.Select("always");
            Assert.AreEqual(1, always.Initialized);

            always.MayClose = false;
            host.Select("once");
            // The active page refused to close, so the switch was cancelled.
            Assert.AreEqual("always", host.ActiveSessionControlKey);

            always.MayClose = true;
            host.Select("once");
            host.Select("always");
            // once was shown again without being initialized again, while always was initialized a
            // second time.
            Assert.AreEqual(1, once.Initialized);
            Assert.AreEqual(2, always.Initialized);
            // An unknown key gives null rather than throwing.
            Assert.IsNull(binder["unknown"]);
        }

        [TestCase(false, 1)]
        [TestCase(true, 2)]
        public void HostInitializesOnceUnlessToldToReinitialize(bool reInitialize, int expected)
        {
            var page = new TestPage { MayClose = false };
            var host = new SessionControlHost(page, reInitialize);
            host.Initialize();
            host.Initialize();

            Assert.AreEqual(expected, page.Initialized);
            // The page's answer is passed through: MayClose is false here.
            Assert.IsFalse(host.ConfirmUserClose());
        }
    }
}
