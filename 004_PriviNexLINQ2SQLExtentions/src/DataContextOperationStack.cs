using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Linq;
using System.Transactions;
using System.Reflection;
using System.Data.SqlClient;

namespace PriviNex.LINQ2SQLExtentions
{
    /// <summary>
    /// An entity operation can either be insert, delete or
    /// new.
    /// </summary>
    public enum Operation { Insert, Delete, New }

    /// <summary>
    /// Defines a stackable operation of a particular operation 
    /// during a transient sessoin.
    /// </summary>
    public class DataContextOperationStack
    {
        /// <summary>
        /// Clears the operation stack.
        /// </summary>
        public void Clear()
        {
            // Only the queued operations are dropped. Entries in DeserializedNewEntities stay, so
            // later inserts and property replays can still find them by guid.
            _operationQueue.Clear();
        }

        /// <summary>
        /// Adds a new operation of the specified type to this stack.
        /// </summary>
        internal void StackOperation(Entity entity, Operation operation)
        {
            // Operation.New is ignored here. New entities are queued through NewEntityOperation,
            // which needs the entity's compile-time type.
            switch (operation)
            {
                case Operation.Insert:
                    StackOperation(new InsertEntityOperation(entity));
                    break;
                case Operation.Delete:
                    StackOperation(new DeleteEntityOperation(entity));
                    break;
            }
        }

        /// <summary>
        /// Adds a new entity operation to this stack.
        /// </summary>
        internal void StackOperation(EntityOperation operation)
        {
            _operationQueue.Enqueue(operation);
        }

        /// <summary>
        /// Executes the entity operation stack against the provided database context.
        /// </summary>
        /// <param name="dataContext"></param>
        /// <returns></returns>
        public DataChanges Execute(ManagedDataContext dataContext)
        {
            DataChanges dataChanges = null;

            // Replay and submit share one scope, so a failing operation or submit rolls back
            // everything the queue did.
            using (TransactionScope scope = new TransactionScope())
            {
                // The queue is drained as it runs, so operations are gone even when the scope does
                // not complete. Order matters: a NewEntityOperation must run before any insert or
                // property change that looks up its guid.
                while (_operationQueue.Count > 0)
                    _operationQueue.Dequeue().Execute(dataContext, this);

                // With the default overload, conflicts are resolved by keeping the current values.
                // Within this scope a conflict still aborts it, since the writes of a submit in
                // conflict are undone only with the transaction that they were made in.
                dataChanges = dataContext.SubmitChangesAndResolveConflicts();

                scope.Complete();
            }

            return dataChanges;
        }

        /// <summary>
        /// Indicates whether or not there are operations
        /// on this stack.
        /// </summary>
        public bool HasOperations
        {
            get
            {
                return _operationQueue.Count > 0;
            }
        }

        /// <summary>
        /// Contains the queued set of entity operations to
        /// send to the data context.
        /// </summary>
        private Queue<EntityOperation> _operationQueue =
            new Queue<EntityOperation>();

        /// <summary>
        /// Stores a set of entities that have been created
        /// since being pulled out across a serialization
        /// boundary.
        /// </summary>
        /// <remarks>
        /// Entities that have an operation on this stack  
        /// are retreived from this dictionary upon excution
        /// of the stack. this indicates that those entities 
        /// are the new entities that are to be used instead
        /// of the originaly casued entities.
        /// 
        /// This consequently means that any property changed
        /// operations on these serialized new entities will
        /// be attached to these new entities instead of the 
        /// server-side instanitated entities
        /// </remarks>
        internal readonly 
            Dictionary<DataContext, Dictionary<Guid, Entity>>
                DeserializedNewEntities = 
            new Dictionary<DataContext,
                Dictionary<Guid, Entity>>();

        #region Operation Classes

        /// <summary>
        /// Performs an operation on the provided data
        /// context.
        /// </summary>
        public abstract class EntityOperation
        {
            /// <summary>
            /// Executes this operation.
            /// </summary>
            public abstract void Execute(DataContext context,
                DataContextOperationStack stack);

            /// <summary>
            /// Constructor
            /// </summary>
            public EntityOperation(Entity entity)
            {
                OperationEntity = entity;
            }

            /// <summary>
            /// Returns the entity that this entity operation
            /// refers to.
            /// </summary>
            public Entity OperationEntity;
        }

        /// <summary>
        /// Performs an insert operation of the provided
        /// entity.
        /// </summary>
        public class InsertEntityOperation : EntityOperation
        {
            /// <summary>
            /// Inserts the entity into the context tabel.
            /// </summary>
            public override void Execute(DataContext context,
                DataContextOperationStack stack)
            {
                // This inserts the server-side instance made by NewEntityOperation, not the
                // serialized one. A missing NewEntityOperation for this guid throws
                // KeyNotFoundException.
                context.GetTable(OperationEntity.GetType()).
                    InsertOnSubmit(
                        stack.DeserializedNewEntities
                                [context][OperationEntity.TransientGuid]);
            }

            public InsertEntityOperation(Entity entity)
                : base(entity) { }
        }

        /// <summary>
        /// Performs the delete operation of the provided
        /// entities.
        /// </summary>
        public class DeleteEntityOperation : EntityOperation
        {
            /// <summary>
            /// Deltes the entity from the data context.
            /// </summary>
            public override void Execute(DataContext context,
                DataContextOperationStack stack)
            {
                // Like the other operations, this maps the recorded instance to its context copy.
                context.GetTable(OperationEntity.GetType()).
                    DeleteOnSubmit(OperationEntity.GetOnContext(context));
            }
            
            public DeleteEntityOperation(Entity entity)
                : base(entity) { }
        }

        /// <summary>
        /// Performs the set operation on the specified property on the provided single entity.
        /// </summary>
        public class PropertyChangedOperation : EntityOperation
        {
            /// <summary>
            /// The specific property to change.
            /// </summary>
            public readonly PropertyInfo PropertyInfo;

            /// <summary>
            /// The value to set the property to.
            /// </summary>
            public object Value;

            public PropertyChangedOperation(
                Entity entity, string propertyName)
                : base(entity)
            {
                // Single throws when no public property has this name. It also throws when more
                // than one does, for example a property hidden by new in a derived type.
                PropertyInfo = entity.GetType().GetProperties().
                    Single(p => p.Name == propertyName);

                // The value is read when the change is recorded, so later edits of the same
                // property add their own operations and the last one replayed wins.
                Value = PropertyInfo.GetValue(entity, null);
            }

            /// <summary>
            /// Performs the equivilent of setting the
            /// (property/value) dynamically effected.
            /// </summary>
            public override void Execute(DataContext context,
                DataContextOperationStack stack)
            {
                Entity entity;

                // An entity already in the database maps to its context copy. Otherwise it must be
                // one made by NewEntityOperation, or the dictionary lookup throws.
                if ((entity = OperationEntity.GetOnContext(context)) != null)
                    OperationEntity = entity;
                else
                    OperationEntity = stack.DeserializedNewEntities
                        [context][OperationEntity.TransientGuid];

                // Entity-valued properties are mapped the same way, so associations point at
                // instances tracked by this context.
                if (Value is Entity)
                {
                    if ((entity = ((Entity)Value).GetOnContext(context)) != null)
                        Value = entity;
                    else
                        Value = stack.DeserializedNewEntities[context][
                            ((Entity)Value).TransientGuid];
                }

                // Setting the property on the context instance lets LINQ to SQL track it as an
                // update, or as part of a pending insert.
                PropertyInfo.SetValue(OperationEntity, Value, null);
            }
        }

        /// <summary>
        /// Creates an entity by name.
        /// </summary>
        public class NewEntityOperation<TEntity> : EntityOperation 
            where TEntity : Entity
        {
            /// <summary>
            /// Adds the instanitated entity to the NewEntities collection
            /// if it does not already contain it.
            /// </summary>
            public override void Execute(DataContext context,
                DataContextOperationStack stack)
            {
                Dictionary<Guid, Entity> entities;
                
                // One guid map is kept per context, so replaying on a second context builds fresh
                // instances.
                if (!stack.DeserializedNewEntities.ContainsKey(context))
                {
                    entities = new Dictionary<Guid, Entity>();
                    stack.DeserializedNewEntities.Add(context, entities);
                }
                else
                {
                    entities = stack.DeserializedNewEntities[context];
                }

                // CreateInstance needs a public parameterless constructor and returns null if the
                // type name isn't found, so the cast then yields null.
                TEntity entity = (TEntity)Assembly.
                        GetAssembly(typeof(TEntity))
                            .CreateInstance(typeof(TEntity).FullName);

                // A duplicate NewEntityOperation for the same guid keeps the first instance. The
                // freshly created one is discarded.
                if (!entities.ContainsKey(OperationEntity.TransientGuid))
                    entities.Add(OperationEntity.TransientGuid, entity);
            }

            public NewEntityOperation(TEntity entity) : base(entity) { }
        }

        #endregion
    }
}
