using System;

namespace PriviNex.LINQ2SQLExtentions
{
    /// <summary>
    /// An event args subclass that simply contains a single entity instance.
    /// </summary>
    public class EntityEventArgs<TEntity> : EventArgs
    {
        # region Fields

        /// <summary>
        /// The event entity.
        /// </summary>
        public readonly TEntity Entity;

        # endregion

        # region Constructors

        /// <summary>
        /// Constructs a new event args instance using he provided entity.
        /// </summary>
        public EntityEventArgs(TEntity entity)
        {
            // The entity is stored by reference.
            this.Entity = entity;
        }


        # endregion
    }
}
