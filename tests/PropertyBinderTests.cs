/*
 * Checks PropertyBinder<T> against a Person property and a TestEditor that raises its change event
 * on every write, so edits made through the editor and through the binder travel the same path to
 * the property. SetUp builds a fresh person, editor and string binder for each test and counts
 * each OnValueChanged, checking that the event names the binder that raised it. The tests expect
 * Initialize to push the property's value into the editor and an editor write to reach the setter
 * delegate. They also expect CurrentValue and RestoreOriginal to write the editor as well as the
 * property. The last test gives two binders to a BoundControlChangeHighlighter subclass that
 * records its last call.
 */
using System;
using NUnit.Framework;
using PriviNex.PropertyBinder;

namespace PriviNex.Tests
{
    /// <summary>
    /// An editor as a caller would write one: setting BoundValue raises OnBoundValueChanged, as a
    /// text box raises its change event when the program sets its text.
    /// </summary>
    public class TestEditor<T> : IPropertyEditor<T>
    {
        private T _value;
        public int Writes;

        public T BoundValue
        {
            get { return _value; }
            set
            {
                _value = value;
                Writes++;
                // The event fires on every write, even when the value is the same, so a binder
                // that sets BoundValue also hears its own write come back.
                if (OnBoundValueChanged != null) OnBoundValueChanged(this, new PropertyTypeEventArgs<T>(value));
            }
        }

        public event EventHandler<PropertyTypeEventArgs<T>> OnBoundValueChanged;
    }

    public class Person
    {
        public string Name { get; set; }
        public int Age { get; set; }
    }

    [TestFixture]
    public class PropertyBinderTests
    {
        private Person _person;
        private TestEditor<string> _editor;
        private PropertyBinder<string> _binder;
        private int _changes;

        [SetUp]
        public void SetUp()
        {
            _person = new Person { Name = "Ann" };
            _editor = new TestEditor<string>();
            // Initialize returns the binder, so the chain stores the initialized instance; the
            // getter and setter delegates close over _person, so each read sees the property as it
            // is at that moment.
            _binder = new PropertyBinder<string>().Initialize("Name", () => _person.Name, v => _person.Name = v, _editor);
            _changes = 0;
            // Subscribed after Initialize, so the value Initialize shows in the editor is not
            // counted and every test starts at zero changes.
            _binder.OnValueChanged += (s, e) => { _changes++; Assert.AreSame(_binder, e.Binder); };
        }

        [Test]
        public void InitializeShowsTheValueAndAnEditorEditWritesTheProperty()
        {
            Assert.AreEqual("Ann", _editor.BoundValue);
            Assert.AreEqual("Ann", _binder.OriginalValue);
            Assert.IsFalse(_binder.IsValueChanged);

            // Nothing here touches _person directly, so the Name asserted below can only have come
            // from the binder handling the editor's event.
            _editor.BoundValue = "Bob";

            Assert.AreEqual("Bob", _person.Name);
            Assert.AreEqual(1, _changes);
            Assert.IsTrue(_binder.IsValueChanged);
            // The original value stays at what Initialize read, while the current value follows
            // the edit.
            Assert.AreEqual("Ann", _binder.OriginalValueString);
            Assert.AreEqual("Bob", _binder.CurrentValueString);
        }

        [Test]
        public void SettingCurrentValueWritesEditorAndPropertyAndReportsOnce()
        {
            // The binder's write to the editor raises the editor's event, which the binder also
            // handles, yet the test expects one OnValueChanged for this one assignment.
            _binder.CurrentValue = "Cy";

            Assert.AreEqual("Cy", _editor.BoundValue);
            Assert.AreEqual("Cy", _person.Name);
            Assert.AreEqual(1, _changes);
        }

        [Test]
        public void RestoreOriginalPutsTheOriginalBack()
        {
            _editor.BoundValue = "Bob";
            _binder.RestoreOriginal();

            Assert.AreEqual("Ann", _editor.BoundValue);
            Assert.AreEqual("Ann", _person.Name);
            Assert.IsFalse(_binder.IsValueChanged);
            // Two changes: one for the edit and one for the restore, which reached the editor as
            // the asserts above show.
            Assert.AreEqual(2, _changes);
        }

        [Test]
        public void IsValueChangedComparesStringForms()
        {
            // null on both sides is unchanged, without calling the string delegate
            var person = new Person();
            // Name is null as both original and current value, and the string delegate throws, so
            // this passes only if two nulls count as equal before either side is formatted.
            var binder = new PropertyBinder<string>().Initialize("Name", () => person.Name, v => person.Name = v,
                new TestEditor<string>(), v => { throw new InvalidOperationException(); });
            Assert.IsFalse(binder.IsValueChanged);

            // values that format alike through the given delegate count as unchanged
            person.Age = 34;
            // Formatting by tens: 34 and 38 both give "3", so no change is reported; 41 gives "4",
            // so a change is.
            var decade = new PropertyBinder<int>().Initialize("Age", () => person.Age, v => person.Age = v,
                new TestEditor<int>(), v => (v / 10).ToString());
            decade.CurrentValue = 38;
            Assert.IsFalse(decade.IsValueChanged);
            decade.CurrentValue = 41;
            Assert.IsTrue(decade.IsValueChanged);
        }

        private class TestHighlighter : BoundControlChangeHighlighter
        {
            /// <summary>
            /// Stays null until the base class calls one of the overrides, which lets a test tell
            /// "never called" from "called with no change".
            /// </summary>
            public bool? Changed;
            public TestHighlighter(params IPropertyBinder[] binders) : base(binders) { }
            protected override void SetChange() { Changed = true; }
            protected override void SetNonChange() { Changed = false; }
        }

        [Test]
        public void HighlighterFollowsAnyChangedBinder()
        {
            var ageBinder = new PropertyBinder<int>().Initialize("Age", () => _person.Age, v => _person.Age = v, new TestEditor<int>());
            var highlighter = new TestHighlighter(_binder, ageBinder);
            // All binders are unchanged here, and the constructor has called neither override.
            Assert.IsNull(highlighter.Changed);

            _editor.BoundValue = "Bob";
            Assert.AreEqual(true, highlighter.Changed);

            ageBinder.CurrentValue = 5;
            _binder.RestoreOriginal();
            // Name is back to Ann but Age still differs (0 against 5), so the highlighter follows
            // any changed binder, not the last one to fire.
            Assert.AreEqual(true, highlighter.Changed);

            ageBinder.RestoreOriginal();
            Assert.AreEqual(false, highlighter.Changed);
        }
    }
}
