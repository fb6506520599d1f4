/*
 * Carries session state that other libraries read and write: the Oracle connection, a shared data
 * adapter, the last error message, and firm, branch, login and filter settings. Its helpers append
 * failure details to a text log, map a few message numbers to text and create folders.
 */
using System;
using System.IO;
using Oracle.ManagedDataAccess.Client;

namespace Ldcommon
{
    public class ldclasslibrary
    {
        public OracleConnection gcConn;
        public OracleDataAdapter moDataadapter;
        /// <summary>
        /// Starts empty. The settlement reader sets it to OK on success or to error text on
        /// failure, so callers check it after each call.
        /// </summary>
        public string gcErrormessage = string.Empty;
        public string gcFirmnumber;
        public string gcSqlsource;
        public string gcUserid;
        public string gcPassword;
        public string gcBranchid;
        public string gcBranchcode;
        public string gcFinancialyear;
        public string gcCmpdbf;
        public string gcCerDbf;
        public int gnSubho;
        public int gnIndividuallogin;
        public int gnFamilyfilter;
        public int gnSubFamilyfilter;
        public int gnDealerfilter;
        public int gnTeamleaderfilter;
        public int gnIntroducerfilter;
        public int gnRelationshipfilter;
        public int gnCurDealerfilter;
        public int gnSpecialnavigation;
        public string[] gaSubbranchho;
        public string[] gaSubbranchcode;

        /// <summary>
        /// Appends a timestamped block, with one labelled field per line and a blank line after, to
        /// ErrorLog.txt in the application base folder, creating the file if it does not exist.
        /// </summary>
        public void WriteToErrorLog(string tcMethod, string tcStacktrace, string tcMessage, string tcOther, string tcInfo, string tcStatement)
        {
            File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "ErrorLog.txt"),
                DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + Environment.NewLine +
                "Method: " + tcMethod + Environment.NewLine +
                "Stack trace: " + tcStacktrace + Environment.NewLine +
                "Message: " + tcMessage + Environment.NewLine +
                "Other: " + tcOther + Environment.NewLine +
                "Info: " + tcInfo + Environment.NewLine +
                "Statement: " + tcStatement + Environment.NewLine + Environment.NewLine);
        }

        /// <summary>
        /// Only numbers 1 and 205 have text; any other number gives an empty string.
        /// </summary>
        public string gfGetmessage(int tnMessage)
        {
            switch (tnMessage)
            {
                case 1:
                    return "Connection is not opened, Please check your Network / Server Connection.";
                case 205:
                    return "You need to enable x64 on IIS Application Pool";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gives true also when the folder already exists; any exception is swallowed and gives
        /// false.
        /// </summary>
        public bool Createdirectory(string tcPath)
        {
            try
            {
                Directory.CreateDirectory(tcPath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
