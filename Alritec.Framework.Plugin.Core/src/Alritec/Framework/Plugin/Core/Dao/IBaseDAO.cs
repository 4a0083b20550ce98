using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Alritec.Framework.Dao
{
    /// <summary>
    /// The program's access to its local database. Parameters are passed as name/value pairs; a
    /// name may be given with or without its leading '@'.
    /// </summary>
    public interface IBaseDAO
    {
        /// <summary>Rows of the query, each a Dictionary&lt;string, object&gt; of column/value.</summary>
        ArrayList querySQL(string sql, Dictionary<string, object> parameters);

        DataTable querySQLDataTable(string sql);

        DataTable querySQLDataTable(string sql, Dictionary<string, object> parameters);

        /// <summary>The first column of the first row, or default(T) when there is none.</summary>
        T queryValueSQL<T>(string sql, Dictionary<string, object> parameters);

        /// <summary>Runs one statement and returns the rows it changed.</summary>
        int updateSQL(string sql, Dictionary<string, object> parameters);

        /// <summary>
        /// Runs statement i with parameter set i, all in one transaction, and returns the rows they
        /// changed together; on a failure nothing is kept and the exception is passed on.
        /// </summary>
        int updateSQL(string[] sqls, List<Dictionary<string, object>> parameters);

        /// <summary>Releases the pooled connections.</summary>
        void ClearResource();
    }
}
