using MySql.Data.MySqlClient;
using System.Configuration;
using System.Data;
using System.Data.Common;

namespace Email
{
    /// <summary>
    /// Each call opens its own connection from the "MySql" connection string and closes it before
    /// returning, except ExecuteReader.
    /// </summary>
    public class DBHelper
    {
        /// <summary>
        /// Read whenever an instance is created. A config with no "MySql" entry gives null from the
        /// indexer, so construction throws.
        /// </summary>
        public string connectionString = ConfigurationManager.ConnectionStrings["MySql"].ConnectionString;

        public DataSet ExecuteQuery(CommandType cmdType, string cmdText, DbParameter[] commandParameters)
        {
            using (MySqlConnection connection = new MySqlConnection(this.connectionString))
            {
                DataSet dataSet = new DataSet();
                // Fill opens and closes the connection itself, so this method needs no Open call.
                new MySqlDataAdapter(this.PrepareCommand(connection, cmdType, cmdText, commandParameters)).Fill(dataSet);
                return dataSet;
            }
        }

        public int ExecuteNonQuery(CommandType cmdType, string cmdText, DbParameter[] commandParameters)
        {
            using (MySqlConnection connection = new MySqlConnection(this.connectionString))
            {
                connection.Open();
                return this.PrepareCommand(connection, cmdType, cmdText, commandParameters).ExecuteNonQuery();
            }
        }

        public object ExecuteScalar(CommandType cmdType, string cmdText, DbParameter[] commandParameters)
        {
            using (MySqlConnection connection = new MySqlConnection(this.connectionString))
            {
                connection.Open();
                return this.PrepareCommand(connection, cmdType, cmdText, commandParameters).ExecuteScalar();
            }
        }

        // The connection closes with the reader.
        public DbDataReader ExecuteReader(CommandType cmdType, string cmdText, DbParameter[] commandParameters)
        {
            // Not in a using block, because the reader still needs the connection after return.
            // The caller must dispose the reader.
            MySqlConnection connection = new MySqlConnection(this.connectionString);
            connection.Open();
            return this.PrepareCommand(connection, cmdType, cmdText, commandParameters).ExecuteReader(CommandBehavior.CloseConnection);
        }

        private MySqlCommand PrepareCommand(MySqlConnection connection, CommandType cmdType, string cmdText, DbParameter[] commandParameters)
        {
            MySqlCommand command = new MySqlCommand(cmdText, connection);
            command.CommandType = cmdType;
            command.Parameters.AddRange(commandParameters);
            return command;
        }
    }
}
