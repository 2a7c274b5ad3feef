/*
 * Holds a SqlConnection built from the connection string; AdfCommand reaches it through the
 * internal Connection property, and Open must be called before commands run.
 */
using System;
using System.Data.SqlClient;

namespace Garrotro.Adf.Data
{
    /// <summary>
    /// Соединение с базой данных SQL Server
    /// </summary>
    public class AdfConnection : IDisposable
    {
        public AdfConnection(string connectionString)
        {
            Connection = new SqlConnection(connectionString);
        }

        /// <summary>
        /// Internal, so code outside this assembly works through AdfCommand instead.
        /// </summary>
        internal SqlConnection Connection { get; private set; }

        public void Open()
        {
            Connection.Open();
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }
}
