/*
 * Builds one long Oracle SELECT statement from numbered StringTable fragments and runs it to fill
 * the caller's table with a per-client breakup. Marginexcircall_poabreakup first checks that the
 * shared connection is open and that a 64-bit OS runs a 64-bit process. It then turns the caller's
 * quoted client list into bind placeholders through Bindlist and appends fragments chosen by its
 * integer flags, splicing firm number, dates and filters between them. AppendSqlparts does the
 * in-order concatenation, and Bindvalues attaches the client values just before Fill. Failures are
 * logged through loLdcommon, and a general exception also closes the shared connection if it is
 * open.
 */
using BLL;
using Ldcommon;
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;


namespace marginstatement
{
    public partial class marginregulatorystatement : BllDisposable
    {
        /// <summary>
        /// Appends the StringTable text for each id in the order given and returns the grown
        /// string; with no ids the input comes back unchanged. Order matters because the pieces
        /// form one statement, and the same id may appear in several calls when a subquery reuses a
        /// fragment.
        /// </summary>
        private static string AppendSqlparts(string tcSql, params int[] tnParts)
        {
            foreach (int lnPart in tnParts)
            {
                tcSql = tcSql + StringTable.Get(lnPart);
            }
            return tcSql;
        }

        // the caller's list of quoted literals ('C1','C2') as bind placeholders (:client0 ... :clientN, joined by tcSeparator),
        // its values in taValues, so that they are bound and not pasted into the statement
        private static string Bindlist(string tcLiterals, string tcSeparator, out string[] taValues)
        {
            // Trims outer whitespace and the outermost quotes, splits on quote-comma-quote with
            // optional spaces, then turns doubled quotes back into single ones. Example: "'C1',
            // 'O''B'" becomes the two values C1 and O'B. Input without quotes or commas stays one
            // value.
            taValues = Regex.Split(tcLiterals.Trim().Trim('\''), @"'\s*,\s*'").Select(lcValue => lcValue.Replace("''", "'")).ToArray();
            // Each value gets a placeholder named by its position, so two values give ":client0" +
            // separator + ":client1". These names must match the ones Bindvalues adds.
            return string.Join(tcSeparator, taValues.Select((lcValue, lnIndex) => ":client" + lnIndex));
        }

        // binds the values of Bindlist by name, as a placeholder may stand more than once in the statement
        private static void Bindvalues(OracleDataAdapter loAdapter, string[] taValues)
        {
            // Must be set before Fill. The parameter names added below carry no colon, and with
            // name binding they pair with the :clientN placeholders Bindlist wrote.
            loAdapter.SelectCommand.BindByName = true;
            // When no client filter was given, the array is empty and no parameter is added.
            for (int lnIndex = 0; lnIndex <= taValues.Length - 1; lnIndex++)
            {
                // Values are added in the same index order Bindlist used to number the
                // placeholders, so value N lands on :clientN.
                loAdapter.SelectCommand.Parameters.Add("client" + lnIndex, taValues[lnIndex]);
            }
        }

        /// <summary>
        /// The flags tnProductbreakup, tnIgnoreSebimtf, tnPersonalvalfactor, tnScripvarmargin and
        /// tnIncludelasclientstock pick alternative fragments. tnIgnorecusaaccount and
        /// tnUseagreementnumber are written into the SQL as numbers. tcClientListfilter,
        /// tcClientnamefilter and the firm number go in as raw text, and only the tcClientfilter
        /// values are bound. Exceptions are caught here. After a general exception, the caller
        /// learns of the failure through loLdcommon.gcErrormessage. tblPoabrvalue is filled in
        /// place.
        /// </summary>
        public void Marginexcircall_poabreakup(DateTime tdTodaydate,string tcClientfilter,int tnScripvarmargin,DateTime tdMarketdate,DateTime tdVardate,Ldcommon.ldclasslibrary loLdcommon,string tcClientnamefilter,int tnIgnorecusaaccount,int tnIncludelasclientstock,int tnPersonalvalfactor,int tnUseagreementnumber,int tnIgnoreSebimtf,string tcClientListfilter,ref System.Data.DataTable tblPoabrvalue,int tnProductbreakup)
        {
            // Declared outside the try so the general catch can log the statement text built so
            // far.
            string lcSqlstrcode = null;
            try
            {
                // If the shared connection is not open, the call ends early with only the message
                // set, and the table is left untouched.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Unable to connect database.";
                    return;
                }
                // A 32-bit process on a 64-bit OS is refused and the shared connection is closed.
                // On a 32-bit OS this check is skipped.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if ((Environment.Is64BitProcess == false))
                    {
                        loLdcommon.gcErrormessage = "This application cannot be excuted in 32bit mode, to execute please switch to 64bit Mode.";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return;
                    }
                }


                lcSqlstrcode = string.Empty;


                string lcClientfilter = string.Empty;
                string lcClientfilteresp = string.Empty;
                string lcClientfiltercol = string.Empty;
                string lcClientfiltermtf = string.Empty;
                string[] laClients = new string[0];

                // Client filters are built only for a non-empty list. Otherwise all four stay
                // empty and add nothing to the statement.
                if (!string.IsNullOrEmpty(tcClientfilter))
                {
                    // Entries may be joined by the literal token "seprator", which becomes a comma
                    // for splitting. The placeholders are then joined by that same token so each
                    // filter can swap it for its own joiner. Example: "'A'seprator'B'" becomes
                    // ":client0seprator:client1".
                    string lcClientbinds = Bindlist(tcClientfilter.Replace("seprator", ","), "seprator", out laClients);
                    // All four filters reuse the same placeholders, which is why binding is by
                    // name. Each wraps them in its own prefix and closing parenthesis for a
                    // different subquery.
                    lcClientfilter = StringTable.Get(53712) + lcClientbinds.Replace("seprator", StringTable.Get(53765)) + ")";
                    lcClientfilteresp = StringTable.Get(53816) + lcClientbinds.Replace("seprator", StringTable.Get(53887)) + ")";
                    lcClientfiltercol = StringTable.Get(53956) + lcClientbinds.Replace("seprator", StringTable.Get(54027)) + ")";
                    lcClientfiltermtf = StringTable.Get(54096) + lcClientbinds.Replace("seprator", StringTable.Get(54181)) + ")";
                }

                // Format used for every date spliced into the SQL; dates go in as formatted text,
                // not as bound values.
                string lcDateformat = StringTable.Get(450);

                // The caller's client-list text leads the statement, ahead of all fragments.
                lcSqlstrcode = lcSqlstrcode + tcClientListfilter + StringTable.Get(4653);
                // From here the statement grows strictly in sequence. Moving or dropping an id
                // shifts all SQL after it, so fragments that open and close a clause must be
                // edited together.
                lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 125983, 54317, 54479, 54592, 54685, 54786, 54974, 55067, 55162, 55314, 55415, 55565, 126032, 126139);
                // The firm number and the column variant of the client filter go into this
                // subquery. The same firm, filter and today's-date pattern recurs in several later
                // subqueries.
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(55709) + loLdcommon.gcFirmnumber + StringTable.Get(1404) + lcClientfiltercol;
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(55800) + tdTodaydate.ToString(lcDateformat) + StringTable.Get(55905);
                lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 55938, 56031, 56112, 56197, 56292, 126287, 126320, 126470, 126575, 126674, 126808, 126940, 127065, 126032, 127148);
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(127292) + loLdcommon.gcFirmnumber + StringTable.Get(1404);
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(127385) + tdTodaydate.ToString(lcDateformat) + StringTable.Get(4137);
                lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 127500, 127533, 127663, 127770, 127869, 128005, 128137, 128262);
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(128373) + loLdcommon.gcFirmnumber + StringTable.Get(1404);
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(128468) + tdTodaydate.ToString(lcDateformat) + StringTable.Get(4137);
                // These runs repeat earlier ids with small substitutions, so changing a shared
                // fragment affects every subquery that reuses it.
                lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 128587, 128719, 128842, 128865, 128912, 129056, 129157, 129274, 129426, 126032, 129497, 129635, 129668, 129743, 56470,
                    54317, 54479, 54592, 54685, 54786, 54974, 55067, 55162, 56519, 55415, 55565, 126032, 126139);
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(55709) + loLdcommon.gcFirmnumber + StringTable.Get(1404) + lcClientfiltercol;
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(55800) + tdTodaydate.ToString(lcDateformat) + StringTable.Get(55905);
                // tnIgnorecusaaccount is written as its decimal digits, so any integer reaches the
                // SQL as is.
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(56622) + tnIgnorecusaaccount.ToString() + StringTable.Get(4653);
                lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 55938, 56031, 56112, 56197, 56292, 129818, 56706, 56882, 57016, 57123, 57238, 57454, 55067, 57575, 57741, 57842, 58006, 126032, 129871);
                // This subquery uses the mtf variant of the client filter rather than the column
                // one.
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(58164) + loLdcommon.gcFirmnumber + StringTable.Get(1404) + lcClientfiltermtf;
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(58269) + tdTodaydate.ToString(lcDateformat) + StringTable.Get(55905);
                // tnUseagreementnumber is spliced twice, here and again after the next
                // column-filtered subquery.
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(58388) + tnUseagreementnumber.ToString() + StringTable.Get(4653);
                lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 58421, 58528, 58623, 58722, 58831, 59027, 59062, 54479, 54592, 54685, 54786, 54974, 126032, 126139, 55067, 55162, 57741, 55415, 55565);
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(55709) + loLdcommon.gcFirmnumber + StringTable.Get(1404) + lcClientfiltercol;
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(55800) + tdTodaydate.ToString(lcDateformat) + StringTable.Get(55905);
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(56622) + tnUseagreementnumber.ToString() + StringTable.Get(4653);
                lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 59224, 55938, 56031, 56112, 56197, 59354, 59027, 59062, 54479, 54592, 54685, 54786, 54974, 55067, 55162, 57741, 55415, 55565,
                    59522, 59605, 59747, 126032, 126139);
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(55709) + loLdcommon.gcFirmnumber + StringTable.Get(1404) + lcClientfiltercol;
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(55800) + tdTodaydate.ToString(lcDateformat) + StringTable.Get(55905);
                lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 59893, 55938, 56031, 56112, 56197, 59354, 59027, 59062, 54479, 54592, 54685, 54786, 54974, 55067, 55162, 55415, 55565);
                // Fragment 130033 is added only when tnProductbreakup is 0; any other value omits
                // it.
                if (tnProductbreakup == 0)
                {
                    lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 130033);
                }
                lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 59522, 59998, 60136, 126032, 126139);
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(55709) + loLdcommon.gcFirmnumber + StringTable.Get(1404) + lcClientfiltercol;
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(55800) + tdTodaydate.ToString(lcDateformat) + StringTable.Get(55905);
                lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 59893, 55938, 56031, 56112, 56197, 59354, 130122, 130145, 130190, 130346, 130459, 130552, 130653, 130774, 81833,
                    130871, 130970, 131067, 131154, 18277, 60299, 60457, 60534, 60595, 60664, 60743, 60820, 60929);

                // tnIgnoreSebimtf equal to 0 takes this fragment family, and any other value takes
                // the alternative below. Both families share the personal-valuation and
                // scrip-margin choices, but with different ids.
                if (tnIgnoreSebimtf == 0)
                {
                    lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 131243, 131527, 131727, 131895);
                    // Product breakup picks between two fragments here: 132012 for 0, 132135
                    // otherwise.
                    if (tnProductbreakup == 0)
                    {
                        lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 132012);
                    }
                    else
                    {
                        lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 132135);
                    }
                    lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 132329, 132515);
                    // Only the value 1 selects this pair; 0 or any other value takes the second
                    // pair.
                    if (tnPersonalvalfactor == 1)
                    {
                        lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 132594, 132679, 132774);
                    }
                    else
                    {
                        lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 132594, 133032, 133127);
                    }
                    lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 133353, 62068, 62173, 62206, 133376, 133668, 133898, 133953);
                    // tnScripvarmargin equal to 1 wins even when tnPersonalvalfactor is also 1;
                    // the personal factor matters only when scrip margin is off. Example: scrip 1
                    // and personal 1 use 134347; scrip 0 and personal 1 use 135137; both 0 use
                    // 135851.
                    if (tnScripvarmargin == 1)
                    {
                        lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 134187, 134202, 134299, 134326, 134347, 134625, 133353, 62068, 62173, 62206, 133376, 134672, 135076);
                    }
                    else if (tnPersonalvalfactor == 1)
                    {
                        lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 134187, 134202, 134299, 134326, 135137, 134625, 133353, 62068, 62173, 62206, 133376, 135425, 135076);
                    }
                    else
                    {
                        lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 134187, 134202, 134299, 134326, 135851, 134625, 133353, 62068, 62173, 62206, 133376, 134672, 135076);
                    }
                }
                else
                {
                    // Mirrors the branch above with its own ids. This family has no
                    // product-breakup choice, so tnProductbreakup has no effect here.
                    lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 136107, 136453, 136803, 137111, 137152, 137199, 132515);
                    if (tnPersonalvalfactor == 1)
                    {
                        lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 132594, 132679, 132774);
                    }
                    else
                    {
                        lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 132594, 133032, 133127);
                    }
                    lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 133353, 62068, 62173, 62206, 137521, 137883, 138253, 138316);
                    // Same precedence as above: scrip margin first, then the personal factor, each
                    // with this family's ids.
                    if (tnScripvarmargin == 1)
                    {
                        lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 134187, 134202, 138690, 134326, 138715, 134625, 133353, 62068, 62173, 62206, 137521, 139131, 135076);
                    }
                    else if (tnPersonalvalfactor == 1)
                    {
                        lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 134187, 134202, 138690, 134326, 139681, 134625, 133353, 62068, 62173, 62206, 137521, 140107, 135076);
                    }
                    else
                    {
                        lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 134187, 134202, 138690, 134326, 140679, 134625, 133353, 62068, 62173, 62206, 137521, 139131, 135076);
                    }
                }

                lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 65390, 65441, 65540, 65653);
                // The market date and the VaR date fill separate slots. Each is spliced once in
                // this block and once in the later block.
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(65750) + tdMarketdate.ToString(lcDateformat) + StringTable.Get(4137);
                lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 65835, 65900, 65993, 66094, 66203, 66322);
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(66447) + tdVardate.ToString(lcDateformat) + StringTable.Get(66550);
                lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 66587, 66656, 66761, 66856, 66917, 67018, 50553, 141073, 141188, 141293, 141408, 141531, 141652, 141784, 141924, 142080, 73408,
                    67208, 67319, 67430, 67547, 67662, 67761, 67866, 67977, 68094, 68209, 68306, 68411, 68514, 68627, 68738, 68831);
                // tcClientnamefilter is pasted as raw text right after the firm number and is not
                // bound.
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(68932) + loLdcommon.gcFirmnumber + StringTable.Get(1404) + tcClientnamefilter + StringTable.Get(4653);
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(68989) + tdTodaydate.ToString(lcDateformat) + StringTable.Get(4137);
                // This block takes the plain client filter; the later block takes the esp variant.
                lcSqlstrcode = lcSqlstrcode + lcClientfilter + StringTable.Get(69066);
                // Fragment 69135 is added only when tnIncludelasclientstock is 0.
                if (tnIncludelasclientstock == 0)
                {
                    lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 69135);
                }
                lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 69196, 69217, 69272, 69327, 69382, 69429, 69480, 69531);
                // With the personal factor set to 1, 69675 follows 69606; otherwise 69606 stands
                // alone.
                if (tnPersonalvalfactor == 1)
                {
                    lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 69606, 69675);
                }
                else
                {
                    lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 69606);
                }
                lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 142205, 69827, 69882, 69933, 70000);
                // Selects 70021 when tnIgnoreSebimtf is 0, and 70106 for any other value.
                if (tnIgnoreSebimtf == 0)
                {
                    lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 70021);
                }
                else
                {
                    lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 70106);
                }
                lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 70332, 70353, 70456, 70549, 70640, 70739, 60743, 60820, 60929, 142264, 142552, 70832, 71020, 62943, 142768, 142827,
                    61599, 61692, 142914, 76775, 75519, 75632, 75673, 143148, 143448, 138253, 71144);
                // The scrip-margin flag swaps one fragment, 71398 or 143778, inside an otherwise
                // identical run.
                if (tnScripvarmargin == 1)
                {
                    lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 143700, 62068, 62173, 62206, 71398, 143723);
                }
                else
                {
                    lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 143700, 62068, 62173, 62206, 143778, 143723);
                }
                lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 76775, 75519, 75632, 75673, 144068, 144366, 135076, 72274, 72349, 72438, 72565);
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(65750) + tdMarketdate.ToString(lcDateformat) + StringTable.Get(4137);
                lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 65835, 72678, 72787, 66094, 72902, 73038);
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(66447) + tdVardate.ToString(lcDateformat) + StringTable.Get(66550);
                lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 66587, 73178, 73295, 73408, 73497, 66856, 73627, 73742, 50553, 144794, 144924, 141293, 145047, 145189, 141652, 141784, 141924,
                    145327, 73851, 73942, 74074, 74201, 74324);
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(74456) + loLdcommon.gcFirmnumber + StringTable.Get(1404) + tcClientnamefilter + StringTable.Get(4653);
                lcSqlstrcode = lcSqlstrcode + StringTable.Get(74527) + tdTodaydate.ToString(lcDateformat) + StringTable.Get(4137);
                // The esp variant of the client filter, followed by the same closing fragment used
                // after other raw filters.
                lcSqlstrcode = lcSqlstrcode + lcClientfilteresp + StringTable.Get(4653);
                // Same stock switch as the earlier block, with this block's fragment.
                if (tnIncludelasclientstock == 0)
                {
                    lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 74614);
                }
                lcSqlstrcode = AppendSqlparts(lcSqlstrcode, 74677, 69196, 74774, 74847, 74918, 74987, 75064, 69480, 69531, 145469, 142205, 69827, 69882, 69933, 70000, 75145);

                // The adapter is stored on loLdcommon and disposed when the using block ends. Its
                // connection string is assembled from the shared source, user and password plus a
                // StringTable suffix. Because the adapter is built from a connection string, Fill
                // opens and closes its own connection rather than using gcConn.
                using(loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstrcode,  "Data Source=" + loLdcommon.gcSqlsource + ";" + "User Id=" + loLdcommon.gcUserid + ";" + "Password=" + loLdcommon.gcPassword + StringTable.Get(145546)))
                {
                    {
                        // Parameters are bound before Fill because, whenever a client filter was
                        // given, the SQL refers to :clientN placeholders.
                        Bindvalues(loLdcommon.moDataadapter, laClients);
                        // Fill adds the query's rows to the table passed by ref, so any rows
                        // already in it stay.
                        loLdcommon.moDataadapter.Fill(tblPoabrvalue);
                    }
                }
                lcSqlstrcode = null;
                // The table is renamed only after a successful fill; on error it keeps its old
                // name.
                tblPoabrvalue.TableName = "Marginpoabreakup_temp";

            }
            catch (System.Threading.ThreadAbortException lex)
            {
                // Thread and operation aborts are logged with a fixed StringTable text in place of
                // the SQL. They do not set gcErrormessage or close the connection.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, lex.StackTrace, loLdcommon.gcErrormessage, "", StringTable.Get(4653), StringTable.Get(111728));
            }
            catch (OperationAbortedException lex)
            {
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, lex.StackTrace, loLdcommon.gcErrormessage, "", StringTable.Get(4653), StringTable.Get(111728));
            }
            catch (Exception lex)
            {

                string lcLineno = string.Empty;
                if (Regex.IsMatch(lex.StackTrace, "line ([0-9]+){1}"))
                {
                    if (Regex.Match(lex.StackTrace, "line ([0-9]+){1}").Index > 0)
                    {
                        lcLineno = lex.StackTrace.Substring(lex.StackTrace.IndexOf("line", 0) + 5);
                    }
                }


                // Stored on the shared object so the caller can show or check it after the method
                // returns.
                loLdcommon.gcErrormessage = "Error on : " + lex.Message + Environment.NewLine + "On Method :- " + MethodBase.GetCurrentMethod().Name + "  on Line :- " + lcLineno;
                // Logs the statement as far as it was built, which helps locate the failing
                // fragment.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, lex.StackTrace, loLdcommon.gcErrormessage, "", StringTable.Get(4653), lcSqlstrcode);

                // Closing the shared connection means a later call stops at the open-connection
                // check until the caller reopens it.
                if (loLdcommon != null)
                {
                    if (loLdcommon.gcConn?.State == ConnectionState.Open && (loLdcommon != null))
                    {
                        loLdcommon.gcConn?.Close();
                    }
                }
            }
        }

    }
}
