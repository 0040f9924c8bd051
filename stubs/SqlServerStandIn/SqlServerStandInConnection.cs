// Stands in for SQL Server, which can't be had here: a connection that LINQ to SQL takes through
// DataContext(IDbConnection) and that hands each statement on to SQLite, in the database file that
// its connection string names ("Data Source=file.db").
using System.Data;
using System.Data.Common;
using System.Transactions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public class SqlServerStandInConnection : DbConnection
    {
        private readonly SqliteConnection _sqlite;
        private Transaction _enlistedOnOpen;

        public SqlServerStandInConnection(string connectionString)
        {
            _sqlite = new SqliteConnection(connectionString);
        }

        public override string ConnectionString
        {
            get { return _sqlite.ConnectionString; }
            set { _sqlite.ConnectionString = value; }
        }

        public override string Database { get { return _sqlite.Database; } }
        public override string DataSource { get { return _sqlite.DataSource; } }

        /// <summary>
        /// LINQ to SQL picks its dialect from this: version 10 is SQL Server 2008.
        /// </summary>
        public override string ServerVersion { get { return "10.00.1600"; } }

        public override ConnectionState State { get { return _sqlite.State; } }

        public override void Open()
        {
            // SQLite enlists itself in the ambient transaction on Open.
            _sqlite.Open();
            _enlistedOnOpen = Transaction.Current;
        }

        public override void Close()
        {
            _sqlite.Close();
        }

        /// <summary>
        /// LINQ to SQL enlists after opening; a second enlistment in the same transaction would
        /// throw, so only another transaction is handed on.
        /// </summary>
        public override void EnlistTransaction(Transaction transaction)
        {
            if (transaction != _enlistedOnOpen)
                _sqlite.EnlistTransaction(transaction);
        }

        public override void ChangeDatabase(string databaseName)
        {
            _sqlite.ChangeDatabase(databaseName);
        }

        protected override DbTransaction BeginDbTransaction(System.Data.IsolationLevel isolationLevel)
        {
            return new SqlServerStandInTransaction(_sqlite.BeginTransaction(isolationLevel), this);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlServerStandInCommand(_sqlite.CreateCommand(), this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _sqlite.Dispose();
            base.Dispose(disposing);
        }
    }
}
