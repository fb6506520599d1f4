/*
 * Builds and runs one Oracle query that lists the clients due a margin statement for a transaction
 * date, and returns the rows as a DataTable, or null with the reason left in
 * loLdcommon.gcErrormessage. Marginclientlist first checks the open connection and the process
 * bitness. It then reads the settlement master for the transaction date and for tdTranlessdate,
 * and turns those rows into quoted 'code:flag:amount' key lists. It derives branch and client
 * restrictions from the session object and chooses one of three query shapes by mode flag. When a
 * segment is given, it adds a WITH clause whose account-title part AppendAccountTitles writes. The
 * connection, the error text and the data adapter all live on loLdcommon and are shared with the
 * caller.
 */
using System;
using System.Data;
using System.Reflection;
using Oracle.ManagedDataAccess.Client;
using BLL;

namespace marginstatement
{
    public partial class marginregulatorystatement : BllDisposable
    {
        /// <summary>
        /// Returns the client list, or null on every failure path, including exceptions, so callers
        /// must test for null and read loLdcommon.gcErrormessage. tnPrintonlybounced,
        /// tnPrintonlyFailures and the default path choose the inner query. tnSegment chooses the
        /// account-title WITH block. tnAngleselection chooses the outer select shape.
        /// tnEconfirmflag filters on mail status. tnExcludecommodityclients takes 1 or 2 to exclude
        /// commodity branches. The method never opens the connection itself; it only closes it on
        /// failure.
        /// </summary>
        public DataTable Marginclientlist(DateTime tdTransactiondate, DateTime tdTranlessdate, Ldcommon.ldclasslibrary loLdcommon, int tnAngleselection, int tnDatasessionid, string tcClientfilter, string tcClientnamefilter, int tnEconfirmflag,
            int tnPrintonlybounced, int tnPrintonlyFailures, int tnIgnoreinstitution, LdAddon.ldclasslibrary loLdAddon, DateTime tdVardate, int tnSegment, int tnExcludecommodityclients = 0, int tnIgnoreSebimtf = 0)
        {
            // Starts as null so the catch block can log whatever SQL had been built when the
            // exception happened, which is nothing if the failure came before the query text was
            // started.
            string lcSql = null;
            DataTable loResult;
            DataTable loTemp;
            // Each flag records whether its key list already holds an entry, so later entries get
            // a comma. SA serves lcTmpGrp1 in the first pass and lcTmpGrp3 in the second pass. SB
            // serves lcTmpGrp2.
            bool IsAddSeparator_SA;
            bool IsAddSeparator_SB;
            // lcTmpGrp1 and lcTmpGrp2 collect keys from the transaction-date settlement rows, and
            // lcTmpGrp3 collects keys from the tdTranlessdate rows. They are spliced verbatim into
            // SQL IN and NOT IN lists, so each must stay a comma-separated run of quoted literals.
            string lcTmpGrp1 = string.Empty;
            string lcTmpGrp2 = string.Empty;
            string lcTmpGrp3 = string.Empty;
            string lcTmpGrp4 = string.Empty;
            string lcGrp1 = string.Empty;
            // The three branch filters carry the same restriction under different table aliases:
            // B. for ACCOUNT_CLIENT_DETAIL, A. for ADMIN_CLIENT_ROLE, and no alias for the outer
            // query and the firm subquery.
            string lcBranchFilter = string.Empty;
            string lcBranchCodeFilter = string.Empty;
            string lcBranchCodeFilter1 = string.Empty;
            string lcSubBranchCodeFilter = string.Empty;
            // The three client conditions are likewise one client list written for aliases A., B.
            // and I., because the default-mode query needs it in places where different tables are
            // in scope.
            string lcClientNameWhereCondition = string.Empty;
            string lcClientWhereCondition2 = string.Empty;
            string lcClientWhereCondition3 = string.Empty;

            try
            {
                // The caller must open the connection beforehand. A closed connection returns null
                // at once and leaves it as it is.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = TranslateLNM.COMM0095;
                    return null;
                }
                // On a 64-bit operating system a 32-bit process is refused: the message is set and
                // the connection is closed before returning null.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = TranslateLNM.COMM0017;
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();

                        }
                        return null;
                    }
                }
                // loResult is created before the first lookup so that every early-exit branch
                // below has a table to clear.
                loResult = new DataTable();
                // getSettlementmaster reports its status through loLdcommon.gcErrormessage instead
                // of throwing, so that message is checked straight after the call.
                loTemp = loLdAddon.getSettlementmaster(tnDatasessionid, 9, "", "", 0, tdTransactiondate, loLdcommon);
                // The method carries on only when the first two characters of the status text
                // equal COMM0163. A status shorter than two characters makes Substring throw,
                // which ends in the catch block and returns null.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != TranslateLNM.COMM0163)
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();

                    }
                    // The null-conditional operators guard against the lookup having returned no
                    // table at all. Clearing the rows drops the data before null is returned.
                    if (loTemp != null)
                    {
                        loTemp?.Rows?.Clear();
                    }
                    if (loResult != null)
                    {
                        loResult?.Rows?.Clear();
                    }
                    return null;
                }
                // A lookup that succeeded but found no rows still aborts. The message carries the
                // transaction date formatted as yyyy-MM-dd.
                if (loTemp.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = TranslateLNM.CRMMGN0005 + tdTransactiondate.ToString("yyyy-MM-dd");
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();

                    }
                    if (loTemp != null)
                    {
                        loTemp?.Rows?.Clear();
                    }
                    if (loResult != null)
                    {
                        loResult?.Rows?.Clear();
                    }
                    return null;
                }
                // The lists are reset before the first pass because both passes append to these
                // shared strings.
                IsAddSeparator_SB = false;
                IsAddSeparator_SA = false;
                lcTmpGrp1 = string.Empty;
                lcTmpGrp2 = string.Empty;
                lcTmpGrp3 = string.Empty;
                lcTmpGrp4 = string.Empty;
                // First pass: rows whose introducer_flag is H, M, K, F, D, C or A are skipped.
                // Flag B goes to lcTmpGrp2, and any other flag goes to lcTmpGrp1. That includes an
                // empty or DBNull flag, because Convert.ToString turns DBNull into an empty
                // string.
                for (int alpha = 0; alpha <= loTemp.Rows.Count - 1; alpha++)
                {
                    if (Convert.ToString(loTemp.Rows[alpha]["introducer_flag"]) != "H")
                    {
                        if (Convert.ToString(loTemp.Rows[alpha]["introducer_flag"]) != "M")
                        {
                            if (Convert.ToString(loTemp.Rows[alpha]["introducer_flag"]) != "K")
                            {
                                if (Convert.ToString(loTemp.Rows[alpha]["introducer_flag"]) != "F")
                                {
                                    if (Convert.ToString(loTemp.Rows[alpha]["introducer_flag"]) != "D")
                                    {
                                        if (Convert.ToString(loTemp.Rows[alpha]["introducer_flag"]) != "C")
                                        {
                                            if (Convert.ToString(loTemp.Rows[alpha]["introducer_flag"]) != "A")
                                            {
                                                // Example: a row with code S02, flag B and
                                                // mtu_amount 0 turns an empty lcTmpGrp2 into "
                                                // 'S02:B:0'". A second B row with code S03 and
                                                // amount 4 then adds ",'S03:B:4'".
                                                if (Convert.ToString(loTemp.Rows[alpha]["introducer_flag"]) == "B")
                                                {
                                                    if (IsAddSeparator_SB)
                                                    {
                                                        lcTmpGrp2 = lcTmpGrp2 + ",";
                                                    }
                                                    else
                                                    {
                                                        // Only the first entry gets a leading space instead
                                                        // of a comma. This keeps the list valid when it is
                                                        // placed directly inside IN ( ... ).
                                                        lcTmpGrp2 = lcTmpGrp2 + " ";
                                                    }
                                                    lcTmpGrp2 = lcTmpGrp2 + "'" + Convert.ToString(loTemp.Rows[alpha]["STATEMENT_SETTLEMENT_CODE"]);
                                                    lcTmpGrp2 = lcTmpGrp2 + ":" + Convert.ToString(loTemp.Rows[alpha]["introducer_flag"]);
                                                    lcTmpGrp2 = lcTmpGrp2 + ":" + Convert.ToString(Convert.ToDouble(loTemp.Rows[alpha]["mtu_amount"])) + "'";
                                                    IsAddSeparator_SB = true;
                                                }
                                                else
                                                {
                                                    if (IsAddSeparator_SA)
                                                    {
                                                        lcTmpGrp1 = lcTmpGrp1 + ",";
                                                    }
                                                    else
                                                    {
                                                        lcTmpGrp1 = lcTmpGrp1 + " ";
                                                    }
                                                    // Same key format as the B list. Example: code S01,
                                                    // flag E and amount 5.5 gives " 'S01:E:5.5'" as the
                                                    // first entry.
                                                    lcTmpGrp1 = lcTmpGrp1 + "'" + Convert.ToString(loTemp.Rows[alpha]["STATEMENT_SETTLEMENT_CODE"]);
                                                    lcTmpGrp1 = lcTmpGrp1 + ":" + Convert.ToString(loTemp.Rows[alpha]["introducer_flag"]);
                                                    lcTmpGrp1 = lcTmpGrp1 + ":" + Convert.ToString(Convert.ToDouble(loTemp.Rows[alpha]["mtu_amount"])) + "'";
                                                    IsAddSeparator_SA = true;
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // When neither list got an entry, no settlement code qualifies for the transaction
                // date, and the method stops with CRMMGN0245 and that date.
                if (lcTmpGrp1 == string.Empty)
                {
                    if (lcTmpGrp2 == string.Empty)
                    {
                        loLdcommon.gcErrormessage = TranslateLNM.CRMMGN0245 + tdTransactiondate.ToString("yyyy-MM-dd");
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();

                        }
                        return null;
                    }
                }
                // An empty list is given a placeholder literal because Oracle rejects an empty IN
                // () list as a syntax error. This case is reached only when the other list has
                // entries.
                if (lcTmpGrp1 == string.Empty)
                {
                    lcTmpGrp1 = lcTmpGrp1 + " '''''' ";
                }
                if (lcTmpGrp2 == string.Empty)
                {
                    lcTmpGrp2 = lcTmpGrp2 + " '''''' ";
                }
                // A list that has entries gets one more literal appended. Continuing the earlier
                // example, lcTmpGrp1 becomes " 'S01:E:5.5',''''". Since either the placeholder or
                // this suffix applies, each list always ends in a quoted literal.
                if (IsAddSeparator_SB)
                {
                    lcTmpGrp2 = lcTmpGrp2 + ",''''";
                }
                if (IsAddSeparator_SA)
                {
                    lcTmpGrp1 = lcTmpGrp1 + ",''''";
                }
                // The rows of the first lookup are cleared before the variable is pointed at the
                // second lookup's table.
                loTemp.Clear();
                // The second lookup uses tdTranlessdate with the same other arguments and feeds
                // only lcTmpGrp3.
                loTemp = loLdAddon.getSettlementmaster(tnDatasessionid, 9, "", "", 0, tdTranlessdate, loLdcommon);
                // Same two-character status check as for the first lookup. A failed lookup for the
                // earlier date also aborts the whole list.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != TranslateLNM.COMM0163)
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (loTemp != null)
                    {
                        loTemp?.Rows?.Clear();
                    }
                    if (loResult != null)
                    {
                        loResult?.Rows?.Clear();
                    }
                    return null;
                }
                // Unlike the first pass, an empty result for the earlier date aborts straight
                // away, with CRMMGN0245 and tdTranlessdate instead of CRMMGN0005.
                if (loTemp.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = TranslateLNM.CRMMGN0245 + tdTranlessdate.ToString("yyyy-MM-dd");
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (loTemp != null)
                    {
                        loTemp?.Rows?.Clear();
                    }
                    if (loResult != null)
                    {
                        loResult?.Rows?.Clear();
                    }
                    return null;
                }
                // Both flags are reset. The second pass reuses IsAddSeparator_SA to track
                // lcTmpGrp3.
                IsAddSeparator_SB = false;
                IsAddSeparator_SA = false;
                // Second pass: B rows are also dropped here, so only flags outside H, M, K, F, D,
                // C, A and B reach lcTmpGrp3. Those are the same rows that went to lcTmpGrp1 in
                // the first pass.
                for (int alpha = 0; alpha <= loTemp.Rows.Count - 1; alpha++)
                {
                    if (Convert.ToString(loTemp.Rows[alpha]["introducer_flag"]) != "H")
                    {
                        if (Convert.ToString(loTemp.Rows[alpha]["introducer_flag"]) != "M")
                        {
                            if (Convert.ToString(loTemp.Rows[alpha]["introducer_flag"]) != "K")
                            {
                                if (Convert.ToString(loTemp.Rows[alpha]["introducer_flag"]) != "F")
                                {
                                    if (Convert.ToString(loTemp.Rows[alpha]["introducer_flag"]) != "D")
                                    {
                                        if (Convert.ToString(loTemp.Rows[alpha]["introducer_flag"]) != "C")
                                        {
                                            if (Convert.ToString(loTemp.Rows[alpha]["introducer_flag"]) != "A")
                                            {
                                                if (Convert.ToString(loTemp.Rows[alpha]["introducer_flag"]) != "B")
                                                {
                                                    // Both branches add a comma, so every lcTmpGrp3
                                                    // entry, the first included, starts with one. This
                                                    // matters because lcTmpGrp3 is written straight
                                                    // after lcTmpGrp1 inside NOT IN (...). For example "
                                                    // 'S01:E:5.5',''''" followed by ",'S09:E:2'" forms
                                                    // one valid list.
                                                    if (IsAddSeparator_SA)
                                                    {
                                                        lcTmpGrp3 = lcTmpGrp3 + ",";
                                                    }
                                                    else
                                                    {
                                                        lcTmpGrp3 = lcTmpGrp3 + ",";
                                                    }
                                                    lcTmpGrp3 = lcTmpGrp3 + "'" + Convert.ToString(loTemp.Rows[alpha]["STATEMENT_SETTLEMENT_CODE"]);
                                                    lcTmpGrp3 = lcTmpGrp3 + ":" + Convert.ToString(loTemp.Rows[alpha]["introducer_flag"]);
                                                    lcTmpGrp3 = lcTmpGrp3 + ":" + Convert.ToString(Convert.ToDouble(loTemp.Rows[alpha]["mtu_amount"])) + "'";
                                                    IsAddSeparator_SA = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The trailing space is added only when the earlier date produced entries. With
                // none, the NOT IN list is lcTmpGrp1 alone.
                if (!string.IsNullOrWhiteSpace(lcTmpGrp3))
                {
                    lcTmpGrp3 = lcTmpGrp3 + " ";
                }
                // All filters start empty. If gcBranchid is "HO" or does not start with "H", they
                // stay empty and the query has no branch restriction. An empty gcBranchid makes
                // Substring throw and ends in the catch.
                lcGrp1 = string.Empty;
                lcBranchCodeFilter = string.Empty;
                lcSubBranchCodeFilter = string.Empty;
                lcBranchFilter = string.Empty;
                lcBranchCodeFilter1 = string.Empty;
                if (loLdcommon.gcBranchid.Substring(0, 1) == "H")
                {
                    if (loLdcommon.gcBranchid != "HO")
                    {
                        // With gnSubho set to 1 the restriction comes from the session's
                        // sub-branch list. Otherwise only the single session branch code
                        // gcBranchcode is used.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int x = 1;
                            // The codes are inlined when there are at most 75 of them or
                            // gnIndividuallogin is 1. Otherwise the IN list is a subquery over the
                            // branches tied to the user through ADMIN_USERCATEGORY_ROLE.
                            if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                            {
                                // Seeding the list with 'Y' keeps the IN list valid even when
                                // gaSubbranchho is empty.
                                lcBranchFilter = " AND B.BSE_BRANCHCODE IN ('Y'";
                                lcBranchCodeFilter1 = " AND A.BSE_BRANCHCODE IN ('Y'";
                                lcBranchCodeFilter = " AND BSE_BRANCHCODE IN ('Y'";
                                x = 0;
                                for (; x <= loLdcommon.gaSubbranchho.Length - 1; x++)
                                {
                                    lcBranchFilter = lcBranchFilter + ",'" + loLdcommon.gaSubbranchho[x] + "'";
                                    lcBranchCodeFilter1 = lcBranchCodeFilter1 + ",'" + loLdcommon.gaSubbranchho[x] + "'";
                                    lcBranchCodeFilter = lcBranchCodeFilter + ",'" + loLdcommon.gaSubbranchho[x] + "'";
                                    // The loop stops once the next entry is blank. Only the next
                                    // entry is checked, so a blank first element is still added.
                                    // Example: {"B1","B2",""} gives " AND B.BSE_BRANCHCODE IN
                                    // ('Y','B1' ,'B2') ".
                                    if (x + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[x + 1].Trim() != string.Empty)
                                        {
                                            lcBranchFilter = lcBranchFilter + " ";
                                            lcBranchCodeFilter1 = lcBranchCodeFilter1 + " ";
                                            lcBranchCodeFilter = lcBranchCodeFilter + " ";
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                                lcBranchFilter = lcBranchFilter + ") ";
                                lcBranchCodeFilter1 = lcBranchCodeFilter1 + ") ";
                                lcBranchCodeFilter = lcBranchCodeFilter + ") ";
                                // The sub-branch list is built only when at least one of the seven
                                // hierarchy filter flags on the session is 1. Otherwise
                                // lcSubBranchCodeFilter stays empty.
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                                {
                                    x = 0;
                                    lcSubBranchCodeFilter = " AND BSE_BRANCHCODE IN ('Y'";
                                    x = 0;
                                    // Every branch of the if chain appends the same quoted code,
                                    // so the flags only decide whether the list is built, not what
                                    // goes into it. The same stop-at-next-blank rule applies:
                                    // {"S1",""} gives " AND BSE_BRANCHCODE IN ('Y','S1') ".
                                    for (; x <= loLdcommon.gaSubbranchcode.Length - 1; x++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcSubBranchCodeFilter = lcSubBranchCodeFilter + ",'" + loLdcommon.gaSubbranchcode[x] + "'";
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcSubBranchCodeFilter = lcSubBranchCodeFilter + ",'" + loLdcommon.gaSubbranchcode[x] + "'";
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcSubBranchCodeFilter = lcSubBranchCodeFilter + ",'" + loLdcommon.gaSubbranchcode[x] + "'";
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcSubBranchCodeFilter = lcSubBranchCodeFilter + ",'" + loLdcommon.gaSubbranchcode[x] + "'";

                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcSubBranchCodeFilter = lcSubBranchCodeFilter + ",'" + loLdcommon.gaSubbranchcode[x] + "'";
                                        }

                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcSubBranchCodeFilter = lcSubBranchCodeFilter + ",'" + loLdcommon.gaSubbranchcode[x] + "'";
                                        }
                                        else
                                        {
                                            lcSubBranchCodeFilter = lcSubBranchCodeFilter + ",'" + loLdcommon.gaSubbranchcode[x] + "'";
                                        }
                                        if (x + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[x + 1].Trim() != string.Empty)
                                            {
                                                lcSubBranchCodeFilter = lcSubBranchCodeFilter + " ";
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    // The closing parenthesis is added after the loop, so the list
                                    // is closed however the loop ended, whether by break or by
                                    // reaching the end.
                                    lcSubBranchCodeFilter = lcSubBranchCodeFilter + ") ";
                                }
                            }
                            else
                            {
                                // The subquery joins firm, branch master and user-role rows for
                                // the session firm and user. The third filter selects
                                // E.BSE_Branchcode rather than M.BSE_Branchcode, but the join
                                // condition makes the two equal.
                                lcBranchFilter = " AND B.BSE_BRANCHCODE IN (Select  M.BSE_Branchcode ";
                                lcBranchFilter = lcBranchFilter + "FROM  ACCOUNT_FIRM_DETAIL F,ACCOUNT_BRANCH_MASTER M, ADMIN_USERCATEGORY_ROLE E WHERE  F.FIRM_NUMBER = M.FIRM_NUMBER And F.FIRM_NUMBER = '" + loLdcommon.gcFirmnumber + "' AND M.BSE_Branchcode = E.BSE_Branchcode AND E.USER_CODE = '" + loLdcommon.gcUserid + "'";
                                lcBranchFilter = lcBranchFilter + ") ";

                                lcBranchCodeFilter1 = " AND A.BSE_BRANCHCODE IN (Select M.BSE_Branchcode ";
                                lcBranchCodeFilter1 = lcBranchCodeFilter1 + "FROM  ACCOUNT_FIRM_DETAIL F,ACCOUNT_BRANCH_MASTER M, ADMIN_USERCATEGORY_ROLE E WHERE  F.FIRM_NUMBER = M.FIRM_NUMBER And F.FIRM_NUMBER = '" + loLdcommon.gcFirmnumber + "' AND M.BSE_Branchcode = E.BSE_Branchcode AND E.USER_CODE = '" + loLdcommon.gcUserid + "'";
                                lcBranchCodeFilter1 = lcBranchCodeFilter1 + ") ";

                                lcBranchCodeFilter = " AND BSE_BRANCHCODE IN (Select  E.BSE_Branchcode ";
                                lcBranchCodeFilter = lcBranchCodeFilter + "FROM  ACCOUNT_FIRM_DETAIL F,ACCOUNT_BRANCH_MASTER M, ADMIN_USERCATEGORY_ROLE E WHERE  F.FIRM_NUMBER = M.FIRM_NUMBER And F.FIRM_NUMBER = '" + loLdcommon.gcFirmnumber + "' AND M.BSE_Branchcode = E.BSE_Branchcode AND E.USER_CODE = '" + loLdcommon.gcUserid + "'";
                                lcBranchCodeFilter = lcBranchCodeFilter + ") ";
                            }
                        }
                        else
                        {
                            // A single-branch login restricts all three aliases to its own branch
                            // code.
                            lcBranchFilter = " AND B.BSE_BRANCHCODE IN ('" + loLdcommon.gcBranchcode + "')";
                            lcBranchCodeFilter1 = " AND A.BSE_BRANCHCODE IN ('" + loLdcommon.gcBranchcode + "')";
                            lcBranchCodeFilter = " AND BSE_BRANCHCODE IN ('" + loLdcommon.gcBranchcode + "')";
                        }
                    }
                }
                // The client conditions are reset, so each mode below starts with no client
                // restriction unless tcClientfilter is given.
                lcClientNameWhereCondition = string.Empty;
                lcClientWhereCondition2 = string.Empty;
                lcClientWhereCondition3 = string.Empty;
                // The modes are checked in order: tnPrintonlybounced wins if both flags are set,
                // and the default mode runs only when neither is 1.
                if (tnPrintonlybounced == 1)
                {
                    if (!string.IsNullOrEmpty(tcClientfilter))
                    {
                        // tcClientfilter is a pipe-separated code list. Apostrophes are doubled
                        // first, then each pipe becomes a quote-comma-quote, so "C1|C2" gives "
                        // AND A.FTS_Clientcode IN ('C1','C2')".
                        lcClientNameWhereCondition = " AND A.FTS_Clientcode IN ('" + tcClientfilter.Replace("'", "''").Replace("|", "','") + "')";
                    }
                    // An empty tcClientnamefilter selects the plain variant. A non-empty one
                    // selects a variant that adds a ClientNameSearch column and limits rows to
                    // clients with a non-null name. The filter text itself is appended to the
                    // outer query later.
                    if (string.IsNullOrEmpty(tcClientnamefilter))
                    {
                        // Bounced mode is a UNION of two selects over the same tables. The first
                        // covers BSE_REGSTATEMENT clients whose ACTIVE_FLAG is not '1' and fills
                        // the firm columns with empty placeholders. The placeholders keep its
                        // column count equal to the second select, which a UNION requires, and the
                        // result columns take the first select's names.
                        lcGrp1 = lcGrp1 + " select A.FTS_Clientcode , A.FTS_INSTITUTIONFLAG , A.FTS_CLIENTNAME,A.FTS_EMAIL1, ";
                        lcGrp1 = lcGrp1 + " B.BSE_branchcode, ";
                        lcGrp1 = lcGrp1 + " TO_Char(I.ACTIVE_DATE,'yyyy-mm-dd') MailStatus,I.ACTIVE_FLAG MailStatus1, ";
                        lcGrp1 = lcGrp1 + " '" + loLdcommon.gcFirmnumber + "'";
                        lcGrp1 = lcGrp1 + " FirmNumber,'' FirmAddress,'' FirmPhone,'' FirmFax,'' FirmEmail,'' As FirmPan, ";
                        lcGrp1 = lcGrp1 + " '' FirmContactperson,'' FirmApplicationnumber,'' FirmDate,'' FirmSEBIregno,'' FirmEUIN, ";
                        lcGrp1 = lcGrp1 + " '' As Segment,'' As StatmentFrequency, ";
                        lcGrp1 = lcGrp1 + " '' As FirmShortname,'' As FirmBankname,'' As FirmBankbranch,'' As FirmBankaccountnumber,'' As FirmBankactype, ";
                        lcGrp1 = lcGrp1 + " '' As FirmBankmicrno,'' As FirmBankifsc,'' As FirmFAX,'' As FirmCODE,'' As FirmLogo,'' As FirmOwner, ";
                        lcGrp1 = lcGrp1 + " 0 As TotalHoldingValue,'' As RestrictionCode,'' Email_password,'' As FirmWhatsappNumber ";
                        lcGrp1 = lcGrp1 + " from TRANSACTION_CLIENT_INFO I,ACCOUNT_CLIENT_DETAIL B,ACCOUNT_FIRM_DETAIL F,ADMIN_CLIENT_ROLE A ";
                        lcGrp1 = lcGrp1 + " Where A.BSE_branchcode=B.BSE_branchcode(+) AND A.FTS_clientcode=B.FTS_clientcode(+) ";
                        lcGrp1 = lcGrp1 + " AND A.FTS_CLIENTCODE=I.FTS_CLIENTCODE AND B.FIRM_NUMBER=F.FIRM_NUMBER(+) ";
                        lcGrp1 = lcGrp1 + " AND A.BSE_REGSTATEMENT='Y' AND I.ACTIVE_FLAG<>'1' " + lcClientNameWhereCondition;
                        lcGrp1 = lcGrp1 + " AND I.TRANSACTION_DATE=TO_Date('" + tdTransactiondate.ToString("yyyy-MM-dd") + "','yyyy-mm-dd') ";
                        lcGrp1 = lcGrp1 + " AND A.FTS_INSTITUTIONFLAG <> 'I' AND A.DP_BOINSTITUTION = 'I' ";
                        lcGrp1 = lcGrp1 + " UNION ";
                        lcGrp1 = lcGrp1 + " SELECT A.FTS_Clientcode, A.FTS_INSTITUTIONFLAG, A.FTS_CLIENTNAME,A.FTS_EMAIL1, ";
                        lcGrp1 = lcGrp1 + " B.BSE_branchcode, ";
                        lcGrp1 = lcGrp1 + " TO_Char(I.ACTIVE_DATE,'yyyy-mm-dd') MailStatus,I.ACTIVE_FLAG MailStatus1, ";
                        lcGrp1 = lcGrp1 + " '" + loLdcommon.gcFirmnumber + "'";
                        // The second select takes the firm details from ACCOUNT_FIRM_DETAIL for
                        // BSE_MFSSSTATEMENT clients. It fixes Segment to '1' and StatmentFrequency
                        // to 'D', and the client condition sits inside the parentheses together
                        // with the join.
                        lcGrp1 = lcGrp1 + " FirmNumber,F.FIRM_ADDRESS1,F.FIRM_PHONE,F.FIRM_FAX,F.FIRM_EMAIL,F.FIRM_PAN,F.FIRM_CONTACTPERSON,F.FIRM_APPLICATIONNO,F.FIRM_DATE,F.FIRM_SEBIREGNO,F.FIRM_EUIN,'1' As Segment,'D' As StatmentFrequency,F.FIRM_SHORTNAME,F.FIRM_BANKNAME,F.FIRM_BANKBRANCH,F.FIRM_BANKACCOUNTNUMBER,F.FIRM_BANKACCOUNTTYPE,F.FIRM_BANKMICRNUMBER,F.FIRM_BANKIFSC,F.FIRM_FAX,F.FIRM_CODE,F.FIRM_LOGO,F.FIRM_SRO_NAME,0 As TotalHoldingValue,'' As RestrictionCode,'' Email_password,'' As FirmWhatsappNumber from TRANSACTION_CLIENT_INFO I,ACCOUNT_CLIENT_DETAIL B,ACCOUNT_FIRM_DETAIL F,ADMIN_CLIENT_ROLE A WHERE A.BSE_branchcode=B.BSE_branchcode(+) AND A.FTS_clientcode=B.FTS_clientcode(+) AND B.FIRM_NUMBER=F.FIRM_NUMBER(+) AND A.BSE_MFSSSTATEMENT='Y' AND (A.FTS_CLIENTCODE=I.FTS_CLIENTCODE " + lcClientNameWhereCondition + ")";
                        lcGrp1 = lcGrp1 + " AND I.TRANSACTION_DATE=TO_Date('" + tdTransactiondate.ToString("yyyy-MM-dd") + "','yyyy-mm-dd') ";
                        lcGrp1 = lcGrp1 + " AND A.FTS_INSTITUTIONFLAG <> 'I' AND A.DP_BOINSTITUTION = 'I' ";
                        // The fragment ends with the alias and a comma. Its opening parenthesis
                        // comes from the "from ( " written later, and the comma lets STATEMENT1 or
                        // LANGWISE2_SUB follow in the FROM list.
                        lcGrp1 = lcGrp1 + " ) STATEMENTINFORMATION, ";
                    }
                    else
                    {
                        // Same UNION as the plain bounced variant, plus the ClientNameSearch
                        // column in both selects and the non-null-name restriction, so the column
                        // counts still match.
                        lcGrp1 = lcGrp1 + " select A.FTS_Clientcode , A.FTS_INSTITUTIONFLAG , A.FTS_CLIENTNAME,A.FTS_EMAIL1, ";
                        lcGrp1 = lcGrp1 + " B.BSE_branchcode, ";
                        lcGrp1 = lcGrp1 + " TO_Char(I.ACTIVE_DATE,'yyyy-mm-dd') MailStatus,I.ACTIVE_FLAG MailStatus1,A.FTS_CLIENTNAME ClientNameSearch, ";
                        lcGrp1 = lcGrp1 + " '" + loLdcommon.gcFirmnumber + "'";
                        lcGrp1 = lcGrp1 + " FirmNumber,'' FirmAddress,'' FirmPhone,'' FirmFax,'' FirmEmail,'' As FirmPan, ";
                        lcGrp1 = lcGrp1 + " '' FirmContactperson,'' FirmApplicationnumber,'' FirmDate,'' FirmSEBIregno,'' FirmEUIN, ";
                        lcGrp1 = lcGrp1 + " '' As Segment,'' As StatmentFrequency, ";
                        lcGrp1 = lcGrp1 + " '' As FirmShortname,'' As FirmBankname,'' As FirmBankbranch,'' As FirmBankaccountnumber,'' As FirmBankactype, ";
                        lcGrp1 = lcGrp1 + " '' As FirmBankmicrno,'' As FirmBankifsc,'' As FirmFAX,'' As FirmCODE,'' As FirmLogo,'' As FirmOwner, ";
                        lcGrp1 = lcGrp1 + " 0 As TotalHoldingValue,'' As RestrictionCode,'' Email_password,'' As FirmWhatsappNumber ";
                        lcGrp1 = lcGrp1 + " from TRANSACTION_CLIENT_INFO I,ACCOUNT_CLIENT_DETAIL B,ACCOUNT_FIRM_DETAIL F,ADMIN_CLIENT_ROLE A ";
                        lcGrp1 = lcGrp1 + " Where A.BSE_branchcode=B.BSE_branchcode(+) AND A.FTS_clientcode=B.FTS_clientcode(+) ";
                        lcGrp1 = lcGrp1 + " AND A.FTS_CLIENTCODE=I.FTS_CLIENTCODE AND B.FIRM_NUMBER=F.FIRM_NUMBER(+) ";
                        lcGrp1 = lcGrp1 + " AND A.BSE_REGSTATEMENT='Y' AND I.ACTIVE_FLAG<>'1' " + lcClientNameWhereCondition;
                        lcGrp1 = lcGrp1 + " AND I.TRANSACTION_DATE=TO_Date('" + tdTransactiondate.ToString("yyyy-MM-dd") + "','yyyy-mm-dd') ";
                        lcGrp1 = lcGrp1 + " AND A.FTS_INSTITUTIONFLAG <> 'I' AND A.DP_BOINSTITUTION = 'I' ";
                        lcGrp1 = lcGrp1 + " AND A.FTS_CLIENTCODE IN (SELECT FTS_CLIENTCODE FROM ADMIN_CLIENT_ROLE ";
                        lcGrp1 = lcGrp1 + " WHERE FTS_CLIENTNAME IS NOT NULL) ";
                        lcGrp1 = lcGrp1 + " UNION ";
                        lcGrp1 = lcGrp1 + " SELECT A.FTS_Clientcode, A.FTS_INSTITUTIONFLAG, A.FTS_CLIENTNAME,A.FTS_EMAIL1, ";
                        lcGrp1 = lcGrp1 + " B.BSE_branchcode, ";
                        lcGrp1 = lcGrp1 + " TO_Char(I.ACTIVE_DATE,'yyyy-mm-dd') MailStatus,I.ACTIVE_FLAG MailStatus1,A.FTS_CLIENTNAME ClientNameSearch, ";
                        lcGrp1 = lcGrp1 + " '" + loLdcommon.gcFirmnumber + "'";
                        lcGrp1 = lcGrp1 + " FirmNumber,F.FIRM_ADDRESS1,F.FIRM_PHONE,F.FIRM_FAX,F.FIRM_EMAIL,F.FIRM_PAN,F.FIRM_CONTACTPERSON,F.FIRM_APPLICATIONNO,F.FIRM_DATE,F.FIRM_SEBIREGNO,F.FIRM_EUIN,'1' As Segment,'D' As StatmentFrequency,F.FIRM_SHORTNAME,F.FIRM_BANKNAME,F.FIRM_BANKBRANCH,F.FIRM_BANKACCOUNTNUMBER,F.FIRM_BANKACCOUNTTYPE,F.FIRM_BANKMICRNUMBER,F.FIRM_BANKIFSC,F.FIRM_FAX,F.FIRM_CODE,F.FIRM_LOGO,F.FIRM_SRO_NAME,0 As TotalHoldingValue,'' As RestrictionCode,'' Email_password,'' As FirmWhatsappNumber from TRANSACTION_CLIENT_INFO I,ACCOUNT_CLIENT_DETAIL B,ACCOUNT_FIRM_DETAIL F,ADMIN_CLIENT_ROLE A WHERE A.BSE_branchcode=B.BSE_branchcode(+) AND A.FTS_clientcode=B.FTS_clientcode(+) AND B.FIRM_NUMBER=F.FIRM_NUMBER(+) AND A.BSE_MFSSSTATEMENT='Y' AND (A.FTS_CLIENTCODE=I.FTS_CLIENTCODE " + lcClientNameWhereCondition + ")";
                        lcGrp1 = lcGrp1 + " AND I.TRANSACTION_DATE=TO_Date('" + tdTransactiondate.ToString("yyyy-MM-dd") + "','yyyy-mm-dd') ";
                        lcGrp1 = lcGrp1 + " AND A.FTS_INSTITUTIONFLAG <> 'I' AND A.DP_BOINSTITUTION = 'I' ";
                        lcGrp1 = lcGrp1 + " AND A.FTS_CLIENTCODE IN (SELECT FTS_CLIENTCODE FROM ADMIN_CLIENT_ROLE ";
                        lcGrp1 = lcGrp1 + " WHERE FTS_CLIENTNAME IS NOT NULL) ";
                        lcGrp1 = lcGrp1 + " ) STATEMENTINFORMATION, ";
                    }
                }
                else if (tnPrintonlyFailures == 1)
                {
                    // Failures mode is a single select of BSE_REGSTATEMENT clients whose CASH_FLAG
                    // on the transaction date is not '1'. It returns fewer columns than bounced
                    // mode and has no firm detail.
                    if (!string.IsNullOrEmpty(tcClientfilter))
                    {
                        lcClientNameWhereCondition = " AND A.FTS_Clientcode IN ('" + tcClientfilter.Replace("'", "''").Replace("|", "','") + "')";
                    }
                    if (string.IsNullOrEmpty(tcClientnamefilter))
                    {
                        lcGrp1 = lcGrp1 + " select A.FTS_Clientcode , A.FTS_INSTITUTIONFLAG , A.FTS_CLIENTNAME,A.FTS_EMAIL1, ";
                        lcGrp1 = lcGrp1 + " B.BSE_branchcode, ";
                        lcGrp1 = lcGrp1 + " TO_Char(I.ACTIVE_DATE,'yyyy-mm-dd') MailStatus,I.ACTIVE_FLAG MailStatus1, ";
                        lcGrp1 = lcGrp1 + " '" + loLdcommon.gcFirmnumber + "'";
                        lcGrp1 = lcGrp1 + " FirmNumber,0 As TotalHoldingValue,'' As RestrictionCode,'' Email_password,'' As FirmWhatsappNumber from TRANSACTION_CLIENT_INFO I,ACCOUNT_CLIENT_DETAIL B,ADMIN_CLIENT_ROLE A Where A.BSE_branchcode=B.BSE_branchcode(+) AND A.FTS_clientcode=B.FTS_clientcode(+) AND A.FTS_CLIENTCODE=I.FTS_CLIENTCODE AND A.BSE_REGSTATEMENT='Y' " + lcClientNameWhereCondition;
                        lcGrp1 = lcGrp1 + " AND I.TRANSACTION_DATE=TO_Date('" + tdTransactiondate.ToString("yyyy-MM-dd") + "','yyyy-mm-dd') ";
                        lcGrp1 = lcGrp1 + " AND I.CASH_FLAG<>'1' ) STATEMENTINFORMATION, ";
                    }
                    else
                    {
                        lcGrp1 = lcGrp1 + " select A.FTS_Clientcode , A.FTS_INSTITUTIONFLAG , A.FTS_CLIENTNAME,A.FTS_EMAIL1, ";
                        lcGrp1 = lcGrp1 + " B.BSE_branchcode, ";
                        lcGrp1 = lcGrp1 + " TO_Char(I.ACTIVE_DATE,'yyyy-mm-dd') MailStatus,I.ACTIVE_FLAG MailStatus1,A.FTS_CLIENTNAME ClientNameSearch, ";
                        lcGrp1 = lcGrp1 + " '" + loLdcommon.gcFirmnumber + "'";
                        lcGrp1 = lcGrp1 + " FirmNumber,0 As TotalHoldingValue,'' As RestrictionCode,'' Email_password,'' As FirmWhatsappNumber from TRANSACTION_CLIENT_INFO I,ACCOUNT_CLIENT_DETAIL B,ADMIN_CLIENT_ROLE A Where A.BSE_branchcode=B.BSE_branchcode(+) AND A.FTS_clientcode=B.FTS_clientcode(+) AND A.FTS_CLIENTCODE=I.FTS_CLIENTCODE AND A.BSE_REGSTATEMENT='Y' " + lcClientNameWhereCondition;
                        lcGrp1 = lcGrp1 + " AND I.TRANSACTION_DATE=TO_Date('" + tdTransactiondate.ToString("yyyy-MM-dd") + "','yyyy-mm-dd') ";
                        lcGrp1 = lcGrp1 + " AND A.FTS_CLIENTCODE IN (SELECT FTS_CLIENTCODE FROM ADMIN_CLIENT_ROLE ";
                        lcGrp1 = lcGrp1 + " WHERE FTS_CLIENTNAME IS NOT NULL) ";
                        lcGrp1 = lcGrp1 + " AND I.CASH_FLAG<>'1' ) STATEMENTINFORMATION, ";
                    }
                }
                else
                {
                    // Default mode builds the client list under three aliases because the second
                    // select places it inside both an outer condition (B.) and a firm subquery
                    // (I.).
                    if (!string.IsNullOrEmpty(tcClientfilter))
                    {
                        lcClientNameWhereCondition = " AND A.FTS_Clientcode IN ('" + tcClientfilter.Replace("'", "''").Replace("|", "','") + "')";
                        lcClientWhereCondition2 = " AND B.FTS_Clientcode IN ('" + tcClientfilter.Replace("'", "''").Replace("|", "','") + "')";
                        lcClientWhereCondition3 = " AND I.FTS_Clientcode IN ('" + tcClientfilter.Replace("'", "''").Replace("|", "','") + "')";
                    }
                    if (string.IsNullOrEmpty(tcClientnamefilter))
                    {
                        // The first select takes margin settlement rows, for regulatory-statement
                        // clients of the session firm, whose settlement key is absent from
                        // lcTmpGrp1 and lcTmpGrp3, limited to CASH_FLAG '1'.
                        lcGrp1 = " select A.FTS_Clientcode , A.FTS_INSTITUTIONFLAG , A.FTS_CLIENTNAME,A.FTS_EMAIL1, B.BSE_branchcode, ";
                        lcGrp1 = lcGrp1 + " TO_Char(I.ACTIVE_DATE,'yyyy-mm-dd') MailStatus,I.ACTIVE_FLAG MailStatus1, ";
                        lcGrp1 = lcGrp1 + " 0 As TotalHoldingValue,N.STATEMENT_SETTLEMENT_CODE As RestrictionCode ";
                        lcGrp1 = lcGrp1 + " from MARGIN_SETTLEMENT_NSE N,TRANSACTION_CLIENT_INFO I,ACCOUNT_CLIENT_DETAIL B,ADMIN_CLIENT_ROLE A ";
                        lcGrp1 = lcGrp1 + " Where A.BSE_branchcode=B.BSE_branchcode(+) AND A.FTS_clientcode=B.FTS_clientcode(+) AND A.FTS_CLIENTCODE=I.FTS_CLIENTCODE ";
                        lcGrp1 = lcGrp1 + " AND B.FIRM_NUMBER='" + loLdcommon.gcFirmnumber + "'";
                        // The SQL key mirrors the C# one. In Oracle an empty string is NULL and
                        // concatenation skips NULL, so a null flag gives "S01::5". The C# side
                        // also writes DBNull as empty text, so the two keys match.
                        lcGrp1 = lcGrp1 + " AND (N.STATEMENT_SETTLEMENT_CODE||':'||NVL(N.introducer_flag,'')||':'||NVL(N.mtu_amount,'')) NOT IN (" + lcTmpGrp1 + lcTmpGrp3 + ") AND A.BSE_REGSTATEMENT='Y' " + lcClientNameWhereCondition + lcBranchCodeFilter1;
                        // Value 2 also drops clients whose institution flag is 'C'. This is
                        // checked on top of the branch exclusion below.
                        if (tnExcludecommodityclients == 2)
                        {
                            lcGrp1 = lcGrp1 + " AND A.FTS_INSTITUTIONFLAG <> 'C' ";
                        }
                        lcGrp1 = lcGrp1 + " AND N.bse_branchcode=A.BSE_Branchcode And N.FTS_ClientCode=A.FTS_ClientCode ";
                        lcGrp1 = lcGrp1 + " AND N.STATEMENT_SEGMENT_REFERENCE=B.DEFAULT_SEGMENTID ";
                        lcGrp1 = lcGrp1 + " AND A.FTS_INSTITUTIONFLAG <> 'I' AND A.DP_BOINSTITUTION = 'I' ";
                        lcGrp1 = lcGrp1 + " AND I.CASH_FLAG='1' ";
                        // Values 1 and 2 exclude branches that are commodity-onboarded with both
                        // cash flags 'Y'. Value 1 compares the start date with the client-info
                        // date and value 2 with the settlement date. The subquery's closing
                        // parenthesis is inside those date strings, and only one of them can be
                        // appended.
                        if (tnExcludecommodityclients == 1 || tnExcludecommodityclients == 2)
                        {
                            lcGrp1 = lcGrp1 + " AND A.BSE_BRANCHCODE NOT IN (SELECT BSE_BRANCHCODE FROM TRANSACTION_BRANCH_COMMODITY ";
                            lcGrp1 = lcGrp1 + " WHERE COMMODITY_ONBOARD_FLAG='Y' AND COMMODITY_PAYIN_CASH_FLAG='Y' ";
                            lcGrp1 = lcGrp1 + " AND COMMODITY_PAYOUT_CASH_FLAG='Y' ";
                            if (tnExcludecommodityclients == 1)
                            {
                                lcGrp1 = lcGrp1 + " AND COMMODITY_STARTDATE<=I.TRANSACTION_DATE) ";
                            }
                            if (tnExcludecommodityclients == 2)
                            {
                                lcGrp1 = lcGrp1 + " AND COMMODITY_STARTDATE<=N.Transaction_Date) ";
                            }
                        }
                        // The second select takes settlement rows whose key is in lcTmpGrp2, for
                        // BSE_MFSSSTATEMENT clients on the transaction date. The client and branch
                        // conditions are placed inside the outer parentheses, right after the IN
                        // list.
                        lcGrp1 = lcGrp1 + " UNION SELECT A.FTS_Clientcode, A.FTS_INSTITUTIONFLAG, A.FTS_CLIENTNAME,A.FTS_EMAIL1, B.BSE_branchcode, TO_Char(I.ACTIVE_DATE,'yyyy-mm-dd') MailStatus,I.ACTIVE_FLAG MailStatus1,0 As TotalHoldingValue,N.STATEMENT_SETTLEMENT_CODE As RestrictionCode from MARGIN_SETTLEMENT_NSE N,TRANSACTION_CLIENT_INFO I,ACCOUNT_CLIENT_DETAIL B,ADMIN_CLIENT_ROLE A WHERE B.FIRM_NUMBER='" + loLdcommon.gcFirmnumber + "' AND ((N.STATEMENT_SETTLEMENT_CODE||':'||NVL(N.introducer_flag,'')||':'||NVL(N.mtu_amount,'')) IN (";
                        lcGrp1 = lcGrp1 + lcTmpGrp2 + ")" + lcTmpGrp4 + lcClientWhereCondition2 + lcBranchFilter + ")";
                        lcGrp1 = lcGrp1 + " AND A.BSE_branchcode=B.BSE_branchcode(+) AND A.FTS_clientcode=B.FTS_clientcode(+) ";
                        lcGrp1 = lcGrp1 + " AND N.STATEMENT_SEGMENT_REFERENCE=B.DEFAULT_SEGMENTID ";
                        lcGrp1 = lcGrp1 + " AND N.bse_branchcode=I.bse_branchcode And N.FTS_ClientCode=I.FTS_ClientCode AND N.bse_branchcode=A.BSE_Branchcode And N.FTS_ClientCode=A.FTS_ClientCode ";
                        lcGrp1 = lcGrp1 + " AND A.BSE_MFSSSTATEMENT='Y' AND A.FTS_INSTITUTIONFLAG <> 'I' ";
                        // The firm subquery limits rows to the session firm's clients.
                        // tcClientnamefilter, the I. client condition and the unaliased branch
                        // filter go inside it, up to the closing parenthesis added after them.
                        lcGrp1 = lcGrp1 + " AND A.FTS_CLIENTCODE IN (SELECT FTS_CLIENTCODE FROM ACCOUNT_CLIENT_DETAIL WHERE FIRM_NUMBER='" + loLdcommon.gcFirmnumber + "'";
                        lcGrp1 = lcGrp1 + " ";
                        lcGrp1 = lcGrp1 + " AND 1=1 " + tcClientnamefilter;
                        if (tnExcludecommodityclients == 2)
                        {
                            // Here the 'C' exclusion falls inside the firm subquery and refers to
                            // the outer alias A, so it acts as a correlated condition.
                            lcGrp1 = lcGrp1 + " AND A.FTS_INSTITUTIONFLAG <> 'C' ";
                        }
                        lcGrp1 = lcGrp1 + lcClientWhereCondition3 + lcBranchCodeFilter + ")";
                        lcGrp1 = lcGrp1 + " AND N.Transaction_Date = To_Date('" + tdTransactiondate.ToString("yyyy-MM-dd") + "','yyyy-mm-dd') ";
                        lcGrp1 = lcGrp1 + " AND I.CASH_FLAG='1' ";
                        lcGrp1 = lcGrp1 + " ) STATEMENTINFORMATION, ";
                    }
                    else
                    {
                        lcGrp1 = " select A.FTS_Clientcode , A.FTS_INSTITUTIONFLAG , A.FTS_CLIENTNAME,A.FTS_EMAIL1, B.BSE_branchcode, TO_Char(I.ACTIVE_DATE,'yyyy-mm-dd') MailStatus,I.ACTIVE_FLAG MailStatus1,0 As TotalHoldingValue,N.STATEMENT_SETTLEMENT_CODE As RestrictionCode from MARGIN_SETTLEMENT_NSE N,TRANSACTION_CLIENT_INFO I,ACCOUNT_CLIENT_DETAIL B,ADMIN_CLIENT_ROLE A Where A.BSE_branchcode=B.BSE_branchcode(+) AND A.FTS_clientcode=B.FTS_clientcode(+) AND A.FTS_CLIENTCODE=I.FTS_CLIENTCODE ";
                        lcGrp1 = lcGrp1 + " AND B.FIRM_NUMBER='" + loLdcommon.gcFirmnumber + "'";
                        lcGrp1 = lcGrp1 + " AND A.BSE_REGSTATEMENT='Y' ";
                        lcGrp1 = lcGrp1 + " AND 1=1 " + tcClientnamefilter;
                        lcGrp1 = lcGrp1 + " AND (N.STATEMENT_SETTLEMENT_CODE||':'||NVL(N.introducer_flag,'')||':'||NVL(N.mtu_amount,'')) NOT IN (" + lcTmpGrp1 + lcTmpGrp3 + ") AND A.BSE_REGSTATEMENT='Y' " + lcClientNameWhereCondition + lcBranchCodeFilter1;
                        lcGrp1 = lcGrp1 + " AND N.bse_branchcode=A.BSE_Branchcode And N.FTS_ClientCode=A.FTS_ClientCode ";
                        if (tnExcludecommodityclients == 2)
                        {
                            lcGrp1 = lcGrp1 + " AND A.FTS_INSTITUTIONFLAG <> 'C' ";
                        }
                        lcGrp1 = lcGrp1 + " AND N.STATEMENT_SEGMENT_REFERENCE=B.DEFAULT_SEGMENTID ";
                        lcGrp1 = lcGrp1 + " AND A.FTS_INSTITUTIONFLAG <> 'I' AND A.DP_BOINSTITUTION = 'I' ";
                        lcGrp1 = lcGrp1 + " AND N.bse_branchcode=I.bse_branchcode And N.FTS_ClientCode=I.FTS_ClientCode ";
                        lcGrp1 = lcGrp1 + " AND N.bse_branchcode=B.bse_branchcode And N.FTS_ClientCode=B.FTS_ClientCode ";
                        lcGrp1 = lcGrp1 + " AND A.FTS_CLIENTNAME IS NOT NULL ";
                        lcGrp1 = lcGrp1 + " AND I.CASH_FLAG='1' ";
                        if (tnExcludecommodityclients == 1 || tnExcludecommodityclients == 2)
                        {
                            lcGrp1 = lcGrp1 + " AND A.BSE_BRANCHCODE NOT IN (SELECT BSE_BRANCHCODE FROM TRANSACTION_BRANCH_COMMODITY ";
                            lcGrp1 = lcGrp1 + " WHERE COMMODITY_ONBOARD_FLAG='Y' AND COMMODITY_PAYIN_CASH_FLAG='Y' ";
                            lcGrp1 = lcGrp1 + " AND COMMODITY_PAYOUT_CASH_FLAG='Y' ";
                            if (tnExcludecommodityclients == 1)
                            {
                                lcGrp1 = lcGrp1 + " AND COMMODITY_STARTDATE<=I.TRANSACTION_DATE) ";
                            }
                            if (tnExcludecommodityclients == 2)
                            {
                                lcGrp1 = lcGrp1 + " AND COMMODITY_STARTDATE<=N.Transaction_Date) ";
                            }
                        }
                        lcGrp1 = lcGrp1 + " UNION SELECT A.FTS_Clientcode, A.FTS_INSTITUTIONFLAG, A.FTS_CLIENTNAME,A.FTS_EMAIL1, B.BSE_branchcode, TO_Char(I.ACTIVE_DATE,'yyyy-mm-dd') MailStatus,I.ACTIVE_FLAG MailStatus1,0 As TotalHoldingValue,N.STATEMENT_SETTLEMENT_CODE As RestrictionCode from MARGIN_SETTLEMENT_NSE N,TRANSACTION_CLIENT_INFO I,ACCOUNT_CLIENT_DETAIL B,ADMIN_CLIENT_ROLE A WHERE B.FIRM_NUMBER='" + loLdcommon.gcFirmnumber + "' AND ((N.STATEMENT_SETTLEMENT_CODE||':'||NVL(N.introducer_flag,'')||':'||NVL(N.mtu_amount,'')) IN (";
                        lcGrp1 = lcGrp1 + lcTmpGrp2 + ")" + lcTmpGrp4 + lcClientWhereCondition2 + lcBranchFilter + ")";
                        lcGrp1 = lcGrp1 + " AND A.BSE_branchcode=B.BSE_branchcode(+) AND A.FTS_clientcode=B.FTS_clientcode(+) AND A.FTS_CLIENTNAME IS NOT NULL ";
                        lcGrp1 = lcGrp1 + " AND N.STATEMENT_SEGMENT_REFERENCE=B.DEFAULT_SEGMENTID ";
                        lcGrp1 = lcGrp1 + " AND N.bse_branchcode=I.bse_branchcode And N.FTS_ClientCode=I.FTS_ClientCode AND N.bse_branchcode=A.BSE_Branchcode And N.FTS_ClientCode=A.FTS_ClientCode ";
                        lcGrp1 = lcGrp1 + " AND A.BSE_MFSSSTATEMENT='Y' AND A.FTS_INSTITUTIONFLAG <> 'I' ";
                        lcGrp1 = lcGrp1 + " AND A.FTS_CLIENTCODE IN (SELECT FTS_CLIENTCODE FROM ACCOUNT_CLIENT_DETAIL WHERE FIRM_NUMBER='" + loLdcommon.gcFirmnumber + "'";
                        lcGrp1 = lcGrp1 + " ";
                        lcGrp1 = lcGrp1 + " AND 1=1 " + tcClientnamefilter;
                        lcGrp1 = lcGrp1 + lcClientWhereCondition3 + lcBranchCodeFilter + ")";
                        lcGrp1 = lcGrp1 + " AND N.Transaction_Date = To_Date('" + tdTransactiondate.ToString("yyyy-MM-dd") + "','yyyy-mm-dd') ";
                        lcGrp1 = lcGrp1 + " AND I.CASH_FLAG='1' ";
                        // In this variant the 'C' exclusion for the second select is appended
                        // after the firm subquery has closed, so it applies to the outer select
                        // rather than inside the subquery.
                        if (tnExcludecommodityclients == 2)
                        {
                            lcGrp1 = lcGrp1 + " AND A.FTS_INSTITUTIONFLAG <> 'C' ";
                        }
                        lcGrp1 = lcGrp1 + " ) STATEMENTINFORMATION, ";
                    }
                }
                // lcSql is rebuilt from empty: an optional WITH clause, then an outer select that
                // wraps lcGrp1 as the inline view STATEMENTINFORMATION.
                lcSql = string.Empty;
                // STATEMENT1 pairs the firm's displayed MARGIN STATEMENT SEGMENT template rows and
                // HO LOGO ADDRESS rows with the segment's account-title rows. There is no join
                // condition between them, so each title row is combined with every template row.
                if (tnSegment != 0)
                {
                    lcSql = lcSql + "with STATEMENT1 as ( ";
                    lcSql = lcSql + " select TITLES.BRANCH_CODE, TITLES.CLIENT_CODE, TITLES.ACCOUNT_NAME, TITLES.ACCOUNT_NUMBER, TITLES.EXPIRY_DATE, ";
                    lcSql = lcSql + "        TITLES.NetDebitorCreditWithCode, TITLES.The_Balance_Is_Made_Up, TITLES.The_Balance_Is, TITLES.TheBalanceIsMadeUpDefinition, ";
                    lcSql = lcSql + "        TITLES.DebitorCreditWordCash, TITLES.DebitorCreditWordFo, TITLES.NetDebitCreditWord, ";
                    lcSql = lcSql + "        LANGWISE2.For_URA_Debit_Balance_Please_Contact, LANGWISE2.PMS_PR, LANGWISE2.Customer_Service_Helpline, ";
                    lcSql = lcSql + "        LANGWISE2.Our_Contact_Info, LANGWISE_HOLOGO.HOFirmlvl, LANGWISE_HOLOGO.owner_half ";
                    lcSql = lcSql + "   from (select * from langwise_statement_template where DISPLAY_FLAG=1 and FIRM_NUMBER='" + loLdcommon.gcFirmnumber + "'";
                    lcSql = lcSql + " and STATEMENT_DESCRIPTION like 'MARGIN STATEMENT SEGMENT%' ) LANGWISE2, ";
                    lcSql = lcSql + " (select * from langwise_statement_template where  STATEMENT_DESCRIPTION = 'HO LOGO ADDRESS'  AND DISPLAY_FLAG=1 and FIRM_NUMBER='" + loLdcommon.gcFirmnumber + "'";
                    lcSql = lcSql + " ) LANGWISE_HOLOGO, ";
                    // With gnSpecialnavigation set to 1, a NAVIGATION row source is added to the
                    // FROM list. It uses LIST_FLAG 2 for segment 3 and 1 for every other segment.
                    // Its trailing comma lets the "( " that follows continue the list.
                    if (loLdcommon.gnSpecialnavigation == 1 && tnSegment != 3)
                    {
                        lcSql = lcSql + " (select * from langwise_statement_sub_template where LIST_FLAG=1) NAVIGATION, ";
                    }
                    else if (loLdcommon.gnSpecialnavigation == 1 && tnSegment == 3)
                    {
                        lcSql = lcSql + " (select * from langwise_statement_sub_template where LIST_FLAG=2) NAVIGATION, ";
                    }
                    lcSql = lcSql + " ( ";
                    // Each array element becomes one SELECT in AppendAccountTitles, joined by
                    // UNION ALL. Case 1 passes the single element "'1','2'", which gives one
                    // select with IN ('1','2'). Case 4 passes three elements, which gives three
                    // selects.
                    switch (tnSegment)
                    {
                        case 1:
                            lcSql = lcSql + " select * from ( ";
                            lcSql = AppendAccountTitles(lcSql, new string[] { "'1','2'" });
                            break;
                        case 5:
                            lcSql = lcSql + " select * from ( ";
                            lcSql = AppendAccountTitles(lcSql, new string[] { "'20','21'" });
                            break;
                        case 4:
                            lcSql = lcSql + " select * from ( ";
                            lcSql = AppendAccountTitles(lcSql, new string[] { "'17'", "'18'", "'19'" });
                            break;
                        case 2:
                            lcSql = lcSql + " select * from ( ";
                            lcSql = AppendAccountTitles(lcSql, new string[] { "'12'", "'13'", "'15'", "'16'", "'22'", "'23'" });
                            break;
                        case 3:
                            lcSql = lcSql + " select * from ( ";
                            lcSql = AppendAccountTitles(lcSql, new string[] { "'14'", "'25'", "'26'", "'27'", "'28'", "'29'", "'30'", "'31'", "'32'", "'33'", "'34'", "'35'" });
                            break;
                    }
                    // The three closing parentheses end, in turn, the select * from ( subquery as
                    // ACCOUNTTITLES, the "( " opened before the switch as TITLES, and the WITH
                    // STATEMENT1 as ( clause.
                    lcSql = lcSql + " ) ACCOUNTTITLES ) TITLES ) ";
                }
                // Angle selection 1 also returns the sub-template LIST_FLAG and DISPLAY_FLAG. It
                // puts the branch filters directly after where 1=1, before the join conditions.
                if (tnAngleselection == 1)
                {
                    lcSql = lcSql + "select statementinformation.* , ";
                    if (tnSegment != 0)
                    {
                        lcSql = lcSql + "       account_name, account_number, NetDebitorCreditWithCode, ";
                        lcSql = lcSql + "       The_Balance_Is_Made_Up, The_Balance_Is, TheBalanceIsMadeUpDefinition, ";
                        lcSql = lcSql + "       DebitorCreditWordCash,DebitorCreditWordFo, ";
                        lcSql = lcSql + "       NetDebitCreditWord, For_URA_Debit_Balance_Please_Contact, ";
                        lcSql = lcSql + "       PMS_PR, Customer_Service_Helpline, ";
                        lcSql = lcSql + "       Our_Contact_Info, HOFirmlvl,owner_half FIRM1, ";
                    }
                    // LANGWISE2_SUB is outer-joined on client and branch, so a client without a
                    // sub-template row is still listed, with null Sub columns.
                    lcSql = lcSql + "       LANGWISE2_SUB.CLIENT_CODE SubClientCode, LANGWISE2_SUB.BRANCH_CODE SubBranchCode, ";
                    lcSql = lcSql + "       LANGWISE2_SUB.LIST_FLAG SubListFlag, LANGWISE2_SUB.DISPLAY_FLAG SubDisplayFlag ";
                    // lcGrp1 supplies the whole inline view text up to its alias and trailing
                    // comma. It must therefore always end with ") STATEMENTINFORMATION, ".
                    lcSql = lcSql + "  from ( " + lcGrp1;
                    if (tnSegment != 0)
                    {
                        lcSql = lcSql + " STATEMENT1, ";
                    }
                    lcSql = lcSql + " (select * from langwise_statement_sub_template where LIST_FLAG=1 and FIRM_NUMBER='" + loLdcommon.gcFirmnumber + "'";
                    lcSql = lcSql + " ) LANGWISE2_SUB where 1=1 ";
                    // These filters have no alias. They apply to the outer query together with the
                    // sub-branch list built earlier.
                    lcSql = lcSql + "   " + lcBranchCodeFilter + lcSubBranchCodeFilter;
                    lcSql = lcSql + " ";
                    lcSql = lcSql + "   and STATEMENTINFORMATION.FTS_ClientCode = LANGWISE2_SUB.CLIENT_CODE(+) ";
                    // tcClientnamefilter is inserted as raw SQL after a condition, so it must be
                    // empty or begin with a connector such as AND to keep the statement valid.
                    lcSql = lcSql + "   and STATEMENTINFORMATION.BSE_BranchCode = LANGWISE2_SUB.BRANCH_CODE(+)  " + tcClientnamefilter;
                    // Rows without a client code or without a primary email are removed whatever
                    // the mode.
                    lcSql = lcSql + "   and STATEMENTINFORMATION.FTS_Clientcode is not null ";
                    lcSql = lcSql + "   and STATEMENTINFORMATION.FTS_EMAIL1 is not null ";
                    // Value 1 keeps clients whose mail status date equals the transaction date and
                    // whose status flag is '1'. Value 2 keeps the rest. Any other value adds no
                    // mail filter. Rows where both status columns are NULL drop out in either
                    // mode, because SQL comparisons with NULL are never true.
                    if (tnEconfirmflag == 1)
                    {
                        lcSql = lcSql + "   and STATEMENTINFORMATION.MailStatus = '" + tdTransactiondate.ToString("yyyy-MM-dd") + "' and STATEMENTINFORMATION.MailStatus1 = '1' ";
                    }
                    else if (tnEconfirmflag == 2)
                    {
                        lcSql = lcSql + "   and (STATEMENTINFORMATION.MailStatus <> '" + tdTransactiondate.ToString("yyyy-MM-dd") + "' or STATEMENTINFORMATION.MailStatus1 <> '1') ";
                    }
                    // This repeats the institution exclusion at the outer level, so it also
                    // applies to modes whose inner select lacks it.
                    if (tnIgnoreinstitution == 1)
                    {
                        lcSql = lcSql + " and STATEMENTINFORMATION.fts_InstitutionFlag <> 'I' ";
                    }
                    // STATEMENT1 is outer-joined on client and branch. A client with no title rows
                    // is kept, and a client with several title or template combinations appears
                    // once per combination.
                    if (tnSegment != 0)
                    {
                        lcSql = lcSql + "   and STATEMENTINFORMATION.FTS_ClientCode = STATEMENT1.CLIENT_CODE(+) and STATEMENTINFORMATION.bse_branchcode = STATEMENT1.BRANCH_CODE(+) ";
                    }
                    // The (+) markers keep these flag tests part of the outer join, so they do not
                    // drop clients that have no sub-template row.
                    lcSql = lcSql + "   and LANGWISE2_SUB.LIST_FLAG(+) = 1 ";
                    lcSql = lcSql + "   and LANGWISE2_SUB.DISPLAY_FLAG(+) = 1 ";
                    // Results are sorted by branch and then client. The DefaultView copy made
                    // later keeps this order, because no sort is set on the view.
                    lcSql = lcSql + " order by STATEMENTINFORMATION.BSE_BranchCode, ";
                    lcSql = lcSql + " STATEMENTINFORMATION.FTS_ClientCode ";
                }
                else
                {
                    // The other angle returns only the sub-template client and branch codes. The
                    // branch and name filters follow the branch join condition, and the
                    // institution filter comes after the segment join.
                    lcSql = lcSql + "select statementinformation.* , ";
                    if (tnSegment != 0)
                    {
                        lcSql = lcSql + "       account_name, account_number, NetDebitorCreditWithCode, ";
                        lcSql = lcSql + "       The_Balance_Is_Made_Up, The_Balance_Is, TheBalanceIsMadeUpDefinition, ";
                        lcSql = lcSql + "       DebitorCreditWordCash,DebitorCreditWordFo, ";
                        lcSql = lcSql + "       NetDebitCreditWord, For_URA_Debit_Balance_Please_Contact, ";
                        lcSql = lcSql + "       PMS_PR, Customer_Service_Helpline, ";
                        lcSql = lcSql + "       Our_Contact_Info, HOFirmlvl,owner_half FIRM1, ";
                    }
                    lcSql = lcSql + "       LANGWISE2_SUB.CLIENT_CODE SubClientCode, LANGWISE2_SUB.BRANCH_CODE SubBranchCode ";
                    lcSql = lcSql + "  from ( " + lcGrp1;
                    if (tnSegment != 0)
                    {
                        lcSql = lcSql + " STATEMENT1, ";
                    }
                    lcSql = lcSql + " (select * from langwise_statement_sub_template where LIST_FLAG=1 and FIRM_NUMBER='" + loLdcommon.gcFirmnumber + "' ) LANGWISE2_SUB where 1=1 and STATEMENTINFORMATION.FTS_ClientCode = LANGWISE2_SUB.CLIENT_CODE(+) ";
                    lcSql = lcSql + "   and STATEMENTINFORMATION.BSE_BranchCode = LANGWISE2_SUB.BRANCH_CODE(+)  " + lcBranchCodeFilter + lcSubBranchCodeFilter + tcClientnamefilter;
                    lcSql = lcSql + "   and STATEMENTINFORMATION.FTS_Clientcode is not null ";
                    lcSql = lcSql + "   and STATEMENTINFORMATION.FTS_EMAIL1 is not null ";
                    if (tnEconfirmflag == 1)
                    {
                        lcSql = lcSql + "   and STATEMENTINFORMATION.MailStatus = '" + tdTransactiondate.ToString("yyyy-MM-dd") + "' and STATEMENTINFORMATION.MailStatus1 = '1' ";
                    }
                    else if (tnEconfirmflag == 2)
                    {
                        lcSql = lcSql + "   and (STATEMENTINFORMATION.MailStatus <> '" + tdTransactiondate.ToString("yyyy-MM-dd") + "' or STATEMENTINFORMATION.MailStatus1 <> '1') ";
                    }
                    if (tnSegment != 0)
                    {
                        lcSql = lcSql + "   and STATEMENTINFORMATION.FTS_ClientCode = STATEMENT1.CLIENT_CODE(+) and STATEMENTINFORMATION.bse_branchcode = STATEMENT1.BRANCH_CODE(+) ";
                    }
                    if (tnIgnoreinstitution == 1)
                    {
                        lcSql = lcSql + " and STATEMENTINFORMATION.fts_InstitutionFlag <> 'I' ";
                    }
                    lcSql = lcSql + " order by STATEMENTINFORMATION.BSE_BranchCode, ";
                    lcSql = lcSql + " STATEMENTINFORMATION.FTS_ClientCode ";
                }
                // The adapter is stored on loLdcommon.moDataadapter. Fill uses the connection that
                // is already open, so the connection is left open on success.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loResult);
                // An empty result counts as failure. It sets CRMMGN0461, closes the connection and
                // returns null, so callers never receive an empty table.
                if (loResult.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = TranslateLNM.CRMMGN0461;
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                if (loTemp != null)
                {
                    loTemp?.Rows?.Clear();
                }
                // DefaultView.ToTable gives a new table built from the view. With no RowFilter or
                // Sort set here, it holds the same rows in the same order.
                loResult = loResult.DefaultView.ToTable();
            }
            catch (Exception ex)
            {
                string lcLineno = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, "line"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "line").Index > 0)
                    {
                        lcLineno = ex.StackTrace.Substring(ex.StackTrace.IndexOf("line", 0) + 5);
                    }
                }
                // The message combines the exception text, the method name and the extracted line
                // text between fixed translated labels. It overwrites any earlier status in
                // gcErrormessage.
                loLdcommon.gcErrormessage = TranslateLNM.COMM0753 + ex.Message + Environment.NewLine + TranslateLNM.COMM0344 + MethodBase.GetCurrentMethod().Name + TranslateLNM.COMM0342 + lcLineno;
                // Logs the method name, stack trace, composed message, the fixed tag
                // "WinserviceCASH" and the SQL built so far. That SQL may be null or partial,
                // depending on where the exception happened.
                loLdcommon.WriteToErrorLog(
                    MethodBase.GetCurrentMethod().Name,
                    ex.StackTrace,
                    loLdcommon.gcErrormessage,
                    "",
                    "WinserviceCASH",
                    lcSql
                );
                // The connection is closed only if it is open. The null-conditional read guards
                // against a missing connection object.
                if (loLdcommon != null)
                {
                    if (loLdcommon.gcConn?.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                }

                // An exception always yields null, in the same way as the checked failure paths.
                loResult = null;
            }

            // The one shared exit: the sorted result copy on success, or null from the catch.
            return loResult;
        }

        /// <summary>
        /// Appends one select from accnt_titles_dly per array element, joined by UNION ALL, and
        /// returns the longer string. Each element is put verbatim inside IN (...), so it must be
        /// one or more quoted literals separated by commas. For example, {"'17'","'18'"} gives two
        /// selects. An empty array returns lcSql unchanged. UNION ALL keeps duplicate rows.
        /// </summary>
        private static string AppendAccountTitles(string lcSql, string[] laAccounttypes)
        {
            for (int lnIndex = 0; lnIndex <= laAccounttypes.Length - 1; lnIndex++)
            {
                // UNION ALL goes only between selects, never before the first one, so the result
                // can follow "select * from ( " directly.
                if (lnIndex > 0)
                {
                    lcSql = lcSql + " UNION ALL ";
                }
                lcSql = lcSql + " select BRANCH_CODE, CLIENT_CODE, ACCOUNT_NAME, ACCOUNT_NUMBER, EXPIRY_DATE, ";
                lcSql = lcSql + "        NetDebitorCreditWithCode, The_Balance_Is_Made_Up, The_Balance_Is, TheBalanceIsMadeUpDefinition, ";
                lcSql = lcSql + "        DebitorCreditWordCash, DebitorCreditWordFo, NetDebitCreditWord ";
                lcSql = lcSql + "   from accnt_titles_dly ";
                lcSql = lcSql + "  where SEGMENT_TYPE=1 and Account_Type IN (" + laAccounttypes[lnIndex] + ") ";
            }
            return lcSql;
        }
    }
}
