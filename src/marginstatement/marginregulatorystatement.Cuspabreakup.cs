/*
 * Builds one Oracle query that gives each client's margin and variable-margin figures for a date,
 * broken down by market segment, and loads the result into the caller's DataTable. Cash and
 * derivative bill lines are summed per client and joined to a per-client personal value factor.
 * The variable margin is then reworked, collateral statements can replace the margin, and call
 * auction rows from a separate table are added. The rows are then filtered against the client
 * master and grouped. Failures are reported through the shared Ldcommon object's error message and
 * log, not by throwing.
 */
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;

namespace marginstatement
{
    public partial class marginregulatorystatement : BLL.BllDisposable
    {
        #region margn exclued client wise call auction breakup's
        /// <summary>
        /// Excess Collateral, Normal Market, Call Auction, Market Types - Client wise, Margin & Personal Value Factor information
        /// </summary>
        /// <param name="tdTodaydate"></param>
        /// <param name="tcClientfilter"></param>
        /// <param name="tnScripvarmargin"></param>
        /// <param name="tdMarketdate"></param>
        /// <param name="tdVardate"></param>
        /// <param name="loLdcommon"></param>
        /// <param name="tcClientnamefilter"></param>
        /// <param name="tnIncludelasclientstock"></param>
        /// <param name="tnPersonalvalfactor"></param>
        /// <param name="tcClientListfilter"></param>
        /// <param name="tblCuspabrvalue"></param>
        public void Marginexcircall_Cuspabreakup(DateTime tdTodaydate, String tcClientfilter, int tnScripvarmargin, DateTime tdMarketdate, DateTime tdVardate, Ldcommon.ldclasslibrary loLdcommon,
                                                    String tcClientnamefilter, int tnIncludelasclientstock, int tnPersonalvalfactor, String tcClientListfilter, ref DataTable tblCuspabrvalue)
        {
            // Declared outside the try so the catch blocks can log whatever statement text was
            // built before the failure.
            string lcStmt = null;
            try
            {

                // An unopened connection ends the call with only an error message set, so callers
                // have to check gcErrormessage rather than catch an exception.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connectivity Failed, Please check your Network / Server Connection.";
                    return;
                }
                // A 32-bit process on a 64-bit OS is refused and the shared connection is closed
                // before returning.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    switch (Environment.Is64BitProcess)
                    {
                        case false:
                            {
                                loLdcommon.gcErrormessage = "You need to enable x64 on IIS Application Pool";
                                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                                return;
                            }
                        default:
                            break;
                    }
                }

                lcStmt = string.Empty;
                String lcClientFilterCond = string.Empty;
                String PValuefactorClientFilterCond = string.Empty;

                // The caller's filter is a SQL condition fragment that uses the placeholder
                // "clientcode". For example, "in ('B1P1')" becomes " and a.branch_Cd||a.party_Cd
                // in ('B1P1') and party_cd <> 'BROKER'". Two copies are built because the final
                // select uses alias a and the factor subquery uses alias b. An empty filter adds
                // no condition at all.
                if (!string.IsNullOrEmpty(tcClientfilter))
                {
                    lcClientFilterCond = " and a.branch_Cd||a.party_Cd " + tcClientfilter.Replace("clientcode", "a.branch_Cd||a.party_cd");
                    lcClientFilterCond = lcClientFilterCond + " and party_cd <> 'BROKER'";

                    PValuefactorClientFilterCond = " and b.branch_Cd||b.party_Cd " + tcClientfilter.Replace("clientcode", "b.branch_Cd||b.party_cd");
                    PValuefactorClientFilterCond = PValuefactorClientFilterCond + " and party_cd <> 'BROKER'";
                }

                // The client list fragment is placed ahead of the WITH clause, so whatever it
                // contains runs before the common table expressions.
                lcStmt = lcStmt + tcClientListfilter + " ";


                #region margin sql statements

                // Union Table of CM and FO
                lcStmt += " WITH TEMPTABEL1 AS ( Select E.clientcode, sum(E.marginincl) marginincl, sum(E.varmargin) varmargin, D.personalvalfactor FROM (" +
                          " SELECT CM_8.Branch_Cd||CM_8.Party_cd  ClientCode, SUM(CM_8.BalShareVal - CM_8.ObligDelv) MarginIncl, 0 VarMargin";
                // The cash-market half of TEMPTABEL1 puts each client's net balance (BalShareVal
                // minus ObligDelv) into MarginIncl with VarMargin 0. The derivative half below
                // does the reverse, so the outer sum keeps the two columns apart.
                lcStmt = lcStmt + " FROM CM_Sett_Mst SETT_8, CM_Cmbill_Mst A, CM_Bill_Det CM_8 WHERE A.BILL_NO = CM_8.BILL_NO and A.firm_no = " + loLdcommon.gcFirmnumber + " ";
                lcStmt = lcStmt + " and A.BILL_DT = '" + tdTodaydate.ToString("dd/MM/yyyy") + "' ";

                lcStmt += " and a.sett_no = sett_8.Sett_No and a.sett_type = sett_8.Sett_Type AND CM_8.INST_TYPE <> 'AF' AND CM_8.CLEAR_MODE = 'Y'" +
                          " and sett_8.Auction_Part not in ('XA','XD') AND (CM_8.BalShareVal - CM_8.ObligDelv) <> 0 GROUP BY CM_8.Branch_Cd||CM_8.Party_cd" +
                          " UNION ALL SELECT FO_8.Branch_Cd||FO_8.Party_cd  ClientCode, 0 marginincl, SUM(FO_8.BalShareVal - FO_8.ObligDelv) VarMargin";
                lcStmt = lcStmt + " FROM FO_Sett_Mst SETT_8, FO_Cmbill_Mst A, FO_Bill_Det FO_8 WHERE A.BILL_NO = FO_8.BILL_NO and A.firm_no = " + loLdcommon.gcFirmnumber + " ";
                lcStmt = lcStmt + " and A.BILL_DT = '" + tdTodaydate.ToString("dd/MM/yyyy") + "' ";

                lcStmt += " and a.sett_no = sett_8.Sett_No and a.sett_type = sett_8.Sett_Type AND FO_8.CLEAR_MODE = 'Y' and sett_8.Auction_Part not in ('XA','XD')" +
                          " and substr(scrip_cd,length(scrip_cd)-2,length(scrip_cd)) <> '-BE' AND (FO_8.BalShareVal - FO_8.ObligDelv) <> 0" +
                          " GROUP BY FO_8.Branch_Cd||FO_8.Party_cd HAVING SUM(FO_8.BalShareVal) - SUM(FO_8.ObligDelv) <> 0 ) E, ";

                #endregion margin sql statements


                #region personal valfactor statements division

                // The personal factor rows come from client_brok_det entries valid on the bill
                // date. Rows from PERSONALMAR_HIST_MST are added with firm 0, and only these get
                // the client filter.
                lcStmt = lcStmt + " (select b.branch_cd||b.party_cd branch_cd, b.party_cd party_cd, nvl(personvarmar,0) personalvalfactor from client_brok_det b where b.firm_no = " + loLdcommon.gcFirmnumber + " " + PValuefactorClientFilterCond;
                lcStmt = lcStmt + " and cl_type = 'N' and '" + tdTodaydate.ToString("dd/MM/yyyy") + "' between d_from and d_to ";
                lcStmt += " union all select b.branch_cd||b.party_cd branch_cd, b.party_cd party_cd, nvl(scrictpertper,0) personalvalfactor from PERSONALMAR_HIST_MST b" +
                          " where b.firm_no = 0 ";

                // With the factor flag set, this is an inner join, so clients without a factor row
                // are dropped. Otherwise the Oracle (+) outer join keeps them with a null factor.
                if (tnPersonalvalfactor == 1)
                {
                    lcStmt += " ) D where  d.Branch_cd = e.clientcode ";
                }
                else
                {
                    lcStmt += " ) D where  d.Branch_cd(+) = e.clientcode ";
                }

                #endregion personal valfactor statements division

                lcStmt += " group by E.clientcode, D.personalvalfactor ), ";

                #region scrip var margin criteria applier

                // TEMPTABEL1 yields one row per client and factor, so each group here holds a
                // single row and sum(varmargin) equals varmargin. The expression then reduces to
                // varmargin/2. For example, 1000 gives 500 + 0 + 0 * factor/100 = 500. The three
                // branches build the same arithmetic.
                if (tnScripvarmargin == 1)
                {
                    lcStmt = lcStmt + " TEMPTABEL2 AS ( select clientcode, marginincl, ((varmargin/2) + ((((sum(varmargin) - varmargin)/2))) + (abs(sum(varmargin) - varmargin)/2)" +
                                      " * personalvalfactor/100) varmargin, personalvalfactor from TEMPTABEL1 group by clientcode, marginincl, varmargin, personalvalfactor ), ";
                }
                else if (tnPersonalvalfactor == 1)
                {
                    lcStmt = lcStmt + " TEMPTABEL2 AS ( select clientcode, marginincl, ((varmargin/2) + " +
                              " ( ((sum(varmargin) - varmargin)/2)) + (abs(sum(varmargin) - varmargin)/2)*(personalvalfactor/100)) varmargin,  personalvalfactor from TEMPTABEL1 group by clientcode, marginincl, varmargin, personalvalfactor ), ";
                }
                else
                {
                    lcStmt = lcStmt + " TEMPTABEL2 AS ( select clientcode, marginincl, ((varmargin/2) + " +
                      " ( ((sum(varmargin) - varmargin)/2)) + (abs(sum(varmargin) - varmargin)/2)*(personalvalfactor/100)) varmargin,  personalvalfactor from TEMPTABEL1 group by clientcode, marginincl, varmargin, personalvalfactor ), ";
                }

                #endregion scrip var margin criteria applier

                #region if by pass else part

                // If a client has collateral statement rows effective on or before the market
                // date, their total replaces MarginIncl. If there are none, SUM yields null and
                // nvl keeps the computed MarginIncl.
                lcStmt = lcStmt + " TBLMARGIN AS ( Select clientcode, 'Normal Market' Client_segment, " +
                                  " nvl((SELECT SUM(nvl(collateral,0)) FROM mrgemployee.collat_reduc_stmt r WHERE r.order_number = t.clientcode ";
                lcStmt = lcStmt + " AND r.EFF_DT <= '" + tdMarketdate.ToString("dd/MM/yyyy") + "' ";
                // Clients whose margin and variable margin are both zero are left out of the
                // Normal Market segment.
                lcStmt = lcStmt + " ), MarginIncl) MarginIncl, varmargin, personalvalfactor FROM TEMPTABEL2 t WHERE ( NOT ( MARGININCL = 0 AND VARMARGIN = 0 ) ) ";
                // Call auction rows come from MATERIALIZED_COL for the VaR date. They carry
                // NetObligValue as margin and zero variable margin and factor. Their segment name
                // is taken from auction_type2 with the quoted text rewritten.
                lcStmt = lcStmt + " Union all Select Party_code clientcode,  Trim(replace(auction_type2,'Non Normal/Specified','Call Auction')) Client_segment," +
                                  " NetObligValue MarginIncl, 0 varmargin ";
                lcStmt = lcStmt + " ,0  Personalvalfactor from MATERIALIZED_COL where sauda_date = to_date('" + tdVardate.ToString("dd/MM/yyyy") + "','dd/MM/yyyy') and tran_cat = 'SO' ";
                lcStmt = lcStmt + " and bdp_id <> 'FINA' ) ";

                // Segments are summed per client. The factor is taken as the maximum unless the
                // flag below also groups by it, in which case a client can appear once per
                // distinct factor.
                lcStmt = lcStmt + " Select M.Clientcode, M.Client_segment, sum(M.MarginIncl) MarginIncl, sum(M.varmargin) varmargin, max(M.Personalvalfactor) Personalvalfactor " +
                                  " from TBLMARGIN M, client_mst a where a.firm_no = " + loLdcommon.gcFirmnumber + " " + tcClientnamefilter + " ";
                // Only client master rows valid on the bill date can match, and the client name
                // fragment is appended unchanged.
                lcStmt = lcStmt + " and '" + tdTodaydate.ToString("dd/MM/yyyy") + "' between a.d_from and a.d_to ";
                lcStmt = lcStmt + lcClientFilterCond + " and a.branch_cd||a.party_cd = M.clientcode ";

                // When the flag is 0, clients marked las_client = 'Y' are excluded; a null flag
                // counts as 'N'.
                if (tnIncludelasclientstock == 0)
                {
                    lcStmt += " and nvl(a.las_client,'N') <> 'Y' ";
                }

                lcStmt += " group by M.Clientcode, M.Client_segment ";

                if (tnPersonalvalfactor == 1)
                {
                    lcStmt += " , M.Personalvalfactor ";
                }

                #endregion if by pass else part


                #region close off statement

                lcStmt = lcStmt + " order by M.Clientcode, M.Client_segment ";

                // The adapter opens its own connection from the stored source, user and password
                // with pooling off, rather than using gcConn. Fill adds rows to whatever the table
                // already holds.
                using (loLdcommon.moDataadapter = new OracleDataAdapter(lcStmt, "Data Source=" + loLdcommon.gcSqlsource + "; user id=" + loLdcommon.gcUserid + "; password=" + loLdcommon.gcPassword + "; Pooling = false;"))
                {
                    loLdcommon.moDataadapter.Fill(tblCuspabrvalue);
                }

                lcStmt = null;
                // The table name is set only after a successful fill, so callers can find the
                // table by that name.
                tblCuspabrvalue.TableName = "Cuspabrvalue";

                #endregion close off statement

            }
            catch (System.Threading.ThreadAbortException kTAbort)
            {
                // The abort is logged with the current message and partial statement. The runtime
                // raises ThreadAbortException again once this catch ends.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, kTAbort.StackTrace, loLdcommon.gcErrormessage, "", "", lcStmt);
            }
            catch (System.Data.OperationAbortedException kOAAbort)
            {
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, kOAAbort.StackTrace, loLdcommon.gcErrormessage, "", "", lcStmt);
            }
            catch (Exception ex)
            {
                string sqlStmt = string.Empty;
                // Looks for "User:" in the stack trace and keeps the text after it as the
                // statement shown in the message.
                if (Regex.IsMatch(ex.StackTrace, "User:")) //searches for a pattern   
                {
                    Match loMtch = Regex.Match(ex.StackTrace, "User:"); //direct the match pattern  

                    // A match at position 0 is ignored, so the text is kept only when "User:"
                    // follows other content.
                    if (loMtch.Index > 0)
                    { // Yes, : User: exist in the End of error string 

                        // The +6 skips the five characters of "User:" plus the one character that
                        // follows them.
                        sqlStmt = ex.StackTrace.Substring(ex.StackTrace.IndexOf("User:", 0) + 6);
                    }
                }

                // The composed message replaces any earlier one and is also written to the log
                // together with the full statement.
                loLdcommon.gcErrormessage = "Error in region - Excess Collateral, Normal Market, Call Auction, Market Types - Client wise, Margin & Personal Value Factor information  -- Function Call. " + Environment.NewLine + "Inner Exception Has : " + ex.Message + Environment.NewLine + "LocTypeInf : " + System.Reflection.MethodBase.GetCurrentMethod().Name + " Has some Error. " + Environment.NewLine + " sqlStmt: " + sqlStmt + "";
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", "", lcStmt);

                if (loLdcommon != null)
                {
                    // The shared connection is closed after an unexpected error, so a later call
                    // on the same Ldcommon object returns early at the connection check.
                    if (loLdcommon.gcConn?.State == ConnectionState.Open && loLdcommon != null) { loLdcommon.gcConn?.Close(); }
                }
            }

        }
        #endregion margn exclued client wise call auction breakup's

    }
}
