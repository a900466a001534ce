#region
using System.Data;
using System.Data.SqlClient;
#endregion

namespace BaliciListy
{
	/// <summary>
	/// Define a SqlHelper
	/// </summary>
	class SqlHelper
	{
		/// <summary>
		/// A Static SqlConnection value
		/// </summary>
		public static SqlConnection sConn = null;
		public static string DBName = string.Empty;

		/// <summary>
		/// Connect to database
		/// </summary>
		/// <returns>True for success ,False for failed</returns>
		public static bool Connect()
		{
			// Builds a new connection only when none exists or the last one was closed. An open
			// connection is shared by every caller.
			if (sConn == null || sConn.State == ConnectionState.Closed)
			{
				ConfigInfo cfg = ConfigInfo.GetInstance();
				// Server, catalog, user and password are used exactly as configured.
				string connString = "Data Source="+ cfg.Server
										+ ";Initial Catalog="+ cfg.ConfigDatabase
										+ ";User ID="+ cfg.User
										+ ";Password="+ cfg.Password
										+ ";";
				sConn = new SqlConnection(connString);
				// Open throws if it fails, so true is returned only after a successful open or
				// when the connection was already open.
				sConn.Open();
			}

			return true;
		}

        private static void SqlConnection_InfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
        }

        public static void Dispose()
        {
            // Closes but keeps the object, so a later Connect sees Closed and opens a fresh
            // connection.
            if (sConn != null)
            {
                sConn.Close();
            }
        }
		/// <summary>
		/// Execute SQL Select command
		/// </summary>
		/// <param name="query">SQL select query</param>
		/// <param name="parameters">specific parameters</param>
		/// <returns>Query Result</returns>
		public static DataTable Query(string query, SqlParameter[] parameters)
		{
			// Connects on demand, so callers need not call Connect first.
			if (sConn == null || sConn.State == ConnectionState.Closed)
			{
				Connect();
			}
			DataTable dt = new DataTable();
			SqlCommand sqlcmd = new SqlCommand();
			sqlcmd.CommandText = query;
			// parameters must not be null. Pass an empty array for a query without parameters.
			foreach (SqlParameter param in parameters)
			{
				sqlcmd.Parameters.Add(param);
			}
			sqlcmd.Connection = sConn;
			SqlDataAdapter da = new SqlDataAdapter(sqlcmd);
			// Fill leaves an already open connection open, so the shared connection stays usable.
			da.Fill(dt);
			return dt;
		}

       
        public static void updateQuery(string query)
        {
            if (sConn == null || sConn.State == ConnectionState.Closed)
            {
                Connect();
            }
            SqlCommand sqlcmd = new SqlCommand();
            // The query text is not run directly. It is passed as the @cmd argument of the
            // PROC_Update stored procedure.
            sqlcmd.CommandText = "PROC_Update";
			sqlcmd.CommandType = CommandType.StoredProcedure;
			sqlcmd.Parameters.Add("@cmd", SqlDbType.NVarChar).Value = query;
            sqlcmd.Connection = sConn;
            sqlcmd.ExecuteNonQuery();
        }

    }
}
