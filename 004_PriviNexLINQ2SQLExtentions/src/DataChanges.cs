using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Data.Linq;

namespace PriviNex.LINQ2SQLExtentions
{
    /// <summary>
    /// Encapsulates the theree sets of data changes that all datacontexts
    /// are responsbile for.
    /// </summary>
    public class DataChanges
    {
        /// <summary>
        /// Encapsulates the collection of deleted entities
        /// </summary>
        public List<object> Deletes
        {
            get
            {
                // The list itself is returned, so callers can change what later handlers see.
                return _deletes;
            }
        }

        /// <summary>
        /// Encapsulates the collection of updates entities
        /// </summary>
        public List<object> Updates
        {
            get
            {
                return _updates;
            }
        }

        /// <summary>
        /// Encapsulates the collection of created entities
        /// </summary>
        public List<object> Inserts
        {
            get
            {
                return _inserts;
            }
        }

        /// <summary>
        /// Encapsulates the collection of conflicted entities
        /// </summary>
        public List<ObjectChangeConflict> Conflicts
        {
            get
            {
                return _conflicts;
            }
        }

        /// <summary>
        /// Returns the set of inserted entities of the specified
        /// type.
        /// </summary>
        public List<TEntity> GetInserts<TEntity>() where TEntity : Entity
        {
            // Only items that are TEntity or derived from it are kept. Other entries are skipped
            // without error.
            return GetTypedList<TEntity>(_inserts);
        }

        /// <summary>
        /// Returns the set of deleted entities of the specified
        /// type.
        /// </summary>
        public List<TEntity> GetDeletes<TEntity>() where TEntity : Entity
        {
            return GetTypedList<TEntity>(_deletes);
        }

        /// <summary>
        /// Returns the set of updatd entities of the specified
        /// type.
        /// </summary>
        public List<TEntity> GetUpdates<TEntity>() where TEntity : Entity
        {
            return GetTypedList<TEntity>(_updates);
        }

        # region Private

        /// <summary>
        /// Iterates through the provided lsit and adds the instances
        /// to a new typed list instanec that are of the
        /// same type
        /// </summary>
        private List<TEntity> GetTypedList<TEntity>(List<object> list) where TEntity : Entity
        {
            // A new list is built on every call, and an empty source gives an empty list. For
            // example, inserts [A1, B1, A2] with TEntity A give [A1, A2].
            List<TEntity> typedList = new List<TEntity>();

            foreach (object item in list)
                if (item is TEntity)
                    typedList.Add((TEntity)item);

            return typedList;
        }

        /// <summary>
        /// Stores the deleted entities.
        /// </summary>
        private List<object> _deletes = new List<object>();

        /// <summary>
        /// Stores the updated entities.
        /// </summary>
        private List<object> _updates = new List<object>();

        /// <summary>
        /// Stores the inserted (new) entities.
        /// </summary>
        private List<object> _inserts = new List<object>();

        /// <summary>
        /// Stores the conflicted entities.
        /// </summary>
        private List<ObjectChangeConflict> _conflicts = new List<ObjectChangeConflict>();

        # endregion
    }
}
