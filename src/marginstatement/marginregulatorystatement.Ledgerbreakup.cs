/*
 * Loads one day's ledger and margin rows for a margin statement into a caller-owned DataTable by
 * building a single Oracle UNION query from several ledger, margin, bank-balance and trade sources
 * and running it through a data adapter. The method first checks that the shared connection is
 * open and that a 32-bit process is not running on a 64-bit OS. It then builds optional
 * beneficiary and client filters and chooses one of two query shapes. The product-breakup shape
 * adds scrip, series, value date and a second amount. On failure it records a message in
 * gcErrormessage, logs it and closes the shared connection.
 */
#region

using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using BLL;
using Oracle.ManagedDataAccess.Client;
using Ldcommon;

#endregion

namespace marginstatement
{

    public partial class marginregulatorystatement : BllDisposable
    {
        /// <summary>
        /// Results are appended to tblLedbal through Fill. The method returns nothing, so callers
        /// detect failure through loLdcommon.gcErrormessage. tnIgnoreSebimtf is not read here.
        /// tnProductbreakup of 0 selects the seven-column shape; any other value selects the
        /// eleven-column shape.
        /// </summary>
        public void Marginexcircall_ledgerbreakup(DateTime tdTodaydate, string tcClientfilter, ldclasslibrary loLdcommon,
            int tnIgnoreSebimtf, string tcClientlistfilter, ref DataTable tblLedbal, int tnClearbalance,
            DateTime tdT1receiptsdate, int tnTransfermodeclearance, int tnProductbreakup)
        {
            // Declared outside the try so the generic catch can pass the SQL text to the error
            // log.
            string lcSql = null;


            try
            {
                // Only the state of gcConn is checked; the query itself runs on a separate
                // connection that the adapter opens from the connection string built below.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = loLdcommon.gfGetmessage(1);
                    return;
                }

                // A 32-bit process on a 64-bit OS stops here with message 205, and the shared
                // connection is closed before returning, unlike the not-open case above.
                if (System.Environment.Is64BitOperatingSystem && !System.Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = loLdcommon.gfGetmessage(205);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return;
                }

                // Both filters default to empty text, so they add nothing to the SQL when their
                // conditions are not met, and Replace on them is harmless. laClients starts as an
                // empty array so Bindvalues always receives a non-null array.
                string lcBenafilter = "";
                string lcClientfilter = "";
                string[] laClients = new string[0];

                // The beneficiary filter is only built when clearing balances are requested. It is
                // spliced into the AC_RPT exclusion subquery and after the bnkbal exclusion, so it
                // restricts both.
                if (tnClearbalance == 1)
                {
                    // A mode of 0 keeps only default-beneficiary rows. Any other mode compares the
                    // transfermode text from its third character onward with the number. For
                    // example, mode 2 keeps transfermode values whose tail is '2', plus rows with
                    // no transfermode.
                    if (tnTransfermodeclearance == 0)
                    {
                        lcBenafilter = " and isDefaultben =1 ";
                    }
                    else
                    {
                        lcBenafilter = " and (substr(transfermode,3) = '" + tnTransfermodeclearance.ToString() + "'  or transfermode is null) ";
                    }
                }
                // The caller separates client codes with '~'. For example, "A~B" becomes "A','B"
                // before Bindlist, and Bindlist returns the text placed inside "in (...)". Its out
                // array is later handed to Bindvalues.
                if (!string.IsNullOrEmpty(tcClientfilter))
                {
                    lcClientfilter = " and party_code in (" + Bindlist(tcClientfilter.Replace("~", "','"), ",", out laClients) + ")";
                }

                // The caller's text is placed unchanged before the first select. If it is null,
                // the += below starts from empty text because C# treats null as "" in string
                // concatenation.
                lcSql = tcClientlistfilter;
                if (tnProductbreakup == 0)
                {
                    lcSql += " select entrydt as entd, drcr, cltcode as party_code,";
                    // CASE takes the first matching WHEN. For buy-side receipts (vtyp 18, positive
                    // amount), a CR FUND OBLIGATION entry counts as negative and a DR FUND
                    // OBLIGATION entry as positive. For example, DR 500 plus CR 200 in one group
                    // gives 500 − 200 = 300. Rows matching no WHEN give null, which SUM ignores.
                    lcSql += " sum(case when vtyp=18 and vamt>0 and drcr='B'	and particulars not in('CR FUND OBLIGATION','DR FUND OBLIGATION','OB') THEN 0";
                    lcSql += " when vtyp=18 and vamt>0 and drcr='B'	and particulars  in('CR FUND OBLIGATION') THEN -1*vamt";
                    lcSql += " when vtyp=18 and vamt>0 and drcr='B'	and particulars  in('DR FUND OBLIGATION') THEN vamt";
                    lcSql += " when vtyp=18 and vamt>0  and drcr='B'	and particulars not in('CR FUND OBLIGATION','DR FUND OBLIGATION','OB') THEN vamt end ) as buyamt";
                    lcSql += ", substr(acname,1,50) as acname, cltcode ,cltcode as party_code ";
                    lcSql += " from " + loLdcommon.gcCmpdbf + ".ac_rpt where 1=1 ";
                    // Conditions appended after HAVING become part of the HAVING clause. They work
                    // because cltcode is a grouped column. Groups are kept on the raw sum of vamt,
                    // not on the computed buyamt.
                    lcSql += " and trunc(entrydt) = to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') group by entrydt,drcr, cltcode,substr(acname,1,50) ,cltcode  having sum(vamt)>0 ";
                    // Drops any client with a vtyp 18, 19 or 20 entry before the statement day, so
                    // only clients whose first such entries fall on that day remain. The client
                    // filter is renamed to cltcode because AC_RPT has no party_code column under
                    // that name here.
                    lcSql = lcSql + " and cltcode not in (select cltcode from " + loLdcommon.gcCmpdbf + ".AC_RPT where trunc(ENTRYDT)<to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') " + lcBenafilter + " AND VTYP IN(18,19,20) )" + lcClientfilter.Replace("party_code", "cltcode");

                    // Same calculation as the buy side, but for drcr 'S'. UNION removes exact
                    // duplicate rows, and the drcr column keeps B and S rows distinct.
                    lcSql += " union ";
                    lcSql += " select entrydt as entd, drcr, cltcode as party_code,";
                    lcSql += " sum(case when vtyp=18 and vamt>0 and drcr='S'	and particulars not in('CR FUND OBLIGATION','DR FUND OBLIGATION','OB') THEN 0";
                    lcSql += " when vtyp=18 and vamt>0 and drcr='S'	and particulars  in('CR FUND OBLIGATION') THEN -1*vamt";
                    lcSql += " when vtyp=18 and vamt>0 and drcr='S'	and particulars  in('DR FUND OBLIGATION') THEN vamt";
                    lcSql += " when vtyp=18 and vamt>0  and drcr='S'	and particulars not in('CR FUND OBLIGATION','DR FUND OBLIGATION','OB') THEN vamt end ) as buyamt";
                    lcSql += ", substr(acname,1,50) as acname, cltcode ,cltcode as party_code ";
                    lcSql += " from " + loLdcommon.gcCmpdbf + ".ac_rpt where 1=1 ";
                    lcSql += " and trunc(entrydt) = to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') group by entrydt,drcr, cltcode,substr(acname,1,50) ,cltcode  having sum(vamt)>0 ";
                    lcSql = lcSql + " and cltcode not in (select cltcode from " + loLdcommon.gcCmpdbf + ".AC_RPT where trunc(ENTRYDT)<to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') " + lcBenafilter + " AND VTYP IN(18,19,20) )" + lcClientfilter.Replace("party_code", "cltcode");
                    lcSql += " union ";
                    // Uses the T+1 receipts date, not the statement date, and applies no client
                    // filter. Each party with a positive margin total on that date yields a 'D'
                    // row and a 'C' row of equal amount; the differing drcr keeps UNION from
                    // merging them.
                    lcSql += " select trunc(vardt) as entd,'D' as drcr, party_code,";
                    lcSql += " sum(maramt) as buyamt";
                    lcSql += ", substr(partyname(b.party_code),1,50) as acname, b.party_code as cltcode ,b.party_code as party_code ";
                    lcSql += " from " + loLdcommon.gcCerDbf + ".adm_varcl b  where 1 = 1 AND trunc(vardt) = to_date('" + tdT1receiptsdate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') ";
                    lcSql += " group by trunc(vardt) ,b.party_code ";
                    lcSql += " having sum(maramt)>0 ";

                    lcSql += " union ";
                    lcSql += " select trunc(vardt) as entd,'C' as drcr, party_code,";
                    lcSql += " sum(maramt) as buyamt";
                    lcSql += ", substr(partyname(b.party_code),1,50) as acname, b.party_code as cltcode ,b.party_code as party_code ";
                    lcSql += " from " + loLdcommon.gcCerDbf + ".adm_varcl b  where 1 = 1 AND trunc(vardt) = to_date('" + tdT1receiptsdate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') ";
                    lcSql += " group by trunc(vardt) ,b.party_code ";
                    lcSql += " having sum(maramt)>0 ";

                    // Bank clearing balances up to the statement date are grouped per party and
                    // credit/debit side. max(valuedate) gives each group its latest date as entd.
                    lcSql += " union ";
                    lcSql += " select max(valuedate) as entd, creditdebit as drcr, partycode as party_code,";
                    lcSql += " sum(clearingbalance) as buyamt";
                    lcSql += ", substr(partyname(partycode),1,50) as acname, partycode as cltcode ,partycode as party_code ";
                    lcSql += " from " + loLdcommon.gcCerDbf + ".bnkbal b  where 1 = 1 ";
                    lcSql = lcSql + " and valuedate <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') " + lcClientfilter.Replace("party_code", "partycode");
                    // Parties with any positive margin entry on or before the statement date are
                    // excluded. The beneficiary filter follows the closing parenthesis, so it
                    // applies to bnkbal rows, not to the subquery.
                    lcSql = lcSql + " and partycode not in (select party_code from " + loLdcommon.gcCerDbf + ".adm_varcl where   vardt <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') and maramt>0 ) " + lcBenafilter;
                    lcSql += " group by partycode,creditdebit ";
                    lcSql += " having sum(clearingbalance)>0 ";
                    // ORDER BY at the end of a UNION sorts the combined result. cltcode is a
                    // column of every branch, so rows for one client end up together.
                    lcSql += " order by cltcode ";
                }
                else
                {
                    // Every branch in this shape must return the same eleven columns in the same
                    // order: entd, drcr, party_code, buyamt, acname, cltcode, party_code,
                    // scrip_cd, series, valuedate, drvamt. Oracle takes the result column names
                    // from this first select.
                    lcSql += " select entrydt as entd, drcr, cltcode as party_code,";
                    lcSql += " sum(case when vtyp=18 and vamt>0 and drcr='B'	and particulars not in('CR FUND OBLIGATION','DR FUND OBLIGATION','OB') THEN 0";
                    lcSql += " when vtyp=18 and vamt>0 and drcr='B'	and particulars  in('CR FUND OBLIGATION') THEN -1*vamt";
                    lcSql += " when vtyp=18 and vamt>0 and drcr='B'	and particulars  in('DR FUND OBLIGATION') THEN vamt";
                    lcSql += " when vtyp=18 and vamt>0  and drcr='B'	and particulars not in('CR FUND OBLIGATION','DR FUND OBLIGATION','OB') THEN vamt end ) as buyamt";
                    lcSql += ", substr(acname,1,50) as acname, cltcode,cltcode as party_code ";
                    // The statement date is emitted as a literal valuedate, so every AC_RPT row
                    // here carries the same value date, whatever its entry date.
                    lcSql += ", scrip_cd, series,to_date('"+ tdTodaydate.ToString("dd/MM/yyyy") + "','dd/mm/yyyy') as valuedate ";
                    // drvamt shares the first WHEN with buyamt but falls back to the full vamt.
                    // Non-obligation vtyp 18 receipts contribute 0, and every other row
                    // contributes its amount, including rows that buyamt ignores.
                    lcSql += ",sum(case when vtyp=18 and vamt>0 and drcr='B'	and particulars not in('CR FUND OBLIGATION','DR FUND OBLIGATION','OB') THEN 0 else vamt end ) as drvamt";
                    lcSql += " from " + loLdcommon.gcCmpdbf + ".ac_rpt where 1=1 ";
                    lcSql += " and trunc(entrydt) = to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') group by entrydt,drcr, cltcode,substr(acname,1,50) ,cltcode,scrip_cd, series  having sum(vamt)>0 ";
                    lcSql = lcSql + " and cltcode not in (select cltcode from " + loLdcommon.gcCmpdbf + ".AC_RPT where trunc(ENTRYDT)<to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') " + lcBenafilter + " AND VTYP IN(18,19,20) )" + lcClientfilter.Replace("party_code", "cltcode");

                    lcSql += " union ";
                    lcSql += " select entrydt as entd, drcr, cltcode as party_code,";
                    lcSql += " sum(case when vtyp=18 and vamt>0 and drcr='S'	and particulars not in('CR FUND OBLIGATION','DR FUND OBLIGATION','OB') THEN 0";
                    lcSql += " when vtyp=18 and vamt>0 and drcr='S'	and particulars  in('CR FUND OBLIGATION') THEN -1*vamt";
                    lcSql += " when vtyp=18 and vamt>0 and drcr='S'	and particulars  in('DR FUND OBLIGATION') THEN vamt";
                    lcSql += " when vtyp=18 and vamt>0  and drcr='S'	and particulars not in('CR FUND OBLIGATION','DR FUND OBLIGATION','OB') THEN vamt end ) as buyamt";
                    lcSql += ", substr(acname,1,50) as acname, cltcode ,cltcode as party_code ";
                    lcSql += ", scrip_cd, series,to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "','dd/mm/yyyy') as valuedate ";
                    lcSql += ",sum(case when vtyp=18 and vamt>0 and drcr='S'	and particulars not in('CR FUND OBLIGATION','DR FUND OBLIGATION','OB') THEN 0 else vamt end ) as drvamt";
                    lcSql += " from " + loLdcommon.gcCmpdbf + ".ac_rpt where 1=1 ";
                    lcSql += " and trunc(entrydt) = to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') group by drcr, cltcode ,entrydt, cltcode,substr(acname,1,50) ,cltcode,scrip_cd, series  having sum(vamt)>0 ";
                    lcSql = lcSql + " and cltcode not in (select cltcode from " + loLdcommon.gcCmpdbf + ".AC_RPT where trunc(ENTRYDT)<to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy')  " + lcBenafilter + " AND VTYP IN(18,19,20))" + lcClientfilter.Replace("party_code", "cltcode");
                    // Ad hoc debit margins up to the statement date. drvamt counts an amount only
                    // when the party has no debit-flagged margin entry on or before that date. The
                    // inner alias b refers to adm_varcl inside the subquery.
                    lcSql += " union ";
                    lcSql += " select trunc(valuedate) as entd,'D' as drcr, partycode,";
                    lcSql += " sum(adhocmarginamount) as buyamt";
                    lcSql += ", substr(partyname(partycode),1,50) as acname, partycode as cltcode ,partycode as party_code ";
                    lcSql += ",'' as scrip_cd,'' as series, valuedate ";
                    // Evaluated per row before summing. For example, rows of 100 and 50 for a
                    // party with no flagged margin give drvamt 150, and give 0 if the party is
                    // flagged.
                    lcSql += ",sum(case when valuedate <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') and b.partycode not in (select b.party_code from " + loLdcommon.gcCerDbf + ".adm_varcl b where  vardt <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') and mrgntrflag='D' ) then adhocmarginamount else 0 end) as drvamt ";
                    lcSql += " from " + loLdcommon.gcCerDbf + ".adhocmargin b  where 1 = 1 AND mrgntrflag='D' and valuedate <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') ";
                    lcSql += " group by trunc(valuedate) ,partycode,valuedate ";
                    lcSql += " having sum(adhocmarginamount)>0 ";

                    lcSql += " union ";
                    lcSql += " select trunc(valuedate) as entd,'C' as drcr, partycode,";
                    lcSql += " sum(adhocmarginamount) as buyamt";
                    lcSql += ", substr(partyname(partycode),1,50) as acname, partycode as cltcode ,partycode as party_code ";
                    lcSql += ",'' as scrip_cd,'' as series, valuedate ";
                    lcSql += ",sum(case when valuedate <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') and b.partycode not in (select b.party_code from " + loLdcommon.gcCerDbf + ".adm_varcl b where  vardt <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') and mrgntrflag='C' ) then adhocmarginamount else 0 end) as drvamt ";
                    lcSql += " from " + loLdcommon.gcCerDbf + ".adhocmargin b  where 1 = 1  AND mrgntrflag='C' and valuedate <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') ";
                    lcSql += " group by trunc(valuedate) ,partycode,valuedate ";
                    lcSql += " having sum(adhocmarginamount)>0 ";
                    // In this shape bank balances are also grouped by valuedate, so a party gets
                    // one row per value date and side rather than one row per side. drvamt then
                    // repeats the margin-exclusion test already applied in WHERE.
                    lcSql += " union ";
                    lcSql += " select max(valuedate) as entd, creditdebit as drcr, partycode,";
                    lcSql += " sum(clearingbalance) as buyamt";
                    lcSql += ", substr(partyname(partycode),1,50) as acname, partycode as cltcode ,partycode as party_code ";
                    lcSql += ",'' as scrip_cd,'' as series, valuedate ";
                    lcSql += ",sum(case when valuedate <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy')  and b.partycode not in (select party_code from " + loLdcommon.gcCerDbf + ".adm_varcl where   vardt <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') and maramt>0 ) then clearingbalance else 0 end ) as drvamt ";

                    lcSql += " from " + loLdcommon.gcCerDbf + ".bnkbal b  where 1 = 1 ";
                    lcSql = lcSql + " and valuedate <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') " + lcClientfilter.Replace("party_code", "partycode");
                    lcSql = lcSql + " and partycode not in (select party_code from " + loLdcommon.gcCerDbf + ".adm_varcl where   vardt <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') and maramt>0 )" + lcBenafilter;
                    lcSql += " group by partycode,creditdebit,valuedate ";
                    lcSql += " having sum(clearingbalance)>0 ";
                    lcSql += " union ";
                    // Short positions from the F&O view for orders logged by RM, BK or OA. A
                    // negative quantity is turned into a positive value, e.g. qty −10 at rate 50
                    // gives 500. Clients with settflag 'S' contribute 0 to both amounts.
                    lcSql = lcSql + " select trunc(tradedate) as entd,'D' as drcr, party_code, ";
                    lcSql += " sum(case when  qty<0 and trunc(tradedate) <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') and party_code not in ";
                    lcSql += " (select party_code from " + loLdcommon.gcCmpdbf + ".client where 1=1 and party_code= u.party_code and settflag='S')then 0 ";
                    lcSql += " when party_code in (select party_code from " + loLdcommon.gcCmpdbf + ".client where party_code= u.party_code and settflag='S')then 0 ";
                    // Rows with non-negative qty match no WHEN and add null, so only sell
                    // quantities are valued. HAVING sum(qty)<0 keeps only groups with a net short
                    // position.
                    lcSql += " when  qty<0 and trunc(tradedate) <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') then rate*-1*qty end) as buyamt";
                    lcSql += ", acname, u.party_code as cltcode,u.party_code as party_code ";
                    lcSql += ",scrip_cd,series, tradedate as valuedate ";
                    lcSql += ",sum(case  when party_code in (select party_code from " + loLdcommon.gcCmpdbf + ".client where party_code= u.party_code and settflag='S')then 0 ";
                    lcSql += " when  qty<0 and trunc(tradedate) <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') then rate*-1*qty end) as drvamt ";
                    lcSql += " from " + loLdcommon.gcCmpdbf + ".v_fo_vardtls u  where 1 = 1  ";
                    lcSql = lcSql + " and  tradedate <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') and  loginby  in ('RM','BK','OA')  " + lcClientfilter;
                    lcSql += " group by trunc(tradedate),party_code,scrip_cd,series,tradedate ,acname ,u.party_code";
                    lcSql += " having sum(qty)<0 ";
                    // UNION ALL keeps duplicates from here on, so identical rows from these two
                    // branches are not merged. Both are restricted to the statement date as
                    // valuedate, and the decode counts a row in drvamt only when its valuedate
                    // equals that date.
                    lcSql += "  union all  select entdt as entd,'C' as drcr, party_code, sum(qty*varrate) as buyamt, acname ,cltcode,party_code ,scrip_cd,series,valuedate,sum(decode(valuedate, to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "','dd/mm/yyyy'),qty*varrate,0)) as drvamt ";
                    lcSql += " from " + loLdcommon.gcCmpdbf + ".v_varshare where 1=1 and  entdt <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') and valuedate = to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') " + lcClientfilter + " AND vtyp IN(18,19)  group by entdt,party_code,qty*varrate,acname,cltcode ,party_code ,scrip_cd,series,valuedate " + Environment.NewLine;
                    lcSql += " union all  select trunc(tradedate) as entd,'D' as drcr, party_code, sum(qty*rate) as buyamt, acname ,party_code as cltcode,party_code,scrip_cd,series, to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "','dd/mm/yyyy') as valuedate,sum(decode(tradedate, to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "','dd/mm/yyyy'),qty*rate,0)) drvamt ";
                    lcSql += "  from " + loLdcommon.gcCmpdbf + ".v_fo_vardtls  where 1=1 and  tradedate <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') AND valuedate = to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "','dd/mm/yyyy') " + lcClientfilter + "   and qty<0  ";
                    lcSql += " group by trunc(tradedate) ,party_code,qty*rate,acname ,party_code,scrip_cd,series,tradedate";
                    lcSql += " having sum(qty)<0 ";
                    lcSql += " union ";
                    // Cash-segment sells: sum(qty*rate) is negative for net sells, and multiplying
                    // by −1 makes it positive. For example, qty −20 at rate 10 gives 200. The last
                    // column counts TOTAL_TRADE_PLUS_TAX only for trades on the statement date and
                    // appears under the name drvamt.
                    lcSql += " select trunc(tradedate) as entd,'d' as drcr, party_code,";
                    lcSql += " sum(qty*rate)*-1 as buyamt";
                    lcSql += ", partyname(u.party_code) as acname, u.party_code as cltcode,u.party_code as party_code ";
                    lcSql += ",scrip_cd,series,tradedate as valuedate ";
                    lcSql += ",sum(decode(tradedate,to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy'),TOTAL_TRADE_PLUS_TAX,0) )v_trdamt";
                    lcSql += " from " + loLdcommon.gcCmpdbf + ".v_EQCASHTRADE u  where 1 = 1  and  tradedate <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy') and  loginby  in ('RM','BK','OA')   " + lcClientfilter;
                    lcSql += " group by trunc(tradedate),U.party_code,scrip_cd,series,tradedate ";
                    lcSql += " having sum(qty)<0  ";
                    // Opening-balance style AC_RPT entries (vtyp 20, narration containing OB)
                    // excluding the two MTM scrip codes. This branch reads ac_rpt without the
                    // company schema prefix, so it uses whatever schema the connecting user
                    // resolves it to.
                    lcSql += " union ";
                    lcSql += " select entrydt as entd,drcr, u.party_code,";
                    lcSql += " sum(vamt)";
                    lcSql += ", partyname(u.party_code) as acname, u.party_code as cltcode,u.party_code as party_code ";
                    lcSql += ",scrip_cd,series,entrydt as valuedate ";
                    lcSql += ",vamt  as v_trdamt";
                    lcSql += " from ac_rpt u  where 1 = 1  and  entrydt <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy')  and vtyp=20 and narration like '%OB%' AND scrip_cd NOT IN('MTM_FUTURES','MTM_OPTFUT') " + lcClientfilter;
                    lcSql += " group by entrydt,U.party_code,scrip_cd,series,entrydt,drcr  , vamt  ";
                    lcSql += " having sum(vamt)>0  ";

                    lcSql += " union ";
                    // Like the previous branch, but the amount counts vamt only where tradedate
                    // equals the statement date, and rows are forced to drcr 'd'.
                    lcSql += " select entrydt as entd,'d' as drcr, u.party_code,";
                    lcSql += " sum(decode(tradedate,to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy'),vamt,0) )v_trdamt";
                    lcSql += ", partyname(u.party_code) as acname, u.party_code as cltcode,u.party_code as party_code ";
                    lcSql += ",scrip_cd,series,entrydt as valuedate ";
                    lcSql += ",vamt  as v_trdamt";
                    lcSql += " from ac_rpt u  where 1 = 1  and  entrydt <= to_date('" + tdTodaydate.ToString("dd/MM/yyyy") + "', 'dd/mm/yyyy')  and vtyp=20 and narration like '%OB%' AND scrip_cd NOT IN('MTM_FUTURES','MTM_OPTFUT') " + lcClientfilter;
                    lcSql += " group by entrydt ,drcr, U.party_code,scrip_cd,series,tradedate  , vamt  ";
                    lcSql += " having sum(vamt)>0  ";
                    lcSql += " order by cltcode ";
                }
                // The adapter opens and closes its own connection from these credentials during
                // Fill. The using block disposes it afterwards, even if Fill throws.
                using (loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, "Data Source=" + loLdcommon.gcSqlsource + ";User Id=" + loLdcommon.gcUserid + ";Password=" + loLdcommon.gcPassword))
                {
                    // Receives the array that Bindlist filled while the client filter was built,
                    // and runs on the adapter before Fill executes the query.
                    Bindvalues(loLdcommon.moDataadapter, laClients);
                    // Fill adds rows to the caller's table. Existing rows and columns are kept, so
                    // a reused table accumulates results across calls.
                    loLdcommon.moDataadapter.Fill(tblLedbal);
                }

                // Cleared only after a successful fill, so the SQL text reaches the error log only
                // when a failure happens before this point.
                lcSql = null;
                // The table is renamed only on success. A failed call leaves the caller's table
                // name unchanged.
                tblLedbal.TableName = "check";
            }
            catch (ThreadAbortException excep)
            {
                // Logs the current gcErrormessage without setting a new one and without closing
                // the connection. The runtime rethrows ThreadAbortException when this catch ends.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, excep.StackTrace, loLdcommon.gcErrormessage, "", "Brk", "SUPPORT");

            }
            catch (OperationAbortedException excep)
            {
                // Handled like an abort: logged with the existing message and a fixed tag instead
                // of the SQL, and the connection is left open.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, excep.StackTrace, loLdcommon.gcErrormessage, "", "Brk", "SUPPORT");

            }
            catch (Exception excep)
            {
                // Stays empty when the stack trace has no "line N" text, for example in builds
                // without line information, so the message then ends with "Line No. - ".
                string lcLineno = string.Empty;
                if (Regex.IsMatch(excep.StackTrace, @"line \d+"))
                {
                    if (Regex.Match(excep.StackTrace, @"line \d+").Index > 0)
                    {
                        lcLineno = excep.StackTrace.Substring(excep.StackTrace.IndexOf(@"line ", 0) + 5);
                    }
                }

                // Overwrites any earlier message, so callers see only this failure. The log call
                // passes lcSql, which still holds the query text if the error came from building
                // or running it.
                loLdcommon.gcErrormessage = "Error in Saving Bill Values? - " + excep.Message + Environment.NewLine + "Class:" + System.Reflection.MethodBase.GetCurrentMethod().Name + "  Line No. - " + lcLineno;
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, excep.StackTrace, loLdcommon.gcErrormessage, "", "Brk", lcSql);

                // The shared connection is closed only on this generic path and on the 64-bit
                // check. Callers reusing loLdcommon must reopen it before the next call passes the
                // first check.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

            }
        }
    }
}
