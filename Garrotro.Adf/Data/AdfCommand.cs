/*
 * Wraps a SqlCommand bound to the SqlConnection inside an AdfConnection and forwards every member
 * to it, returning readers wrapped in AdfDataReader. The public constructor makes text commands;
 * the internal one lets code in this assembly choose the command type.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Garrotro.Adf.Data
{
    /// <summary>
    /// Команда SQL (текст запроса или хранимая процедура) на соединении AdfConnection
    /// </summary>
    public class AdfCommand : IDisposable
    {
        private readonly SqlCommand command;

        public AdfCommand(string sql, AdfConnection connection)
            : this(sql, connection, CommandType.Text)
        {
        }

        internal AdfCommand(string sql, AdfConnection connection, CommandType commandType)
        {
            // The SqlConnection is read from the AdfConnection here, so that AdfConnection must
            // already be built; it only has to be opened before executing.
            command = new SqlCommand(sql, connection.Connection) { CommandType = commandType };
        }

        public int CommandTimeout
        {
            get { return command.CommandTimeout; }
            set { command.CommandTimeout = value; }
        }

        public SqlParameterCollection Parameters
        {
            get { return command.Parameters; }
        }

        public int ExecuteNonQuery()
        {
            return command.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            return command.ExecuteScalar();
        }

        public AdfDataReader ExecuteReader()
        {
            return new AdfDataReader(command.ExecuteReader());
        }

        /// <summary>
        /// Disposes only the command; the connection stays with its AdfConnection.
        /// </summary>
        public void Dispose()
        {
            command.Dispose();
        }
    }
}
