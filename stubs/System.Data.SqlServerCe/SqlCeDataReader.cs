// Stand-in for SQL Server Compact's SqlCeDataReader (no registry serves it and it needs native
// Windows code): reads the rows of an SQLite reader.
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public class SqlCeDataReader
	{
		private SqliteDataReader reader;

		internal SqlCeDataReader(SqliteDataReader reader)
		{
			this.reader = reader;
		}

		public bool Read()
		{
			try
			{
				return reader.Read();
			}
			catch (SqliteException e)
			{
				throw new SqlCeException(e);
			}
		}

		public void Close()
		{
			reader.Close();
		}

		public object GetValue(int ordinal)
		{
			return reader.GetValue(ordinal);
		}

		public bool GetBoolean(int ordinal)
		{
			return reader.GetBoolean(ordinal);
		}

		public int GetInt32(int ordinal)
		{
			return reader.GetInt32(ordinal);
		}

		public float GetFloat(int ordinal)
		{
			return reader.GetFloat(ordinal);
		}

		public string GetString(int ordinal)
		{
			return reader.GetString(ordinal);
		}

		public DateTime GetDateTime(int ordinal)
		{
			return reader.GetDateTime(ordinal);
		}
	}
}
