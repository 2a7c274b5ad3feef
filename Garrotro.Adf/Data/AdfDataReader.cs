/*
 * Forwards row reading to a SqlDataReader that only code in this assembly can supply, as
 * AdfCommand.ExecuteReader does; disposing the wrapper disposes that reader.
 */
using System;
using System.Data.SqlClient;

namespace Garrotro.Adf.Data
{
    /// <summary>
    /// Чтение строк результата команды AdfCommand
    /// </summary>
    public class AdfDataReader : IDisposable
    {
        private readonly SqlDataReader reader;

        internal AdfDataReader(SqlDataReader reader)
        {
            this.reader = reader;
        }

        public bool Read() { return reader.Read(); }

        public int GetOrdinal(string name) { return reader.GetOrdinal(name); }

        /// <summary>
        /// The typed getters below throw on a database NULL, so nullable columns need this check
        /// first; GetOrdinal turns a column name into the index these methods take.
        /// </summary>
        public bool IsDBNull(int ordinal) { return reader.IsDBNull(ordinal); }

        public int GetInt32(int ordinal) { return reader.GetInt32(ordinal); }

        public long GetInt64(int ordinal) { return reader.GetInt64(ordinal); }

        public bool GetBoolean(int ordinal) { return reader.GetBoolean(ordinal); }

        public string GetString(int ordinal) { return reader.GetString(ordinal); }

        public DateTime GetDateTime(int ordinal) { return reader.GetDateTime(ordinal); }

        public void Dispose()
        {
            reader.Dispose();
        }
    }
}
