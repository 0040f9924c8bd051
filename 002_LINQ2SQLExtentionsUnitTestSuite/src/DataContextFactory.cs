/*
 * Builds the test database once per process and then hands out contexts for it. The constructor
 * runs when the static INSTANCE is first created: it deletes any existing database and creates a
 * fresh schema from the mapping. After that, each GetNewDataContext call returns a separate
 * context with a DebuggerWriter log attached.
 */
using PriviNex.LINQ2SQLExtensions;

namespace LINQ2SQLExtentionsUnitTestSuite
{
    public class DataContextFactory
    {
        public const string DEFAULT_CONNECTION_STRING = "server=(local);database=LIN2SQLExtensionsTestSuite;uid=sa;pwd=";

        public static readonly DataContextFactory INSTANCE = new DataContextFactory();

        private readonly TestClassesDataContext _dataContext;

        private DataContextFactory()
        {
            _dataContext = new TestClassesDataContext(DEFAULT_CONNECTION_STRING);
            if (_dataContext.DatabaseExists())
                _dataContext.DeleteDatabase();
            _dataContext.CreateDatabase();
        }

        public TestClassesDataContext GetNewDataContext()
        {
            // Each call makes a new context with its own identity cache, so tests can hold two
            // separate copies of one row.
            var context = new TestClassesDataContext(DEFAULT_CONNECTION_STRING);
            context.Log = new DebuggerWriter();
            return context;
        }
    }
}
