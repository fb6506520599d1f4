using System;
using System.Data;
using System.Linq;
using Xunit;

namespace marginstatement.Tests
{
    public class ClientlistTests
    {
        /// <summary>
        /// The seed rows are written day first: today's rows match this date, and the S3 rows match
        /// the day before.
        /// </summary>
        private static readonly DateTime mdToday = new DateTime(2026, 12, 10);

        // C2 is left out by today's settlement code S2, C5 by yesterday's S3, C3 is an institution;
        // C4 comes in through the flag B code S5; C7 is in branch H03.
        public ClientlistTests()
        {
            // xUnit makes a new instance for each test, so every test starts from this seed and
            // its updates do not reach other tests.
            Database.Run(@"
                delete from settlement_master; delete from margin_settlement_nse; delete from transaction_client_info; delete from account_client_detail;
                delete from admin_client_role; delete from langwise_statement_template; delete from langwise_statement_sub_template; delete from accnt_titles_dly;
                insert into settlement_master (firm_number, settlement_date, statement_settlement_code, introducer_flag, mtu_amount)
                    values ('1', '10/12/2026', 'S2', 'X', 20), ('1', '10/12/2026', 'S5', 'B', 0), ('1', '10/12/2026', 'S9', 'A', 0), ('1', '09/12/2026', 'S3', 'X', 10.5);
                insert into margin_settlement_nse values ('H01', 'C1', '10/12/2026', 'S1', 'N', 0, 'EQ'), ('H01', 'C2', '10/12/2026', 'S2', 'X', 20, 'EQ'),
                    ('H02', 'C3', '10/12/2026', 'S1', 'N', 0, 'EQ'), ('H02', 'C4', '10/12/2026', 'S5', 'B', 0, 'EQ'), ('H02', 'C5', '10/12/2026', 'S3', 'X', 10.5, 'EQ'),
                    ('H02', 'C6', '10/12/2026', 'S1', 'N', 0, 'EQ');
                insert into transaction_client_info values ('H01', 'C1', '10/12/2026', '09/12/2026', '1', '1'), ('H01', 'C2', '10/12/2026', null, '0', '1'),
                    ('H02', 'C3', '10/12/2026', null, '0', '1'), ('H02', 'C4', '10/12/2026', null, '0', '1'), ('H02', 'C5', '10/12/2026', null, '0', '1'),
                    ('H02', 'C6', '10/12/2026', null, '0', '1');
                insert into account_client_detail values ('1', 'H01', 'C1', 'EQ'), ('1', 'H01', 'C2', 'EQ'), ('1', 'H02', 'C3', 'EQ'), ('1', 'H02', 'C4', 'EQ'),
                    ('1', 'H02', 'C5', 'EQ'), ('1', 'H02', 'C6', 'EQ');
                insert into admin_client_role values ('H01', 'C1', 'CLIENT ONE', 'one@example.com', 'N', 'I', 'Y', 'N'),
                    ('H01', 'C2', 'CLIENT TWO', 'two@example.com', 'N', 'I', 'Y', 'N'), ('H02', 'C3', 'CLIENT THREE', 'three@example.com', 'I', 'I', 'Y', 'N'),
                    ('H02', 'C4', 'CLIENT FOUR', 'four@example.com', 'N', 'I', 'N', 'Y'), ('H02', 'C5', 'CLIENT FIVE', 'five@example.com', 'N', 'I', 'Y', 'N'),
                    ('H02', 'C6', 'CLIENT SIX', 'six@example.com', 'N', 'I', 'Y', 'N');
                insert into langwise_statement_template values ('1', 'MARGIN STATEMENT SEGMENT CASH', 1, 'Call 1800', 'PMS', 'Helpline 1800', 'Contact us', 'HO', 'Owner'),
                    ('1', 'HO LOGO ADDRESS', 1, null, null, null, null, 'HO Mumbai', 'Owner half');
                insert into langwise_statement_sub_template values ('1', 'H01', 'C1', 1, 1), ('1', 'H01', 'C2', 1, 1), ('1', 'H02', 'C3', 1, 1), ('1', 'H02', 'C4', 1, 1),
                    ('1', 'H02', 'C5', 1, 1), ('1', 'H02', 'C6', 1, 1);
                insert into accnt_titles_dly (segment_type, account_type, branch_code, client_code, account_name, account_number)
                    values (1, '1', 'H01', 'C1', 'CLIENT ONE CASH', 'AC1'), (1, '1', 'H02', 'C4', 'CLIENT FOUR CASH', 'AC4'), (1, '1', 'H02', 'C6', 'CLIENT SIX CASH', 'AC6');
                insert into margin_settlement_nse values ('H03', 'C7', '10/12/2026', 'S1', 'N', 0, 'EQ');
                insert into transaction_client_info values ('H03', 'C7', '10/12/2026', null, '0', '1');
                insert into account_client_detail values ('1', 'H03', 'C7', 'EQ');
                insert into admin_client_role values ('H03', 'C7', 'CLIENT SEVEN', 'seven@example.com', 'N', 'I', 'Y', 'N');
                insert into langwise_statement_sub_template values ('1', 'H03', 'C7', 1, 1);");
        }

        private static string Clients(Ldcommon.ldclasslibrary loLdcommon, int tnAngleselection, int tnSegment, string tcClientfilter, DateTime tdTransactiondate)
        {
            DataTable loTable = new marginregulatorystatement().Marginclientlist(tdTransactiondate, tdTransactiondate.AddDays(-1), loLdcommon, tnAngleselection, 1, tcClientfilter, "", 0,
                0, 0, 0, new LdAddon.ldclasslibrary(), tdTransactiondate, tnSegment);
            // A null table gives null, which the last test checks. Segment 0 lists codes only;
            // other segments list "code:account name".
            return loTable == null ? null : string.Join(" ", loTable.Rows.Cast<DataRow>().Select(r => r["fts_clientcode"] + (tnSegment == 0 ? "" : ":" + r["account_name"])));
        }

        /// <summary>
        /// In segment 1 only clients with an accnt_titles_dly row appear, so C7 drops out. A
        /// "C1|C4" filter keeps just those two.
        /// </summary>
        [Theory]
        [InlineData(1, 0, "", "C1 C4 C6 C7")]
        [InlineData(0, 1, "", "C1:CLIENT ONE CASH C4:CLIENT FOUR CASH C6:CLIENT SIX CASH")]
        [InlineData(1, 1, "C1|C4", "C1:CLIENT ONE CASH C4:CLIENT FOUR CASH")]
        public void Client_list_gives_the_clients_due_a_statement(int tnAngleselection, int tnSegment, string tcClientfilter, string tcClients)
        {
            Assert.Equal(tcClients, Clients(Database.Login(), tnAngleselection, tnSegment, tcClientfilter, mdToday));
        }

        [Fact]
        public void A_settlement_code_that_is_not_excluded_lets_its_client_in()
        {
            // Changing S2's flag from X to A lets C2, which holds S2, come in.
            Database.Run("update settlement_master set introducer_flag = 'A' where statement_settlement_code = 'S2'");

            Assert.Equal("C1 C2 C4 C6 C7", Clients(Database.Login(), 1, 0, "", mdToday));
        }

        [Fact]
        public void A_flag_B_client_is_listed_once_with_its_own_code()
        {
            // C1 takes MFSS statements too; C4's flag B code S5 is not C1's
            Database.Run("update admin_client_role set bse_mfssstatement = 'Y' where fts_clientcode = 'C1'");
            DataTable loTable = new marginregulatorystatement().Marginclientlist(mdToday, mdToday.AddDays(-1), Database.Login(), 1, 1, "", "", 0,
                0, 0, 0, new LdAddon.ldclasslibrary(), mdToday, 0);

            // C1 appears once with its own code S1, even though it takes MFSS statements too.
            Assert.Equal("C1:S1 C4:S5 C6:S1 C7:S1", string.Join(" ", loTable.Rows.Cast<DataRow>().Select(r => r["fts_clientcode"] + ":" + r["restrictioncode"])));
        }

        /// <summary>
        /// C7 in H03 never appears, as no array names H03. With the family filter on, C1 drops out
        /// although the login branch is H01. The last two rows show that an empty branch entry
        /// changes nothing.
        /// </summary>
        [Theory]
        [InlineData(0, new string[] { "H01", "H02", "" }, new string[0], "C1 C4 C6")]
        [InlineData(1, new string[] { "H01", "H02", "" }, new string[] { "H02", "" }, "C4 C6")]
        [InlineData(1, new string[] { "H01", "H02" }, new string[] { "H02" }, "C4 C6")]
        public void Branch_login_lists_the_clients_of_its_branches(int tnFamilyfilter, string[] taSubbranchho, string[] taSubbranchcode, string tcClients)
        {
            Ldcommon.ldclasslibrary loLdcommon = Database.Login();
            loLdcommon.gcBranchid = "H01";
            loLdcommon.gnSubho = 1;
            loLdcommon.gaSubbranchho = taSubbranchho;
            loLdcommon.gnFamilyfilter = tnFamilyfilter;
            loLdcommon.gaSubbranchcode = taSubbranchcode;

            Assert.Equal(tcClients, Clients(loLdcommon, 0, 0, "", mdToday));
        }

        [Fact]
        public void A_login_with_more_than_75_branches_lists_the_clients_of_its_role_branches()
        {
            // Only this test seeds these branch and role tables.
            Database.Run(@"delete from account_branch_master; delete from admin_usercategory_role; delete from account_firm_detail;
                insert into account_firm_detail (firm_number) values ('1');
                insert into account_branch_master values ('1', 'H01'), ('1', 'H02'), ('1', 'H03');
                insert into admin_usercategory_role values ('margin', 'H02'), ('margin', 'H03'), ('other', 'H01');");
            Ldcommon.ldclasslibrary loLdcommon = Database.Login();
            loLdcommon.gcBranchid = "H02";
            loLdcommon.gnSubho = 1;
            // These 80 entries are more than 75. The expected clients are those of the 'margin'
            // role's branches H02 and H03, not those of these codes.
            loLdcommon.gaSubbranchho = Enumerable.Range(1, 80).Select(n => "H" + n.ToString("00")).ToArray();

            Assert.Equal("C4 C6 C7", Clients(loLdcommon, 0, 0, "", mdToday));
        }

        [Fact]
        public void Client_list_on_a_day_without_settlement_master_says_so()
        {
            Ldcommon.ldclasslibrary loLdcommon = Database.Login();

            // The day after has no settlement_master row, so the list is null and the message ends
            // with that day in year-month-day form.
            Assert.Null(Clients(loLdcommon, 1, 0, "", mdToday.AddDays(1)));
            Assert.Equal(TranslateLNM.CRMMGN0005 + "2026-12-11", loLdcommon.gcErrormessage);
        }
    }
}
