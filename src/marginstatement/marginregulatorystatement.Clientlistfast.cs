/*
 * Builds one Oracle SQL statement that totals, per client of the session's firm, cash balances,
 * settlement payables and receivables, and margin, compression and lien amounts, then fills the
 * caller's DataTable with the rows. Control first passes two guard checks. Branch-access IN
 * clauses are then built from fields of the shared loLdcommon object. Next comes an inner UNION
 * ALL query chosen by the bounced, failures or normal mode, then an optional WITH block of
 * per-client settlement values when a segment is chosen. An outer query sums the inner rows per
 * client and applies the remaining filters. Errors go into loLdcommon.gcErrormessage and its error
 * log instead of being thrown, and the fill runs on its own connection built from the stored
 * source, user and password.
 */
namespace marginstatement
{
    public partial class marginregulatorystatement : BLL.BllDisposable
    {
        /// <summary>
        /// Gives back no value; results arrive as rows added to tblMarginclient, and the two guard
        /// exits leave the table untouched. tdTransactiondate is written into the SQL as a
        /// dd-MMM-yyyy literal. The four settlement filter strings are pasted after '-1' inside IN
        /// lists, so each must be empty or a run of comma-led quoted values such as ,'a','b' for
        /// the list to stay well formed. tnSegment 0 skips the WITH block, and
        /// tnExcludecommodityclients 1 or 2 drops clients by their commodity flag.
        /// </summary>
        public void Marginclientlist_fast(
            System.DateTime tdTransactiondate,
            Ldcommon.ldclasslibrary loLdcommon,
            int tnAngleselection,
            string tcClientfilter,
            string tcClientnamefilter,
            int tnEconfirmflag,
            int tnPrintonlybounced,
            int tnPrintonlyFailures,
            int tnIgnoreinstituion,
            int tnSegment,
            int tnExcludecommodityclients,
            ref System.Data.DataTable tblMarginclient,
            string tcCashsettlementfilter,
            string tcCashbeforesettlementfilter,
            string tcFosettlementfilter,
            string tcFobeforesettlementfilter
            )
        {
            // Declared before the try so the general catch can write the statement built so far
            // into the error log; a failure before assembly logs null or an empty string.
            string strsql = null;
            try
            {
                // Each single quote is doubled, so a value like AB'C becomes AB''C and stays
                // inside its quoted SQL literal. Null passes through as null because of ?., and
                // the later IsNullOrEmpty checks treat it like an empty filter.
                tcClientfilter = tcClientfilter?.Replace("'", "''");
                tcClientnamefilter = tcClientnamefilter?.Replace("'", "''");

                // When gcConn is not open the method stops with only an error message set: no log
                // entry is written, no query runs and tblMarginclient is untouched.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open
                    )
                {
                    loLdcommon.gcErrormessage = "Marginclientlist()-Database is not connected !";
                    return;
                }

                // A 32-bit process on a 64-bit OS also stops here. Unlike the check above, this
                // exit closes the shared gcConn before returning, so the caller finds the
                // connection closed afterwards.
                if (System.Environment.Is64BitOperatingSystem && !System.Environment.Is64BitProcess
                    )
                {

                    loLdcommon.gcErrormessage = "Marginclientlist : This process is modified/created by 32-bit app!";

                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return;
                }

                // lcinnerquery collects the UNION ALL parts. lcqlikeclause goes into the
                // g_foclientoutstanding_weekly part, lcqlikeclause2 into the cash settlement part,
                // lcqlikeclause1 into the g_foineffect part and the outer g_client check, and
                // lcqlikeclause3 only into that outer check. Each stays empty, and so adds no
                // restriction, unless the branch rules below fill it. In the bounced and failures
                // modes only lcqlikeclause1 and lcqlikeclause3 take effect, through the outer
                // check.
                string lcinnerquery = string.Empty;
                string lcqlikeclause1 = string.Empty;
                string lcqlikeclause3 = string.Empty;
                string lcqlikeclause = string.Empty;
                string lcqlikeclause2 = string.Empty;
                // the margin, compression and lien columns a part does not give, so that every part gives what the outer query sums
                string lcZerocolumns = ", 0 shortmargin, 0 longmargin, 0 veryshortcomprs, 0 shortcomprs, 0 longcomprs, 0 veryshortlienrs, 0 shortlienrs, 0 longlienrs, 0 shortlientot, 0 longlientot";

                // Only branch ids that start with V, other than V0130, get a client restriction;
                // every other id leaves the four clauses empty. An empty gcBranchid makes
                // Substring throw, and the general catch logs that error.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "V")
                {
                    if (loLdcommon.gcBranchid != "V0130")
                    {
                        // gnSubho 1 restricts clients by the sub-branch list or by a per-user
                        // table. Any other value restricts them to rows whose login equals
                        // gcBranchcode.
                        if (loLdcommon.gnSubho == 1)
                        {
                            // With at most 75 sub-branch entries, or with an individual login, the
                            // codes are written inline. Longer lists switch to a subquery on
                            // VBSGLOBALSUBHOCLIENTTABLE keyed by firm and user id.
                            int i = 1;
                            // when the string is too long the software fails to perform the right queries, so this is the way
                            if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                            {
                                // The '-1' seed keeps the IN list valid when nothing is appended
                                // and removes the need to special-case the first comma. An empty
                                // array yields ('-1') alone. Trace for {"A1","B2",""}: at i 0 the
                                // loop appends ,'A1', sees B2 next and adds a space; at i 1 it
                                // appends ,'B2', sees a blank next and breaks. After closing, the
                                // clause reads " and client in ('-1','A1' ,'B2')". All three
                                // clauses get the same text.
                                lcqlikeclause = " and client in ('-1'";
                                lcqlikeclause2 = " and client in ('-1'";
                                lcqlikeclause1 = " and client in ('-1'";
                                i = 0;
                                
                                for (i = 0; i <= (loLdcommon.gaSubbranchho.Length - 1); i++)
                                {
                                    lcqlikeclause = lcqlikeclause + ",'" + loLdcommon.gaSubbranchho[i] + "'";
                                
                                 lcqlikeclause2 = lcqlikeclause2 + ",'" +loLdcommon.gaSubbranchho[i] + "'";
                                  lcqlikeclause1 = lcqlikeclause1 + ",'" +loLdcommon.gaSubbranchho[i] + "'";
                                    // This lookahead ends the list at the first blank entry after
                                    // the first one, so codes past a blank are dropped. The first
                                    // entry is appended even when it is blank, and the added space
                                    // only separates items.
                                    if ((i + 1) <= (loLdcommon.gaSubbranchho.Length - 1))
                                    {
                                        if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                        {
                                            lcqlikeclause = lcqlikeclause + " ";
                                            lcqlikeclause2 = lcqlikeclause2 + " ";
                                            lcqlikeclause1 = lcqlikeclause1 + " ";
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                                lcqlikeclause = lcqlikeclause + ")";
                                lcqlikeclause2 = lcqlikeclause2 + ")";
                                lcqlikeclause1 = lcqlikeclause1 + ")";

                                // lcqlikeclause3 is built only on this inline path, and only when
                                // one of these seven filter flags is 1. The subquery path and the
                                // gcBranchcode path leave it empty.
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1
                                    || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                                {
                                    i = 0;
                                    lcqlikeclause3 = " and client in ('-1'";
                                    // Whichever flag is set, the appended value is the same
                                    // gaSubbranchcode entry, so the clause depends only on that
                                    // array. gnRelationshipfilter reaches the final else. The same
                                    // blank-entry lookahead applies, and {"X"} gives " and client
                                    // in ('-1','X')".
                                    for (i = 0; i <= (loLdcommon.gaSubbranchcode.Length - 1); i++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcqlikeclause3 = lcqlikeclause3 + ",'" +
                                                             loLdcommon.gaSubbranchcode[i] + "'";
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcqlikeclause3 = lcqlikeclause3 + ",'" +
                                                             loLdcommon.gaSubbranchcode[i] + "'";
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcqlikeclause3 = lcqlikeclause3 + ",'" +
                                                             loLdcommon.gaSubbranchcode[i] + "'";
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcqlikeclause3 = lcqlikeclause3 + ",'" +
                                                             loLdcommon.gaSubbranchcode[i] + "'";
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcqlikeclause3 = lcqlikeclause3 + ",'" +
                                                             loLdcommon.gaSubbranchcode[i] + "'";
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcqlikeclause3 = lcqlikeclause3 + ",'" +
                                                             loLdcommon.gaSubbranchcode[i] + "'";
                                        }
                                        else
                                        {
                                            lcqlikeclause3 = lcqlikeclause3 + ",'" +
                                                             loLdcommon.gaSubbranchcode[i] + "'";
                                        }

                                        if ((i + 1) <= (loLdcommon.gaSubbranchcode.Length - 1))
                                        {
                                            if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                            {
                                                lcqlikeclause3 = lcqlikeclause3 + " ";
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    lcqlikeclause3 = lcqlikeclause3 + ")";
                                }
                            }

                            else
                            {
                                // Here no codes are listed. The subquery reads the clients stored
                                // for this firm and gcUserid, and all three clauses get the same
                                // text.
                                lcqlikeclause = " and client in (select client from COMMONCODE.VBSGLOBALSUBHOCLIENTTABLE";
                                lcqlikeclause = lcqlikeclause +
                                                " where firm = '" + loLdcommon.gcFirmnumber + "'" +
                                                " and login = '" + loLdcommon.gcUserid + "'";
                                lcqlikeclause = lcqlikeclause +
                                                ")";

                                lcqlikeclause2 =
                                    " and client in (select client from COMMONCODE.VBSGLOBALSUBHOCLIENTTABLE";
                                lcqlikeclause2 = lcqlikeclause2 +
                                            " where firm = '" + loLdcommon.gcFirmnumber + "'" +
                                            " and login = '" + loLdcommon.gcUserid + "'";
                                lcqlikeclause2 = lcqlikeclause2 +
                                           ")";

                                lcqlikeclause1 =
                                    " and client in (select client from COMMONCODE.VBSGLOBALSUBHOCLIENTTABLE";
                                lcqlikeclause1 = lcqlikeclause1 +
                                                " where firm = '" + loLdcommon.gcFirmnumber + "'" +
                                                " and login = '" + loLdcommon.gcUserid + "'";
                                lcqlikeclause1 = lcqlikeclause1 +
                                           ")";
                            }
                        }

                        else
                        {
                            // Without gnSubho the table is keyed only by login equal to
                            // gcBranchcode, with no firm condition.
                            lcqlikeclause =
                                " and client in (select client from COMMONCODE.VBSGLOBALSUBHOCLIENTTABLE where login = '" +
                                loLdcommon.gcBranchcode + "')";
                            lcqlikeclause2 =
                                " and client in (select client from COMMONCODE.VBSGLOBALSUBHOCLIENTTABLE where login = '" +
                                loLdcommon.gcBranchcode + "')";
                            lcqlikeclause1 =
                                " and client in (select client from COMMONCODE.VBSGLOBALSUBHOCLIENTTABLE where login = '" +
                                loLdcommon.gcBranchcode + "')";
                        }
                    }
                }

                // Each of these is set only from a non-empty tcClientfilter, which becomes a LIKE
                // pattern with every A replaced by [0-9]; A12% becomes [0-9]12%. In the bounced
                // and failures modes only lcqlikeclausecashsale is built.
                var lcqlikeclausecashsale = string.Empty;
                var lcqlikeclausefosale = string.Empty;
                var lcqlikeclausecashsalebeforesettlement = string.Empty;

                // The three modes are exclusive and tested in this order, so if both
                // tnPrintonlybounced and tnPrintonlyFailures are 1, the bounced query is built.
                if (tnPrintonlybounced == 1)
                {
                    if ((!string.IsNullOrEmpty(tcClientfilter)))
                    {
                        lcqlikeclausecashsale = "and client like '" +
                                                tcClientfilter.Replace("A", "[0-9]") + "'  "; //ONLY CASH BALANCE
                    }

                    // Columns of every UNION ALL part line up by position, and the first part
                    // fixes the names. Here cash comes third, so the summed netpayable of the
                    // g_foineffect part lands in cash. Each part carries 16 columns: 6 written out
                    // plus the 10 of lcZerocolumns.
                    if ((string.IsNullOrEmpty(tcClientnamefilter)))
                    {
                        // Sums the non-zero cashbalance rows per client for the settlement date
                        // equal to tdTransactiondate. decode turns a sum over only nulls into 0.
                        lcinnerquery += " select client, clientname, ";
                        lcinnerquery += " decode (sum (cashbalance), null, 0, sum (cashbalance)) cash, ";
                        lcinnerquery += " 0 subhopayableforso, 0 subhoreceivablefromso, 0 veryshortmargin" + lcZerocolumns + " from market.g_cashsettlementstatement ";
                        lcinnerquery = lcinnerquery + " where enteringfirmnumber = '" + loLdcommon.gcFirmnumber + "'";
                        lcinnerquery += " and cashbalance <> 0 ";
                        // client like '%' only drops rows whose client is null, since LIKE never
                        // matches null; the client pattern, if any, follows it.
                        lcinnerquery = lcinnerquery + " and client like '%' " + lcqlikeclausecashsale;
                        // ToString with a format but no culture uses the current culture's month
                        // abbreviations in the literal.
                        lcinnerquery = lcinnerquery + " and settlementdate = '" +
                                       tdTransactiondate.ToString("dd-MMM-yyyy") + "' ";
                        lcinnerquery += " group by client,clientname ";
                        // UNION ALL keeps the rows of both parts for one client, and the outer
                        // query adds them together per client.
                        lcinnerquery += " union all ";
                        lcinnerquery += " select client, clientname, ";
                        lcinnerquery += " decode (sum (netpayable), null, 0, sum (netpayable)) cash, ";
                        lcinnerquery += " 0 subhopayableforso, 0 subhoreceivablefromso, 0 veryshortmargin" + lcZerocolumns + " from market.g_foineffect ";
                        lcinnerquery = lcinnerquery + " where enteringfirmnumber = '" + loLdcommon.gcFirmnumber + "'";
                        lcinnerquery = lcinnerquery + " and client like '%' " + lcqlikeclausecashsale;
                        lcinnerquery = lcinnerquery + " and settlementdate = '" +
                                       tdTransactiondate.ToString("dd-MMM-yyyy") + "' ";
                        lcinnerquery += " group by client,clientname ";
                    }
                    else
                    {
                        // The name pattern is not applied in these parts; they only drop rows
                        // whose clientname is null. The outer query does the match on
                        // tcClientnamefilter.
                        lcinnerquery += " select client, clientname, ";
                        lcinnerquery += " decode (sum (cashbalance), null, 0, sum (cashbalance)) cash, ";
                        lcinnerquery += " 0 subhopayableforso, 0 subhoreceivablefromso, 0 veryshortmargin" + lcZerocolumns + " from market.g_cashsettlementstatement  ";
                        lcinnerquery = lcinnerquery + " where enteringfirmnumber = '" + loLdcommon.gcFirmnumber + "'";
                        lcinnerquery += " and cashbalance <> 0 ";
                        lcinnerquery = lcinnerquery + " and client like '%' " + lcqlikeclausecashsale;
                        lcinnerquery = lcinnerquery + " and settlementdate = '" +
                                       tdTransactiondate.ToString("dd-MMM-yyyy") + "' ";
                        lcinnerquery += " and clientname like '%' ";
                        lcinnerquery += " and clientname is not null ";
                        lcinnerquery += " group by client,clientname ";
                        lcinnerquery += " union all ";
                        lcinnerquery += " select client, clientname, ";
                        lcinnerquery += " decode (sum (netpayable), null, 0, sum (netpayable)) cash, ";
                        lcinnerquery += " 0 subhopayableforso, 0 subhoreceivablefromso, 0 veryshortmargin" + lcZerocolumns + " from market.g_foineffect  ";
                        lcinnerquery = lcinnerquery + " where enteringfirmnumber = '" + loLdcommon.gcFirmnumber + "'";
                        lcinnerquery = lcinnerquery + " and client like '%' " + lcqlikeclausecashsale;
                        lcinnerquery = lcinnerquery + " and settlementdate = '" +
                                       tdTransactiondate.ToString("dd-MMM-yyyy") + "' ";
                        lcinnerquery += " and clientname like '%' ";
                        lcinnerquery += " and clientname is not null ";
                        lcinnerquery += " group by client,clientname ";
                    }
                }
                else if (tnPrintonlyFailures == 1)
                {
                    // Failures mode reads only the cash settlement statement and leaves
                    // g_foineffect out.
                    if ((!string.IsNullOrEmpty(tcClientfilter)))
                    {
                        lcqlikeclausecashsale = "and client like '" +
                                                tcClientfilter.Replace("A", "[0-9]") + "'  "; //ONLY CASH BALANCE
                    }

                    if ((string.IsNullOrEmpty(tcClientnamefilter)))
                    {
                        lcinnerquery += " select client, clientname, ";
                        lcinnerquery += " decode (sum (cashbalance), null, 0, sum (cashbalance)) cash, ";
                        lcinnerquery += " 0 subhopayableforso, 0 subhoreceivablefromso, 0 veryshortmargin" + lcZerocolumns + " from market.g_cashsettlementstatement ";
                        lcinnerquery = lcinnerquery + " where enteringfirmnumber = '" + loLdcommon.gcFirmnumber + "'";
                        // Only rows with negative netpayable count. The cashbalance <> 0 condition
                        // of the bounced mode is not used here, so a client whose matching rows
                        // net to zero still gets a row with cash 0.
                        lcinnerquery = lcinnerquery + " and client like '%' and netpayable < 0 " + lcqlikeclausecashsale;
                        lcinnerquery = lcinnerquery + " and settlementdate = '" +
                                       tdTransactiondate.ToString("dd-MMM-yyyy") + "' ";
                        lcinnerquery += " group by client,clientname ";
                    }
                    else
                    {
                        lcinnerquery += " select client, clientname, ";
                        lcinnerquery += " decode (sum (cashbalance), null, 0, sum (cashbalance)) cash, ";
                        lcinnerquery += " 0 subhopayableforso, 0 subhoreceivablefromso, 0 veryshortmargin" + lcZerocolumns + " from market.g_cashsettlementstatement  ";
                        lcinnerquery = lcinnerquery + " where enteringfirmnumber = '" + loLdcommon.gcFirmnumber + "'";
                        lcinnerquery = lcinnerquery + " and client like '%' and netpayable < 0 " + lcqlikeclausecashsale;
                        lcinnerquery = lcinnerquery + " and settlementdate = '" +
                                       tdTransactiondate.ToString("dd-MMM-yyyy") + "' ";
                        lcinnerquery += " and clientname like '%' ";
                        lcinnerquery += " and clientname is not null ";
                        lcinnerquery += " group by client,clientname ";
                    }
                }
                else
                {
                    // All three patterns get the same text, one for each UNION part.
                    if ((!string.IsNullOrEmpty(tcClientfilter)))
                    {
                        lcqlikeclausecashsale = "and client like '" +
                                                tcClientfilter.Replace("A", "[0-9]") + "'  "; //ONLY CASH BALANCE
                        lcqlikeclausefosale = "and client like '" +
                                              tcClientfilter.Replace("A", "[0-9]") + "'  "; //FUTIL+IL+PAY+PAYDUE
                        lcqlikeclausecashsalebeforesettlement = "and client like '" +
                                                                tcClientfilter.Replace("A", "[0-9]") + "'  ";
                    }

                    if ((string.IsNullOrEmpty(tcClientnamefilter)))
                    {
                        lcinnerquery = " select client, clientname, ";
                        // cashbalance is split by sign: negative values sum into
                        // subhopayableforso, zero and positive values into subhoreceivablefromso,
                        // and cash holds the total. Balances of -100, 40 and 60 give -100, 100 and
                        // 0.
                        lcinnerquery += " decode (SUM (CASE WHEN cashbalance < 0 THEN cashbalance ELSE 0 END), null, 0, SUM (CASE WHEN cashbalance < 0 THEN cashbalance ELSE 0 END)) subhopayableforso, ";
                        lcinnerquery += " decode (SUM (CASE WHEN cashbalance < 0 THEN 0 ELSE cashbalance END), null, 0, SUM (CASE WHEN cashbalance < 0 THEN 0 ELSE cashbalance END)) subhoreceivablefromso, ";
                        lcinnerquery += " decode (sum (cashbalance), null, 0, sum (cashbalance)) cash, decode (sum (veryshortmargin), null, 0, sum(veryshortmargin)) veryshortmargin, decode (sum (shortmargin), null, 0, sum(shortmargin)) shortmargin, decode (sum (longmargin), null, 0, sum(longmargin)) longmargin,";
                        lcinnerquery += " decode (sum (veryshortcomprs), null, 0,sum(veryshortcomprs)) veryshortcomprs, decode (sum (shortcomprs), null, 0,sum (shortcomprs)) shortcomprs, decode (sum (longcomprs), null, 0,sum(longcomprs)) longcomprs,";
                        lcinnerquery += " decode (sum (veryshortlienrs), null, 0,sum(veryshortlienrs)) veryshortlienrs, decode (sum (shortlienrs), null, 0,sum (shortlienrs)) shortlienrs, decode (sum (longlienrs), null, 0,sum(longlienrs)) longlienrs, decode (sum (shortlientot), null, 0,sum(shortlientot)) shortlientot, decode (sum (longlientot), null, 0,sum(longlientot)) longlientot from market.g_cashsettlementstatement ";
                        lcinnerquery = lcinnerquery + " where enteringfirmnumber = '" + loLdcommon.gcFirmnumber + "'";
                        // The IN list starts with '-1' so it stays valid when both filters are
                        // empty. The dates actually selected come only from tcCashsettlementfilter
                        // and tcCashbeforesettlementfilter, not from tdTransactiondate.
                        lcinnerquery = lcinnerquery + " and settlementdate in ('-1'" + tcCashsettlementfilter + tcCashbeforesettlementfilter +
                                       " ) and client like '%' " + lcqlikeclausecashsale + lcqlikeclause2;
                        // Value 2 empties this cash part, and the g_foineffect part below, with 1
                        // = 0. The outstanding part then drops clients flagged N. Value 1 affects
                        // only the outstanding part, where it drops clients flagged Y.
                        if (tnExcludecommodityclients == 2)
                        {
                            lcinnerquery += " and 1 = 0 ";
                        }

                        lcinnerquery += " group by client,clientname ";
                        lcinnerquery += " union all ";
                        lcinnerquery += " select a.client, a.clientname, ";
                        // By position these four sums fill subhopayableforso,
                        // subhoreceivablefromso, cash and veryshortmargin of the first part,
                        // whatever their aliases say. So futilres adds to cash and payfutres adds
                        // to veryshortmargin in the totals.
                        lcinnerquery += " decode (sum (a.pay), null, 0, sum (a.pay)) payable, decode (sum (a.paydue), null, 0, sum (a.paydue)) receivable, decode (sum (a.futilres), null, 0, sum (a.futilres)) futreceivable, decode (sum (a.payfutres), null, 0, sum (a.payfutres)) futpayable" + lcZerocolumns + " from market.g_foclientoutstanding_weekly a where 1 = 1 ";
                        if (tnExcludecommodityclients == 1 || tnExcludecommodityclients == 2)
                        {
                            // The g_client subquery filters only on commodityclient, with no firm
                            // condition.
                            lcinnerquery += " and a.client not in ( ";
                            lcinnerquery += " select client from market.g_client ";
                            lcinnerquery += " where ";
                            if (tnExcludecommodityclients == 1)
                            {
                                lcinnerquery += " commodityclient = 'Y' ) ";
                            }

                            if (tnExcludecommodityclients == 2)
                            {
                                lcinnerquery += " commodityclient = 'N' ) ";
                            }
                        }

                        lcinnerquery = lcinnerquery + " and a.enteringfirmnumber = '" + loLdcommon.gcFirmnumber + "'";
                        // The dates here come from tcFosettlementfilter and
                        // tcFobeforesettlementfilter, and lcqlikeclause supplies the branch
                        // restriction.
                        lcinnerquery = lcinnerquery + " and a.settlementdate in ('-1'" + tcFosettlementfilter + tcFobeforesettlementfilter + " ) " +
                                       lcqlikeclausefosale + lcqlikeclause;
                        lcinnerquery += " group by a.client,a.clientname ";
                        lcinnerquery += " union all ";
                        lcinnerquery += " select a.client, a.clientname, ";
                        // rank, partitioned by client and name and ordered by settleddate then
                        // tradestatus, both descending, is 1 on the latest row. decode keeps
                        // netpayable only on that row and gives 0 elsewhere. For rows settled on
                        // days two and one, day two gives netpayable and day one gives 0. Tied
                        // rows all rank 1 and all keep their amounts. The rank is taken after the
                        // WHERE conditions. This part has no GROUP BY, so the outer sum folds its
                        // rows, and by position netpayable lands in subhopayableforso.
                        lcinnerquery += " decode(rank() over(partition by a.client,a.clientname ORDER BY settleddate desc,tradestatus desc),1, a.netpayable,0 ) netpayable, 0 subhoreceivablefromso, 0 cash, 0 veryshortmargin" + lcZerocolumns + " from market.g_foineffect a ";
                        lcinnerquery = lcinnerquery + " where a.enteringfirmnumber = '" + loLdcommon.gcFirmnumber + "'";
                        lcinnerquery += " and tradestatus = 'D' ";
                        // When tcClientnamefilter is null or empty the pattern is '%%', which
                        // matches any non-null name, so rows with a null clientname are still
                        // dropped.
                        lcinnerquery = lcinnerquery + " and a.clientname like '%" + tcClientnamefilter + "%'";
                        // With value 2 this part is emptied as well, so only the outstanding part
                        // contributes rows.
                        if (tnExcludecommodityclients == 2)
                        {
                            lcinnerquery += " and 1 = 0 ";
                        }

                        lcinnerquery = lcinnerquery + lcqlikeclausecashsalebeforesettlement + lcqlikeclause1;
                        lcinnerquery = lcinnerquery + " and a.settlementdate = '" +
                                       tdTransactiondate.ToString("dd-MMM-yyyy") + "' ";
                    }
                    else
                    {
                        // Same three parts as above, with clientname like '%filter%' added to
                        // each, so the name match happens in the inner query as well as in the
                        // outer one.
                        lcinnerquery = " select client, clientname, " +
                                       " decode (SUM (CASE WHEN cashbalance < 0 THEN cashbalance ELSE 0 END), null, 0, SUM (CASE WHEN cashbalance < 0 THEN cashbalance ELSE 0 END)) subhopayableforso, " +
                                       " decode (SUM (CASE WHEN cashbalance < 0 THEN 0 ELSE cashbalance END), null, 0, SUM (CASE WHEN cashbalance < 0 THEN 0 ELSE cashbalance END)) subhoreceivablefromso, " +
                                       " decode (sum (cashbalance), null, 0, sum (cashbalance)) cash, decode (sum (veryshortmargin), null, 0, sum(veryshortmargin)) veryshortmargin, decode (sum (shortmargin), null, 0, sum(shortmargin)) shortmargin, decode (sum (longmargin), null, 0, sum(longmargin)) longmargin," +
                                       " decode (sum (veryshortcomprs), null, 0,sum(veryshortcomprs)) veryshortcomprs, decode (sum (shortcomprs), null, 0,sum (shortcomprs)) shortcomprs, decode (sum (longcomprs), null, 0,sum(longcomprs)) longcomprs," +
                                       " decode (sum (veryshortlienrs), null, 0,sum(veryshortlienrs)) veryshortlienrs, decode (sum (shortlienrs), null, 0,sum (shortlienrs)) shortlienrs, decode (sum (longlienrs), null, 0,sum(longlienrs)) longlienrs, decode (sum (shortlientot), null, 0,sum(shortlientot)) shortlientot, decode (sum (longlientot), null, 0,sum(longlientot)) longlientot " +
                                       " from market.g_cashsettlementstatement  ";
                        lcinnerquery = lcinnerquery + " where enteringfirmnumber = '" + loLdcommon.gcFirmnumber + "'";
                        lcinnerquery += " and 1 = 1 ";
                        lcinnerquery = lcinnerquery + " and clientname like '%" + tcClientnamefilter + "%'";
                        lcinnerquery = lcinnerquery + " and settlementdate in ('-1'" + tcCashsettlementfilter + tcCashbeforesettlementfilter +
                                       " ) and client like '%' " + lcqlikeclausecashsale + lcqlikeclause2;
                        if (tnExcludecommodityclients == 2)
                        {
                            lcinnerquery += " and 1 = 0 ";
                        }

                        lcinnerquery += " group by client,clientname ";
                        lcinnerquery += " union all ";
                        lcinnerquery += " select a.client, a.clientname, ";
                        lcinnerquery += " decode (SUM (a.pay), null, 0, SUM (a.pay)) payable, ";
                        lcinnerquery += " decode (SUM (a.paydue), null, 0, SUM (a.paydue)) receivable, ";
                        lcinnerquery += " decode (SUM (a.futilres), null, 0, SUM (a.futilres)) futreceivable, ";
                        lcinnerquery += " decode (SUM (a.payfutres), null, 0, SUM (a.payfutres)) futpayable" + lcZerocolumns + " from market.g_foclientoutstanding_weekly a where 1 = 1 ";
                        if (tnExcludecommodityclients == 1 || tnExcludecommodityclients == 2)
                        {
                            lcinnerquery += " and a.client not in ( ";
                            lcinnerquery += " select client from market.g_client ";
                            lcinnerquery += " where ";
                            if (tnExcludecommodityclients == 1)
                            {
                                lcinnerquery += " commodityclient = 'Y' ) ";
                            }

                            if (tnExcludecommodityclients == 2)
                            {
                                lcinnerquery += " commodityclient = 'N' ) ";
                            }
                        }

                        lcinnerquery = lcinnerquery + " and a.enteringfirmnumber = '" + loLdcommon.gcFirmnumber + "'";
                        lcinnerquery = lcinnerquery + " and a.clientname like '%" + tcClientnamefilter + "%'";
                        // The outstanding part takes its dates from the F&O filter strings here as
                        // well, and lcqlikeclause restricts it by branch.
                        lcinnerquery = lcinnerquery + " and a.settlementdate in ('-1'" + tcFosettlementfilter + tcFobeforesettlementfilter + " ) " +
                                       lcqlikeclausefosale + lcqlikeclause;
                        lcinnerquery += " group by a.client, a.clientname ";
                        lcinnerquery += " union all ";
                        lcinnerquery += " select a.client, a.clientname, ";
                        lcinnerquery += " decode(rank() over(partition by a.client,a.clientname ORDER BY settleddate desc,tradestatus desc),1, a.netpayable,0 ) netpayable, 0 subhoreceivablefromso, 0 cash, 0 veryshortmargin" + lcZerocolumns + " from market.g_foineffect a ";
                        lcinnerquery = lcinnerquery + " where a.enteringfirmnumber = '" + loLdcommon.gcFirmnumber + "'";
                        lcinnerquery += " and tradestatus = 'D' ";
                        lcinnerquery = lcinnerquery + " and a.clientname like '%" + tcClientnamefilter + "%'";
                        lcinnerquery = lcinnerquery + lcqlikeclausecashsalebeforesettlement + lcqlikeclause1;
                        lcinnerquery = lcinnerquery + " and a.settlementdate = '" +
                                       tdTransactiondate.ToString("dd-MMM-yyyy") + "' ";
                        if (tnExcludecommodityclients == 2)
                        {
                            lcinnerquery += " and 1 = 0 ";
                        }
                    }
                }

                // strsql is rebuilt from empty here: an optional WITH block comes first, then the
                // outer select that wraps lcinnerquery.
                strsql = string.Empty;

                // For a non-zero segment, son takes the firm's cash settlement details and exposes
                // date and model twice, once under cash names and once under nso names. sode reads
                // g_fosettlementdetails with no firm condition, and tbac takes the firm's client
                // rows. sd inner-joins the three on client, so a client is in sd only if it
                // appears in all three.
                if (tnSegment != 0)
                {
                    string lcsegmentcolumn = " max (";
                    string lccolumnseparator = ",";

                    strsql += " with son as ( select client, clientname, settlementdate cashsettlementdate, settlementmodel cashsettlementmodel," +
                              " settlementdate nsodate, settlementmodel netsettlemntmodel, segment, matchregister_yn" +
                              " from market.g_cashsettlementdetails where enteringfirmnumber = '" + loLdcommon.gcFirmnumber + "'";
                    strsql += " ), sode as ( select client, fobeforesettlementdate, fobeforesettlementmodel, fowithintheweeksettlementdate," +
                              " fowithintheweeksettlementmodel, fosettlementdate, fosettlementmodel, cashbeforesettlementdate, cashbeforesettlementmodel" +
                              " from market.g_fosettlementdetails ), tbac as ( select client, branchcode, paymentype from market.g_client" +
                              " where enteringfirmnumber = '" + loLdcommon.gcFirmnumber + "'";
                    strsql += " ) ";

                    if (loLdcommon.gnSpecialnavigation == 1 && tnSegment != 3)
                    {
                        strsql += " , spnav as ( select client from son where matchregister_yn = 'Y' or client like '4%' ) ";
                    }
                    else if (loLdcommon.gnSpecialnavigation == 1 && tnSegment == 3)
                    {
                        strsql += " , spnav as ( select client from son ) ";
                    }

                    strsql += " , sd as ( select son.client, son.clientname ";

                    // Case 1 adds max(fowithintheweeksettlementdate), case 5 adds
                    // max(cashsettlementdate), case 4 adds three date maxima, case 2 adds six, and
                    // case 3 adds twelve date and model maxima. For case 5 the text is " , max
                    // (cashsettlementdate) cashsettlementdate". Any other non-zero value leaves sd
                    // with client and clientname only.
                    switch (tnSegment)
                    {
                        case 1:
                            strsql += " ," + lcsegmentcolumn + "fowithintheweeksettlementdate) fowithintheweeksettlementdate";
                            break;
                        case 5:
                            strsql += " ," + lcsegmentcolumn + "cashsettlementdate) cashsettlementdate";
                            break;
                        case 4:
                            strsql += " ," + lcsegmentcolumn + "fobeforesettlementdate) fobeforesettlementdate" +
                                      lccolumnseparator + lcsegmentcolumn + "fowithintheweeksettlementdate) fowithintheweeksettlementdate" +
                                      lccolumnseparator + lcsegmentcolumn + "cashsettlementdate) cashsettlementdate";
                            break;
                        case 2:
                            strsql += " ," + lcsegmentcolumn + "fobeforesettlementdate) fobeforesettlementdate" +
                                      lccolumnseparator + lcsegmentcolumn + "fowithintheweeksettlementdate) fowithintheweeksettlementdate" +
                                      lccolumnseparator + lcsegmentcolumn + "fosettlementdate) fosettlementdate" +
                                      lccolumnseparator + lcsegmentcolumn + "cashbeforesettlementdate) cashbeforesettlementdate" +
                                      lccolumnseparator + lcsegmentcolumn + "cashsettlementdate) cashsettlementdate" +
                                      lccolumnseparator + lcsegmentcolumn + "nsodate) nsodate";
                            break;
                        case 3:
                            strsql += " ," + lcsegmentcolumn + "fobeforesettlementdate) fobeforesettlementdate" +
                                      lccolumnseparator + lcsegmentcolumn + "fobeforesettlementmodel) fobeforesettlementmodel" +
                                      lccolumnseparator + lcsegmentcolumn + "fowithintheweeksettlementdate) fowithintheweeksettlementdate" +
                                      lccolumnseparator + lcsegmentcolumn + "fowithintheweeksettlementmodel) fowithintheweeksettlementmodel" +
                                      lccolumnseparator + lcsegmentcolumn + "fosettlementdate) fosettlementdate" +
                                      lccolumnseparator + lcsegmentcolumn + "fosettlementmodel) fosettlementmodel" +
                                      lccolumnseparator + lcsegmentcolumn + "cashbeforesettlementdate) cashbeforesettlementdate" +
                                      lccolumnseparator + lcsegmentcolumn + "cashbeforesettlementmodel) cashbeforesettlementmodel" +
                                      lccolumnseparator + lcsegmentcolumn + "cashsettlementdate) cashsettlementdate" +
                                      lccolumnseparator + lcsegmentcolumn + "cashsettlementmodel) cashsettlementmodel" +
                                      lccolumnseparator + lcsegmentcolumn + "nsodate) nsodate" +
                                      lccolumnseparator + lcsegmentcolumn + "netsettlemntmodel) netsettlemntmodel";
                            break;
                    }

                    // Grouping by client and name makes sd one row per client. MAX yields the
                    // greatest value of each chosen column among the joined rows.
                    strsql += " from son, sode, tbac where son.client = sode.client and son.client = tbac.client group by son.client, son.clientname ) ";
                }

                // Angle selection 1 adds a cashangle column, taken as the largest cashangle in
                // g_client for the client. The outer check also demands a non-null cashangle. The
                // final filter keeps only clients whose cashangle equals the g_anglecode code for
                // Activeflag.
                if (tnAngleselection == 1)
                {
                    strsql += " select * from ( select client, clientname, sum (cash) cash, sum (veryshortmargin) veryshortmargin," +
                              " sum (shortmargin) shortmargin, sum (longmargin) longmargin, sum (veryshortcomprs) veryshortcomprs," +
                              " sum (shortcomprs) shortcomprs, sum (longcomprs) longcomprs,";
                    strsql += " sum (veryshortlienrs) veryshortlienrs, sum (shortlienrs) shortlienrs, sum (longlienrs) longlienrs," +
                              " sum (shortlientot) shortlientot, sum (longlientot) longlientot, sum (subhopayableforso) subhopayableforso," +
                              " sum (subhoreceivablefromso) subhoreceivablefromso, (select max (cashangle) from market.g_client g where g.client = ac.client) cashangle";
                    strsql = strsql + " from ( " + lcinnerquery;
                    if (tnSegment != 0)
                    {
                        // Each sd client gets a row of 16 zeros, so it appears in the grouped
                        // result even with no balances in the inner parts. Values match by
                        // position, so the aliases in this row do not matter.
                        strsql += " union all select client, clientname, 0 cash, 0 subhoreceivablefromso, 0 cash, 0 veryshortmargin" + lcZerocolumns + " from sd ";
                    }

                    // ac rows survive only if the client is among the firm's g_client rows,
                    // narrowed by lcqlikeclause1 and lcqlikeclause3. In the bounced and failures
                    // modes this check is the only place where those two clauses act.
                    strsql = strsql + " ) ac where ac.client in ( select client from market.g_client where enteringfirmnumber = '" +
                             loLdcommon.gcFirmnumber + "'";
                    strsql += " and cashangle is not null ";
                    strsql = strsql + " " + lcqlikeclause1 + lcqlikeclause3;
                    strsql += " ) ";
                    strsql += " and 1 = 1 ";
                    // Here the name pattern filters ac rows outside the g_client subquery. With an
                    // empty filter it reads '%%' and drops only null names.
                    strsql = strsql + " and clientname like '%" + tcClientnamefilter;
                    strsql += "%' group by client, clientname ";
                    strsql += " ) marginclient where 1 = 1 ";
                    // Flag 1 keeps clients for which Isecmargineconfirmed returns anything other
                    // than 1. Flag 2 keeps those returning 1, and any other value adds no filter.
                    // The <> 1 test also drops clients for which the function returns null.
                    if (tnEconfirmflag == 1)
                    {
                        strsql += " and Isecmargineconfirmed(client) <> 1 ";
                    }
                    else if (tnEconfirmflag == 2)
                    {
                        strsql += " and Isecmargineconfirmed(client) = 1 ";
                    }

                    // The explicit null test keeps clients with no master_inst_code, which <>
                    // 'TRDS' alone would drop, since a comparison with null is never true.
                    // branchcode <> 'CASH' has no such test, so a null branchcode is dropped.
                    if (tnIgnoreinstituion == 1)
                    {
                        strsql += " and client in (select client from market.g_client where (master_inst_code is null or master_inst_code <> 'TRDS')";
                        strsql += " and (branchcode <> 'CASH'))";
                    }

                    if (tnSegment != 0)
                    {
                        // Combined with the zero rows, this limits segment output to clients
                        // present in sd.
                        strsql += " and client in ( select client from sd ) ";
                    }

                    // A scalar subquery: more than one matching g_anglecode row raises an Oracle
                    // error, which ends in the general catch.
                    strsql += " and cashangle = (select code from market.g_anglecode where angletypename = 'Activeflag')";
                    strsql += " and client like '%' ";
                    strsql += " ";
                    strsql += " order by client";
                }
                else
                {
                    // Same outer totals without the cashangle column and without the non-null
                    // cashangle and Activeflag conditions.
                    strsql += " select * from ( select client, clientname, sum (cash) cash, sum (veryshortmargin) veryshortmargin," +
                              " sum (shortmargin) shortmargin, sum (longmargin) longmargin, sum (veryshortcomprs) veryshortcomprs," +
                              " sum (shortcomprs) shortcomprs, sum (longcomprs) longcomprs,";
                    strsql += " sum (veryshortlienrs) veryshortlienrs, sum (shortlienrs) shortlienrs, sum (longlienrs) longlienrs," +
                              " sum (shortlientot) shortlientot, sum (longlientot) longlientot, sum (subhopayableforso) subhopayableforso," +
                              " sum (subhoreceivablefromso) subhoreceivablefromso";
                    strsql = strsql + " from ( " + lcinnerquery;
                    if (tnSegment != 0)
                    {
                        strsql += " union all select client, clientname, 0 cash, 0 subhoreceivablefromso, 0 cash, 0 veryshortmargin" + lcZerocolumns + " from sd ";
                    }

                    strsql = strsql + " ) ac where ac.client in ( select client from market.g_client where enteringfirmnumber = '" +
                             loLdcommon.gcFirmnumber + "'";
                    // Here the name pattern sits inside the parentheses of the g_client subquery,
                    // not on ac as in the angle path.
                    strsql = strsql + " " + lcqlikeclause1 + lcqlikeclause3 + " and clientname like '%" + tcClientnamefilter;
                    strsql += "%' ) group by client, clientname ";
                    strsql += " ) marginclient where 1 = 1 ";
                    if (tnEconfirmflag == 1)
                    {
                        strsql += " and Isecmargineconfirmed(client) <> 1 ";
                    }
                    else if (tnEconfirmflag == 2)
                    {
                        strsql += " and Isecmargineconfirmed(client) = 1 ";
                    }

                    if (tnSegment != 0)
                    {
                        strsql += " and client in ( select client from sd ) ";
                    }

                    if (tnIgnoreinstituion == 1)
                    {
                        strsql += " and client in (select client from market.g_client where (master_inst_code is null or master_inst_code <> 'TRDS')";
                        strsql += " and (branchcode <> 'CASH'))";
                    }

                    strsql += " ";
                    strsql += " order by client";
                }

                // The connection string is built from gcSqlsource, gcUserid and gcPassword. Fill
                // opens that connection, runs strsql and closes it again, leaving gcConn as it
                // was. The using disposes the adapter at the end while loLdcommon.moDataadapter
                // still refers to it.
                using (loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(strsql,
                   "Data Source=" + loLdcommon.gcSqlsource + ";User Id=" + loLdcommon.gcUserid + ";Password=" + loLdcommon.gcPassword + ";"))
                {
                    loLdcommon.moDataadapter.Fill(tblMarginclient);
                }

            }

            catch (System.Threading.ThreadAbortException ex)
            {
                // Logs with the existing gcErrormessage rather than the exception message, so the
                // entry shows whatever message was set earlier. gcConn is left as it was.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace,
                                loLdcommon.gcErrormessage, string.Empty, "0", "Sam Roe");
                return;
            }
            catch (System.Data.OperationAbortedException ex)
            {
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace,
                                loLdcommon.gcErrormessage, string.Empty, "0", "Sam Roe");
                return;
            }
            catch (System.Exception ex)
            {
                // Derives a label from the stack trace. The pattern needs a space, then Ct with
                // one or more x, then text without parentheses up to an opening parenthesis. For a
                // trace beginning "  at Ctxmodule.Run()", the match is at 5, IndexOf gives 5, and
                // the text from 11 onward is "ule.Run()" plus the rest of the trace. IndexOf finds
                // the first Ctx, which may sit before the matched one. With no match the label
                // stays empty.
                string lcmethodname = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace,
                    @" Ctx+[^()]+\("))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace,
                        @" Ctx+[^()]+\(").Index > 0)
                    {
                        lcmethodname =
                            ex.StackTrace.Substring(ex.StackTrace.IndexOf("Ctx", 0) + 6);
                    }
                }

                // gcErrormessage combines ex.Message, this method's name and the derived text
                // under the Linenumber label, so the caller can read it after the method returns.
                loLdcommon.gcErrormessage = "Error:" + ex.Message + System.Environment.NewLine +
                                           "Function or Procedure : " +
                                            System.Reflection.MethodBase.GetCurrentMethod().Name +
                                           "   Linenumber:" + lcmethodname;

                // Unlike the two catches above, this one passes strsql as the last argument, so
                // the failing statement is recorded.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace,
                                loLdcommon.gcErrormessage, string.Empty, "0", strsql);
                // Closes the shared connection, so the caller must reopen gcConn before the next
                // call; otherwise the first guard in this method returns early.
                if (loLdcommon != null && loLdcommon.gcConn?.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
            }
        }
    }
}
