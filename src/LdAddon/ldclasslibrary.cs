/*
 * Reads one firm's settlement master rows for a single date through the Oracle connection and data
 * adapter held by a shared Ldcommon object. It reports the outcome in that object's error message
 * field instead of throwing.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace LdAddon
{
    public class ldclasslibrary
    {
        /// <summary>
        /// Settlement master rows of the firm for the date; gcErrormessage starts with OK when the read went through.
        /// </summary>
        public DataTable getSettlementmaster(int tnDatasessionid, int tnType, string tcSettlementcode, string tcIntroducerflag, int tnAll, DateTime tdDate, Ldcommon.ldclasslibrary loLdcommon)
        {
            string lcSql = null;
            try
            {
                DataTable loResult = new DataTable();
                lcSql = " select * from settlement_master where firm_number = '" + loLdcommon.gcFirmnumber + "' ";
                // The date is turned into day/month/year text and compared with settlement_date as
                // a quoted string.
                lcSql = lcSql + " and settlement_date = '" + tdDate.ToString("dd/MM/yyyy") + "' order by statement_settlement_code ";
                using (loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn))
                {
                    loLdcommon.moDataadapter.Fill(loResult);
                }
                loLdcommon.gcErrormessage = "OK";
                return loResult;
            }
            catch (Exception ex)
            {
                // On failure the caller gets null. The log gets the statement text built so far,
                // which is still null if the failure came before it was built.
                loLdcommon.gcErrormessage = "Error in reading the settlement master: " + ex.Message;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", "", lcSql);
                return null;
            }
        }
    }
}
