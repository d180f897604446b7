// Stand-in for SQL Server Compact's SqlCeConnection (no registry serves it and it needs native
// Windows code): an SQLite connection to the same file.
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public class SqlCeConnection
	{
		private SqliteConnection connection;

		public SqlCeConnection(string connectionString)
		{
			connection = new SqliteConnection(connectionString);
		}

		public ConnectionState State
		{
			get { return connection.State; }
		}

		public void Open()
		{
			try
			{
				connection.Open();
			}
			catch (SqliteException e)
			{
				throw new SqlCeException(e);
			}
		}

		public void Close()
		{
			connection.Close();
		}

		public SqlCeCommand CreateCommand()
		{
			return new SqlCeCommand(connection.CreateCommand());
		}
	}
}
