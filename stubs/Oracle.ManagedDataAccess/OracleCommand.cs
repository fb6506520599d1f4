// Stand-in for ODP.NET's OracleCommand: the adapter's select command; its bind parameters go to Npgsql's command.
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleCommand
    {
        private NpgsqlCommand loCommand;

        internal OracleCommand(NpgsqlCommand toCommand)
        {
            loCommand = toCommand;
        }

        // Npgsql binds :name placeholders by name in any case
        public bool BindByName { get; set; }

        public OracleParameterCollection Parameters
        {
            get { return new OracleParameterCollection(loCommand.Parameters); }
        }
    }
}
