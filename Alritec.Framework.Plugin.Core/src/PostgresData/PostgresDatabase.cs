/*
 * Runs one SQL text against a PostgreSQL connection whose connection string comes from
 * FeatureGate, loading the rows into a new DataTable. Each call opens its own connection and
 * closes it in finally. A ConstraintException is swallowed, and the table comes back as far as it
 * was filled. Any other failure is rethrown as DateBaseException with the original as inner
 * exception.
 */
using Alritec.Framework.Plugin.Core;
using Features;
using Npgsql;
using System;
using System.Data;

namespace PostgresData
{
	internal class PostgresDatabase
	{
		public static DataTable Query(string sql)
		{
			DataTable dataTable = new DataTable();
			IDbConnection dbConnection = null;
			try
			{
				dbConnection = new NpgsqlConnection();
				dbConnection.ConnectionString = PostgresDatabase.GetConnectionString();
				dbConnection.Open();
				IDbCommand dbCommand = dbConnection.CreateCommand();
				dbCommand.CommandText = sql;
				IDataReader dataReader = dbCommand.ExecuteReader();
				dataTable.Load(dataReader);
				dataReader.Close();
			}
			catch (ConstraintException)
			{
			}
			catch (Exception innerException)
			{
				throw new DateBaseException("", FeatureGate.GetString(75766), "", innerException);
			}
			finally
			{
				bool flag = dbConnection != null;
				if (flag)
				{
					dbConnection.Close();
				}
			}
			return dataTable;
		}

		private static string GetConnectionString()
		{
			string result = FeatureGate.GetString(76106);
			return result;
		}
	}
}
