using System;

namespace BLL
{
    /// <summary>
    /// Dispose only suppresses finalization; this class holds and releases no resources.
    /// </summary>
    public class BllDisposable : IDisposable
    {
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
