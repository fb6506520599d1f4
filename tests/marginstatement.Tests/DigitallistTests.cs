/*
 * Checks the statement list built by Marginclientdigitallist against a small seeded data set.
 * Before each test the constructor clears and refills the settlement, hierarchy and margin report
 * tables. That leaves three unprinted statement rows: SL1 and SL2 under H01, and SL3 under H02.
 * Each test may write statement files under its own temporary path or change the login's branch
 * fields or the seeded rows. It then calls the list through one helper and compares columns of the
 * returned rows.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace marginstatement.Tests
{
    public class DigitallistTests
    {
        /// <summary>
        /// Fixed run date. The helper passes it as the report date and the day before as the second
        /// date, which matches the settlement rows seeded for both days.
        /// </summary>
        private static readonly DateTime mdToday = new DateTime(2026, 12, 10);
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a unique path and never
        /// sees files written by another test.
        /// </summary>
        private readonly string mcFilepath = Path.Combine(Path.GetTempPath(), "statements" + Guid.NewGuid().ToString("N"));

        public DigitallistTests()
        {
            // The deletes make the seed independent of earlier runs. The closing update gives SL3
            // family code F2 and the H01 rows F1; the family filter cases depend on this.
            Database.Run(@"
                delete from settlement_master; delete from bitstest_hierarchy_pb; delete from marginreport_humo_rs; delete from clientcontacts; delete from branchho; delete from clienthead;
                insert into settlement_master values ('1', '10/12/2026', 'S1', 'A', 0, 'BRANCHHO', 'H01', 1), ('1', '10/12/2026', 'S2', 'A', 0, 'ALL CLIENTS', 'H02', 2),
                                                     ('1', '09/12/2026', 'S1', 'A', 0, 'BRANCHHO', 'H01', 1);
                insert into bitstest_hierarchy_pb values ('1', 'H01', 'BRANCHHO', null, 1, 'FRAME', null), ('1', 'H02', 'ALL CLIENTS', null, 2, 'FRAME', null);
                insert into marginreport_humo_rs (firmnumber, branchho, branchsubho, familyho, fh, loginname, clientname, clientemailaddress, nameofthescrip,
                    dealinginstructionsuserremarks, transactiondate, slipno, referenceid, regsegment, dealersubbookid, printflag, profunadviceonline, adviceprint, printedstatus)
                    values ('1', 'H01', 'H01', 'H01', 'H01', 'BRANCHHO', 'CLIENT ONE', 'one@example.com', 'INFY', 'cash', '10/12/2026', 'SL1', 'R1', 'EQUITIES CASH', 'NORMAL', 'N', 'N', 'Y', 'Y'),
                           ('1', 'H01', 'H01', 'H01', 'H01', 'BRANCHHO', 'CLIENT ONE', 'one@example.com', 'NIFTY', 'fo', '10/12/2026', 'SL2', 'R2', 'F&O', 'NORMAL', 'N', 'N', 'Y', 'Y'),
                           ('1', 'H02', 'H02', 'H02', 'H02', 'ALL CLIENTS', 'CLIENT TWO', 'two@example.com', 'TCS', 'cash', '10/12/2026', 'SL3', 'R3', 'EQUITIES CASH', 'NORMAL', 'N', 'N', 'Y', 'Y');
                update marginreport_humo_rs set famcode = case when slipno = 'SL3' then 'F2' else 'F1' end;");
        }

        /// <summary>
        /// Head office login: with the branch id set to HEAD, all three seeded rows come back.
        /// </summary>
        private static Ldcommon.ldclasslibrary Headoffice()
        {
            Ldcommon.ldclasslibrary loLdcommon = Database.Login();
            loLdcommon.gcBranchid = "HEAD";
            return loLdcommon;
        }

        private static DataTable Digitallist(Ldcommon.ldclasslibrary loLdcommon, string tcProvider, string tcFilepath, int tnSegment = 0)
        {
            // Only the login, provider, file path and segment change between tests. Every other
            // argument stays at zero or empty.
            return new marginregulatorystatement().Marginclientdigitallist(mdToday, mdToday.AddDays(-1), loLdcommon, 0, 1, "", "", 0, tcProvider, tcFilepath,
                0, 0, 0, new LdAddon.ldclasslibrary(), mdToday, tnSegment, 0, 0);
        }

        [Fact]
        public void Digital_list_gives_a_row_a_statement_saved_when_its_file_exists()
        {
            // Only SL1's file exists: the path, a dated prefix, the pdf name and a trailing
            // suffix. So only that row should be marked as saved.
            File.WriteAllText(mcFilepath + @"\2026_12_10_1_0_1_0_H01STMTEQUITIES CASH_SL1R1.pdf_1", "pdf");
            DataTable loTable = Digitallist(Headoffice(), "ORBIT_PROVIDER", mcFilepath);

            // Each pdf name is built as branch + STMT + segment + underscore + slip number +
            // reference id, e.g. H01 + STMT + EQUITIES CASH + _ + SL1 + R1 + .pdf.
            Assert.Equal(new string[] { "H01STMTEQUITIES CASH_SL1R1.pdf", "H01STMTF&O_SL2R2.pdf", "H02STMTEQUITIES CASH_SL3R3.pdf" },
                loTable.Rows.Cast<DataRow>().Select(r => (string)r["pdffilename"]));
            Assert.Equal(new string[] { "YES", "NO", "NO" }, loTable.Rows.Cast<DataRow>().Select(r => (string)r["save"]));
            // pushedtoserver holds the full expected file path, even for a row whose file was
            // never written.
            Assert.Equal(mcFilepath + @"\2026_12_10_1_0_1_0_H02STMTEQUITIES CASH_SL3R3.pdf_1", loTable.Rows[2]["pushedtoserver"]);
            Assert.Equal(new object[] { "H02", "two@example.com", "EQUITIES CASH", "R3", "SL3" },
                new string[] { "weburl", "emailid", "stmtoption", "referenceid", "slipno" }.Select(c => loTable.Rows[2][c]));
        }

        [Fact]
        public void Hummingbird_provider_reads_its_own_file_location()
        {
            // This provider lays out the file location differently: path, short prefix, pdf name,
            // then the dated part. So only SL2's file is found and only that row is saved.
            File.WriteAllText(mcFilepath + "_1_0_0_H01STMTF&O_SL2R2.pdf_1_0_1_0_2026_12_10_1", "pdf");
            DataTable loTable = Digitallist(Headoffice(), "HUMMINGBIRD_PROVIDER", mcFilepath);

            Assert.Equal(new string[] { "NO", "YES", "NO" }, loTable.Rows.Cast<DataRow>().Select(r => (string)r["save"]));
        }

        /// <summary>
        /// A plain branch login sees only H01's slips. Setting gnSubho adds H02 from the sub-branch
        /// list. Segment 1 drops the F&amp;O slip SL2. The family filter keeps only rows whose
        /// family code is in gaSubbranchcode, which leaves SL3.
        /// </summary>
        [Theory]
        [InlineData("H01", 0, 0, 0, "", "SL1 SL2")]
        [InlineData("H01", 1, 0, 0, "", "SL1 SL2 SL3")]
        [InlineData("H01", 1, 1, 0, "", "SL1 SL3")]
        [InlineData("H01", 1, 0, 1, "", "SL3")]
        [InlineData("H01", 1, 0, 1, null, "SL3")]
        public void Branch_and_sub_ho_logins_list_their_own_statements(string tcBranchid, int tnSubho, int tnSegment, int tnFamilyfilter, string tcLastentry, string tcSlips)
        {
            Ldcommon.ldclasslibrary loLdcommon = Database.Login();
            loLdcommon.gcBranchid = tcBranchid;
            loLdcommon.gcBranchcode = tcBranchid;
            loLdcommon.gnSubho = tnSubho;
            // the callers end the arrays in a blank entry, or fill them to the end (null)
            loLdcommon.gaSubbranchho = new string[] { "H01", "H02", tcLastentry }.Where(c => c != null).ToArray();
            loLdcommon.gnFamilyfilter = tnFamilyfilter;
            loLdcommon.gaSubbranchcode = new string[] { "F2", "F3", tcLastentry }.Where(c => c != null).ToArray();
            DataTable loTable = Digitallist(loLdcommon, "ORBIT_PROVIDER", mcFilepath, tnSegment);

            Assert.Equal(tcSlips, string.Join(" ", loTable.Rows.Cast<DataRow>().Select(r => r["slipno"])));
        }

        [Fact]
        public void Bounced_only_lists_the_statements_of_the_mail_id_asked_for()
        {
            // The doubled quote stores a mail id containing an apostrophe on SL1 and SL2.
            // clienthead gets one row per report row.
            Database.Run(@"update marginreport_humo_rs set uploadsource = 'FRAME', firmgmailid = case when slipno = 'SL3' then 'two@example.com' else 'o''neil@example.com' end;
                update bitstest_hierarchy_pb set ln = loginname;
                insert into clienthead select firmnumber, slipno, loginname, transactiondate, 'N', 'Y' from marginreport_humo_rs;");
            // The mail id is passed with its quote unescaped, and the argument after the file path
            // is 1 rather than the helper's 0. Only rows with a matching stored mail id come back.
            DataTable loTable = new marginregulatorystatement().Marginclientdigitallist(mdToday, mdToday.AddDays(-1), Headoffice(), 0, 1, "o'neil@example.com", "", 0, "ORBIT_PROVIDER", mcFilepath,
                1, 0, 0, new LdAddon.ldclasslibrary(), mdToday, 0, 0, 0);

            Assert.Equal("SL1 SL2", string.Join(" ", loTable.Rows.Cast<DataRow>().Select(r => r["slipno"])));
        }

        [Fact]
        public void Digital_list_with_nothing_due_says_so()
        {
            // With every row marked printed, nothing is due. The list returns null and reports the
            // reason through gcErrormessage rather than returning an empty table.
            Database.Run("update marginreport_humo_rs set printflag = 'Y'");
            Ldcommon.ldclasslibrary loLdcommon = Headoffice();

            Assert.Null(Digitallist(loLdcommon, "ORBIT_PROVIDER", mcFilepath));
            Assert.Equal("No Reports to Print!!", loLdcommon.gcErrormessage);
        }
    }
}
