// Stand-in for ODP.NET's OracleDataAdapter: hands the statement to PostgreSQL 15 through Npgsql.
// It drops Oracle's (+) outer join marks, which PostgreSQL lacks: such a join is then an inner join.
using System;
using System.Data;
using System.Text.RegularExpressions;
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleDataAdapter : IDisposable
    {
        private NpgsqlDataAdapter loAdapter;

        public OracleDataAdapter(string tcSelectcommand, OracleConnection loConnection)
        {
            loAdapter = new NpgsqlDataAdapter(Translate(tcSelectcommand), loConnection.loConnection);
        }

        public OracleDataAdapter(string tcSelectcommand, string tcConnectionstring)
        {
            loAdapter = new NpgsqlDataAdapter(Translate(tcSelectcommand), OracleConnection.Translate(tcConnectionstring));
        }

        public int Fill(DataTable loTable)
        {
            return loAdapter.Fill(loTable);
        }

        public void Dispose()
        {
            loAdapter.Dispose();
        }

        private static string Translate(string tcStatement)
        {
            return Regex.Replace(tcStatement, @"\(\s*\+\s*\)", "");
        }
    }
}
