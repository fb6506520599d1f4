/*
 * Builds a CSV of margin positions for one business date and also returns those positions as a
 * table. It first checks that the shared Oracle connection on loLdcommon is open and that a 64-bit
 * OS is running a 64-bit process. It then confirms through loLdAddon.getSettlementmaster that
 * settlements exist for tdTodaydate, looks up the business date of the firm's settlement, and
 * loads that date's TEMP_MARGIN_POSITION rows. Each row is written to a user-and-timestamp named
 * file, whose path comes back through tcCsvfile. Failures return null with the reason in
 * loLdcommon.gcErrormessage, and the finally block disposes and nulls the shared adapter and
 * connection on every exit.
 */
using System;
using System.IO;
using System.Data;
using System.Reflection;
using Oracle.ManagedDataAccess.Client;
using Ldcommon;
using LdAddon;
using DatabaseLayer;
namespace marginstatement
{
    public partial class marginregulatorystatement : BLL.BllDisposable
    {
        /// <summary>
        /// Returns loPositions with every selected column, while the CSV carries only nine of them.
        /// On success the caller owns the returned table and tcCsvfile holds the file path.
        /// </summary>
        public DataTable Margincsvexport(int tnDatasessionid, string tcBackend, DateTime tdEnddate, DateTime tdTodaydate, DateTime tdBentopooldate, DateTime tdMarketdate, DateTime tdVardate, Ldcommon.ldclasslibrary loLdcommon, string tcFilepath, out string tcCsvfile, int tnScripvarmargin, LdAddon.ldclasslibrary loLdAddon, int tnIgnoreSebimtf)
        {
            string lcSqlstring = null;
            // An out parameter must be assigned before any return, so tcCsvfile stays null on each
            // failure path and is set only after the file is closed.
            tcCsvfile = null;
            StreamWriter loStreamwriter = null;
            DataTable loDatatable, loPositions;

            try
            {
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = ErrorMessage.EN_CON_CLOSE_err;
                    return null;
                }

                // Only a 32-bit process on a 64-bit OS is refused. On a 32-bit OS the method goes
                // on.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = @"Oracle client is 32 bit we cannot generate Regulator report click valuation report in Integra software to generate the report";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        { loLdcommon.gcConn.Close(); }
                        return null;
                    }
                }
                loPositions = new DataTable();
                // getSettlementmaster reports success by leaving gcErrormessage starting with
                // "OK". A message shorter than two characters makes Substring throw, and that
                // lands in the catch block.
                loDatatable = loLdAddon.getSettlementmaster(tnDatasessionid, 9, "", "", 0, tdTodaydate, loLdcommon);
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK")
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    { loLdcommon.gcConn.Close(); }
                    // Each early return disposes the tables built so far and closes the connection
                    // before leaving. The finally block then disposes the connection as well.
                    if (loDatatable != null)
                    { loDatatable.Dispose(); loDatatable = null; }
                    if (loPositions != null)
                    { loPositions.Dispose(); loPositions = null; }

                    return null;
                }

                if (loDatatable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No SETTLEMENTS number available for the selected" + "DATE " + " " + tdTodaydate.ToString("dd-MMM-yyyy");
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    { loLdcommon.gcConn.Close(); }
                    if (loDatatable != null)
                    { loDatatable.Dispose(); loDatatable = null; }
                    if (loPositions != null)
                    { loPositions.Dispose(); loPositions = null; }

                    return null;
                }

                DataTable loDateTable;
                DateTime ldBusinessdate;
                loDateTable = new DataTable();

                lcSqlstring = string.Empty;
                // The subquery takes the SETTLEMENT_NO of the firm's market with Market_Type 'NR'
                // on tdTodaydate. If it yields more than one row, Oracle raises a single-row
                // subquery error, which is caught below.
                lcSqlstring = @" SELECT TRUNC(BUSINESS_DATE) AS BUSINESS_DATE    ";
                lcSqlstring += @" FROM CUSTOM.TRD_SETTLOR                         ";
                lcSqlstring = lcSqlstring + @" WHERE SETTLEMENT_NO =(Select SETTLEMENT_NO from CUSTOM.TRD_SETTLOR where market_id=" + loLdcommon.gcFirmnumber + " ";
                lcSqlstring = lcSqlstring + @" And Market_Type ='NR' AND trunc(BUSINESS_DATE)=TO_DATE('" + tdTodaydate.ToString("dd-MMM-yyyy") + @"','DD-MON-YYYY'))";

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDateTable);

                if (loDateTable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No SETTLEMENTS number available for the selected" + "DATE " + " " + tdTodaydate.ToString("dd-MMM-yyyy");
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    { loLdcommon.gcConn.Close(); }
                    if (loDatatable != null)
                    { loDatatable.Dispose(); loDatatable = null; }
                    if (loPositions != null)
                    { loPositions.Dispose(); loPositions = null; }
                    if (loDateTable != null)
                    { loDateTable.Dispose(); loDateTable = null; }

                    return null;
                }

                // Only the first returned row's date is used, truncated to the day by TRUNC in the
                // query.
                ldBusinessdate = Convert.ToDateTime(loDateTable.Rows[0]["BUSINESS_DATE"]);
                if (loDateTable != null)
                { loDateTable.Dispose(); loDateTable = null; }

                // The position query keys on the looked-up business date, not on tdTodaydate, and
                // keeps only rows with APP='US'.
                lcSqlstring = string.Empty;
                lcSqlstring += @" SELECT    ";
                lcSqlstring += @" COMPANY_CODE,    ";
                lcSqlstring += @" COMPANY_NAME,    ";
                lcSqlstring += @" PARTY_CODE,    ";
                lcSqlstring += @" PRODUCT,    ";
                lcSqlstring += @" SYMBOL,    ";
                lcSqlstring += @" SERIES,    ";
                lcSqlstring += @" EXPIRYDATE,    ";
                lcSqlstring += @" STRIKEPRICE,    ";
                lcSqlstring += @" OPTIONTYPE,    ";
                lcSqlstring += @" MTMMARGIN,    ";
                lcSqlstring += @" TRM_EXPUSR_BUY_QTY,    ";
                lcSqlstring += @" AVG_USR_BUY_RATE,    ";
                lcSqlstring += @" USR_BUY_VAL,    ";
                lcSqlstring += @" TRM_EXPUSR_SELL_QTY,    ";
                lcSqlstring += @" AVG_USR_SELL_RATE,    ";
                lcSqlstring += @" USR_SELL_VAL,    ";
                lcSqlstring += @" TRM_EXPUSR_ND_QTY,    ";
                lcSqlstring += @" TRM_EXPUSR_ND_AMT,    ";
                lcSqlstring += @" PRO_EXPUSR_BUY_QTY,    ";
                lcSqlstring += @" AVGPRO_USR_BUY_RATE,    ";
                lcSqlstring += @" PRO_USR_BUY_VAL,    ";
                lcSqlstring += @" PRO_EXPUSR_SELL_QTY,    ";
                lcSqlstring += @" AVGPRO_USR_SELL_RATE,    ";
                lcSqlstring += @" PRO_USR_SELL_VAL,    ";
                lcSqlstring += @" PRO_EXPUSR_ND_QTY,    ";
                lcSqlstring += @" PRO_EXPUSR_ND_AMT,    ";
                lcSqlstring += @" DISP_OPB_QTY,    ";
                lcSqlstring += @" DSIP_OPB_RATE,    ";
                lcSqlstring += @" DISP_OPB_AMT,    ";
                lcSqlstring += @" DISP_CASH_QTY,    ";
                lcSqlstring += @" DISP_CASH_RATE,    ";
                lcSqlstring += @" DISP_CASH_AMT,    ";
                lcSqlstring += @" DISP_CLB_QTY,    ";
                lcSqlstring += @" DISP_OCLB_QTY,    ";
                lcSqlstring += @" DISP_OCLB_RATE,    ";
                lcSqlstring += @" DISP_OCLB_PORT,    ";
                lcSqlstring += @" DISP_OCLB_AMT,    ";
                lcSqlstring += @" ELEXP_FUT_AMT,    ";
                lcSqlstring += @" PNL_ON_MTM    ";
                lcSqlstring += @" from TEMP_MARGIN_POSITION    ";
                lcSqlstring += @" where market_id=" + loLdcommon.gcFirmnumber + " ";
                lcSqlstring += @" AND BUSINESS_DATE=TO_DATE('" + ldBusinessdate.ToString("dd-MMM-yyyy") + @"','dd-Mon-yy') ";
                lcSqlstring += @" AND APP='US'   ";
                // The adapter from the date lookup is disposed before the field is reassigned, so
                // no earlier adapter is left undisposed.
                loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loPositions);


                string lcCsvfolder;
                lcCsvfolder = string.Empty;
                // A blank or all-whitespace path falls back to the user's temp folder.
                if (tcFilepath.Trim() == "")
                {
                    lcCsvfolder = Path.GetTempPath();
                }
                else
                {
                    lcCsvfolder = tcFilepath.Trim();
                }
                if (Directory.Exists(lcCsvfolder) == false)
                {
                    // If the folder cannot be created the method returns null with no file
                    // written. The finally block still disposes the connection.
                    if (loLdcommon.Createdirectory(lcCsvfolder) == false)
                    {
                        return null;
                    }
                }
                string lcCsvfile;
                // The timestamp has second precision, so two exports by the same user within one
                // second get the same name. StreamWriter(path) then overwrites the earlier file.
                lcCsvfile = lcCsvfolder + @"\" + loLdcommon.gcUserid.Trim() + "_" + System.DateTime.Now.ToString("ddMMyyyyHHmmss") + ".csv";
                loStreamwriter = new System.IO.StreamWriter(lcCsvfile);

                for (int Counter = 0; Counter <= loPositions.Rows.Count - 1; Counter++)
                {
                    // a name with a comma or a quote goes in quotes, its quotes doubled, so that it stays one field
                    string lcCompanyname = Convert.ToString(loPositions.Rows[Counter]["COMPANY_NAME"]);
                    // Carriage returns and line feeds also force quoting. For example, A "B", C is
                    // written as "A ""B"", C".
                    if (lcCompanyname.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0)
                    {
                        lcCompanyname = "\"" + lcCompanyname.Replace("\"", "\"\"") + "\"";
                    }
                    loStreamwriter.WriteLine(Convert.ToString(loPositions.Rows[Counter]["COMPANY_CODE"]) + "," + lcCompanyname + "," + Convert.ToDateTime(loPositions.Rows[Counter]["EXPIRYDATE"]).ToString("dd-MMM-yyyy") + "," + Convert.ToString(Convert.ToDouble(loPositions.Rows[Counter]["MTMMARGIN"])) + "," + Convert.ToString(Convert.ToDouble(loPositions.Rows[Counter]["TRM_EXPUSR_BUY_QTY"])) + "," + Convert.ToString(Convert.ToDouble(loPositions.Rows[Counter]["AVG_USR_BUY_RATE"])) + "," + Convert.ToString(Convert.ToDouble(loPositions.Rows[Counter]["USR_BUY_VAL"])) + "," + Convert.ToString(Convert.ToDouble(loPositions.Rows[Counter]["TRM_EXPUSR_SELL_QTY"])) + "," + Convert.ToString(Convert.ToDouble(loPositions.Rows[Counter]["AVG_USR_SELL_RATE"])) + ",");
                }
                // The writer is closed and set to null here so that the catch block does not close
                // it a second time.
                if (loStreamwriter != null)
                {
                    loStreamwriter.Close();
                }
                if (loStreamwriter != null)
                { loStreamwriter.Dispose(); loStreamwriter = null; }
                tcCsvfile = lcCsvfile;


                // loPositions is not disposed because it is the return value. Only the settlement
                // table is released.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                if (loDatatable != null)
                { loDatatable.Dispose(); loDatatable = null; }


                lcSqlstring = null;
                return loPositions;
            }
            catch (Exception ex)
            {
                string lcErrorstring;
                lcErrorstring = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, "ldclasslibrary.cs:line "))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "ldclasslibrary.cs:line ").Index > 0)
                    {
                        lcErrorstring = ex.StackTrace.Substring(ex.StackTrace.IndexOf("ldclasslibrary.cs:line ", 0) + 23);
                    }
                }
                loLdcommon.gcErrormessage = "Problem in Margin Regulatory Statement! " + ex.Message + System.Environment.NewLine + " in function " + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + lcErrorstring;
                // The log gets the method name, the stack trace, the composed message and the last
                // SQL text built, which shows which query step failed.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", "Zalsalia", lcSqlstring);
                if (loLdcommon != null)
                {
                    if (loLdcommon.gcConn?.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                }
                // A writer still open here means the exception came during writing. The partial
                // file stays on disk, and tcCsvfile remains null.
                if (loStreamwriter != null)
                {
                    loStreamwriter.Close();
                }
                if (loStreamwriter != null)
                { loStreamwriter.Dispose(); loStreamwriter = null; }

                return null;
            }
            finally
            {
                // These lines run after every return, including the early ones and the successful
                // one. Because they dispose and null gcConn and moDataadapter on the shared
                // loLdcommon object, the caller must supply a new connection before loLdcommon is
                // used for database work again.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;

            }
        }
    }
}
