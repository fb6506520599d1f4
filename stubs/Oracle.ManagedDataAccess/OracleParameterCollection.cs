// Stand-in for ODP.NET's OracleParameterCollection: adds the bind parameters to Npgsql's command.
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleParameterCollection
    {
        private NpgsqlParameterCollection laParameters;

        internal OracleParameterCollection(NpgsqlParameterCollection taParameters)
        {
            laParameters = taParameters;
        }

        public void Add(string tcName, object toValue)
        {
            laParameters.AddWithValue(tcName, toValue);
        }
    }
}
