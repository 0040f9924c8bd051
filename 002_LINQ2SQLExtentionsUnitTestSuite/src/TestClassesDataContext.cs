/*
 * Gives a typed LINQ to SQL context over ExtendedDataContext with Invoices and InvoiceItems
 * tables. The tables are mapped from the entity attributes. ClearAllData empties both tables so
 * each test starts without rows.
 */
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;
using PriviNex.LINQ2SQLExtensions;

namespace LINQ2SQLExtentionsUnitTestSuite
{
    public class TestClassesDataContext : ExtendedDataContext
    {
        /// <summary>
        /// Shared by every instance made with the constructors that take no mapping source, so the
        /// attribute mapping is built once.
        /// </summary>
        private static MappingSource mappingSource = new AttributeMappingSource();

        public void ClearAllData()
        {
            // Each DeleteAllOnSubmit enumerates its table, loading every row before marking it.
            // Items are queued before invoices, and one SubmitChanges sends all the deletes.
            InvoiceItems.DeleteAllOnSubmit(InvoiceItems);
            Invoices.DeleteAllOnSubmit(Invoices);
            SubmitChanges();
        }

        public TestClassesDataContext(string connection) : base(connection, mappingSource)
        {
        }

        public TestClassesDataContext(IDbConnection connection) : base(connection, mappingSource)
        {
        }

        public TestClassesDataContext(string connection, MappingSource mappingSource) : base(connection, mappingSource)
        {
        }

        public TestClassesDataContext(IDbConnection connection, MappingSource mappingSource)
            : base(connection, mappingSource)
        {
        }

        public Table<Invoice> Invoices
        {
            get
            {
                return this.GetTable<Invoice>();
            }
        }

        public Table<InvoiceItem> InvoiceItems
        {
            get
            {
                return this.GetTable<InvoiceItem>();
            }
        }
    }
}
