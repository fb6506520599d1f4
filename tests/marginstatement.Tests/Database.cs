using System;
using System.IO;
using Npgsql;
using Oracle.ManagedDataAccess.Client;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace marginstatement.Tests
{
    // The stand-in database that start-database runs; each test puts in its own rows.
    internal static class Database
    {
        public static readonly string DataSource = Environment.GetEnvironmentVariable("MARGIN_DATASOURCE") ?? "localhost:55432/margin";

        public static Ldcommon.ldclasslibrary Login(string tcDatasource = null)
        {
            Ldcommon.ldclasslibrary loLdcommon = new Ldcommon.ldclasslibrary
            {
                gcSqlsource = tcDatasource ?? DataSource,
                gcUserid = "margin",
                gcPassword = "margin",
                gcFirmnumber = "1",
                gcBranchid = "HO",
                gcBranchcode = "HO",
            };
            loLdcommon.gcConn = new OracleConnection("Data Source=" + loLdcommon.gcSqlsource + ";User Id=margin;Password=margin");
            loLdcommon.gcConn.Open();
            return loLdcommon;
        }

        public static void Run(string tcSql)
        {
            string[] laSource = DataSource.Split('/');
            string[] laHost = laSource[0].Split(':');
            using (NpgsqlConnection loConn = new NpgsqlConnection("Host=" + laHost[0] + ";Port=" + laHost[1] + ";Database=" + laSource[1] + ";Username=margin;Password=margin"))
            {
                loConn.Open();
                new NpgsqlCommand(tcSql, loConn).ExecuteNonQuery();
            }
        }

        public static string ErrorLog()
        {
            string lcFile = Path.Combine(AppContext.BaseDirectory, "ErrorLog.txt");
            return File.Exists(lcFile) ? File.ReadAllText(lcFile) : string.Empty;
        }
    }
}
