/*
 * Maps the invoice item table for LINQ to SQL with single-table inheritance. The InvoiceItemType
 * discriminator selects the class: 1 is the plain InvoiceItem and the default, and 2 is
 * TimeRateInvoiceItem. Each class's private OnCreated writes its own code. The base constructor
 * runs first and sets 1, then the derived constructor's Initialize sets 2, so a new
 * TimeRateInvoiceItem ends with 2. The Invoice property keeps the association's two sides and the
 * InvoiceID foreign key in step. TimeRateInvoiceItem adds Hours and Rate, and a handler that
 * derives Value from them.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Data.SqlTypes;
using System.Data.Linq;
using PriviNex.LINQ2SQLExtensions;

namespace LINQ2SQLExtentionsUnitTestSuite
{
	[Table(Name = "")]
    [InheritanceMapping(Code = "1", Type = typeof(InvoiceItem), IsDefault = true)]
    [InheritanceMapping(Code = "2", Type = typeof(TimeRateInvoiceItem))]
    [DataContract]
    public class InvoiceItem : Entity, INotifyPropertyChanging, INotifyPropertyChanged
	{
        private void OnCreated()
        {
            this.InvoiceItemType = 1;
        }

        /// <summary>
        /// Returns null when no row with this InvoiceItemID exists in the given context; the cast
        /// requires a TestClassesDataContext.
        /// </summary>
        public override Entity GetOnContext(DataContext context)
        {
            return ((TestClassesDataContext)context).InvoiceItems.SingleOrDefault(e => e.InvoiceItemID == InvoiceItemID);
        }

        protected override void UpdateKey(Entity persistedEntity)
        {
            InvoiceItemID = ((InvoiceItem)persistedEntity).InvoiceItemID;
        }

		private int _InvoiceItemID;
		
		private string _InvoiceID;
		
		private string _Description;
		
		private decimal _Value;
		
		private int _InvoiceItemType;
		
		private EntityRef<Invoice> _Invoice;

		public InvoiceItem()
		{
			this.Initialize();
		}

        /// <summary>
        /// The database assigns this identity value on insert, so a new item holds 0 until it is
        /// saved.
        /// </summary>
        [Column(Storage = "_InvoiceItemID", DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        [DataMember(Order = 1)]
		public int InvoiceItemID
		{
			get
			{
				return this._InvoiceItemID;
			}
			set
			{
				if ((this._InvoiceItemID != value))
				{
                    this.SendPropertyChanging();
					this._InvoiceItemID = value;
                    this.SendPropertyChanged("InvoiceItemID");
				}
			}
		}

        [Column(Storage = "_InvoiceID", CanBeNull = false)]
        [DataMember(Order = 2)]
        public string InvoiceID
		{
			get
			{
				return this._InvoiceID;
			}
			set
			{
				if ((this._InvoiceID != value))
				{
					// Once an Invoice is loaded or assigned, the foreign key can only change
					// through the Invoice property; a direct change throws here.
					if (this._Invoice.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
                    this.SendPropertyChanging();
					this._InvoiceID = value;
                    this.SendPropertyChanged("InvoiceID");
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

        [Column(Storage = "_Value")]
        [DataMember(Order = 4)]
        public decimal Value
		{
			get
			{
				return this._Value;
			}
			set
			{
				if ((this._Value != value))
				{
                    this.SendPropertyChanging();
					this._Value = value;
                    this.SendPropertyChanged("Value");
				}
			}
		}

        [Column(Storage = "_InvoiceItemType", IsDiscriminator = true)]
        [DataMember(Order = 5)]
        public int InvoiceItemType
		{
			get
			{
				return this._InvoiceItemType;
			}
			set
			{
				if ((this._InvoiceItemType != value))
				{
					this.SendPropertyChanging();
					this._InvoiceItemType = value;
                    this.SendPropertyChanged("InvoiceItemType");
				}
			}
		}

        /// <summary>
        /// The order of steps keeps the two sides of the association consistent without endless
        /// recursion. Clearing _Invoice.Entity before Remove lets the old invoice's detach callback
        /// reach this setter with null equal to null and a loaded reference, so that call does
        /// nothing. Likewise, Add makes the attach callback assign the same invoice again, which is
        /// also a no-op.
        /// </summary>
        [Association(Name = "Invoice_InvoiceItem", Storage = "_Invoice", ThisKey = "InvoiceID", OtherKey = "InvoiceID", IsForeignKey = true)]
        public Invoice Invoice
		{
			get
			{
				return this._Invoice.Entity;
			}
			set
			{
				Invoice previousValue = this._Invoice.Entity;
				// The second test admits the first assignment even when value is null and the
				// reference is still unset, so null can be recorded as an assigned value.
				if (((previousValue != value) 
							|| (this._Invoice.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Invoice.Entity = null;
						previousValue.InvoiceItems.Remove(this);
					}
					this._Invoice.Entity = value;
					if ((value != null))
					{
						value.InvoiceItems.Add(this);
						// Writes the field directly, which skips the InvoiceID setter's check that
						// would throw now that the reference has a value.
						this._InvoiceID = value.InvoiceID;
					}
					else
					{
						this._InvoiceID = default(string);
					}
                    this.SendPropertyChanged("Invoice");
				}
			}
		}
		
		public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
		
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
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

        private void Initialize()
        {
            // A default EntityRef has nothing loaded or assigned, so the first Invoice assignment
            // passes the check in the setter.
            this._Invoice = default(EntityRef<Invoice>);
            // OnCreated is private and not virtual, so this always calls InvoiceItem's version,
            // which sets the discriminator to 1.
            OnCreated();
        }

        [OnDeserializing()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        private static System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs = new System.ComponentModel.PropertyChangingEventArgs(String.Empty);
	}

    [DataContract]
    public class TimeRateInvoiceItem : InvoiceItem
    {
        private System.Nullable<decimal> _Hours;

        private System.Nullable<decimal> _Rate;

        /// <summary>
        /// Reports InvoiceItem in place of the base Entity's table type, matching the single shared
        /// table the inheritance mapping uses.
        /// </summary>
        protected override System.Type TableType
        {
            get
            {
                return typeof(InvoiceItem);
            }
        }

        #region Extensibility Method Definitions
        private void OnCreated()
        {
            this.InvoiceItemType = 2;
            // The handler is attached to the base Entity's OnPropertyChanged event, not to the
            // PropertyChanged event that SendPropertyChanged raises here.
            this.OnPropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.TimeRateInvoiceItem_OnPropertyChanged);
        }

        void TimeRateInvoiceItem_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Recomputes only when both values are present, so the cast of the nullable product
            // cannot fail. For example, Rate 50 and Hours 2.5 give a Value of 125. If either one
            // is null, Value keeps its earlier amount.
            if ((((e.PropertyName == "Rate")
                        || (e.PropertyName == "Hours"))
                                    && (this.Rate.HasValue && this.Hours.HasValue)))
            {
                this.Value = ((decimal)(this.Rate * this.Hours));
            }
        }
        #endregion

        public TimeRateInvoiceItem()
        {
            this.Initialize();
        }
        
        [Column(Storage = "_Hours")]
        [DataMember(Order = 1)]
        public System.Nullable<decimal> Hours
        {
            get
            {
                return this._Hours;
            }
            set
            {
                if ((this._Hours != value))
                {
                    this.SendPropertyChanging();
                    this._Hours = value;
                    this.SendPropertyChanged("Hours");
                }
            }
        }
        
		[Column(Storage="_Rate")]
        [DataMember(Order = 2)]
		public System.Nullable<decimal> Rate
		{
			get
			{
				return this._Rate;
			}
			set
			{
				if ((this._Rate != value))
				{
                    this.SendPropertyChanging();
					this._Rate = value;
                    this.SendPropertyChanged("Rate");
				}
			}
		}

        private void Initialize()
        {
            OnCreated();
        }

        [OnDeserializing()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }
    }
}
#pragma warning restore 1591
