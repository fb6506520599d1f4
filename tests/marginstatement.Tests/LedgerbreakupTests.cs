/*
 * Checks Marginexcircall_ledgerbreakup, which fills a table of per-client ledger parts read from
 * the company and cerdbf schemas. Before each test the constructor reseeds three clients with bill
 * lines, VaR margin, bank balances, ad hoc margin and trade rows. A helper sets the schema names,
 * calls the method and flattens each row into a sorted string, so tests can compare whole result
 * sets. The tests vary the client filter and the clear balance and product breakup flags. One test
 * points the company schema at a schema that does not exist.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace marginstatement.Tests
{
    public class LedgerbreakupTests
    {
        private static readonly DateTime mdToday = new DateTime(2026, 12, 10);

        public LedgerbreakupTests()
        {
            Database.Run(@"
                delete from cmpdbf.ac_rpt; delete from cmpdbf.client; delete from cmpdbf.v_fo_vardtls; delete from cmpdbf.v_varshare; delete from cmpdbf.v_eqcashtrade;
                delete from cerdbf.adm_varcl; delete from cerdbf.bnkbal; delete from cerdbf.adhocmargin; delete from client_mst;
                insert into client_mst (firm_no, branch_cd, party_cd, party_name) values (1, 'B1', 'C1', 'CLIENT ONE'), (1, 'B1', 'C2', 'CLIENT TWO'), (1, 'B1', 'C3', 'CLIENT THREE');
                insert into cmpdbf.ac_rpt (entrydt, vtyp, drcr, cltcode, party_code, acname, particulars, narration, scrip_cd, series, vamt, isdefaultben) values
                    ('10/12/2026', 18, 'B', 'C1', 'C1', 'CLIENT ONE', 'DR FUND OBLIGATION', 'BILL', 'INFY', 'EQ', 5000, 1),
                    ('10/12/2026', 18, 'S', 'C2', 'C2', 'CLIENT TWO', 'CR FUND OBLIGATION', 'BILL', 'TCS', 'EQ', 3000, 1),
                    ('10/12/2026', 18, 'B', 'C3', 'C3', 'CLIENT THREE', 'DR FUND OBLIGATION', 'BILL', 'ITC', 'EQ', 2000, 1),
                    ('05/12/2026', 18, 'B', 'C3', 'C3', 'CLIENT THREE', 'DR FUND OBLIGATION', 'BILL', 'ITC', 'EQ', 700, 0),
                    ('10/12/2026', 20, 'D', 'C2', 'C2', 'CLIENT TWO', 'OB', 'OB CARRIED', 'INFY', 'EQ', 600, 1);
                insert into cerdbf.adm_varcl values ('C1', '09/12/2026', 1000, 'D');
                insert into cerdbf.bnkbal values ('C2', '08/12/2026', 'C', 7000, 1, 'NE1'), ('C3', '09/12/2026', 'D', 1500, 0, 'NE2');
                insert into cerdbf.adhocmargin values ('C3', '10/12/2026', 'D', 400);
                insert into cmpdbf.client values ('C2', 'S');
                insert into cmpdbf.v_fo_vardtls values ('C1', 'CLIENT ONE', '10/12/2026', '10/12/2026', 'NIFTY', 'FUT', -10, 100, 'RM');
                insert into cmpdbf.v_varshare values ('C2', 'C2', 'CLIENT TWO', '10/12/2026', '10/12/2026', 18, 'INFY', 'EQ', 5, 200);
                insert into cmpdbf.v_eqcashtrade values ('C3', '10/12/2026', 'TCS', 'EQ', -2, 4000, 8010, 'BK');");
        }

        private static string[] Breakup(Ldcommon.ldclasslibrary loLdcommon, string tcClientfilter, int tnClearbalance, int tnProductbreakup)
        {
            // A test may set gcCmpdbf first to point at another schema. Otherwise the default name
            // is used.
            loLdcommon.gcCmpdbf = loLdcommon.gcCmpdbf ?? "cmpdbf";
            loLdcommon.gcCerDbf = "cerdbf";
            DataTable loTable = new DataTable();
            new marginregulatorystatement().Marginexcircall_ledgerbreakup(mdToday, tcClientfilter, loLdcommon, 0, "", ref loTable, tnClearbalance, mdToday.AddDays(-1), 0, tnProductbreakup);
            // The method names the table check when it returns rows and leaves the name empty
            // otherwise.
            Assert.Equal(loTable.Rows.Count > 0 ? "check" : "", loTable.TableName);
            // Each row becomes columns 1 to 5 joined by spaces, plus columns 7 and 10 when product
            // breakup is on. Ordinal sorting gives a stable order in which lowercase rows follow
            // every uppercase row.
            return loTable.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray.Skip(1).Take(5)) + (tnProductbreakup == 1 ? " " + r[7] + " " + r[10] : "")).OrderBy(r => r, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void Breakup_lists_obligations_varmargin_and_bank_balances()
        {
            Ldcommon.ldclasslibrary loLdcommon = Database.Login();
            // C1 buys 5000 today and paid 1000 T+1 VaR margin; C2 sells 3000 and has 7000 in the bank;
            // C3 had an entry before today, so only its bank balance stands.
            Assert.Equal(new string[]
            {
                "B C1  CLIENT ONE C1", "B C1 5000 CLIENT ONE C1", "C C1 1000 CLIENT ONE C1", "C C2 7000 CLIENT TWO C2",
                "D C1 1000 CLIENT ONE C1", "D C2  CLIENT TWO C2", "D C3 1500 CLIENT THREE C3", "S C2  CLIENT TWO C2", "S C2 -3000 CLIENT TWO C2",
            }, Breakup(loLdcommon, "", 0, 0));
        }

        [Fact]
        public void Product_breakup_adds_adhoc_margin_and_trades_by_scrip()
        {
            // Clear balance and product breakup are both switched on.
            string[] laRows = Breakup(Database.Login(), "", 1, 1);

            Assert.Equal(15, laRows.Length);
            // The lowercase d row is C3's cash trade in TCS, with 8010 in column 10. Under ordinal
            // order it sorts after all uppercase rows.
            Assert.Contains("d C3 8000 CLIENT THREE C3 TCS 8010", laRows);
            Assert.Contains("D C1 -1000 CLIENT ONE C1 NIFTY -1000", laRows);
            // The ad hoc margin row has no scrip, which is why a double space comes before the
            // amount.
            Assert.Contains("D C3 400 CLIENT THREE C3  400", laRows);
            // clear balance: C3's earlier entry is not on the default beneficiary, its bank balance is not either
            Assert.Contains("B C3 2000 CLIENT THREE C3 ITC 2000", laRows);
            Assert.DoesNotContain(laRows, r => r.StartsWith("D C3 1500"));
        }

        [Fact]
        public void A_sale_outside_the_fund_obligations_adds_nothing_to_the_sell_side()
        {
            // Once C2's bill line no longer carries the fund obligation text, its sell row remains
            // but with a zero amount.
            Database.Run("update cmpdbf.ac_rpt set particulars = 'SALE' where cltcode = 'C2' and vtyp = 18");

            Assert.Contains("S C2 0 CLIENT TWO C2 TCS 0", Breakup(Database.Login(), "", 0, 1));
        }

        [Theory]
        [InlineData("'C1~C2'")]
        [InlineData("'C1~C2~O'NEIL'")]
        public void Client_filter_keeps_the_clients_named(string tcClientfilter)
        {
            string[] laRows = Breakup(Database.Login(), tcClientfilter, 0, 1);

            // the ad hoc margin parts take no client filter
            Assert.Equal(new string[] { "D C3 400 CLIENT THREE C3  400" }, laRows.Where(r => r.Contains(" C3 ")));
            // Under either filter, C1 and C2 keep all 11 of their rows.
            Assert.Equal(11, laRows.Count(r => r.Contains(" C1 ") || r.Contains(" C2 ")));
        }

        [Fact]
        public void Breakup_on_a_missing_company_schema_says_so_and_logs_the_statement()
        {
            Ldcommon.ldclasslibrary loLdcommon = Database.Login();
            // The schema does not exist, so the ac_rpt query fails. The helper's table name
            // assertion still holds because no rows come back.
            loLdcommon.gcCmpdbf = "nosuchschema";
            Breakup(loLdcommon, "", 0, 0);

            Assert.StartsWith("Error in Saving Bill Values? - ", loLdcommon.gcErrormessage);
            Assert.Contains("nosuchschema.ac_rpt", loLdcommon.gcErrormessage);
            // The failing statement goes to the error log with the schema prefix it was built
            // with.
            Assert.Contains("from nosuchschema.ac_rpt where 1=1", Database.ErrorLog());
        }
    }
}
