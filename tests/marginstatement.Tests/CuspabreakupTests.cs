using System;
using System.Data;
using Xunit;

namespace marginstatement.Tests
{
    public class CuspabreakupTests
    {
        private static readonly DateTime mdToday = new DateTime(2026, 12, 10);

        public CuspabreakupTests()
        {
            Database.Run(@"
                delete from cm_sett_mst; delete from cm_cmbill_mst; delete from cm_bill_det;
                delete from fo_sett_mst; delete from fo_cmbill_mst; delete from fo_bill_det;
                delete from client_brok_det; delete from personalmar_hist_mst; delete from mrgemployee.collat_reduc_stmt;
                delete from materialized_col; delete from client_mst;
                insert into cm_sett_mst values ('S1', 'N', 'NN');
                insert into cm_cmbill_mst values ('B1', 1, '10/12/2026', 'S1', 'N');
                insert into cm_bill_det values ('B1', 'B1', 'C1', 'INFY', 'EQ', 'Y', 1000, 200), ('B1', 'B1', 'C2', 'TCS', 'EQ', 'Y', 500, 100),
                                               ('B1', 'B1', 'C2', 'ITC', 'EQ', 'Y', 300, 0);
                insert into fo_sett_mst values ('F1', 'N', 'NN');
                insert into fo_cmbill_mst values ('FB1', 1, '10/12/2026', 'F1', 'N');
                insert into fo_bill_det values ('FB1', 'B1', 'C1', 'NIFTY', 'Y', 600, 0);
                insert into client_brok_det values (1, 'B1', 'C1', 'N', '01/04/2026', '31/03/2027', 10), (1, 'B1', 'C2', 'N', '01/04/2026', '31/03/2027', 20);
                insert into mrgemployee.collat_reduc_stmt values ('B1C2', '09/12/2026', 50);
                insert into materialized_col values ('B1C3', 'Non Normal/Specified', 250, '10/12/2026', 'SO', 'NSE');
                insert into client_mst values (1, 'B1', 'C1', 'CLIENT ONE', '01/04/2026', '31/03/2027', 'N'),
                                              (1, 'B1', 'C2', 'CLIENT TWO', '01/04/2026', '31/03/2027', 'N'),
                                              (1, 'B1', 'C3', 'CLIENT THREE', '01/04/2026', '31/03/2027', 'N');");
        }

        [Fact]
        public void Breakup_gives_each_client_its_margin_by_segment()
        {
            DataTable loTable = new DataTable();
            new marginregulatorystatement().Marginexcircall_Cuspabreakup(mdToday, "", 0, mdToday, mdToday, Database.Login(), "", 0, 0, "", ref loTable);

            Assert.Equal("Cuspabrvalue", loTable.TableName);
            Assert.Equal(3, loTable.Rows.Count);
            // C1: CM 1000 - 200 = 800, FO VaR 600 halved; C2: its collateral 50 stands for 700; C3: call auction.
            Assert.Equal(new object[] { "B1C1", "Normal Market", 800.0, 300.0, 10.0 }, loTable.Rows[0].ItemArray);
            Assert.Equal(new object[] { "B1C2", "Normal Market", 50.0, 0.0, 20.0 }, loTable.Rows[1].ItemArray);
            Assert.Equal(new object[] { "B1C3", "Call Auction", 250.0, 0.0, 0.0 }, loTable.Rows[2].ItemArray);
        }

        [Fact]
        public void Collateral_of_a_client_with_CM_and_FO_bills_counts_once()
        {
            Database.Run("insert into mrgemployee.collat_reduc_stmt values ('B1C1', '09/12/2026', 450)");
            DataTable loTable = new DataTable();
            new marginregulatorystatement().Marginexcircall_Cuspabreakup(mdToday, "", 0, mdToday, mdToday, Database.Login(), "", 0, 0, "", ref loTable);

            Assert.Equal(new object[] { "B1C1", "Normal Market", 450.0, 300.0, 10.0 }, loTable.Rows[0].ItemArray);
        }

        [Fact]
        public void Breakup_on_a_missing_database_says_so_and_logs_the_statement()
        {
            Ldcommon.ldclasslibrary loLdcommon = Database.Login();
            loLdcommon.gcSqlsource = Database.DataSource.Split('/')[0] + "/nosuchdatabase";
            DataTable loTable = new DataTable();
            new marginregulatorystatement().Marginexcircall_Cuspabreakup(mdToday, "", 0, mdToday, mdToday, loLdcommon, "", 0, 0, "", ref loTable);

            Assert.Contains("nosuchdatabase", loLdcommon.gcErrormessage);
            Assert.Contains("does not exist", loLdcommon.gcErrormessage);
            Assert.Contains("FROM CM_Sett_Mst SETT_8", Database.ErrorLog());
            Assert.Equal(0, loTable.Rows.Count);
        }
    }
}
