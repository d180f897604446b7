// Stand-in for SQL Server Compact's SqlCeEngine (no registry serves it and it needs native Windows
// code): makes the database file, through SQLite.
using System;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public class SqlCeEngine : IDisposable
	{
		private string connectionString;

		public SqlCeEngine(string connectionString)
		{
			this.connectionString = connectionString;
		}

		/// <summary>
		/// Opening a connection makes the empty file.
		/// </summary>
		public void CreateDatabase()
		{
			SqliteConnection connection = new SqliteConnection(connectionString);
			try
			{
				connection.Open();
			}
			catch (SqliteException e)
			{
				throw new SqlCeException(e);
			}
			finally
			{
				connection.Close();
			}
		}

		public void Dispose()
		{
		}
	}
}
