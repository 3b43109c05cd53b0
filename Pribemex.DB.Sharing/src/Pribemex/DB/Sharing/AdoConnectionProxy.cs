using System;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace Pribemex.DB.Sharing
{
    /// <summary>
    /// Defines a proxy that encapsulates a connection and a transaction.
    /// </summary>
    [ComVisible(true)]
    [Guid("EF8632D7-65AF-44C1-AEFF-3B0E876E117B")]
    public class AdoConnectionProxy : IAdoConnectionProxy
    {
        private IDbConnection _connection;
        private IDbTransaction _transaction;
        
        /// <summary>
        /// Occurs when the <see cref="IDbTransaction"/> object is changed.
        /// </summary>
        public event EventHandler TransactionChanged;

        /// <summary>
        /// Gets or sets the <see cref="DbConnection"/> encapsulated in this instance.
        /// </summary>
        public virtual object Connection
        {
            get => _connection;
            // A value that is not an IDbConnection is stored as null instead of throwing, so the
            // getter then returns null.
            set => _connection = value as IDbConnection;
        }

        /// <summary>
        /// Gets or sets the <see cref="DbTransaction"/> encapsulated in this instance.
        /// </summary>
        public virtual object Transaction
        {
            get => _transaction;
            set
            {
                // Non-IDbTransaction values become null, as with Connection.
                _transaction = value as IDbTransaction;
                // Fires on every set, even when the value is unchanged or null; the stored
                // transaction, possibly null, is passed as sender rather than this proxy.
                TransactionChanged?.Invoke(_transaction, EventArgs.Empty);
            }
        }
    }
}
