using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace PriviNex.LINQ2SQLExtentions
{
    /// <summary>
    /// This represents a wrapper class for a DataContext instance.
    /// </summary>
    /// <remarks>
    /// The wrapper class stores a queue of opertions to perform
    /// against a data context based on operations performed to 
    /// entities assocated to the data context.
    /// </remarks>
    public class TransientDataContextWrapper
    {
        /// <summary>
        /// Stores the data context this wrapper uses to construct
        /// operations.
        /// </summary>
        public readonly ManagedDataContext DataContext;

        /// <summary>
        /// Stores the stack of pending opertions on this data context.
        /// </summary>
        private readonly DataContextOperationStack _operationStack =
            new DataContextOperationStack();

        /// <summary>
        /// Stores the property change registrations of the entities
        /// registered for changes.
        /// </summary>
        private readonly Dictionary<Entity, object> _propertyChangeRegistrations =
            new Dictionary<Entity, object>();

        /// <summary>
        /// Synchronization object to preserve concurrency
        /// </summary>
        private readonly object _propertyChangeRegistrationLock = new object();


        /// <summary>
        /// Constructs an instance of this wrapper class.
        /// </summary>
        public TransientDataContextWrapper(ManagedDataContext dataContext)
        {
            // Operations are replayed on whatever context Execute receives, not on this one.
            DataContext = dataContext;
        }

        /// <summary>
        /// Registers the provided newly created entity on the stack of operations
        /// and registers it for property changes.
        /// </summary>
        public void RegisterNew<TEntity>(TEntity entity) where TEntity : Entity
        {
            // The new-operation must be queued before any change recorded by the registration
            // below, because replay looks up this entity's guid.
            _operationStack.StackOperation(new
                DataContextOperationStack.NewEntityOperation<TEntity>(entity));

            RegisterForChanges(entity);
        }

        /// <summary>
        /// Registers the provided entities for property changes.
        /// </summary>
        public void RegisterForChanges<TEntity>(TEntity entity) where TEntity : Entity
        {
            lock (_propertyChangeRegistrationLock)
            {
                // An entity is subscribed at most once. Registering it again would double every
                // recorded property change.
                if (!_propertyChangeRegistrations.ContainsKey(entity))
                    _propertyChangeRegistrations.Add(entity,
                        new PropertyChangeRegistration<TEntity>(entity, _operationStack));
            }
        }

        /// <summary>
        /// Persists any free form entity to the backing data context.
        /// </summary>
        /// <typeparam name="TEntity">The type of the free instance entity.</typeparam>
        public void Persist<TEntity>(TEntity entity) where TEntity : Entity
        {
            // The cast fails when the runtime type of the entity is not TEntity itself, because
            // GetTable returns the table of the runtime type.
            Table<TEntity> table = (Table<TEntity>)DataContext.GetTable(entity.GetType());

            // Contains queries the database, so an entity already stored is neither inserted nor
            // queued again.
            if (!table.Contains(entity))
            {
                table.InsertOnSubmit(entity);
                // Persist both inserts on this context and queues a replay. The replay then needs
                // a NewEntityOperation for the same guid, or it throws.
                _operationStack.StackOperation(entity, Operation.Insert);
                RegisterForChanges(entity);
            }
        }

        /// <summary>
        /// Deletes any free form entity from the backing data context.
        /// </summary>
        /// <typeparam name="TEntity">The type of the free instance entity.</typeparam>
        public void Delete<TEntity>(TEntity entity) where TEntity : Entity
        {
            Table<TEntity> table = (Table<TEntity>)DataContext.GetTable(entity.GetType());

            // Deleting an entity that is not in the table is ignored.
            if (table.Contains(entity))
            {
                table.DeleteOnSubmit(entity);
                _operationStack.StackOperation(entity, Operation.Delete);
            }
        }

        /// <summary>
        /// Executes the set of accumulated property change subscriber operations and the accumulated operation
        /// stack against the provided datacontext.
        /// </summary>
        public DataChanges Execute(ManagedDataContext context)
        {
            return _operationStack.Execute(context);
        }
    }

    /// <summary>
    /// This class is simply a generic registration holder for non-persistabnce dependance to 
    /// entities to prevent working plateform dependances with the working WCF serialization
    /// code.
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    internal class PropertyChangeRegistration<TEntity> where TEntity : Entity
    {
        private readonly TEntity _entity;
        private readonly DataContextOperationStack _stack;

        internal PropertyChangeRegistration(TEntity entity, DataContextOperationStack stack)
        {
            _entity = entity;
            _stack = stack;

            // The entity keeps a reference to this registration through the handler, and it is
            // never unsubscribed.
            _entity.OnPropertyChanged += _entity_PropertyChanged;
        }

        private void _entity_PropertyChanged(
            object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Every change notification queues its own operation, including changes made while a
            // replay sets properties.
            _stack.StackOperation(new DataContextOperationStack.PropertyChangedOperation
                (_entity, e.PropertyName));
        }
    }
}
