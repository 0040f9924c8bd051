// Stands in for SQL Server's command: it rewrites the T-SQL form that LINQ to SQL emits for an
// identity column and SQLite does not take, and runs the statement on SQLite.
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public class SqlServerStandInCommand : DbCommand
    {
        private static readonly Regex ScopeIdentity = new Regex(@"\s*SELECT CONVERT\(\w+,SCOPE_IDENTITY\(\)\) AS \[value\]$");

        private readonly SqliteCommand _sqlite;
        private DbConnection _connection;

        public SqlServerStandInCommand(SqliteCommand sqlite, DbConnection connection)
        {
            _sqlite = sqlite;
            _connection = connection;
        }

        /// <summary>
        /// The identity read that follows an insert becomes SQLite's last_insert_rowid().
        /// </summary>
        public override string CommandText
        {
            get { return _sqlite.CommandText; }
            // The getter returns the rewritten text rather than the text that was set, unlike
            // SqlCommand, which gives back what it was given.
            set { _sqlite.CommandText = ScopeIdentity.Replace(value, ";\nSELECT last_insert_rowid() AS [value]"); }
        }

        public override int CommandTimeout
        {
            get { return _sqlite.CommandTimeout; }
            set { _sqlite.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return _sqlite.CommandType; }
            set { _sqlite.CommandType = value; }
        }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return _sqlite.UpdatedRowSource; }
            set { _sqlite.UpdatedRowSource = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return _connection; }
            set { _connection = value; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return _sqlite.Parameters; }
        }

        private SqlServerStandInTransaction _transaction;

        protected override DbTransaction DbTransaction
        {
            get { return _transaction; }
            set
            {
                _transaction = (SqlServerStandInTransaction)value;
                _sqlite.Transaction = _transaction == null ? null : _transaction.Sqlite;
            }
        }

        public override void Cancel()
        {
            _sqlite.Cancel();
        }

        public override int ExecuteNonQuery()
        {
            return _sqlite.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            return _sqlite.ExecuteScalar();
        }

        public override void Prepare()
        {
            _sqlite.Prepare();
        }

        protected override DbParameter CreateDbParameter()
        {
            return _sqlite.CreateParameter();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return _sqlite.ExecuteReader(behavior);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _sqlite.Dispose();
            base.Dispose(disposing);
        }
    }
}
