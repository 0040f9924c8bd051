/*
 * Maps an invoice row for LINQ to SQL and derives from the library's Entity type. It supplies
 * GetOnContext, which finds the same row in another context, and UpdateKey, which copies the key
 * from a persisted copy. Each property setter raises the changing and changed events only when the
 * value really differs, which is what context change tracking listens to. The invoice items live
 * in an EntitySet whose attach and detach callbacks set each item's back-reference. The
 * DataContract callbacks set a serializing flag around serialization and rebuild the EntitySet on
 * deserialization.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using PriviNex.LINQ2SQLExtensions;

namespace LINQ2SQLExtentionsUnitTestSuite
{
    [Table(Name = "")]
    [DataContract]
    public class Invoice : Entity, INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Queries by InvoiceID and returns null when the given context has no such row. The cast
        /// means any context other than a TestClassesDataContext throws InvalidCastException.
        /// </summary>
        public override Entity GetOnContext(DataContext context)
        {
            return ((TestClassesDataContext)context).Invoices.SingleOrDefault(e => e.InvoiceID == InvoiceID);
        }

        /// <summary>
        /// The cast throws if the argument is not an Invoice; only the key is copied, and no other
        /// column is touched.
        /// </summary>
        protected override void UpdateKey(Entity persistedEntity)
        {
            InvoiceID = ((Invoice) persistedEntity).InvoiceID;
        }

        private string _InvoiceID;

        private System.DateTime _Raised;

        private string _Description;

        private EntitySet<InvoiceItem> _InvoiceItems;

        /// <summary>
        /// The EntitySet must exist before any access, because both the InvoiceItems getter and its
        /// setter dereference _InvoiceItems.
        /// </summary>
        public Invoice()
        {
            this.Initialize();
        }

        [Column(Storage = "_InvoiceID", CanBeNull = false, IsPrimaryKey = true)]
        [DataMember(Order = 1)]
        public string InvoiceID
        {
            get
            {
                return this._InvoiceID;
            }
            set
            {
                // Assigning an equal value raises no events, so a tracking context does not see
                // the entity as modified.
                if ((this._InvoiceID != value))
                {
                    this.SendPropertyChanging();
                    this._InvoiceID = value;
                    this.SendPropertyChanged("InvoiceID");
                }
            }
        }

        [Column(Storage = "_Raised")]
        [DataMember(Order = 2)] 
        public System.DateTime Raised
        {
            get
            {
                return this._Raised;
            }
            set
            {
                if ((this._Raised != value))
                {
                    this.SendPropertyChanging();
                    this._Raised = value;
                    this.SendPropertyChanged("Raised");
                }
            }
        }

        [Column(Storage = "_Description")]
        [DataMember(Order = 3)]
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                if ((this._Description != value))
                {
                    this.SendPropertyChanging();
                    this._Description = value;
                    this.SendPropertyChanged("Description");
                }
            }
        }

        [Association(Name = "Invoice_InvoiceItem", Storage = "_InvoiceItems", ThisKey = "InvoiceID", OtherKey = "InvoiceID")]
        [DataMember(Order = 4, EmitDefaultValue = false)]
        public EntitySet<InvoiceItem> InvoiceItems
        {
            get
            {
                // During serialization, an item set that was never loaded or assigned reads as
                // null. Because EmitDefaultValue is false, it is then left out instead of being
                // enumerated, which could start a deferred load.
                if (serializing && (!_InvoiceItems.HasLoadedOrAssignedValues)) return null;
                return this._InvoiceItems;
            }
            set
            {
                // Assign replaces the set's contents, so the detach and attach callbacks run for
                // the items removed and added.
                this._InvoiceItems.Assign(value);
            }
        }

        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                // Reuses one static args object instead of allocating one per change.
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Runs when an item is added to the set. The item's Invoice setter then also copies this
        /// InvoiceID into the item's foreign key.
        /// </summary>
        private void attach_InvoiceItems(InvoiceItem entity)
        {
            this.SendPropertyChanging();
            entity.Invoice = this;
        }

        /// <summary>
        /// Setting the back-reference to null also resets the item's InvoiceID through the
        /// InvoiceItem setter.
        /// </summary>
        private void detach_InvoiceItems(InvoiceItem entity)
        {
            this.SendPropertyChanging();
            entity.Invoice = null;
        }

        private void Initialize()
        {
            this._InvoiceItems = new EntitySet<InvoiceItem>(new Action<InvoiceItem>(this.attach_InvoiceItems), new Action<InvoiceItem>(this.detach_InvoiceItems));
        }

        [OnDeserializing]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        [OnSerializing]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnSerializing(StreamingContext context)
        {
            // Stays true until OnSerialized resets it; only the InvoiceItems getter reads it.
            this.serializing = true;
        }

        [OnSerialized]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnSerialized(StreamingContext context)
        {
            this.serializing = false;
        }

        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private bool serializing;
    }
}
