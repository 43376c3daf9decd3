// Stand-in for the host's local reference-data database (SQL Server Compact, System.Data.SqlServerCe).
// It holds only the members the plug-in calls and hands them on to SQLite through Mono.Data.Sqlite:
// "Data Source = <file>" names an SQLite file.
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : IDisposable
    {
        readonly SqliteConnection connection = new SqliteConnection();

        public string ConnectionString
        {
            get { return connection.ConnectionString; }
            set { connection.ConnectionString = value; }
        }

        public void Open()
        {
            connection.Open();
        }

        public void Close()
        {
            connection.Close();
        }

        public SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand(connection.CreateCommand());
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }

    public sealed class SqlCeCommand : IDisposable
    {
        readonly SqliteCommand command;

        internal SqlCeCommand(SqliteCommand command)
        {
            this.command = command;
        }

        /// <summary>
        /// The command text is run by SQLite, so it must be SQL that SQLite accepts, whereas SQL
        /// Server Compact parses its own T-SQL dialect and would reject some SQLite syntax.
        /// </summary>
        public string CommandText
        {
            get { return command.CommandText; }
            set { command.CommandText = value; }
        }

        public SqlCeDataReader ExecuteReader()
        {
            return new SqlCeDataReader(command.ExecuteReader());
        }

        public void Dispose()
        {
            command.Dispose();
        }
    }

    public sealed class SqlCeDataReader : IDisposable
    {
        readonly SqliteDataReader reader;

        internal SqlCeDataReader(SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public object this[string name]
        {
            get { return reader[name]; }
        }

        public bool Read()
        {
            return reader.Read();
        }

        public void Dispose()
        {
            reader.Dispose();
        }
    }
}
