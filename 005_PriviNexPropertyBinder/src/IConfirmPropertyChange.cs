/*
 * Declares confirmation calls for discarding or committing changes, each given an entity name and
 * the changed binders.
 */
using System.Collections.Generic;

namespace PriviNex.PropertyBinder
{
    public interface IConfirmPropertyChange
    {
        bool DiscardChanges(string entityName, IEnumerable<IPropertyBinder> changedProperties);
        bool CommitChanges(string entityName, IEnumerable<IPropertyBinder> changedProperties);
    }

}
