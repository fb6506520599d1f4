// Stand-in for ODP.NET's OracleDataAdapter: hands the statement to PostgreSQL 15 through Npgsql.
// It drops Oracle's (+) outer join marks, which PostgreSQL lacks: such a join is then an inner join.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleDataAdapter : IDisposable
    {
        private NpgsqlDataAdapter loAdapter;

        public OracleDataAdapter(string tcSelectcommand, OracleConnection loConnection)
        {
            loAdapter = new NpgsqlDataAdapter(Translate(tcSelectcommand), loConnection.loConnection);
        }

        public OracleDataAdapter(string tcSelectcommand, string tcConnectionstring)
        {
            loAdapter = new NpgsqlDataAdapter(Translate(tcSelectcommand), OracleConnection.Translate(tcConnectionstring));
        }

        public OracleCommand SelectCommand
        {
            get { return new OracleCommand(loAdapter.SelectCommand); }
        }

        public int Fill(DataTable loTable)
        {
            int lnRows = loAdapter.Fill(loTable);
            // PostgreSQL's date comes as DateOnly; Oracle's DATE comes as DateTime.
            List<DataColumn> laDates = loTable.Columns.Cast<DataColumn>().Where(c => c.DataType == typeof(DateOnly)).ToList();
            foreach (DataColumn loColumn in laDates)
            {
                DataColumn loDatetime = loTable.Columns.Add(loColumn.ColumnName + "_datetime", typeof(DateTime));
                foreach (DataRow loRow in loTable.Rows)
                {
                    // A null date stays DBNull.
                    loRow[loDatetime] = loRow[loColumn] is DateOnly ldDate ? ldDate.ToDateTime(TimeOnly.MinValue) : DBNull.Value;
                }
                int lnOrdinal = loColumn.Ordinal;
                loTable.Columns.Remove(loColumn);
                // The column is renamed only after the old one is removed, since a table rejects
                // two columns with one name. SetOrdinal then puts it back in the old place.
                loDatetime.ColumnName = loColumn.ColumnName;
                loDatetime.SetOrdinal(lnOrdinal);
            }
            if (laDates.Count > 0)
            {
                // Writing the new column marks every row Modified. Accepting restores the
                // Unchanged state that ODP.NET's Fill leaves, because a DataAdapter accepts
                // changes during fill by default.
                loTable.AcceptChanges();
            }
            return lnRows;
        }

        public void Dispose()
        {
            loAdapter.Dispose();
        }

        private static string Translate(string tcStatement)
        {
            return Regex.Replace(tcStatement, @"\(\s*\+\s*\)", "");
        }
    }
}
