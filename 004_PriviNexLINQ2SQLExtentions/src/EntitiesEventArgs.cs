using System.Collections.Generic;
using System.Data.Linq;

namespace PriviNex.LINQ2SQLExtentions
{
    /// <summary>
    /// An event args subclass that simply contains a list
    /// of entities and the accosiated collection containg the entity.
    /// </summary>
    public class EntitiesEventArgs : DataContextEventArgs
    {
         # region Fields

        /// <summary>
        /// The event list of entities.
        /// </summary>
        public readonly IList<object> Entities;

        # endregion

         # region Constructors

        /// <summary>
        /// Constructs a new event args instance
        /// using the providede data context and entity list.
        /// </summary>
        public EntitiesEventArgs(IList<object> entities, ManagedDataContext context)
            : base(context)
        {
            // The list is not copied, so it is the same list held by DataChanges.
            this.Entities = entities;
        }


         # endregion
    }
}
