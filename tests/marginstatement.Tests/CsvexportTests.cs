using System;
using System.Data;
using System.IO;
using Xunit;

namespace marginstatement.Tests
{
    public class CsvexportTests
    {
        private static readonly DateTime mdToday = new DateTime(2026, 12, 10);

        public CsvexportTests()
        {
            Database.Run(@"
                delete from settlement_master; delete from custom.trd_settlor; delete from temp_margin_position;
                insert into settlement_master (firm_number, settlement_date, statement_settlement_code, introducer_flag, mtu_amount)
                    values ('1', '10/12/2026', 'S1', 'A', 0), ('1', '11/12/2026', 'S2', 'A', 0);
                insert into custom.trd_settlor values ('2026235', 1, 'NR', '10/12/2026'), ('2026236', 1, 'TR', '10/12/2026');
                insert into temp_margin_position (market_id, business_date, app, company_code, company_name, expirydate, mtmmargin,
                    trm_expusr_buy_qty, avg_usr_buy_rate, usr_buy_val, trm_expusr_sell_qty, avg_usr_sell_rate)
                    values (1, '10/12/2026', 'US', 'RELI', 'RELIANCE', '24/12/2026', 1500, 100, 2500, 250000, 0, 0),
                           (1, '10/12/2026', 'US', 'RELI', 'RELIANCE', '28/01/2027', -200, 0, 0, 0, 50, 2520),
                           (1, '10/12/2026', 'US', 'INFY', 'INFOSYS, ""INFY""', '24/12/2026', 300, 40, 1800, 72000, 40, 1810),
                           (1, '10/12/2026', 'NS', 'TCS', 'TATA CONSULTANCY', '24/12/2026', 100, 10, 4000, 40000, 0, 0);");
        }

        [Fact]
        public void Export_writes_a_line_a_position_and_returns_the_rows()
        {
            string lcFolder = Path.Combine(Path.GetTempPath(), "margincsv" + Guid.NewGuid().ToString("N"));
            foreach (string lcFilepath in new string[] { lcFolder, "" })
            {
                string lcCsvfile;
                DataTable loTable = new marginregulatorystatement().Margincsvexport(1, "", mdToday, mdToday, mdToday, mdToday, mdToday, Database.Login(), lcFilepath, out lcCsvfile, 0, new LdAddon.ldclasslibrary(), 0);

                Assert.Equal(3, loTable.Rows.Count);
                Assert.StartsWith((lcFilepath == "" ? Path.GetTempPath() : lcFolder) + @"\margin_", lcCsvfile);
                Assert.Equal(new string[] { "RELI,RELIANCE,24-Dec-2026,1500,100,2500,250000,0,0,", "RELI,RELIANCE,28-Jan-2027,-200,0,0,0,50,2520,", "INFY,\"INFOSYS, \"\"INFY\"\"\",24-Dec-2026,300,40,1800,72000,40,1810," },
                    File.ReadAllLines(lcCsvfile));
            }
            Assert.True(Directory.Exists(lcFolder));
        }

        [Fact]
        public void Export_on_a_day_without_settlement_says_so()
        {
            Ldcommon.ldclasslibrary loLdcommon = Database.Login();
            string lcCsvfile;
            DataTable loTable = new marginregulatorystatement().Margincsvexport(1, "", mdToday, mdToday.AddDays(1), mdToday, mdToday, mdToday, loLdcommon, "", out lcCsvfile, 0, new LdAddon.ldclasslibrary(), 0);

            Assert.Null(loTable);
            Assert.Equal("No SETTLEMENTS number available for the selectedDATE  11-Dec-2026", loLdcommon.gcErrormessage);
        }
    }
}
