// Stand-in for SQL Server Compact's SqlCeException, SqlCeErrorCollection and SqlCeError (no
// registry serves them and they need native Windows code): an SQLite error and its message.
using System.Collections;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public class SqlCeException : Exception
	{
		private SqlCeErrorCollection errors = new SqlCeErrorCollection();

		internal SqlCeException(SqliteException e) : base(e.Message, e)
		{
			errors.Add(new SqlCeError(e));
		}

		public SqlCeErrorCollection Errors
		{
			get { return errors; }
		}
	}

	public class SqlCeErrorCollection : IEnumerable
	{
		private ArrayList errors = new ArrayList();

		internal void Add(SqlCeError error)
		{
			errors.Add(error);
		}

		public IEnumerator GetEnumerator()
		{
			return errors.GetEnumerator();
		}
	}

	/// <summary>
	/// NativeError is SQLite's result code; SQLite gives no error parameters.
	/// </summary>
	public class SqlCeError
	{
		private SqliteException e;

		internal SqlCeError(SqliteException e)
		{
			this.e = e;
		}

		public int HResult
		{
			get { return e.HResult; }
		}

		public string Message
		{
			get { return e.Message; }
		}

		public int NativeError
		{
			get { return (int)e.ErrorCode; }
		}

		public string Source
		{
			get { return e.Source; }
		}

		public int[] NumericErrorParameters
		{
			get { return new int[0]; }
		}

		public string[] ErrorParameters
		{
			get { return new string[0]; }
		}
	}
}
