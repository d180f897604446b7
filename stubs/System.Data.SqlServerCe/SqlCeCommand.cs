// Stand-in for SQL Server Compact's SqlCeCommand (no registry serves it and it needs native Windows
// code): runs the command on SQLite, translating where the two dialects differ.
using System.Data.SqlTypes;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public class SqlCeCommand
	{
		private SqliteCommand command;
		private string commandText;
		private SqlCeParameterCollection parameters = new SqlCeParameterCollection();

		internal SqlCeCommand(SqliteCommand command)
		{
			this.command = command;
		}

		public string CommandText
		{
			get { return commandText; }
			set { commandText = value; }
		}

		public SqlCeParameterCollection Parameters
		{
			get { return parameters; }
		}

		public int ExecuteNonQuery()
		{
			Prepare();
			try
			{
				return command.ExecuteNonQuery();
			}
			catch (SqliteException e)
			{
				throw new SqlCeException(e);
			}
		}

		public SqlCeDataReader ExecuteReader()
		{
			Prepare();
			try
			{
				return new SqlCeDataReader(command.ExecuteReader());
			}
			catch (SqliteException e)
			{
				throw new SqlCeException(e);
			}
		}

		/// <summary>
		/// SQLite gives whole numbers as long; SQL Server Compact gives @@IDENTITY as a decimal and
		/// COUNT(*) as an int.
		/// </summary>
		public object ExecuteScalar()
		{
			Prepare();
			object value;
			try
			{
				value = command.ExecuteScalar();
			}
			catch (SqliteException e)
			{
				throw new SqlCeException(e);
			}
			if (value is long && commandText.IndexOf("@@IDENTITY", StringComparison.OrdinalIgnoreCase) >= 0)
				return new SqlDecimal((long)value);
			if (value is long)
				return (int)(long)value;
			return value;
		}

		/// <summary>
		/// An identity column becomes SQLite's own row ID, @@IDENTITY the last row ID of this
		/// connection; the '?' parameters are bound in the order they were added.
		/// </summary>
		private void Prepare()
		{
			string sql = Regex.Replace(commandText, @"\bint\s+IDENTITY\s+PRIMARY\s+KEY\b", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
			command.CommandText = Regex.Replace(sql, "@@IDENTITY", "last_insert_rowid()", RegexOptions.IgnoreCase);
			command.Parameters.Clear();
			foreach (SqlCeParameter parameter in parameters)
			{
				SqliteParameter sqliteParameter = new SqliteParameter();
				sqliteParameter.Value = parameter.Value;
				command.Parameters.Add(sqliteParameter);
			}
		}
	}
}
