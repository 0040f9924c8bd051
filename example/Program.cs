/*
 * Runs four demonstrations in a fixed order from Main and prints what each library gives back.
 * Customer raises validation events from its setters and also checks itself on request. An Editor
 * is bound to Customer.Name and watched by a ConsoleHighlighter. Notes are written through a
 * ManagedDataContext over a temporary database file, then edited through a
 * TransientDataContextWrapper that replays them on a fresh context. A Loader reports progress to a
 * form's label during a Windows Forms message loop, and a label highlighter then follows a Field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PriviNex.LINQ2SQLExtentions;
using PriviNex.PropertyBinder;
using PriviNex.Validation;
using PriviNex.WinformExtensions;
using PriviNex.WinformExtensions.Threading.AsyncProcess;
using SqlServerStandIn;

namespace Example
{
    /// <summary>
    /// Uses each library as its callers do and prints what comes back.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the thread that builds the form and
        /// runs its message loop in WinformExtensions.
        /// </summary>
        [STAThread]
        public static int Main()
        {
            Validation();
            PropertyBinder();
            LinqToSql();
            WinformExtensions();
            return 0;
        }

        private static void Validation()
        {
            Console.WriteLine("== Validation");
            var customer = new Customer();
            // Single() holds because Customer.Invalid always sends an array of exactly one
            // statement.
            customer.OnInvalidDataSet += (s, e) => Console.WriteLine("invalid data set: " + e.Statements.Single().Statement);
            // Each of these setters raises OnInvalidDataSet once, so two "invalid data set" lines
            // print before Validate runs.
            customer.Name = "";
            customer.Age = -3;
            IEnumerable<PropertyValidationStatement> statements;
            // Validate checks the stored fields again, so it gives false and the same two
            // statements, Name first and then Age.
            Console.WriteLine("valid: " + customer.Validate(out statements));
            foreach (var statement in statements)
                Console.WriteLine(string.Join(", ", statement.PropertyNames) + ": " + statement.Statement);
        }

        private static void PropertyBinder()
        {
            Console.WriteLine("== PropertyBinder");
            var customer = new Customer { Name = "Ann" };
            var editor = new Editor<string>();
            // The binder reaches customer.Name only through this getter and setter pair and
            // through the editor passed last.
            var binder = new PropertyBinder<string>().Initialize("Name", () => customer.Name, v => customer.Name = v, editor);
            var highlighter = new ConsoleHighlighter(binder);
            // Setting BoundValue raises the editor's OnBoundValueChanged with "Bob". The next line
            // prints what the binder wrote to the property and what state the highlighter was left
            // in.
            editor.BoundValue = "Bob";
            Console.WriteLine("after the edit: property " + customer.Name + ", changed " + binder.IsValueChanged + ", highlighter " + highlighter.State);
            binder.RestoreOriginal();
            Console.WriteLine("after RestoreOriginal: property " + customer.Name + ", editor " + editor.BoundValue + ", highlighter " + highlighter.State);
        }

        private static void LinqToSql()
        {
            Console.WriteLine("== LINQ to SQL");
            var file = Path.Combine(Path.GetTempPath(), "privinex-example.db");
            // Deleting first lets CREATE TABLE run on an empty file each time. An existing table
            // would make it fail. File.Delete does not throw when the file is absent.
            File.Delete(file);
            var context = new NotesDataContext(file);
            // The NoteID and Text columns here must match the Column attributes on Note, because
            // LINQ to SQL maps to the table and does not create it.
            context.ExecuteCommand("CREATE TABLE [Note] ([NoteID] TEXT PRIMARY KEY, [Text] TEXT NOT NULL)");
            context.OnEntitiesInserted += (s, e) => Console.WriteLine("inserted: " + string.Join(", ", e.Entities.Cast<Note>().Select(n => n.NoteID)));
            context.OnSubmitChanges += (s, e) => Console.WriteLine("submitted: " + e.DataChanges.Inserts.Count + " insert(s)");
            context.Notes.InsertAllOnSubmit(new[] { new Note { NoteID = "N1", Text = "first" }, new Note { NoteID = "N2", Text = "second" } });
            context.SubmitChangesAndResolveConflicts();

            // A second context over the same file is wrapped. What the wrapper records below is
            // replayed on a third context at Execute, not on this one.
            var wrapper = new TransientDataContextWrapper(new NotesDataContext(file));
            var note = wrapper.DataContext.GetTable<Note>().Single(n => n.NoteID == "N1");
            // Registration comes before the edit on the next line, so that the wrapper sees the
            // Text change.
            wrapper.RegisterForChanges(note);
            note.Text = "first, edited";
            var added = new Note();
            // The note is registered while it has no key. NoteID and Text are set afterwards, and
            // Persist marks it for insertion on replay.
            wrapper.RegisterNew(added);
            added.NoteID = "N3";
            added.Text = "third";
            wrapper.Persist(added);
            // The returned counts are those of the replay on the new context. With the edit to N1
            // and the new N3, they should read one update and one insert.
            var changes = wrapper.Execute(new NotesDataContext(file));
            Console.WriteLine("replayed: " + changes.Updates.Count + " update(s), " + changes.Inserts.Count + " insert(s)");
            // Reading through another new context gives rows from the file rather than entities
            // cached by the contexts above.
            foreach (var stored in new NotesDataContext(file).Notes.OrderBy(n => n.NoteID))
                Console.WriteLine("read back: " + stored.NoteID + " " + stored.Text);
        }

        private static void WinformExtensions()
        {
            Console.WriteLine("== WinformExtensions");
            var form = new Form { Text = "Example" };
            var label = new Label { Dock = DockStyle.Fill };
            form.Controls.Add(label);
            // This is kept so that each handler can print whether it runs on the thread that owns
            // the form.
            var uiThread = Thread.CurrentThread;
            var loader = new Loader();
            loader.OnStarted += (s, e) => Console.WriteLine("started, on the UI thread: " + (Thread.CurrentThread == uiThread));
            loader.OnProgressReport += (s, e) =>
            {
                label.Text = e.Text + " " + e.Percentage + "%";
                Console.WriteLine("label: " + label.Text + ", on the UI thread: " + (Thread.CurrentThread == uiThread));
            };
            loader.OnComplete += (s, e) =>
            {
                Console.WriteLine("complete, on the UI thread: " + (Thread.CurrentThread == uiThread));
                // Closing the only form ends Application.Run(form) below, so the method can go on
                // to the highlighter part.
                form.Close();
            };
            // The loader starts from Load, which fires inside Application.Run. By then the message
            // loop is running for its events to come back to.
            form.Load += (s, e) => loader.Start();
            Application.Run(form);

            var field = new Field("Ann");
            var highlighted = new Label();
            // The highlighter is not kept in a variable. The two printed colours show whether it
            // reacted to the edit.
            new LabelBoundControlChangeHighlighter(highlighted, field);
            Console.WriteLine("label colour before the edit: " + highlighted.ForeColor.Name);
            field.Edit("Bob");
            Console.WriteLine("label colour after the edit: " + highlighted.ForeColor.Name);
        }
    }

    /// <summary>
    /// Each rule is written twice. A setter raises OnInvalidDataSet the moment a bad value is
    /// stored, and Validate checks the stored fields again on request. The message texts are
    /// repeated in both places, so a changed rule must be changed in both.
    /// </summary>
    public class Customer : IValidate
    {
        private string _name = "";
        private int _age;

        public event EventHandler<PropertyValidationEventArgs> OnInvalidDataSet;

        public string Name
        {
            get { return _name; }
            set
            {
                // The value is stored even when it is invalid, which lets Validate report it
                // later. A null name throws NullReferenceException on the next line, after _name
                // has already been set.
                _name = value;
                if (value.Length == 0) Invalid(new PropertyValidationStatement("A name is needed.", "Name"));
            }
        }

        public int Age
        {
            get { return _age; }
            set
            {
                _age = value;
                if (value < 0) Invalid(new PropertyValidationStatement("An age can't be negative.", "Age"));
            }
        }

        private void Invalid(PropertyValidationStatement statement)
        {
            OnInvalidDataSet?.Invoke(this, new PropertyValidationEventArgs(new[] { statement }));
        }

        public bool Validate(out IEnumerable<PropertyValidationStatement> statements)
        {
            var found = new List<PropertyValidationStatement>();
            if (_name.Length == 0) found.Add(new PropertyValidationStatement("A name is needed.", "Name"));
            if (_age < 0) found.Add(new PropertyValidationStatement("An age can't be negative.", "Age"));
            statements = found;
            // True only when neither check added a statement. An empty list goes out through
            // statements.
            return found.Count == 0;
        }
    }

    public class Editor<T> : IPropertyEditor<T>
    {
        private T _value;
        public event EventHandler<PropertyTypeEventArgs<T>> OnBoundValueChanged;

        public T BoundValue
        {
            get { return _value; }
            set
            {
                _value = value;
                // The event is raised on every set, including one that sets the same value again.
                OnBoundValueChanged?.Invoke(this, new PropertyTypeEventArgs<T>(value));
            }
        }
    }

    /// <summary>
    /// The change state is recorded as text instead of colouring a control. State stays "not set"
    /// until the base class calls one of the two overrides.
    /// </summary>
    public class ConsoleHighlighter : PriviNex.PropertyBinder.BoundControlChangeHighlighter
    {
        public string State = "not set";
        public ConsoleHighlighter(params IPropertyBinder[] binders) : base(binders) { }
        protected override void SetChange() { State = "changed"; }
        protected override void SetNonChange() { State = "unchanged"; }
    }

    public class NotesDataContext : ManagedDataContext
    {
        /// <summary>
        /// One mapping source is shared by every NotesDataContext, so the attribute mapping is
        /// built once rather than for each context.
        /// </summary>
        private static readonly MappingSource mappingSource = new AttributeMappingSource();
        public NotesDataContext(string file) : base(new SqlServerStandInConnection("Data Source=" + file), mappingSource) { }
        public Table<Note> Notes { get { return GetTable<Note>(); } }
    }

    [Table]
    public class Note : Entity, INotifyPropertyChanging, INotifyPropertyChanged
    {
        private string _NoteID;
        private string _Text;

        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The same note is looked up by key on another context. SingleOrDefault gives null when
        /// that context has no such row.
        /// </summary>
        public override Entity GetOnContext(DataContext context)
        {
            return context.GetTable<Note>().SingleOrDefault(n => n.NoteID == NoteID);
        }

        /// <summary>
        /// With Storage set, LINQ to SQL writes _NoteID directly when it loads a row, bypassing Set
        /// and its events.
        /// </summary>
        [Column(Storage = "_NoteID", IsPrimaryKey = true)]
        public string NoteID { get { return _NoteID; } set { Set(ref _NoteID, value, "NoteID"); } }

        [Column(Storage = "_Text")]
        public string Text { get { return _Text; } set { Set(ref _Text, value, "Text"); } }

        private void Set(ref string field, string value, string propertyName)
        {
            // Equal values raise neither event, so LINQ to SQL records no change for them.
            if (field == value) return;
            // This must come before the assignment. LINQ to SQL takes its copy of the original
            // values on PropertyChanging.
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class Loader : ImmeasurableAsynchronousProcess
    {
        /// <summary>
        /// The tests step a four-hour generator with one-hour ticks a quarter a tick. By the same
        /// ratio, this one moves a tenth every 100 ms and wraps after a second.
        /// </summary>
        public Loader() : base(new RollingProgressPercentageGenerator(TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(100)), "Loading") { }

        protected override void DoWork()
        {
            ReportProgress("Loading");
            // The two sleeps, 600 ms in all, leave time for the generator to tick, so the label
            // shows changing percentages under each text.
            Thread.Sleep(300);
            ReportProgress("Saving");
            Thread.Sleep(300);
        }
    }
}
