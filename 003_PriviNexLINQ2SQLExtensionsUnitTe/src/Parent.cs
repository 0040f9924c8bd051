/*
 * Finds the same Parent row in another data context by its ParentID, returning null if that
 * context has no such row.
 */
using System.Linq;

namespace PriviNex.LINQ2SQLExtensions.UnitTests
{
    public partial class Parent : Entity
    {
        public override Entity GetOnContext(System.Data.Linq.DataContext context)
        {
            return ((TestClassesDataContext)context).Parents.SingleOrDefault(e => e.ParentID == ParentID);
        }

    }
}
