/*
 * Lists the margin statements that are waiting for digital delivery and marks whether each
 * statement's file already exists. The method first checks the connection and process bitness. It
 * then reads settlement-master hierarchy rows for the transaction date and the previous date and
 * turns them into OR-groups of SQL conditions. It adds branch limits taken from the session's
 * login and a client filter chosen by mode: bounced, failures or normal. It can also add a segment
 * restriction, and it queries Marginreport_HuMo_RS. Each result row is copied into an empty table
 * shaped like finmasterattempts. Failures return null with the reason in gcErrormessage, and the
 * finally block always disposes the connection.
 */
using System;
using Ldcommon;
using System.IO;
using System.Data;

namespace marginstatement
{
    public partial class marginregulatorystatement : BLL.BllDisposable
    {


        /// <summary>
        /// Returns one finmasterattempts-shaped row per matching statement line. It returns null if
        /// the connection is closed, if a 32-bit process runs on a 64-bit OS, if either settlement
        /// lookup fails or yields no usable rows, if nothing matches, or if an exception is caught;
        /// each of these sets gcErrormessage. tnSegment 0 means no segment limit. tnEconfirmflag
        /// values other than 1 or 2 add no phone order condition. The finally block disposes and
        /// nulls gcConn, so every call needs a freshly assigned connection.
        /// </summary>
        public DataTable Marginclientdigitallist(DateTime tdTransactiondate, DateTime tdTranlessdate, ldclasslibrary loLdcommon, int tnAngleselection,
            int tnDatasessionid, string tcClientfilter, string tcClientnamefilter, int tnEconfirmflag,string tcDigitalprovider, string tcFilepath, 
            int tnPrintonlybounced, int tnPrintonlyFailures, int tnIgnoreInstitution, LdAddon.ldclasslibrary loLdAddon, DateTime tdVardate, int tnSegment,
            int tnExcludecommodityclients, int tnIgnoreSebimtf)
        {
          
            // loScript is declared outside the try so that the catch block can log whatever SQL
            // was built before the failure. It starts as null, which is harmless: appending to a
            // null string with += in C# behaves like appending to an empty one.
            string loScript=null,lcHonames ="", lcclientnames ="",lcTranlesshonames="",lchofilter="", lcIgnoreInstitution="",lcIgnorebitclients="",
               lcBouncedfilter="",lcSqlhoname="",lcSqlfamilyname="",lcSqlfamilyaddress="",lcSqlbranch="",
               lcIgnorebitclientscommon="";
            try
            {
                // Stops before any database call. The finally block still disposes gcConn on this
                // return.
                if(loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "CONNECTION NOT OPENED";
                    return null;
                }

                // A 32-bit process on a 64-bit OS is refused. The connection is closed here, and
                // the finally block then disposes it.
                if(Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "Use the 64 Bit version of Ldman in 64 Bit operating system..Current session is not a 64 bit session..";
                        if(loLdcommon.gcConn.State == ConnectionState.Open) 
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                DataTable loDt = new DataTable();
                // Reads the configuration rows for tdTransactiondate. Success is reported through
                // gcErrormessage starting with "OK", not through the return value, so the check
                // below must come before the table is used.
                DataTable loExchangebordsettings = loLdAddon.getSettlementmaster(tnDatasessionid,9, "", "", 0, tdTransactiondate, loLdcommon);

                // Any status that does not begin with "OK" aborts the call. The message set by the
                // lookup is left in place for the caller.
                if(loLdcommon.gcErrormessage.Substring(0,2) != "OK")
                {
                    if(loLdcommon.gcConn.State == ConnectionState.Open) 
                    {
                        loLdcommon.gcConn.Close();
                    }
                    // The two tables are local and the finally block does not touch them, so every
                    // early return clears and disposes them itself.
                    loExchangebordsettings?.Rows?.Clear();
                    loExchangebordsettings?.Dispose();
                    loDt?.Rows?.Clear();
                    loDt?.Dispose();
                    return null;
                }
                // An OK status with zero rows still counts as missing configuration. The error
                // message names the date that was checked.
                if(loExchangebordsettings.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Exchange or Transaction Register Configuration Not Done..Cannot Proceed.. " + tdTransactiondate.ToString("dd_MMM_yyyy");
                    if(loLdcommon.gcConn.State == ConnectionState.Open) 
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loExchangebordsettings?.Rows?.Clear();
                    loExchangebordsettings?.Dispose();
                    loDt?.Rows?.Clear();
                    loDt?.Dispose();
                    return null;
                }

                // Builds two OR-groups from the rows. lcclientnames collects rows whose loginname
                // is "ALL CLIENTS", and lcHonames collects every other row not skipped below. The
                // first term of a group opens it with " and (" and later terms are joined with "
                // or "; the closing parenthesis is added after the loop. Example: rows (A, x, 1)
                // and (B, y, 2) give " and ( (subho = 'A' and loginname = 'x' and hierarchylevel =
                // 1) or (subho = 'B' and loginname = 'y' and hierarchylevel = 2)".
                bool lbhoname = false, lbclient = false;
                lcHonames = string.Empty;
                lcclientnames = string.Empty;
                lcTranlesshonames = string.Empty;
                lcIgnoreInstitution = string.Empty;
                for(int i = 0;i <= loExchangebordsettings.Rows.Count - 1;i++)
                {
                    // Rows whose loginname is one of these seven group names add nothing to either
                    // group.
                    if(Convert.ToString(loExchangebordsettings.Rows[i]["loginname"]) != "ALL FAMILY" && Convert.ToString(loExchangebordsettings.Rows[i]["loginname"]) != "ALL SUBFAMILY" 
                        && Convert.ToString(loExchangebordsettings.Rows[i]["loginname"]) != "ALL DEALERS" && Convert.ToString(loExchangebordsettings.Rows[i]["loginname"]) != "ALL TRAIDERS" 
                        && Convert.ToString(loExchangebordsettings.Rows[i]["loginname"]) != "ALL PARTNER" && Convert.ToString(loExchangebordsettings.Rows[i]["loginname"]) != "ALL ZONALHO"
                        && Convert.ToString(loExchangebordsettings.Rows[i]["loginname"]) != "ALL BRANCHHO") 
                    {
                        if(Convert.ToString(loExchangebordsettings.Rows[i]["loginname"]) == "ALL CLIENTS")
                        {
                            if(lbclient)
                            {
                                lcclientnames = lcclientnames + " or ";
                            }
                            else
                            {
                               lcclientnames = lcclientnames + " and (";                           
                            }
                            lcclientnames = lcclientnames + " (subho = '" + Convert.ToString(loExchangebordsettings.Rows[i]["subho"]) + "'";
                            lcclientnames = lcclientnames + " and loginname = '" + Convert.ToString(loExchangebordsettings.Rows[i]["loginname"]) + "'";
                            lcclientnames = lcclientnames + " and hierarchylevel = " + Convert.ToString(Convert.ToDouble(loExchangebordsettings.Rows[i]["hierarchylevel"])) + ")";
                            lbclient = true;
                        }
                        else
                        {
                            if(lbhoname)
                            {
                                lcHonames = lcHonames + " or ";
                            }
                            else
                            {
                               lcHonames = lcHonames + " and (";                           
                            }
                            lcHonames = lcHonames + " (subho = '" + Convert.ToString(loExchangebordsettings.Rows[i]["subho"]) + "'";
                            lcHonames = lcHonames + " and loginname = '" + Convert.ToString(loExchangebordsettings.Rows[i]["loginname"]) + "'";
                            lcHonames = lcHonames + " and hierarchylevel = " + Convert.ToString(Convert.ToDouble(loExchangebordsettings.Rows[i]["hierarchylevel"])) + ")";
                            lbhoname = true;
                        }
                    }
                }

                // Only when both groups are empty is the configuration treated as missing for the
                // current day. Having one group is enough to continue.
                if (lcHonames == string.Empty)
                {
                    if (lcclientnames == string.Empty)
                    {
                        loLdcommon.gcErrormessage = "Exchange or Transaction Register Configuration Not Done for Current Buisiness day " + tdTransactiondate.ToString("dd_MMM_yyyy");
                        if(loLdcommon.gcConn.State == ConnectionState.Open) 
                        {
                            loLdcommon.gcConn.Close();
                        }
                        loExchangebordsettings?.Rows?.Clear();
                        loExchangebordsettings?.Dispose();
                        loDt?.Rows?.Clear();
                        loDt?.Dispose();
                        return null;
                    }
                }
                // An empty group becomes " and 1 = 2 ", a condition that never holds. The exists
                // branch that uses it then matches no hierarchy rows instead of all of them. Its
                // flag stays false, so no closing parenthesis is added for it.
                if (lcHonames == string.Empty)
                {
                    lcHonames = lcHonames + " and 1 = 2 ";
                }
                if (lcclientnames == string.Empty)
                {
                    lcclientnames = lcclientnames + " and 1 = 2 ";
                }
                // This closing parenthesis balances the " and (" written by the group's first
                // term.
                if (lbclient)
                {
                    lcclientnames = lcclientnames + ")";
                }
                if (lbhoname)
                {
                    lcHonames = lcHonames + ")";
                }

                // The same variable is reused for the previous-date lookup, so its rows are
                // cleared before the reference is replaced.
                loExchangebordsettings.Clear();                
                // Runs the identical settlement lookup for tdTranlessdate. Its success and
                // empty-result checks mirror the ones above, with a message that names the
                // previous business day.
                loExchangebordsettings = loLdAddon.getSettlementmaster(tnDatasessionid,9, "", "", 0, tdTranlessdate, loLdcommon);
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK")
                {
                    if(loLdcommon.gcConn.State == ConnectionState.Open) 
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loExchangebordsettings?.Rows?.Clear();
                    loExchangebordsettings?.Dispose();
                    loDt?.Rows?.Clear();
                    loDt?.Dispose();
                    return null;
                }
                if (loExchangebordsettings.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Exchange or Transaction Register Configuration Not Done for Previous Business day " + tdTranlessdate.ToString("dd_MMM_yyyy");
                    if(loLdcommon.gcConn.State == ConnectionState.Open) 
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loExchangebordsettings?.Rows?.Clear();
                    loExchangebordsettings?.Dispose();
                    loDt?.Rows?.Clear();
                    loDt?.Dispose();
                    return null;
                }

                // The flags are reset so that the previous-day group opens with its own " and ("
                // instead of continuing with " or ".
                lbclient = false;
                lbhoname = false;
                for (int i = 0; i <= loExchangebordsettings.Rows.Count - 1; i++)
                {
                    // Same exclusions as before plus "ALL CLIENTS", so only specific hierarchy
                    // rows count here. This group is later placed directly after lcHonames,
                    // forming a second AND-group: a hierarchy row must satisfy both the
                    // current-day and previous-day conditions.
                    if (Convert.ToString(loExchangebordsettings.Rows[i]["loginname"]) != "ALL FAMILY" && Convert.ToString(loExchangebordsettings.Rows[i]["loginname"]) != "ALL SUBFAMILY" 
                        && Convert.ToString(loExchangebordsettings.Rows[i]["loginname"]) != "ALL DEALERS" && Convert.ToString(loExchangebordsettings.Rows[i]["loginname"]) != "ALL TRAIDERS" 
                        && Convert.ToString(loExchangebordsettings.Rows[i]["loginname"]) != "ALL PARTNER" && Convert.ToString(loExchangebordsettings.Rows[i]["loginname"]) != "ALL ZONALHO"
                        && Convert.ToString(loExchangebordsettings.Rows[i]["loginname"]) != "ALL BRANCHHO" && Convert.ToString(loExchangebordsettings.Rows[i]["loginname"]) != "ALL CLIENTS")
                    {
                        if (lbhoname)
                        {
                            lcTranlesshonames = lcTranlesshonames + " or ";
                        }
                        else
                        {
                            lcTranlesshonames = lcTranlesshonames + " and (";
                        }
                        lcTranlesshonames = lcTranlesshonames + " (subho = '" + Convert.ToString(loExchangebordsettings.Rows[i]["subho"]) + "'";
                        lcTranlesshonames = lcTranlesshonames + " and loginname = '" + Convert.ToString(loExchangebordsettings.Rows[i]["loginname"]) + "'";
                        lcTranlesshonames = lcTranlesshonames + " and hierarchylevel = " + Convert.ToString(Convert.ToDouble(loExchangebordsettings.Rows[i]["hierarchylevel"])) + ")";
                        lbhoname = true;
                    }
                }
                // The parenthesis is closed only if a group was opened. When no row qualified, the
                // string stays empty and adds no condition at all, unlike the " and 1 = 2 " used
                // for the current-day groups.
                if(!string.IsNullOrWhiteSpace(lcTranlesshonames))
                {
                    lcTranlesshonames = lcTranlesshonames + ")";
                }

                // Each of these branch fragments stays empty unless the login branch below fills
                // it. An empty fragment adds nothing to the SQL it is appended to.
                lchofilter = "";
                lcSqlfamilyaddress = "";
                lcSqlbranch = "";
                lcSqlhoname = "";
                lcSqlfamilyname = "";
                // Branch limits apply only when gcBranchid starts with "H" and is not exactly
                // "HEAD". Every other login leaves all the fragments empty, so the query is not
                // limited by branch.
                if(loLdcommon.gcBranchid.Substring(0,1) == "H")
                {
                    if(loLdcommon.gcBranchid != "HEAD")
                    {
                        // gnSubho 1 restricts the query to the login's list of sub-branch HOs. Any
                        // other value restricts it to the single gcBranchcode.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int i = 1;
                            // Lists of up to 75 entries, or any individual login, are written
                            // inline as IN lists. Longer lists are matched through a subquery on
                            // the BranchHo table for this firm and user.
                            if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                            {
                                // Each IN list opens with a fixed first element so that every
                                // entry can be appended the same way, with a leading comma.
                                // Example: {"B1", "B2", ""} produces " and BranchHo in ('', 'B1' ,
                                // 'B2')".
                                lcSqlhoname = " and BranchHo in (''";
                                lcSqlfamilyname = " and FamilyHo in (''";
                                lcSqlfamilyaddress = " and Fh in (''";
                                i = 0;
                                for (; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                                {
                                    lcSqlhoname = lcSqlhoname + ", '" + loLdcommon.gaSubbranchho[i] + "'";
                                    lcSqlfamilyname = lcSqlfamilyname + ", '" + loLdcommon.gaSubbranchho[i] + "'";
                                    lcSqlfamilyaddress = lcSqlfamilyaddress + ", '" + loLdcommon.gaSubbranchho[i] + "'";
                                    // Looking one entry ahead ends the loop at the first blank
                                    // element, so the array is read as a list that stops at a
                                    // blank. Entries after that blank are ignored.
                                    if ((i + 1) <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[i + 1].Trim() != "")
                                        {
                                            lcSqlhoname = lcSqlhoname + " ";
                                            lcSqlfamilyname = lcSqlfamilyname + " ";
                                            lcSqlfamilyaddress = lcSqlfamilyaddress + " ";
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                                lcSqlhoname = lcSqlhoname + ")";
                                lcSqlfamilyname = lcSqlfamilyname + ")";
                                lcSqlfamilyaddress = lcSqlfamilyaddress + ")";
                                // When any of the seven role flags is 1, lcSqlbranch becomes an
                                // OR-list over gaSubbranchcode. Its column is picked by the first
                                // flag set, in this order: family, subfamily, dealer, current
                                // dealer, team leader, introducer. The relationship manager column
                                // is used when none of those six is set.
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 ||
                                    loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                                {
                                    i = 0;
                                    // The group opens with a fixed branchcode term so that each
                                    // code can be appended uniformly as " or column = 'code'".
                                    // Example with the family filter and codes {"F1", "F2"}: " and
                                    // (branchcode in ('') or famcode = 'F1'  or famcode = 'F2') ".
                                    lcSqlbranch = lcSqlbranch + " and (branchcode in ('')";
                                    for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {

                                            lcSqlbranch = lcSqlbranch + " or famcode = '" + loLdcommon.gaSubbranchcode[i] + "'";
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcSqlbranch = lcSqlbranch + " or subfamcode = '" + loLdcommon.gaSubbranchcode[i] + "'";
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcSqlbranch = lcSqlbranch + " or dealercode = '" + loLdcommon.gaSubbranchcode[i] + "'";
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcSqlbranch = lcSqlbranch + " or curdealercode = '" + loLdcommon.gaSubbranchcode[i] + "'";
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcSqlbranch = lcSqlbranch + " or teamleadercode = '" + loLdcommon.gaSubbranchcode[i] + "'";
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcSqlbranch = lcSqlbranch + " or introducercode = '" + loLdcommon.gaSubbranchcode[i] + "'";
                                        }
                                        else
                                        {
                                            lcSqlbranch = lcSqlbranch + " or relationshipmgrcode = '" + loLdcommon.gaSubbranchcode[i] + "'";

                                        }
                                        // Same lookahead rule as the HO list: a blank next code
                                        // ends the loop, and the last real code never gets the
                                        // trailing space.
                                        if ((i + 1) <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[i + 1].Trim() != "")
                                            {
                                                lcSqlbranch = lcSqlbranch + " ";

                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    lcSqlbranch = lcSqlbranch + ") ";

                                }
                            }
                            else
                            {
                                // For long lists, the first 60 characters of each column are
                                // compared with the first 60 characters of the BranchHo rows for
                                // this firm and user. lcSqlbranch is not set on this path.
                                lcSqlhoname = " and substr( BranchHo,1,60) in ( \r\n\r\n";

                                lcSqlhoname = lcSqlhoname + " select substr( BranchHo,1,60) from BranchHo where firmnumber = '" + loLdcommon.gcFirmnumber + "' and login = '" + loLdcommon.gcUserid + "' ";
                                lcSqlhoname = lcSqlhoname +
                                    " )";

                                lcSqlfamilyname = " and substr( FamilyHo,1,60) in ( \r\n\r\n";

                                lcSqlfamilyname = lcSqlfamilyname + " select substr( FamilyHo,1,60) from BranchHo where firmnumber = '" + loLdcommon.gcFirmnumber + "' and login = '" + loLdcommon.gcUserid + "' ";
                                lcSqlfamilyname = lcSqlfamilyname +
                                    " )";

                                lcSqlfamilyaddress = " and substr( fh,1,60) in ( \r\n\r\n";

                                lcSqlfamilyaddress = lcSqlfamilyaddress + " select substr( fh,1,60) from BranchHo where firmnumber = '" + loLdcommon.gcFirmnumber + "' and login = '" + loLdcommon.gcUserid + "' ";
                                lcSqlfamilyaddress = lcSqlfamilyaddress +
                                    " )";
                            }

                        }
                        else
                        {
                            // A login without sub-HOs is limited to its own branch code in all
                            // three columns.
                            lcSqlhoname = " and BranchHo = '" + loLdcommon.gcBranchcode + "'";
                            lcSqlfamilyname = " and FamilyHo = '" + loLdcommon.gcBranchcode + "'";
                            lcSqlfamilyaddress = " and fh = '" + loLdcommon.gcBranchcode + "'";
                        }

                    }
                }

                // laClients stays an empty array when no client filter is given, so Bindvalues
                // then receives an empty array.
                lcBouncedfilter = "";
                lcIgnorebitclientscommon = "";
                lcIgnorebitclients = "";
                string[] laClients = new string[0];
                // The three modes are checked in order, bounced first, then failures, then normal.
                // Bounced and failures modes replace the hierarchy filter entirely: the hierarchy
                // groups, lcSqlhoname and lcSqlfamilyname are not used in them. lcSqlfamilyaddress
                // and lcSqlbranch are still added later by the main query.
                if(tnPrintonlybounced == 1)
                {
                    if(!string.IsNullOrEmpty(tcClientfilter))
                    {
                        // A fixed marker is stripped from the client filter and the result is
                        // quoted. Bindlist then splits it on commas, returns the text placed
                        // inside the IN list, and fills laClients for Bindvalues to use on the
                        // adapter.
                        lcBouncedfilter = " and firmgmailid in( " + Bindlist("'" + tcClientfilter.Replace(":::@@strbp","") + "'", ",", out laClients) + ") ";
                    }
                    lchofilter += " and uploadsource = 'FRAME'";
                    lchofilter += " and firmgmailid is not null ";                        
                    lchofilter += " and firmgmailid <> 'DUMMY@GMAIL.COM' ";                        
                    lchofilter += " and firmnumber = '" +loLdcommon.gcFirmnumber + "'";
                    // Bounced mode keeps FRAME-uploaded rows with a usable firm mail id. The slip
                    // must appear in clienthead (joined to clientcontacts) for tdTransactiondate
                    // with advice printed and not marked online, and there must be an open
                    // hierarchy row whose ln matches the slip's loginname. The client filter
                    // appears twice inside this subquery.
                    lchofilter += " and slipno in ( select a.slipno from clienthead a left outer join clientcontacts c on a.firmnumber= c.firmnumber and a.slipno = c.refslipno ";
                    lchofilter = lchofilter + " where a.profunadviceonline = 'N' " + lcBouncedfilter;
                    lchofilter = lchofilter + " and a.transactiondate = to_date('" + tdTransactiondate.ToString("dd_MMM_yyyy") + "','dd_MM_yyyy') ";
                    lchofilter += " and a.adviceprint = 'Y'";
                    lchofilter += " and exists ";
                    lchofilter += " ( select subho ";
                    lchofilter += " from  bitstest_hierarchy_pb ";
                    lchofilter += " where dealclosuredate is null and uploadsource = 'FRAME'";
                    lchofilter = lchofilter + " and firmnumber = '" + loLdcommon.gcFirmnumber + "'";
                    lchofilter = lchofilter + " and a.loginname = ln ) " + lcBouncedfilter + "";
                    lchofilter = lchofilter + " and a.transactiondate = to_date('" + tdTransactiondate.ToString("dd_MMM_yyyy") + "','dd_MM_yyyy') ";
                    lchofilter += " and a.adviceprint = 'Y'";
                    lchofilter += " ) ";
                }
                else if(tnPrintonlyFailures == 1)
                {
                    // Failures mode uses the same outer conditions as bounced mode. The slip only
                    // needs a matching clienthead row for the date, with no clientcontacts join
                    // and no hierarchy check.
                    if(!string.IsNullOrEmpty(tcClientfilter))
                    {
                        lcBouncedfilter = " and firmgmailid in( " + Bindlist("'" + tcClientfilter.Replace(":::@@strbp","") + "'", ",", out laClients) + ") ";
                    }
                    lchofilter += " and uploadsource = 'FRAME'";
                    lchofilter += " and firmgmailid is not null ";                        
                    lchofilter += " and firmgmailid <> 'DUMMY@GMAIL.COM' ";                        
                    lchofilter += " and firmnumber = '" +loLdcommon.gcFirmnumber + "'";
                    lchofilter = lchofilter + " and slipno in ( select a.slipno from clienthead a where a.profunadviceonline = 'N' " + lcBouncedfilter;
                    lchofilter = lchofilter + " and a.transactiondate = to_date('" + tdTransactiondate.ToString("dd_MMM_yyyy") + "','dd_MM_yyyy') ";
                    lchofilter += " and a.adviceprint = 'Y' ) ";
                }
                else
                {
                    // Normal mode. The client list is wrapped in different marker text and bound
                    // once, and that bind list is used in two ways. The IN version limits the
                    // specific-hierarchy branch to the listed clients. The NOT IN versions exclude
                    // them from the ALL CLIENTS and contacts branches, so listed clients can
                    // qualify only through the first branch.
                    if (!string.IsNullOrEmpty(tcClientfilter))
                    {
                        string lcClientbinds = Bindlist("'strbp::@@" + tcClientfilter.Replace(":::@@strbp::@@strbp", "") + ":::@@strbp'", ",", out laClients);
                        lcBouncedfilter = " and firmgmailid in( " + lcClientbinds + ") ";
                        lcIgnorebitclientscommon = " and firmgmailid not in( " + lcClientbinds + ") ";
                        lcIgnorebitclients = " and firmgmailid not in( " + lcClientbinds + ") ";
                    }
                    // With no name filter, lchofilter is three exists tests ORed against the outer
                    // row s. The first needs an open hierarchy row matching the current and
                    // previous-day specific groups and the family HO limit. The second needs an
                    // open row matching the ALL CLIENTS group and the branch HO limit, with an
                    // optional exchange check. The third needs an open clientcontacts row for the
                    // slip, book and date, with the family address limit.
                    if (string.IsNullOrEmpty(tcClientnamefilter))
                    {
                        lchofilter = " and ( exists ( select 1 from bitstest_hierarchy_pb h ";
                        lchofilter = lchofilter + " where h.firmnumber = '" + loLdcommon.gcFirmnumber + "'";
                        lchofilter = lchofilter + " " + lcHonames + "" + lcTranlesshonames + " and h.subho = s.branchsubho " + lcBouncedfilter + lcSqlfamilyname;
                        lchofilter += " and h.dealclosuredate is null ";
                        // tnExcludecommodityclients 2 drops MTF-book rows and loginnames
                        // containing "~NONSEBIMTF" in the first and third branches. In the second
                        // branch it also requires a clientexchange row whose exchange is not MCX.
                        // Value 1 requires only a clientexchange row with a non-null exchange. Any
                        // other value adds no exchange condition.
                        if (tnExcludecommodityclients == 2)
                        {
                            lchofilter += " and s.dealersubbookid <> 'MTF' and s.loginname not like '%~NONSEBIMTF%'";
                        }
                        lchofilter += " ) ";
                        lchofilter += " or exists ( select 1 from bitstest_hierarchy_pb h where h.dealclosuredate is null ";
                        if (tnExcludecommodityclients == 1 || tnExcludecommodityclients == 2)
                        {
                            lchofilter += " and exists ( select 1 from clientexchange b ";
                            lchofilter += " where b.firmnumber = h.firmnumber ";
                            lchofilter += " and b.clientcode = h.subho ";
                            if (tnExcludecommodityclients == 1)
                            {
                                lchofilter += " and b.exchange is not null ) ";
                            }
                            if (tnExcludecommodityclients == 2)
                            {
                                lchofilter += " and b.exchange not in ( 'MCX' ) ) ";
                            }
                        }
                        lchofilter = lchofilter + " and h.firmnumber = '" + loLdcommon.gcFirmnumber + "'";
                        lchofilter = lchofilter + lcclientnames + "" + lcIgnoreInstitution + lcIgnorebitclientscommon + lcSqlhoname + "";
                        lchofilter += " and h.subho = s.branchsubho ";
                        lchofilter += " ) ";
                        lchofilter += " or exists ( select 1 from clientcontacts c ";
                        lchofilter += " where c.refslipno = s.slipno ";
                        lchofilter = lchofilter + " and c.firmnumber = '" + loLdcommon.gcFirmnumber + "'";
                        lchofilter += " and c.ordersubbookid = s.dealersubbookid ";
                        // On this path tcClientnamefilter is always null or empty, so this line
                        // adds only a space. On the other path the same raw text is appended, so
                        // it must begin with its own conjunction.
                        lchofilter = lchofilter + " " + tcClientnamefilter;
                        lchofilter = lchofilter + lcIgnorebitclients + lcSqlfamilyaddress + "";
                        lchofilter = lchofilter + " and c.ordertransactiondate = to_date('" + tdTransactiondate.ToString("dd_MMM_yyyy") + "','dd_MM_yyyy') ";
                        lchofilter += " and c.dealclosuredate is null ";
                        if (tnExcludecommodityclients == 2)
                        {
                            lchofilter += " and s.dealersubbookid <> 'MTF' and s.loginname not like '%~NONSEBIMTF%'";
                        }
                        lchofilter += " )) ";
                    }
                    else
                    {
                        // With a name filter, the three branches keep their structure and the name
                        // text is added to each. The second branch is also tied to s by loginname
                        // and requires uploadsource FRAME, with null counting as FRAME. The third
                        // also ties the contact date to s.transactiondate. The same text is later
                        // added to the main query, so every column it names must resolve under the
                        // h, c and s scopes.
                        lchofilter = " and (( exists ( select 1 from bitstest_hierarchy_pb h ";
                        lchofilter = lchofilter + " where h.firmnumber = '" + loLdcommon.gcFirmnumber + "'";
                        lchofilter += " and h.subho = s.branchsubho ";
                        lchofilter = lchofilter + " " + tcClientnamefilter;
                        lchofilter = lchofilter + " " + lcHonames + "" + lcTranlesshonames + " and h.subho = s.branchsubho " + lcBouncedfilter + lcSqlfamilyname;
                        lchofilter += " and h.dealclosuredate is null ";
                        if (tnExcludecommodityclients == 2)
                        {
                            lchofilter += " and s.dealersubbookid <> 'MTF' and s.loginname not like '%~NONSEBIMTF%'";
                        }
                        lchofilter += " ) ";
                        lchofilter += " or exists ( select 1 from bitstest_hierarchy_pb h where h.dealclosuredate is null ";
                        lchofilter += " and h.subho = s.branchsubho ";
                        lchofilter += " and h.loginname = s.loginname ";
                        lchofilter += " and nvl(h.uploadsource,'FRAME') = 'FRAME' ";
                        if (tnExcludecommodityclients == 1 || tnExcludecommodityclients == 2)
                        {
                            lchofilter += " and exists ( select 1 from clientexchange b ";
                            lchofilter += " where b.firmnumber = h.firmnumber ";
                            lchofilter += " and b.clientcode = h.subho ";
                            if (tnExcludecommodityclients == 1)
                            {
                                lchofilter += " and b.exchange is not null ) ";
                            }
                            if (tnExcludecommodityclients == 2)
                            {
                                lchofilter += " and b.exchange not in ( 'MCX' ) ) ";
                            }
                        }
                        lchofilter = lchofilter + " and h.firmnumber = '" + loLdcommon.gcFirmnumber + "'";
                        lchofilter = lchofilter + "" + tcClientnamefilter;
                        lchofilter = lchofilter + lcclientnames + "" + lcIgnoreInstitution + lcIgnorebitclientscommon + lcSqlhoname + "";
                        lchofilter += " and h.loginname = s.loginname ";
                        lchofilter += " ) ";
                        lchofilter += " or exists ( select 1 from clientcontacts c ";
                        lchofilter += " where c.refslipno = s.slipno and c.ordertransactiondate = s.transactiondate ";
                        lchofilter = lchofilter + " and c.firmnumber = '" + loLdcommon.gcFirmnumber + "'";
                        lchofilter += " and c.ordersubbookid = s.dealersubbookid ";
                        lchofilter = lchofilter + " " + tcClientnamefilter;
                        lchofilter = lchofilter + lcIgnorebitclients + lcSqlfamilyaddress + "";
                        lchofilter = lchofilter + " and c.ordertransactiondate = to_date('" + tdTransactiondate.ToString("dd_MMM_yyyy") + "','dd_MM_yyyy') ";
                        lchofilter += " and c.dealclosuredate is null ";
                        if (tnExcludecommodityclients == 2)
                        {
                            lchofilter += " and s.dealersubbookid <> 'MTF' and s.loginname not like '%~NONSEBIMTF%'";
                        }
                        lchofilter += " ))) ";
                    }

                }

                // A non-zero tnSegment adds a WITH clause. segmenttable holds the firm's unprinted
                // rows, and segmentselection keeps the slipno/referenceid pairs whose regsegment
                // belongs to the chosen segment. The main query then requires such a pair.
                if (tnSegment != 0)
                {
                    string lcSegmentcolumns = "slipno, referenceid, regsegment from segmenttable ";

                    loScript += "with segmenttable as ( ";
                    loScript += "select s.slipno, s.referenceid, s.regsegment ";
                    loScript += "from Marginreport_HuMo_RS s ";
                    loScript = loScript + "where s.FirmNumber = '" + loLdcommon.gcFirmnumber + "'";
                    loScript += " AND Nvl(s.PrintFlag,'N') = 'N' ";
                    // With gnSpecialnavigation 1, segment 3 keeps only MTF-book rows and every
                    // other segment excludes them. Nvl makes a null book count as 'NA', so such
                    // rows pass the exclusion. With any other gnSpecialnavigation value, the book
                    // is not checked.
                    if (loLdcommon.gnSpecialnavigation == 1 && tnSegment != 3)
                    {
                        loScript += " AND Nvl(s.dealersubbookid,'NA') <> 'MTF' ";
                    }
                    else if (loLdcommon.gnSpecialnavigation == 1 && tnSegment == 3)
                    {
                        loScript += " AND Nvl(s.dealersubbookid,'NA') = 'MTF' ";
                    }
                    loScript += " ), segmentselection as ( ";
                    // Case 1 keeps equity cash and case 5 keeps the commodity segments. Case 4
                    // keeps currency. Case 2 keeps commodity, currency, F&O and equity
                    // derivatives. Case 3 keeps the listed other products.
                    switch(tnSegment)
                    {
                        case 1:  //CASH
                            loScript += "select " + lcSegmentcolumns + "where regsegment in( 'EQUITIES CASH' ,'EQUITIES')";
                            break;
                        case 5:  //COMMODITY CASH
                            loScript += "select " + lcSegmentcolumns + "where regsegment in ('COMMODITIES','COMMODITIES DERIVATIVES')";
                            break;
                        case 4:  // CURRENCY DERIVATIVES
                            loScript += "select " + lcSegmentcolumns + "where regsegment = 'CURRENCY DERIVATIVES'";
                            loScript += " union select " + lcSegmentcolumns + "where regsegment = 'CURRENCY FUTURES'";
                            loScript += " union all select " + lcSegmentcolumns + "where regsegment = 'CURRENCY OPTIONS'";
                            break;
                        case 2:  // DERIVATIVES
                            loScript += "select " + lcSegmentcolumns + "where regsegment = 'COMMODITIES'";
                            loScript += " union all select " + lcSegmentcolumns + "where regsegment = 'COMMODITIES DERIVATIVES'";
                            loScript += " union all select " + lcSegmentcolumns + "where regsegment = 'CURRENCY DERIVATIVES'";
                            loScript += " union all select " + lcSegmentcolumns + "where regsegment = 'F&O'";
                            loScript += " union all select " + lcSegmentcolumns + "where regsegment = 'F&O DERIVATIVES'";
                            loScript += " union all select " + lcSegmentcolumns + "where regsegment = 'EQUITIES DERIVATIVES'";
                            break;
                        case 3: // OTHERS CASH
                            loScript += "select " + lcSegmentcolumns + "where regsegment = 'Others'";
                            loScript += " union all select " + lcSegmentcolumns + "where regsegment = 'MUTUAL FUND'";
                            loScript += " union all select " + lcSegmentcolumns + "where regsegment = 'DEBT'";
                            loScript += " union all select " + lcSegmentcolumns + "where regsegment = 'SLB'";
                            loScript += " union all select " + lcSegmentcolumns + "where regsegment = 'IPO'";
                            loScript += " union all select " + lcSegmentcolumns + "where regsegment = 'BONDS'";
                            loScript += " union all select " + lcSegmentcolumns + "where regsegment = 'OFS'";
                            loScript += " union all select " + lcSegmentcolumns + "where regsegment = 'ETF'";
                            loScript += " union all select " + lcSegmentcolumns + "where regsegment = 'SGB'";
                            loScript += " union all select " + lcSegmentcolumns + "where regsegment = 'NCD'";
                            loScript += " union all select " + lcSegmentcolumns + "where regsegment = 'GSEC'";
                            loScript += " union all select " + lcSegmentcolumns + "where regsegment = 'TBILL'";
                            break;
                    }
                    loScript += " ) ";
                }
                // BranchSubHo is the text after the first '~' in BranchHo with '777777777'
                // removed. When BranchHo has no '~', instr gives 0 and the whole value is taken.
                loScript += "select s.firmnumber, substr(s.BranchHo, 1,99) BranchCode, ";
                loScript += "REPLACE(substr(s.BranchHo,instr(s.BranchHo,'~')+1),'777777777','') BranchSubHo, ";
                loScript += "s.DealingOfficeName DealerGroupName, s.ClientName, s.InstrumentName, ";
                loScript += "to_Char(s.transactiondate,'dd_mm_yyyy') Transactiondate, s.SlipNo, s.Quantity, s.Rate, s.TradedValue, ";
                // Rows without a usable client email get a fixed placeholder address, so emailid
                // is never null in the result.
                loScript += "(nvl(trim(s.ClientEmailAddress),'noemail@site.com')) emailid, ";
                loScript += "nvl(s.BouncedStatus,'N') BouncedStatus,nvl(s.BrokeragePaid,'N') BrokeragePaid, ";
                loScript += "s.ReferenceId, s.TotalAmount, s.NameOfTheScrip, s.NSCSegment, ";
                // Exchange labels are tested in order: an nscsegment of COMMODITY always gives
                // MCX; equity cash, F&O, equity derivatives and currency derivatives give NSE;
                // everything else gives MCX.
                loScript += "case when s.nscsegment = 'COMMODITY' then 'MCX REPORTING' ";
                loScript += "when s.regsegment = 'EQUITIES CASH' or s.regsegment = 'F&O' or s.regsegment = 'EQUITIES DERIVATIVES' then 'NSE REPORTING' ";
                loScript += "when s.regsegment = 'CURRENCY DERIVATIVES' then 'NSE REPORTING' ";
                loScript += "else 'MCX REPORTING' end Exchange, s.RegSegment segment, ";
                loScript += "nvl(s.BasicFinderPaid,'N') BasicStatus, nvl(s.BasicAmount,0) BasicAmount, ";
                loScript += "s.dealinginstructionsuserremarks Remarks, s.panimagefile, s.cdsliimagefile, s.selfdeclarationimage, ";
                // lnexchange orders segments as 1 to 5 for the listed values. The decode has no
                // default, so any other regsegment gets null.
                loScript += "decode(s.regsegment,'EQUITIES CASH',1,'F&O',2,'EQUITIES DERIVATIVES',2,'COMMODITIES',3,'COMMODITIES DERIVATIVES',3,'CURRENCY DERIVATIVES',4,'Others',5) lnexchange, ";
                // Builds the statement file name. Example: BranchHo 'B01', segment 'F&O', slip 123
                // and reference R9 give 'B01STMTF&O_123R9.pdf'. The loop below uses this name in
                // the file path.
                loScript += "substr(s.BranchHo, 1,99) || 'STMT' || s.regsegment || '_' || s.SlipNo || s.ReferenceId || '.pdf' lcFileName, ";
                loScript += "(case when nvl(s.humoreport,'NA') <> 'NA' then 'YES' else 'NO' end ) Detailedfilegenerated ";
                loScript += "FROM Marginreport_HuMo_RS s ";
                // "1 = 1" lets every later fragment, including lchofilter, start with AND.
                loScript = loScript + "WHERE 1 = 1 " + lchofilter;
                if (tnSegment != 0)
                {
                    loScript += " AND exists ( select 1 from segmentselection g where g.slipno = s.slipno and g.referenceid = s.referenceid ) ";
                }
                // Base conditions: firm match, not marked online, advice printed Y, printed status
                // Y and print flag N (null counts as N). The deal must still be open, and the
                // transaction date and reference must be present.
                loScript = loScript + " AND s.FirmNumber = '" + loLdcommon.gcFirmnumber + "'";
                loScript += " AND Nvl(s.ProfUnAdviceOnline,'N') = 'N' ";
                loScript = loScript + " " + lcSqlfamilyaddress + lcSqlbranch;
                loScript += " AND Nvl(s.adviceprint,'N') = 'Y' ";
                loScript += " AND Nvl(s.PrintedStatus,'N') = 'Y' ";
                loScript += " AND Nvl(s.PrintFlag,'N') = 'N' ";
                loScript += " AND s.dealclosuredate is null ";
                loScript = loScript + " " + tcClientnamefilter;
                loScript += " AND s.transactiondate is not null ";
                loScript += " AND s.ReferenceId is not null ";
                if (tnSegment != 0)
                {
                    loScript += " AND s.regsegment is not null ";
                }
                // Value 1 keeps rows whose phoneordertype is N or null, and 2 keeps Y or null.
                // Because the Nvl defaults differ, null rows pass either filter.
                if(tnEconfirmflag == 1)
                {
                    loScript += " AND Nvl(s.phoneordertype,'N') = 'N' ";
                }
                else if(tnEconfirmflag == 2)
                {
                    loScript += " AND Nvl(s.phoneordertype,'Y') = 'Y' ";
                }
                // Financier clients (BitClientFinancier Y) are dropped when their ClientType is
                // INSTITUTIONAL. Other clients are dropped only when their ClientType is 'NON'. A
                // null ClientType makes NOT IN unknown, so such rows are dropped too.
                if(tnIgnoreInstitution == 1)
                {
                   loScript += " and s.ClientType not in ( case when nvl(s.BitClientFinancier,'N') = 'Y' then 'INSTITUTIONAL' else 'NON' end) ";
                }
                loScript += " ";
                // Sorting by branch, date, slip and lnexchange sets the order of the output rows,
                // because the loop below copies them in this order.
                loScript += "order by branchcode, transactiondate, slipno, lnexchange";

                // The adapter lives on loLdcommon so the finally block can dispose it. Bindvalues
                // must attach laClients before Fill runs.
                loLdcommon.moDataadapter= new Oracle.ManagedDataAccess.Client.OracleDataAdapter(loScript, loLdcommon.gcConn);
                Bindvalues(loLdcommon.moDataadapter, laClients);
                loLdcommon.moDataadapter.Fill(loDt);

                // An empty result is reported as nothing to print, and the method returns null
                // rather than an empty table.
                if (loDt.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No Reports to Print!!";

                    if(loLdcommon.gcConn.State == ConnectionState.Open) 
                    {
                        loLdcommon.gcConn.Close();
                    }
                    
                    return null;
                }

                // "where 1 = 2" returns no rows but gives lddigitallist the finmasterattempts
                // columns, so NewRow creates rows with that schema. The first adapter is disposed
                // before it is replaced.
                DataTable lddigitallist = new DataTable();
                loScript = "select FirmNumber,FinancialYear,Pdffilename,WebUrl,AssignHelper,Stmtdate,Status,FirmName,ErrorMessage,";
                loScript += "PushedToServer,Attachment,Shfilepath,Emailid,Stmtoption,Referenceid,Sendingcategory,Subject,Body,Slipno,Save ";
                loScript += "FROM finmasterattempts ";
                loScript += "where 1 = 2";
                loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter= new Oracle.ManagedDataAccess.Client.OracleDataAdapter(loScript, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(lddigitallist);

                int lnRow = 0;
                while (lnRow <= loDt.Rows.Count - 1)
                {
                    string lcmultifileloc = "";
                    // The path format depends on the provider. With folder P, date D (yyyy_MM_dd)
                    // and file F, HUMMINGBIRD_PROVIDER gives P_1_0_0_F_1_0_1_0_D_1, with no
                    // separator after P. Any other provider gives P\D_1_0_1_0_F_1.
                    if (tcDigitalprovider == "HUMMINGBIRD_PROVIDER")
                    {
                        lcmultifileloc = tcFilepath +"_1_0_0_"+ Convert.ToString(loDt.Rows[lnRow]["lcfilename"]).Trim()+"_1_0_1_0_"+tdTransactiondate.ToString("yyyy_MM_dd") + "_1";
                    }
                    else
                    {
                        lcmultifileloc = tcFilepath + "\\" + tdTransactiondate.ToString("yyyy_MM_dd") + "_1_0_1_0_" + Convert.ToString(loDt.Rows[lnRow]["lcfilename"]).Trim() + "_1";
                    }

                    // Columns are filled by name, and DataTable name lookup ignores case here.
                    // webUrl holds the branch code, pushedtoserver holds the built path,
                    // stmtoption holds the segment, and subject and body hold the scrip name and
                    // remarks. assignhelper, errormessage and Sendingcategory get fixed values.
                    DataRow loDtrow = lddigitallist.NewRow();
                    loDtrow["firmnumber"] = loLdcommon.gcFirmnumber;
                    loDtrow["financialyear"] = loLdcommon.gcFinancialyear;
                    loDtrow["pdffilename"] = loDt.Rows[lnRow]["lcfilename"];
                    loDtrow["webUrl"] = loDt.Rows[lnRow]["Branchcode"];
                    loDtrow["assignhelper"] = "ORBITPLUS";
                    loDtrow["Stmtdate"] = tdTransactiondate;
                    loDtrow["status"] = "";
                    loDtrow["firmname"] = "";
                    loDtrow["errormessage"] = 0;
                    loDtrow["pushedtoserver"] = lcmultifileloc;
                    loDtrow["attachment"] = "";
                    loDtrow["shfilepath"] = "";
                    loDtrow["emailid"] = loDt.Rows[lnRow]["emailid"];
                    loDtrow["stmtoption"] = loDt.Rows[lnRow]["segment"];
                    loDtrow["referenceid"] = loDt.Rows[lnRow]["referenceid"];
                    loDtrow["Sendingcategory"] = 0;
                    loDtrow["subject"] = loDt.Rows[lnRow]["nameofthescrip"];
                    loDtrow["body"] = loDt.Rows[lnRow]["remarks"];
                    loDtrow["slipno"] = loDt.Rows[lnRow]["slipno"];
                    // save is YES only if a file exists at the built path at the moment of this
                    // call. Otherwise it is NO.
                    if (File.Exists(lcmultifileloc))
                    {
                        loDtrow["save"] = "YES";
                    }
                    else
                    {
                        loDtrow["save"] = "NO";
                    }
                    lddigitallist.Rows.Add(loDtrow);

                    lnRow++;
                }

                // The connection is closed and the intermediate tables are freed before returning.
                // The finally block still disposes the connection afterwards.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                loDt?.Rows?.Clear();
                loDt?.Dispose();
                loExchangebordsettings?.Rows?.Clear();
                loExchangebordsettings?.Dispose();

                // DefaultView has no filter or sort set, so ToTable returns a new table with the
                // same rows in the order they were added.
                return lddigitallist.DefaultView.ToTable();

            }
            catch (Exception loe)
            {
                // Takes a location from the stack trace only when the trace ends with a ".cs:line
                // N" match found past position 0. It then keeps the text starting six characters
                // after the first " in". Otherwise lcMethodname stays empty.
                string lcMethodname = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(loe.StackTrace, @"\.cs:line \d+\s*$") == true)
                {
                    if (System.Text.RegularExpressions.Regex.Match(loe.StackTrace, @"\.cs:line \d+\s*$").Index > 0)
                    {
                        lcMethodname = loe.StackTrace.Substring(loe.StackTrace.IndexOf(" in",0)+6);
                    }
                }

                // The stored message combines the exception text and this method's name.
                // WriteToErrorLog also receives the SQL built so far, which is null if the failure
                // came before any SQL was built.
                loLdcommon.gcErrormessage = "Error In  [ " + loe.Message + Environment.NewLine + "at " 
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + @"() in " + lcMethodname;
                loLdcommon.WriteToErrorLog(
                    System.Reflection.MethodBase.GetCurrentMethod().Name,    //"Method Name"
                    loe.StackTrace, //"Stack trace"
                    loLdcommon.gcErrormessage, //"Error Message"
                    "", //"Other Message"
                    "", //"Information Message "
                    loScript); //"Script"
                // Closes a still-open connection. The finally block then disposes it.
                if(loLdcommon != null)
                {
                    if(loLdcommon.gcConn?.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                }
                return null;
            }
            finally
            {
                // Runs on every exit, both returns and errors. After this, loLdcommon has no
                // connection or adapter, whatever the result.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;

            }

        }

    }
}
