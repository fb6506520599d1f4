using System;
using System.Data;
using System.IO;
using marginstatement;
using Oracle.ManagedDataAccess.Client;

namespace example
{
    // Calls each job of the library the way its caller does, on the rows of example/data.sql, and prints what came back.
    internal static class Program
    {
        private static void Main()
        {
            DateTime ldToday = new DateTime(2026, 12, 10);
            Ldcommon.ldclasslibrary loLdcommon = Login();

            DataTable loClients = new marginregulatorystatement().Marginclientlist(ldToday, ldToday.AddDays(-1), loLdcommon, 1, 1, "", "", 0, 0, 0, 0, new LdAddon.ldclasslibrary(), ldToday, 0);
            Print("Client list for margin statements", loClients, loLdcommon);

            DataTable loMarginclient = new DataTable();
            // The filters are the day and the day before in dd-MMM-yyyy, each led by a comma,
            // because the job appends them after '-1' inside an in (...) list. An empty string
            // adds no date.
            new marginregulatorystatement().Marginclientlist_fast(ldToday, loLdcommon, 1, "", "", 0, 0, 0, 0, 0, 0, ref loMarginclient,
                ",'10-Dec-2026'", ",'09-Dec-2026'", ",'10-Dec-2026'", "");
            Print("Fast client list", loMarginclient, loLdcommon);

            DataTable loCuspabrvalue = new DataTable();
            new marginregulatorystatement().Marginexcircall_Cuspabreakup(ldToday, "", 0, ldToday, ldToday, loLdcommon, "", 0, 0, "", ref loCuspabrvalue);
            Print("Excess collateral / call auction breakup", loCuspabrvalue, loLdcommon);

            DataTable loPoabrvalue = new DataTable();
            new marginregulatorystatement().Marginexcircall_poabreakup(ldToday, "", 0, ldToday, ldToday, loLdcommon, "", 0, 0, 0, 0, 0, "", ref loPoabrvalue, 0);
            Print("POA breakup", loPoabrvalue, loLdcommon);

            string lcFilepath = Path.Combine(Path.GetTempPath(), "margin-statements");
            Directory.CreateDirectory(lcFilepath);
            // the library puts a backslash between the folder and the file's name, as Windows has it
            File.WriteAllText(lcFilepath + @"\2026_12_10_1_0_1_0_MUMSTMTEQUITIES CASH_7001MS1.pdf_1", "");
            loLdcommon.gcBranchid = "HEAD";
            DataTable loDigitallist = new marginregulatorystatement().Marginclientdigitallist(ldToday, ldToday.AddDays(-1), loLdcommon, 0, 1, "", "", 0, "ORBIT_PROVIDER", lcFilepath,
                0, 0, 0, new LdAddon.ldclasslibrary(), ldToday, 0, 0, 0);
            Print("Digital statement list", loDigitallist, loLdcommon);

            // This gives the next job a fresh, open login, because the fast client list closes
            // gcConn on errors and refuses to run when it is not open.
            loLdcommon.gcConn?.Dispose();
            loLdcommon = Login();
            DataTable loLedbal = new DataTable();
            new marginregulatorystatement().Marginexcircall_ledgerbreakup(ldToday, "'A1001~P2001'", loLdcommon, 0, "", ref loLedbal, 0, ldToday.AddDays(-1), 0, 1);
            Print("Ledger balance breakup, by product", loLedbal, loLdcommon);

            string lcCsvfile;
            loLdcommon.gcConn?.Dispose();
            loLdcommon = Login();
            DataTable loPositions = new marginregulatorystatement().Margincsvexport(1, "", ldToday, ldToday, ldToday, ldToday, ldToday, loLdcommon, "", out lcCsvfile, 0, new LdAddon.ldclasslibrary(), 0);
            Print("Margin position CSV export", loPositions, loLdcommon);
            Console.WriteLine("written to " + lcCsvfile + Environment.NewLine + File.ReadAllText(lcCsvfile));
        }

        private static Ldcommon.ldclasslibrary Login()
        {
            // MARGIN_DATASOURCE overrides the data source. The fast client list builds its own
            // connection string from these same fields.
            Ldcommon.ldclasslibrary loLdcommon = new Ldcommon.ldclasslibrary
            {
                gcSqlsource = Environment.GetEnvironmentVariable("MARGIN_DATASOURCE") ?? "localhost:55432/margin",
                gcUserid = "margin",
                gcPassword = "margin",
                gcFirmnumber = "1",
                gcBranchid = "HO",
                gcBranchcode = "HO",
                gcCmpdbf = "cmpdbf",
                gcCerDbf = "cerdbf",
            };
            loLdcommon.gcConn = new OracleConnection("Data Source=" + loLdcommon.gcSqlsource + ";User Id=" + loLdcommon.gcUserid + ";Password=" + loLdcommon.gcPassword);
            // Open throws when the database cannot be reached, and nothing here catches it, so
            // Main stops.
            loLdcommon.gcConn.Open();
            return loLdcommon;
        }

        private static void Print(string tcJob, DataTable loTable, Ldcommon.ldclasslibrary loLdcommon)
        {
            Console.WriteLine("== " + tcJob);
            // A null table prints the job's error message. The fast list fills a table passed by
            // ref and leaves it empty on failure, so for that job only blank lines follow the
            // title.
            if (loTable == null)
            {
                Console.WriteLine(loLdcommon.gcErrormessage);
                return;
            }
            foreach (DataColumn loColumn in loTable.Columns)
            {
                Console.Write(loColumn.ColumnName + "\t");
            }
            Console.WriteLine();
            foreach (DataRow loRow in loTable.Rows)
            {
                // DBNull values print as empty fields.
                Console.WriteLine(string.Join("\t", loRow.ItemArray));
            }
            Console.WriteLine();
        }
    }
}
