/*
 * Checks Marginexcircall_poabreakup, which returns a Marginpoabreakup_temp table. Each row holds a
 * client's included margin and VaR margin for one segment. Before each test the constructor
 * reseeds the CM and F&O bill tables, MTF funding, the pledge and early pay-in temps, brokerage
 * details, materialized collateral and clients. A helper exposes the flags the tests vary and
 * passes the remaining arguments as zero or empty. Tests check the seeded totals and run every
 * combination of five flags with and without a client filter. They also cover quoted filters,
 * equal amounts and a statement the database rejects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

namespace marginstatement.Tests
{
    public class PoabreakupTests
    {
        private static readonly DateTime mdToday = new DateTime(2026, 12, 10);

        // C1: a normal and a CUSA bill line, F&O VaR and an early pay-in; C2: an MTF line funded under SEBI MTF; C3: a POA line, a pledge, a call auction.
        public PoabreakupTests()
        {
            Database.Run(@"
                delete from cm_sett_mst; delete from cm_cmbill_mst; delete from cm_bill_det; delete from fo_sett_mst; delete from fo_cmbill_mst; delete from fo_bill_det;
                delete from client_brok_det; delete from personalmar_hist_mst; delete from mrgemployee.collat_reduc_stmt; delete from materialized_col; delete from client_mst;
                delete from mtf_fund_det; delete from poa_pledge_temp; delete from poa_epi_temp;
                insert into cm_sett_mst values ('S1', 'N', 'NN');
                insert into cm_cmbill_mst values ('B1', 1, '10/12/2026', 'S1', 'N');
                insert into cm_bill_det values ('B1', 'B1', 'C1', 'INFY', 'EQ', 'Y', 1000, 200, 'N', 'N', 'N', null, null),
                    ('B1', 'B1', 'C1', 'TCS', 'EQ', 'Y', 500, 0, 'Y', 'N', 'N', null, null),
                    ('B1', 'B1', 'C2', 'ITC', 'EQ', 'Y', 3000, 1000, 'N', 'Y', 'N', 'AG1', null),
                    ('B1', 'B1', 'C3', 'HDFC', 'EQ', 'Y', 700, 100, 'N', 'N', 'Y', null, 'CNC');
                insert into mtf_fund_det values (1, '10/12/2026', 'B1', 'C2', 'B1', 'ITC', 1500, 'AG1', 'Y');
                insert into fo_sett_mst values ('F1', 'N', 'NN');
                insert into fo_cmbill_mst values ('FB1', 1, '10/12/2026', 'F1', 'N');
                insert into fo_bill_det values ('FB1', 'B1', 'C1', 'NIFTY', 'Y', 600, 0);
                insert into poa_pledge_temp values (1, '10/12/2026', 'B1', 'C3', 'HDFC', 10, 100, 20, 'N');
                insert into poa_epi_temp values ('B1', 'C1', 'INFY', 5, 100, 10);
                insert into client_brok_det values (1, 'B1', 'C1', 'N', '01/04/2026', '31/03/2027', 10), (1, 'B1', 'C2', 'N', '01/04/2026', '31/03/2027', 0),
                    (1, 'B1', 'C3', 'N', '01/04/2026', '31/03/2027', 20), (1, 'B1', 'C1', 'E', '01/04/2026', '31/03/2027', 0);
                insert into materialized_col values ('B1C3', 'Non Normal/Specified', 250, '10/12/2026', 'SO', 'NSE');
                insert into client_mst values (1, 'B1', 'C1', 'CLIENT ONE', '01/04/2026', '31/03/2027', 'N'), (1, 'B1', 'C2', 'CLIENT TWO', '01/04/2026', '31/03/2027', 'N'),
                    (1, 'B1', 'C3', 'CLIENT THREE', '01/04/2026', '31/03/2027', 'N');");
        }

        private static DataTable Breakup(Ldcommon.ldclasslibrary loLdcommon, int tnIgnoreSebimtf, int tnProductbreakup, int tnPersonalvalfactor, int tnScripvarmargin,
            int tnIncludelasclientstock, string tcClientfilter, string tcClientnamefilter = "")
        {
            DataTable loTable = new DataTable();
            // The client code filter and the client name filter are separate arguments. The
            // product breakup flag goes last.
            new marginregulatorystatement().Marginexcircall_poabreakup(mdToday, tcClientfilter, tnScripvarmargin, mdToday, mdToday, loLdcommon, tcClientnamefilter, 0,
                tnIncludelasclientstock, tnPersonalvalfactor, 0, tnIgnoreSebimtf, "", ref loTable, tnProductbreakup);
            return loTable;
        }

        [Fact]
        public void Poa_breakup_gives_each_client_its_margin_by_segment()
        {
            // With every flag off and no filter, six rows come back, in the order asserted below.
            DataTable loTable = Breakup(Database.Login(), 0, 0, 0, 0, 0, "");

            Assert.Equal("Marginpoabreakup_temp", loTable.TableName);
            Assert.Equal(new string[] { "B1C1 CUSA 500 0", "B1C1 Early Pay-in 500 25", "B1C1 Normal Market 800 300", "B1C2 MTF 3500 0", "B1C3 Call Auction 250 0", "B1C3 POA 1400 0" },
                loTable.Rows.Cast<DataRow>().Select(r => r["clientcode"] + " " + r["client_segment"] + " " + r["marginincl"] + " " + r["varmargin"]));
            // C1 normal market: CM 1000 - 200, F&O VaR 600 halved; C3 POA: the POA line's 700 - 100 and 10 pledged at 100 less a 20 % haircut
            Assert.Equal(new object[] { "CLIENT ONE", 1100.0, 10.0 }, new string[] { "clientname", "totalmargin", "personalvalfactor" }.Select(c => loTable.Rows[2][c]));
        }

        public static IEnumerable<object[]> FlagCombinations()
        {
            // The 64 cases cover five int flags and the filter on or off. Bits 0 to 4 give the
            // flags in parameter order, and bit 5 picks the two-client filter. For example, 37 is
            // binary 100101, giving ignore SEBI MTF 1, product breakup 0, personal value factor 1,
            // scrip VaR 0, LAS stock 0 and the filter on.
            for (int lnFlags = 0; lnFlags < 64; lnFlags++)
            {
                yield return new object[] { lnFlags & 1, (lnFlags >> 1) & 1, (lnFlags >> 2) & 1, (lnFlags >> 3) & 1, (lnFlags >> 4) & 1, (lnFlags >> 5) == 1 ? "'B1C1'seprator'B1C2'" : "" };
            }
        }

        [Theory]
        [MemberData(nameof(FlagCombinations))]
        public void Every_flag_combination_gives_a_statement_that_runs(int tnIgnoreSebimtf, int tnProductbreakup, int tnPersonalvalfactor, int tnScripvarmargin,
            int tnIncludelasclientstock, string tcClientfilter)
        {
            Ldcommon.ldclasslibrary loLdcommon = Database.Login();
            DataTable loTable = Breakup(loLdcommon, tnIgnoreSebimtf, tnProductbreakup, tnPersonalvalfactor, tnScripvarmargin, tnIncludelasclientstock, tcClientfilter);

            // No combination may leave an error message behind.
            Assert.Equal("", loLdcommon.gcErrormessage);
            // Ignoring SEBI MTF moves C2's line from the MTF segment to Normal Market.
            Assert.Contains(loTable.Rows.Cast<DataRow>(), r => (string)r["client_segment"] == (tnIgnoreSebimtf == 1 ? "Normal Market" : "MTF") && (string)r["clientcode"] == "B1C2");
            // The filter names only C1 and C2, so C3 appears exactly when no filter is given.
            Assert.Equal(tcClientfilter == "", loTable.Rows.Cast<DataRow>().Any(r => (string)r["clientcode"] == "B1C3"));
        }

        [Fact]
        public void A_client_filter_with_a_quote_keeps_the_clients_named()
        {
            Ldcommon.ldclasslibrary loLdcommon = Database.Login();
            // The second entry carries a stray quote and names no seeded client. The query must
            // still run and return only C1.
            DataTable loTable = Breakup(loLdcommon, 0, 0, 0, 0, 0, "'B1C1'seprator'B1C'9'");

            Assert.Equal("", loLdcommon.gcErrormessage);
            Assert.Equal(new string[] { "B1C1" }, loTable.Rows.Cast<DataRow>().Select(r => (string)r["clientcode"]).Distinct());
        }

        [Fact]
        public void Two_equal_amounts_of_a_client_in_one_segment_both_count()
        {
            // C2's MTF line of 3000 - 1000 is funded with as much under SEBI MTF
            Database.Run("update mtf_fund_det set margin_amt = 2000");
            DataTable loTable = Breakup(Database.Login(), 0, 0, 0, 0, 0, "");

            // A single row of 4000: the MTF line's 2000 and the equal funded 2000 are added
            // together rather than merged as duplicates.
            Assert.Equal(new object[] { 4000.0 }, loTable.Rows.Cast<DataRow>().Where(r => (string)r["clientcode"] == "B1C2").Select(r => r["marginincl"]));
        }

        [Fact]
        public void Poa_breakup_on_a_statement_the_database_rejects_says_so_and_logs_it()
        {
            Ldcommon.ldclasslibrary loLdcommon = Database.Login();
            // The name filter opens a quote it never closes, so the statement built from it fails.
            Breakup(loLdcommon, 0, 0, 0, 0, 0, "", " and a.party_name like 'CLIENT");

            Assert.StartsWith("Error on : ", loLdcommon.gcErrormessage);
            // The logged statement shows the name filter text placed directly before the date
            // condition. This confirms the log holds the statement exactly as it was sent.
            Assert.Contains("and a.party_name like 'CLIENT  AND A.D_TO >= '10/12/2026'", Database.ErrorLog());
        }
    }
}
