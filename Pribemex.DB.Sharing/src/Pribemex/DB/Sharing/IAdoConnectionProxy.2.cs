/*
 * Holds a database connection and transaction behind COM-visible properties typed as object. Each
 * setter keeps the value only if it implements the matching System.Data interface. Setting
 * Transaction notifies TransactionChanged subscribers.
 */
using System;
using System.Runtime.InteropServices;

namespace Pribemex.DB.Sharing
{
    [Guid("EE2FF98C-6688-4621-B45C-6E382AB1027F")]
    [ComVisible(true)]
    public interface IAdoConnectionProxy
    {
        object Connection { get; set; }
        object Transaction { get; set; }

        event EventHandler TransactionChanged;
    }

    [Guid("EF8632D7-65AF-44C1-AEFF-3B0E876E117B")]
    [ComVisible(true)]
    public class AdoConnectionProxy : IAdoConnectionProxy
    {
        private System.Data.IDbConnection _connection;
        private System.Data.IDbTransaction _transaction;

        public event EventHandler TransactionChanged;

        public virtual object Connection
        {
            get
            {
                return this._connection;
            }
            set
            {
                // A value that is not an IDbConnection is stored as null, so the getter then
                // returns null instead of the object passed in.
                this._connection = value as System.Data.IDbConnection;
            }
        }

        public virtual object Transaction
        {
            get
            {
                return this._transaction;
            }
            set
            {
                this._transaction = value as System.Data.IDbTransaction;
                // Fires on every set, even when the value is unchanged or became null; the sender
                // is the stored transaction, not this proxy.
                TransactionChanged?.Invoke(this._transaction, EventArgs.Empty);
            }
        }
    }
}
