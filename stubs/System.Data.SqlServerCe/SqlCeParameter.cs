// Stand-in for SQL Server Compact's SqlCeParameter and SqlCeParameterCollection (no registry serves
// them and they need native Windows code): the values that SqlCeCommand binds.
using System.Collections;

namespace System.Data.SqlServerCe
{
	public class SqlCeParameter
	{
		private string parameterName;
		private object value;

		/// <summary>
		/// SQLite takes its type from the value, so the type is not kept.
		/// </summary>
		public SqlCeParameter(string parameterName, SqlDbType dbType)
		{
			this.parameterName = parameterName;
		}

		public string ParameterName
		{
			get { return parameterName; }
		}

		public object Value
		{
			get { return value; }
			set { this.value = value; }
		}
	}

	public class SqlCeParameterCollection : IEnumerable
	{
		private ArrayList parameters = new ArrayList();

		public SqlCeParameter Add(SqlCeParameter parameter)
		{
			parameters.Add(parameter);
			return parameter;
		}

		public SqlCeParameter this[string parameterName]
		{
			get
			{
				foreach (SqlCeParameter parameter in parameters)
					if (parameter.ParameterName == parameterName)
						return parameter;
				throw new IndexOutOfRangeException(parameterName);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return parameters.GetEnumerator();
		}
	}
}
