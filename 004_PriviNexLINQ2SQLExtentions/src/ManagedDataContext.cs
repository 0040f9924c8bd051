using System.Data.Linq;
using System.Data;
using System.Data.Linq.Mapping;
using System.Transactions;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace PriviNex.LINQ2SQLExtentions
{
    /// <summary>
    /// A managed data conetxt class The goal of this class is to
    /// manage changes on the datacontext automatically
    /// </summary>
    /// <remarks>
    /// This data context type does not require the DataContext
    /// to be serialized across boundaries of any sort because the data stored in it
    /// or data associated with it is not relevent to the application itself
    /// but rather the business objects applied to the DataContext are.
    /// </remarks>
    public class ManagedDataContext : DataContext
    {
        # region Events

        /// <summary>
        /// Notifies subscribers that entities were updated on this data context after a submit
        /// changes call.
        /// </summary>
        public event EventHandler<EntitiesEventArgs> OnEntitiesUpdated;

        /// <summary>
        /// Notifies subscribers that entities were deleted on this data context after a submit
        /// changes call.
        /// </summary>
        public event EventHandler<EntitiesEventArgs> OnEntitiesDeleted;

        /// <summary>
        /// Notifies subscribers that entities were created on this data context after a submit
        /// changes call.
        /// </summary>
        public event EventHandler<EntitiesEventArgs> OnEntitiesInserted; 

        /// <summary>
        /// Notifies of events of all changes made to the data context after the changes for this
        /// instance were submitted.
        /// </summary>
        public event EventHandler<DataChangesEventArgs> OnSubmitChanges;

        # endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the DataContext class with a specified database connection string.
        /// </summary>
        /// <param name="fileOrServerConection"></param>
        /// <remarks>Pass your conneciton string to the base constructor.</remarks>
        public ManagedDataContext(string fileOrServerConection)
            : base(fileOrServerConection)
        {
        }

        /// <summary>
        /// Initializes a new instance of the DataContext class by using an existing IDbConnection object.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="mappingSource"></param>
        /// <remarks>Pass your conneciton string to the base constructor.</remarks>
        public ManagedDataContext(IDbConnection connection, MappingSource mappingSource)
            : base(connection, mappingSource)
        {
        }

        /// <summary>
        /// Initializes a new instance of the DataContext class by specifying a database connection string and a mapping source.
        /// </summary>
        /// <param name="fileOrServerConection"></param>
        /// <param name="mappingSource"></param>
        /// <remarks>Pass your conneciton string to the base constructor.</remarks>
        public ManagedDataContext(string fileOrServerConection, MappingSource mappingSource)
            : base(fileOrServerConection, mappingSource)
        {
        }

        /// <summary>
        /// Initializes a new instance of the DataContext class by using an existing IDbConnection object.
        /// </summary>
        /// <param name="connection"></param>
        /// <remarks>Pass your conneciton string to the base constructor.</remarks>
        public ManagedDataContext(IDbConnection connection) : base(connection)
        {
        }

        #endregion Constructors

        # region Methods

        /// <summary>
        /// Submits the changes in the database context and resolves conflicts by
        /// keeping the current values
        /// </summary>
        public DataChanges SubmitChangesAndResolveConflicts()
        {
            // With KeepCurrentValues, local edits win over the database values during conflict
            // resolution.
            return SubmitChangesAndResolveConflicts(RefreshMode.KeepCurrentValues);
        }

        /// <summary>
        /// Submits the changes in the data context and resolves
        /// conflicts according to the provided refresh mode. 
        /// </summary>
        /// <param name="refreshMode"></param>
        /// <returns>Returns the set of entities that were deleted, updated, inserted or in conflict.</returns>
        public DataChanges SubmitChangesAndResolveConflicts(RefreshMode refreshMode)
        {
            // The change set is captured before submitting, because submitting clears it.
            ChangeSet changes = GetChangeSet();

            DataChanges dataChanges = new DataChanges();

            // With nothing pending, an empty DataChanges is returned and no events are raised, not
            // even OnSubmitChanges.
            if (changes.Updates.Count == 0 &&
                (changes.Inserts.Count == 0 && changes.Deletes.Count == 0))
                return dataChanges;

            dataChanges.Deletes.AddRange(changes.Deletes);
            dataChanges.Updates.AddRange(changes.Updates);
            dataChanges.Inserts.AddRange(changes.Inserts);

            using (TransactionScope scope = new TransactionScope())
            {
                try
                {
                    // ContinueOnConflict tries every change first and then throws once with all
                    // conflicts gathered in ChangeConflicts.
                    SubmitChanges(ConflictMode.ContinueOnConflict);
                    scope.Complete();
                }
                catch (ChangeConflictException)
                {
                    dataChanges.Conflicts.AddRange(ChangeConflicts);

                    foreach (ObjectChangeConflict change in dataChanges.Conflicts)
                    {
                        // A row deleted in the database counts as a delete rather than an update
                        // in the reported changes.
                        if (change.IsDeleted)
                        {
                            dataChanges.Deletes.Add(change.Object);
                            dataChanges.Updates.Remove(change.Object);
                        }

                        // With autoResolveDeletes true, conflicts on rows already deleted are
                        // resolved instead of throwing again.
                        change.Resolve(refreshMode, true);
                    }
                }
            }

            // A submit in conflict leaves its scope incomplete, so its writes are rolled back, and
            // every change is submitted again, with the values that the refresh mode kept.
            if (dataChanges.Conflicts.Count > 0)
                using (TransactionScope scope = new TransactionScope())
                {
                    SubmitChanges();
                    scope.Complete();
                }

            // Events fire only after the scope is disposed, so handlers run after commit. Order is
            // deletes, updates, inserts, then the summary.
            if (OnEntitiesDeleted != null && dataChanges.Deletes.Count > 0)
                OnEntitiesDeleted(this, new EntitiesEventArgs(dataChanges.Deletes, this));

            if (OnEntitiesUpdated != null && dataChanges.Updates.Count > 0)
                OnEntitiesUpdated(this, new EntitiesEventArgs(dataChanges.Updates, this));

            if (OnEntitiesInserted != null && dataChanges.Inserts.Count > 0)
                OnEntitiesInserted(this, new EntitiesEventArgs(dataChanges.Inserts, this));

            if (OnSubmitChanges != null)
                OnSubmitChanges(this, new DataChangesEventArgs(this, dataChanges));

            return dataChanges;
        }

        # endregion
    }
}
