namespace Alritec.Framework.Dao
{
    public static class BaseDAOFactory
    {
        private static readonly object syncRoot = new object();
        private static IBaseDAO sqliteDao;

        /// <summary>The one access object of the local SQLite database.</summary>
        public static IBaseDAO GetBaseDAOSQLite()
        {
            // The lock makes concurrent first calls share one instance instead of each creating
            // its own.
            lock (syncRoot)
            {
                if (sqliteDao == null)
                {
                    sqliteDao = new BaseDAOSQLite();
                }
                return sqliteDao;
            }
        }
    }
}
