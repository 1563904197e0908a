// Stand-in for SQL Server's client: the members of System.Data.SqlClient that Membres.cs calls,
// handed on to MariaDB through MySqlConnector. MariaDB's errors are raised again as SqlException.
using System;
using MySqlConnector;

namespace System.Data.SqlClient
{
    public class SqlException : Exception
    {
        public string Server { get; private set; }

        internal SqlException(string server, MySqlException e) : base(e.Message, e)
        {
            Server = server;
        }
    }

    public class SqlConnection
    {
        internal readonly MySqlConnection My;

        public SqlConnection(string connectionString)
        {
            My = new MySqlConnection(connectionString);
        }

        public void Open() { Run(() => { My.Open(); return 0; }); }

        public void Close() { My.Close(); }

        internal T Run<T>(Func<T> call)
        {
            try { return call(); }
            catch (MySqlException e) { throw new SqlException(My.DataSource, e); }
        }
    }

    public class SqlCommand
    {
        private readonly MySqlCommand my = new MySqlCommand();
        private SqlConnection con;

        public string CommandText
        {
            get { return my.CommandText; }
            set { my.CommandText = value; }
        }

        public SqlConnection Connection
        {
            get { return con; }
            // Setting null throws here when value.My is read, whereas the real SqlCommand accepts
            // a null connection.
            set { con = value; my.Connection = value.My; }
        }

        /// <summary>
        /// Returns MySqlConnector's parameter collection, not the SqlParameterCollection of
        /// System.Data.SqlClient.
        /// </summary>
        public MySqlParameterCollection Parameters
        {
            get { return my.Parameters; }
        }

        public int ExecuteNonQuery() { return con.Run(my.ExecuteNonQuery); }

        public object ExecuteScalar() { return con.Run(my.ExecuteScalar); }

        public SqlDataReader ExecuteReader() { return new SqlDataReader(con, con.Run(my.ExecuteReader)); }
    }

    public class SqlDataReader
    {
        private readonly SqlConnection con;
        private readonly MySqlDataReader my;

        internal SqlDataReader(SqlConnection con, MySqlDataReader my)
        {
            this.con = con;
            this.my = my;
        }

        public bool HasRows { get { return my.HasRows; } }

        public object this[int i] { get { return my[i]; } }

        public bool Read() { return con.Run(my.Read); }

        public string GetString(int i) { return my.GetString(i); }

        public DateTime GetDateTime(int i) { return my.GetDateTime(i); }

        public bool GetBoolean(int i) { return my.GetBoolean(i); }
    }
}
