// Stand-in for ODP.NET's OracleConnection: no Oracle server can be had here, so it opens a PostgreSQL 15
// connection through Npgsql. Data Source is Oracle's EZConnect form host:port/database; User Id, Password
// and Pooling carry over.
using System;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleConnection : IDisposable
    {
        internal NpgsqlConnection loConnection;

        public OracleConnection(string tcConnectionstring)
        {
            loConnection = new NpgsqlConnection(Translate(tcConnectionstring));
        }

        public ConnectionState State
        {
            get { return loConnection.State; }
        }

        public void Open()
        {
            loConnection.Open();
        }

        public void Close()
        {
            loConnection.Close();
        }

        public void Dispose()
        {
            loConnection.Dispose();
        }

        internal static string Translate(string tcConnectionstring)
        {
            DbConnectionStringBuilder loOracle = new DbConnectionStringBuilder { ConnectionString = tcConnectionstring };
            NpgsqlConnectionStringBuilder loPostgres = new NpgsqlConnectionStringBuilder();
            foreach (string lcKey in loOracle.Keys)
            {
                string lcValue = Convert.ToString(loOracle[lcKey]);
                // Only these four keys are carried over. Others, such as Connection Timeout, which
                // ODP.NET honours, are dropped. A TNS alias or parenthesised descriptor, which
                // ODP.NET accepts as Data Source, is not parsed here.
                switch (lcKey.Replace(" ", "").ToLowerInvariant())
                {
                    case "datasource":
                        string[] laSource = lcValue.Split('/');
                        string[] laHost = laSource[0].Split(':');
                        loPostgres.Host = laHost[0];
                        if (laHost.Length > 1) { loPostgres.Port = Convert.ToInt32(laHost[1]); }
                        if (laSource.Length > 1) { loPostgres.Database = laSource[1]; }
                        break;
                    case "userid":
                        loPostgres.Username = lcValue;
                        break;
                    case "password":
                        loPostgres.Password = lcValue;
                        break;
                    case "pooling":
                        loPostgres.Pooling = Convert.ToBoolean(lcValue);
                        break;
                }
            }
            return loPostgres.ConnectionString;
        }
    }
}
