/*
 * Gives the partial class an empty parameterless constructor, so only the BllDisposable base
 * constructor runs.
 */
using Oracle.ManagedDataAccess.Client;

namespace marginstatement
{
    public partial class marginregulatorystatement : BLL.BllDisposable
    {
        public marginregulatorystatement()
        {
        }
    }
}
