using System;
using System.Runtime.InteropServices;

namespace Pribemex.DB.Sharing
{
    /// <summary>
    /// Represents a proxy that encapsulates a connection and a transaction.
    /// </summary>
    [ComVisible(true)]
    [Guid("EE2FF98C-6688-4621-B45C-6E382AB1027F")]
    public interface IAdoConnectionProxy
    {
        /// <summary>
        /// Typed as object so COM clients can pass any connection.
        /// </summary>
        object Connection { get; set; }

        object Transaction { get; set; }

        /// <summary>
        /// Raised each time Transaction is set.
        /// </summary>
        event EventHandler TransactionChanged;
    }
}
