/*
 * Reads and writes a SQLite database file whose location comes from GetConnectionString. Every
 * method opens its own connection and closes it in finally, so no connection outlives a call. The
 * query methods load rows into a new DataTable and swallow ConstraintException, while the
 * non-query methods return the affected-row count. Any other failure is wrapped in
 * DateBaseException, with one message for reads and another for writes.
 */
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Util;
using Features;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace SQLiteData
{
	internal class SQLiteDatabase
	{
		/// <summary>
		/// The SQL text runs as given, and nothing is bound or escaped.
		/// </summary>
		public static DataTable Query(string sql)
		{
			DataTable dataTable = new DataTable();
			IDbConnection dbConnection = null;
			try
			{
				dbConnection = new SQLiteConnection();
				dbConnection.ConnectionString = SQLiteDatabase.GetConnectionString();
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

		/// <summary>
		/// Each dictionary key becomes the parameter name verbatim, so it must match the
		/// placeholder in sql. A null dictionary fails inside the try and surfaces as
		/// DateBaseException.
		/// </summary>
		public static DataTable QueryWithParameters(string sql, Dictionary<string, object> parameters)
		{
			DataTable dataTable = new DataTable();
			IDbCommand dbCommand = null;
			IDbConnection dbConnection = null;
			try
			{
				dbConnection = new SQLiteConnection();
				dbConnection.ConnectionString = SQLiteDatabase.GetConnectionString();
				dbConnection.Open();
				dbCommand = dbConnection.CreateCommand();
				dbCommand.CommandText = sql;
				foreach (string text in parameters.Keys)
				{
					IDbDataParameter dbDataParameter = dbCommand.CreateParameter();
					dbDataParameter.ParameterName = text;
					dbDataParameter.Value = parameters[text];
					dbCommand.Parameters.Add(dbDataParameter);
				}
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

		/// <summary>
		/// Returns the affected-row count from ExecuteNonQuery, wrapping any failure with the write
		/// message.
		/// </summary>
		public static int ExecuteNonQuery2(string sql)
		{
			int result = 0;
			SQLiteConnection sQLiteConnection = null;
			try
			{
				sQLiteConnection = new SQLiteConnection();
				using (SQLiteCommand sQLiteCommand = sQLiteConnection.CreateCommand())
				{
					sQLiteConnection.ConnectionString = SQLiteDatabase.GetConnectionString();
					sQLiteConnection.Open();
					sQLiteCommand.CommandText = sql;
					result = sQLiteCommand.ExecuteNonQuery();
				}
			}
			catch (Exception innerException)
			{
				throw new DateBaseException("", FeatureGate.GetString(75864), "", innerException);
			}
			finally
			{
				// State is checked because Open may have failed or never run, which leaves nothing
				// to close.
				bool flag = sQLiteConnection != null && sQLiteConnection.State != ConnectionState.Closed;
				if (flag)
				{
					sQLiteConnection.Close();
				}
			}
			return result;
		}

		/// <summary>
		/// The directory is a property value that defaults to empty, combined with a fixed file
		/// name and placed into a format template. With the empty default, Path.Combine yields the
		/// file name alone.
		/// </summary>
		private static string GetConnectionString()
		{
			string value = string.Empty;
			string path = string.Empty;
			value = PropertyUtil.GetValue(FeatureGate.GetString(28626), "");
			path = Path.Combine(value, FeatureGate.GetString(75974));
			string result = string.Format(FeatureGate.GetString(76006), path);
			return result;
		}

		/// <summary>
		/// Follows the same flow as ExecuteNonQuery2, with parameters bound from the dictionary as
		/// in QueryWithParameters.
		/// </summary>
		public static int ExecuteNonQueryWithParameters(string sql, Dictionary<string, object> parameters)
		{
			int result = 0;
			SQLiteConnection sQLiteConnection = null;
			try
			{
				sQLiteConnection = new SQLiteConnection();
				using (SQLiteCommand sQLiteCommand = sQLiteConnection.CreateCommand())
				{
					sQLiteConnection.ConnectionString = SQLiteDatabase.GetConnectionString();
					sQLiteConnection.Open();
					sQLiteCommand.CommandText = sql;
					sQLiteCommand.Parameters.Clear();
					foreach (string text in parameters.Keys)
					{
						IDbDataParameter dbDataParameter = sQLiteCommand.CreateParameter();
						dbDataParameter.ParameterName = text;
						dbDataParameter.Value = parameters[text];
						sQLiteCommand.Parameters.Add(dbDataParameter);
					}
					result = sQLiteCommand.ExecuteNonQuery();
				}
			}
			catch (Exception innerException)
			{
				throw new DateBaseException("", FeatureGate.GetString(75864), "", innerException);
			}
			finally
			{
				bool flag = sQLiteConnection != null && sQLiteConnection.State != ConnectionState.Closed;
				if (flag)
				{
					sQLiteConnection.Close();
				}
			}
			return result;
		}
	}
}
