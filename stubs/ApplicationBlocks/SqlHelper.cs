// Stand-in for Microsoft.ApplicationBlocks.Data (the Data Access Application Block), which no package
// registry serves: only the members that src/ calls, doing the real work through System.Data.SqlClient.
using System;
using System.Data;
using System.Data.SqlClient;

namespace Microsoft.ApplicationBlocks.Data
{
    public sealed class SqlHelper
    {
        private static SqlCommand CreateCommand(SqlConnection connection, CommandType commandType, string commandText, SqlParameter[] commandParameters)
        {
            SqlCommand command = new SqlCommand(commandText, connection);
            command.CommandType = commandType;
            if (commandParameters != null)
                command.Parameters.AddRange(commandParameters);
            return command;
        }

        /// <summary>
        /// Runs the command on a connection of its own; the parameters are detached afterwards, so that
        /// the caller can use them again, their output values read.
        /// </summary>
        private static T Execute<T>(string connectionString, CommandType commandType, string commandText, SqlParameter[] commandParameters, Func<SqlCommand, T> run)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                using (SqlCommand command = CreateCommand(connection, commandType, commandText, commandParameters))
                {
                    T result = run(command);
                    command.Parameters.Clear();
                    return result;
                }
            }
        }

        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Execute(connectionString, commandType, commandText, commandParameters, command => command.ExecuteNonQuery());
        }

        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Execute(connectionString, commandType, commandText, commandParameters, command =>
            {
                DataSet ds = new DataSet();
                using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                    adapter.Fill(ds);
                return ds;
            });
        }

        /// <summary>
        /// The reader closes its connection when it is closed.
        /// </summary>
        public static SqlDataReader ExecuteReader(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            SqlConnection connection = new SqlConnection(connectionString);
            try
            {
                connection.Open();
                SqlCommand command = CreateCommand(connection, commandType, commandText, commandParameters);
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection);
                command.Parameters.Clear();
                return reader;
            }
            catch
            {
                connection.Close();
                throw;
            }
        }

        public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Execute(connectionString, commandType, commandText, commandParameters, command => command.ExecuteScalar());
        }
    }

    public sealed class SqlHelperParameterCache
    {
        /// <summary>
        /// The procedure's parameters, in its order and without the return value, as fresh objects on every call.
        /// </summary>
        public static SqlParameter[] GetSpParameterSet(string connectionString, string spName)
        {
            // The parameters are read from INFORMATION_SCHEMA on every call, with no cache,
            // whereas the real block derives them once per connection string and procedure and
            // then hands out clones.
            const string sql = "select PARAMETER_NAME, PARAMETER_MODE, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH from INFORMATION_SCHEMA.PARAMETERS where SPECIFIC_NAME=@Name and ORDINAL_POSITION>0 order by ORDINAL_POSITION";
            DataTable table = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, sql,
                new SqlParameter("@Name", spName.Replace("[", "").Replace("]", ""))).Tables[0];
            SqlParameter[] parameters = new SqlParameter[table.Rows.Count];
            for (int i = 0; i < parameters.Length; i++)
            {
                DataRow row = table.Rows[i];
                string name = row["PARAMETER_NAME"].ToString();
                // Any parameter with a character length becomes NVarChar of that size whatever its
                // declared type, char and varchar included; the real block keeps each declared
                // type as SqlCommandBuilder.DeriveParameters reports it.
                SqlParameter p = new SqlParameter(name.StartsWith("@") ? name : "@" + name, SqlDbType.NVarChar);
                if (row["CHARACTER_MAXIMUM_LENGTH"] != DBNull.Value)
                    p.Size = Convert.ToInt32(row["CHARACTER_MAXIMUM_LENGTH"]);
                else
                    p.SqlDbType = (SqlDbType)Enum.Parse(typeof(SqlDbType), row["DATA_TYPE"].ToString(), true);
                p.Direction = row["PARAMETER_MODE"].ToString() == "IN" ? ParameterDirection.Input : ParameterDirection.InputOutput;
                parameters[i] = p;
            }
            return parameters;
        }
    }
}
