// Stands in for SQL Server's transaction: a SQLite transaction that names the stand-in connection
// as its own, as LINQ to SQL checks.
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public class SqlServerStandInTransaction : DbTransaction
    {
        private readonly DbConnection _connection;

        public SqlServerStandInTransaction(SqliteTransaction sqlite, DbConnection connection)
        {
            Sqlite = sqlite;
            _connection = connection;
        }

        public SqliteTransaction Sqlite { get; private set; }

        protected override DbConnection DbConnection { get { return _connection; } }
        public override IsolationLevel IsolationLevel { get { return Sqlite.IsolationLevel; } }

        public override void Commit()
        {
            Sqlite.Commit();
        }

        public override void Rollback()
        {
            Sqlite.Rollback();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Sqlite.Dispose();
            base.Dispose(disposing);
        }
    }
}
