/*
 * Provides the LINQ to SQL context and the two mapped entity types that the wrapper tests run
 * against. NewDatabase creates a new file with both tables and returns its path, so a test can
 * open as many contexts on it as it needs. Both entities derive from TestEntity, which raises
 * PropertyChanging before and PropertyChanged after each real change so that a context watching
 * them can track edits. Invoice and InvoiceItem are linked through an EntitySet on one side and an
 * EntityRef on the other, each keeping the other in step. Each overrides GetOnContext to look
 * itself up again by primary key on another context.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using PriviNex.LINQ2SQLExtentions;
using SqlServerStandIn;

namespace PriviNex.Tests
{
    /// <summary>
    /// A ManagedDataContext over the SQL Server stand-in, in a new SQLite file with the two tables.
    /// </summary>
    public class TestDataContext : ManagedDataContext
    {
        /// <summary>
        /// Shared by every instance, so mapping metadata built from the attributes can be reused.
        /// </summary>
        private static readonly MappingSource mappingSource = new AttributeMappingSource();

        public TestDataContext(string file) : base(new SqlServerStandInConnection("Data Source=" + file), mappingSource)
        {
        }

        public static string NewDatabase()
        {
            // A GUID file name keeps each test's rows apart from the others.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            // This context only runs the DDL; Invoice.Description is NOT NULL, which the rollback
            // test relies on, and the item key is AUTOINCREMENT.
            new TestDataContext(file).ExecuteCommand(
                "CREATE TABLE [Invoice] ([InvoiceID] TEXT PRIMARY KEY, [Description] TEXT NOT NULL);" +
                "CREATE TABLE [InvoiceItem] ([InvoiceItemID] INTEGER PRIMARY KEY AUTOINCREMENT, [InvoiceID] TEXT NOT NULL, [Description] TEXT)");
            return file;
        }

        public Table<Invoice> Invoices { get { return GetTable<Invoice>(); } }
        public Table<InvoiceItem> InvoiceItems { get { return GetTable<InvoiceItem>(); } }
    }

    [DataContract]
    public abstract class TestEntity : Entity, INotifyPropertyChanging, INotifyPropertyChanged
    {
        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        protected void SendPropertyChanging()
        {
            // No property name is given, so listeners learn that the entity is about to change but
            // not which member.
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(string.Empty));
        }

        protected void SendPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void Set<T>(ref T field, T value, string propertyName)
        {
            // Setting a property to its current value returns here and raises neither event, so no
            // edit is seen.
            if (Equals(field, value)) return;
            SendPropertyChanging();
            field = value;
            SendPropertyChanged(propertyName);
        }
    }

    [Table]
    public class Invoice : TestEntity
    {
        private string _InvoiceID;
        private string _Description;
        private readonly EntitySet<InvoiceItem> _InvoiceItems;

        public Invoice()
        {
            // As generated code does, the invoice reports a change when an item joins or leaves it,
            // so that LINQ to SQL finds a new item through it.
            _InvoiceItems = new EntitySet<InvoiceItem>(
                item => { SendPropertyChanging(); item.Invoice = this; },
                item => { SendPropertyChanging(); item.Invoice = null; });
        }

        public override Entity GetOnContext(DataContext context)
        {
            // The cast ties the lookup to TestDataContext; SingleOrDefault gives null when that
            // context has no row with this key.
            return ((TestDataContext)context).Invoices.SingleOrDefault(e => e.InvoiceID == InvoiceID);
        }

        [Column(Storage = "_InvoiceID", IsPrimaryKey = true)]
        public string InvoiceID { get { return _InvoiceID; } set { Set(ref _InvoiceID, value, "InvoiceID"); } }

        [Column(Storage = "_Description")]
        public string Description { get { return _Description; } set { Set(ref _Description, value, "Description"); } }

        [Association(Storage = "_InvoiceItems", ThisKey = "InvoiceID", OtherKey = "InvoiceID")]
        public EntitySet<InvoiceItem> InvoiceItems { get { return _InvoiceItems; } set { _InvoiceItems.Assign(value); } }
    }

    [Table, DataContract]
    public class InvoiceItem : TestEntity
    {
        private int _InvoiceItemID;
        private string _InvoiceID;
        private string _Description;
        private EntityRef<Invoice> _Invoice;

        public override Entity GetOnContext(DataContext context)
        {
            return ((TestDataContext)context).InvoiceItems.SingleOrDefault(e => e.InvoiceItemID == InvoiceItemID);
        }

        /// <summary>
        /// IsDbGenerated lets the insert leave the key to the AUTOINCREMENT column and read the new
        /// value back.
        /// </summary>
        [Column(Storage = "_InvoiceItemID", IsPrimaryKey = true, IsDbGenerated = true)]
        public int InvoiceItemID { get { return _InvoiceItemID; } set { Set(ref _InvoiceItemID, value, "InvoiceItemID"); } }

        [Column(Storage = "_InvoiceID")]
        public string InvoiceID { get { return _InvoiceID; } set { Set(ref _InvoiceID, value, "InvoiceID"); } }

        [Column(Storage = "_Description")]
        public string Description { get { return _Description; } set { Set(ref _Description, value, "Description"); } }

        [Association(Storage = "_Invoice", ThisKey = "InvoiceID", OtherKey = "InvoiceID", IsForeignKey = true)]
        public Invoice Invoice
        {
            get { return _Invoice.Entity; }
            set
            {
                var previous = _Invoice.Entity;
                // When the invoice's Add or Remove callback calls back here with the value already
                // assigned, this returns at once and ends the round trip; HasLoadedOrAssignedValue
                // keeps null from being skipped before anything was ever assigned.
                if (previous == value && _Invoice.HasLoadedOrAssignedValue) return;
                SendPropertyChanging();
                // Cleared first, so the Remove below, whose callback sets this property to null,
                // finds null already assigned and stops at the check above.
                _Invoice.Entity = null;
                if (previous != null) previous.InvoiceItems.Remove(this);
                _Invoice.Entity = value;
                if (value != null) value.InvoiceItems.Add(this);
                // The key is copied from the invoice at assignment, so if that invoice's ID
                // changes later, this item's InvoiceID stays as it was.
                _InvoiceID = value == null ? null : value.InvoiceID;
                SendPropertyChanged("Invoice");
            }
        }
    }
}
