using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Runtime.Serialization;

namespace PriviNex.LINQ2SQLExtentions
{
    /// <summary>
    /// An entity clas from which all entity classes must inherit.
    /// </summary>
    [DataContract]
    public abstract class Entity
    {
        # region Events

        /// <summary>
        /// Event handler for all property changes.
        /// </summary>
        public event PropertyChangedEventHandler OnPropertyChanged;

        # endregion

        # region Members

        /// <summary>
        /// Stores unique guid for this entity to be able to identify
        /// this entity between the serilaization bondaly.
        /// </summary>
        [DataMember]
        private Guid _transientGuid = Guid.NewGuid();

        # endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        protected Entity()
        {
            ((INotifyPropertyChanged)this).PropertyChanged += Entity_PropertyChanged;
        }

        /// <summary>
        /// Deserialization skips the constructor, so the subscription it makes is made here.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            ((INotifyPropertyChanged)this).PropertyChanged += Entity_PropertyChanged;
        }

        #endregion

        # region Event Handlers

        /// <summary>
        /// Simply informs the OnPropertyChanged observers
        /// of any property changed by this entity.
        /// </summary>
        private void Entity_PropertyChanged(object sender,
            PropertyChangedEventArgs e)
        {
            // Copying the delegate is not done here, so a handler removed on another thread
            // between the null check and the call can still be invoked.
            if (OnPropertyChanged != null)
                OnPropertyChanged(this, e);
        }

         # endregion

        # region Properties

        /// <summary>
        /// Returns the unique guid of this entity.
        /// </summary>
        internal Guid TransientGuid
        {
            get
            {
                // The guid is fixed at construction and carried across serialization, so an
                // entity keeps the same key for every lookup in DeserializedNewEntities.
                return _transientGuid;
            }
        }

        # endregion

        # region Methods to be overridden

        /// <summary>
        /// Returns a reference to this entity on the provided
        /// datacontext.
        /// </summary>
        /// <param name="dataContext">The context</param>
        public virtual Entity GetOnContext(DataContext dataContext)
        {
            // Subclasses must override this for property replay and deletes to find the context
            // copy. A null return makes PropertyChangedOperation fall back to
            // DeserializedNewEntities.
            throw new NotSupportedException();
        }

        # endregion
    } 
}
