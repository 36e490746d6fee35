/*
 * Static helpers that run PostgreSQL queries through Npgsql using one shared connection string.
 * Load_CNSTR replaces the built-in default with the CNSTR app setting, so it must run before the
 * first query for that setting to count. Each query helper opens its own connection through GetCn,
 * runs one command and closes the connection, so no connection is kept between calls.
 */
using System;
using System.Data;
using System.Configuration;
using Npgsql;

namespace PrtFrontEnd
{
    class DB
    {
        public static string _cnstr = "Server=localhost;Port=5432;User Id=postgres;Password=YOUR_PASSWORD;Database=prt;";

        /// <summary>
        /// A setting that begins with "Server=" is used as is. Anything else is passed through
        /// Crypto.FromBase64 and then Crypto.XOR_Cript with 10. Only a non-empty result replaces
        /// _cnstr.
        /// </summary>
        public static void Load_CNSTR()
        {
            string _crcnstr = System.Configuration.ConfigurationSettings.AppSettings["CNSTR"];
            if (!(_crcnstr.StartsWith("Server=")))
                _crcnstr = Crypto.XOR_Cript(Crypto.FromBase64(_crcnstr), 10);
            if (_crcnstr.Length > 0)
            {
                _cnstr = _crcnstr;
            }
        }
        /// <summary>
        /// Returns an opened connection, which the caller must close.
        /// </summary>
        public static NpgsqlConnection GetCn()
        {
            NpgsqlConnection _cn = new NpgsqlConnection(_cnstr);
            _cn.Open();
            return (_cn);
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the query yields no rows.
        /// </summary>
        public static object GetScalar(string qry)
        {
            NpgsqlConnection _cn = GetCn();
            NpgsqlCommand _cm = new NpgsqlCommand(qry, _cn);
            object t = _cm.ExecuteScalar();
            _cn.Close();
            return (t);
        }

        public static void Execute(string qry)
        {
            NpgsqlConnection _cn = GetCn();
            NpgsqlCommand _cm = new NpgsqlCommand(qry, _cn);
            _cm.ExecuteNonQuery();
            _cn.Close();
        }

        public static void Execute(string qry, params NpgsqlParameter[] parameters)
        {
            NpgsqlConnection _cn = GetCn();
            // Closed in finally, so a failed statement, such as a duplicate insert from the add
            // dialog, gives its connection back to the pool.
            try
            {
                NpgsqlCommand _cm = new NpgsqlCommand(qry, _cn);
                foreach (NpgsqlParameter _p in parameters)
                {
                    _cm.Parameters.Add(_p);
                }
                _cm.ExecuteNonQuery();
            }
            finally
            {
                _cn.Close();
            }
        }

        /// <summary>
        /// The connection is already open when Fill runs, so the adapter leaves it open and it is
        /// closed here.
        /// </summary>
        public static DataTable GetDataTable(string qry)
        {
            DataTable _dt = new DataTable();
            NpgsqlConnection _cn = GetCn();
            NpgsqlCommand _cm = new NpgsqlCommand(qry, _cn);
            NpgsqlDataAdapter _da = new NpgsqlDataAdapter(_cm);
            _da.Fill(_dt);
            _cn.Close();
            return (_dt);
        }
    }
}
