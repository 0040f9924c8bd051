/*
 * Hands out LINQ to SQL contexts through one shared instance, each built on the same connection
 * string with its Log set to a DebuggerWriter.
 */
namespace PriviNex.LINQ2SQLExtensions.UnitTests
{
    public class DataContextFactory 
    {
        public static readonly DataContextFactory INSTANCE = new DataContextFactory();
        public const string DEFAULT_CONNECTION_STRING = "server=(local);database=LIN2SQLExtensionsTestSuite;uid=sa;pwd=";
       
        private readonly TestClassesDataContext _dataContext;
        private DataContextFactory()
        {
            _dataContext = new TestClassesDataContext(DEFAULT_CONNECTION_STRING);
            _dataContext.Log = new DebuggerWriter();
        }

        /// <summary>
        /// Each call returns a separate context, so entities tracked by one are not tracked by
        /// another.
        /// </summary>
        public TestClassesDataContext GetNewDataContext() 
        {
            TestClassesDataContext result = new TestClassesDataContext(DataContextFactory.DEFAULT_CONNECTION_STRING);
            result.Log = new DebuggerWriter();
            return result;
        }

    }
}
