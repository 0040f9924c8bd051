/*
 * Maps Parent table rows to an entity for LINQ to SQL and for data contract serialization. Each
 * setter acts only when the value differs: it runs a partial hook, raises PropertyChanging, stores
 * the value, raises PropertyChanged with the property name, then runs the second hook. The Childs
 * set and the Nationality reference keep both sides of their associations in step. Adding a Child
 * sets its Parent through attach_Childs, and assigning Nationality updates the old and new
 * nationality's Parents and copies its key into NationalityID.
 */
namespace PriviNex.LINQ2SQLExtensions.UnitTests {
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;
	using System.Runtime.Serialization;

	[global::System.Runtime.Serialization.DataContractAttribute()]
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Parent")]
	public partial class Parent : Entity, INotifyPropertyChanging, INotifyPropertyChanged {
		
		/// <summary>
		/// Shared by every PropertyChanging notice. It carries an empty property name, so listeners
		/// learn only that some value is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _ParentID;
		
		private string _Name;
		
		private System.Nullable<int> _NationalityID;
		
		private EntitySet<Child> _Childs;

		private EntityRef<Nationality> _Nationality;

		#region Extensibility Method Definitions
		partial void OnCreated();
		partial void OnParentIDChanging(int value);
		partial void OnParentIDChanged();
		partial void OnNameChanging(string value);
		partial void OnNameChanged();
		partial void OnNationalityIDChanging(System.Nullable<int> value);
		partial void OnNationalityIDChanged();
		#endregion

		#region Forced Serialization Support
		/// <summary>
		/// True only between OnSerializing and OnSerialized. The Childs getter reads it.
		/// </summary>
		private Boolean serializing;

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		[System.Runtime.Serialization.OnDeserializingAttribute()]
		public void OnDeserializing(StreamingContext context) 
		{ 
			// Deserialization does not run the constructor, so the association containers are
			// built here before members are filled in.
			Initialize();
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		[System.Runtime.Serialization.OnSerializingAttribute()]
		public void OnSerializing(StreamingContext context) 
		{ 
			this.serializing = true;
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		[System.Runtime.Serialization.OnSerializedAttribute()]
		public void OnSerialized(StreamingContext context)
		{
			this.serializing = false;
		}
		#endregion

		public Parent() {
			this.Initialize();
		}

		/// <summary>
		/// This is the identity primary key. The database generates it, and AutoSync.OnInsert
		/// copies the new value back into the entity after the insert.
		/// </summary>
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParentID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int ParentID {
			get {
				return this._ParentID;
			}
			set {
				if ((this._ParentID != value)) {
					this.OnParentIDChanging(value);
					this.SendPropertyChanging();
					this._ParentID = value;
					this.SendPropertyChanged("ParentID");
					this.OnParentIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(50)")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
		public string Name {
			get {
				return this._Name;
			}
			set {
				if ((this._Name != value)) {
					this.OnNameChanging(value);
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
					this.OnNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NationalityID", DbType="Int")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
		public System.Nullable<int> NationalityID {
			get {
				return this._NationalityID;
			}
			set {
				if ((this._NationalityID != value)) {
					// Once the Nationality reference is loaded or assigned, changing the key
					// directly throws. Set Nationality instead, which updates the key and the
					// reference together.
					if (this._Nationality.HasLoadedOrAssignedValue) {
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnNationalityIDChanging(value);
					this.SendPropertyChanging();
					this._NationalityID = value;
					this.SendPropertyChanged("NationalityID");
					this.OnNationalityIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Parent_Child", Storage="_Childs", ThisKey="ParentID", OtherKey="ParentID")]
		[global::System.Runtime.Serialization.DataMemberAttribute(Order=4, EmitDefaultValue=false)]
		public EntitySet<Child> Childs {
			get {
				// During serialization an unloaded set reads as null. With EmitDefaultValue=false
				// it is then left out of the output.
				if ((serializing && !this._Childs.HasLoadedOrAssignedValues))
					return null;
				return this._Childs;
			}
			set {
				this._Childs.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Nationality_Parent", Storage="_Nationality", ThisKey="NationalityID", OtherKey="NationalityID", IsForeignKey=true)]
		public Nationality Nationality {
			get {
				return this._Nationality.Entity;
			}
			set {
				Nationality previousValue = this._Nationality.Entity;
				// The second condition lets the very first assignment run even when the value
				// equals the current null. This marks the reference as assigned.
				if (((previousValue != value) 
							|| (this._Nationality.HasLoadedOrAssignedValue == false))) {
					this.SendPropertyChanging();
					if ((previousValue != null)) {
						this._Nationality.Entity = null;
						previousValue.Parents.Remove(this);
					}
					this._Nationality.Entity = value;
					if ((value != null)) {
						value.Parents.Add(this);
						// Writes the field rather than the NationalityID property, because the
						// property setter would throw now that the reference has a value. A null
						// Nationality sets the key to null.
						this._NationalityID = value.NationalityID;
					}
					else {
						this._NationalityID = default(Nullable<int>);
					}
					this.SendPropertyChanged("Nationality");
				}
			}
		}
		
		public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
		
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected virtual void SendPropertyChanging() {
			if ((this.PropertyChanging != null)) {
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName) {
			if ((this.PropertyChanged != null)) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// The EntitySet calls this when a child is added and calls detach_Childs when one is
		/// removed. Each sets Child.Parent so the child's side matches the set.
		/// </summary>
		private void attach_Childs(Child entity) {
			this.SendPropertyChanging();
			entity.Parent = this;
		}
		
		private void detach_Childs(Child entity) {
			this.SendPropertyChanging();
			entity.Parent = null;
		}

		private void Initialize() {
			// Both the constructor and OnDeserializing run this, so the set's callbacks and an
			// unassigned reference exist before any member is used. OnCreated runs last.
			this._Childs = new EntitySet<Child>(new Action<Child>(this.attach_Childs), new Action<Child>(this.detach_Childs));
			this._Nationality = default(EntityRef<Nationality>);
			OnCreated();
		}
	}
}
