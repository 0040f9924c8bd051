using System;
using System.Data.Linq;

namespace PriviNex.LINQ2SQLExtentions
{
    /// <summary>
    /// An event args subclass that simply contains a single data context instance.
    /// </summary>
    public class DataContextEventArgs : EventArgs
    {
        # region Fields

        /// <summary>
        /// The event data context.
        /// </summary>
        public readonly ManagedDataContext DataContext;

        # endregion

        # region Constructors

        /// <summary>
        /// Constructs the event args instance using a provided data context instance.
        /// </summary>
        public DataContextEventArgs(ManagedDataContext context)
        {
            // The context is stored by reference.
            DataContext = context;
        }

        # endregion
    }

    /// <summary>
    /// These event args pass the full change set to OnSubmitChanges handlers.
    /// </summary>
    public class DataChangesEventArgs : DataContextEventArgs
    {
         # region Fields

        /// <summary>
        /// The event data changes.
        /// </summary>
        public readonly DataChanges DataChanges;

        # endregion

        # region Constructors

        /// <summary>
        /// Constructs the event args instance using a provided data context instance.
        /// </summary>
        public DataChangesEventArgs(ManagedDataContext context, DataChanges dataChanges)
            : base(context)
        {
            // DataChanges is stored by reference, so handlers see the same lists the submit
            // returned.
            this.DataChanges = dataChanges;
        }

        # endregion
    }
}
