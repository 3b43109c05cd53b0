using System;

namespace Pribemex.DB.Base
{
    /// <summary>
    /// Marks a driver class with its numeric type and assembly name; AllowMultiple = false allows
    /// only one pair per class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DBDriverAttribute(int dbDriverType,string dbDriverName) : Attribute
    {
        public int DBDrvierType { get; } = dbDriverType;
        public string DBDriverName { get; } = dbDriverName;

        /// <summary>
        /// The same mark with the type given as a DatabaseType, stored as its number.
        /// </summary>
        public DBDriverAttribute(Common.DatabaseType dbDriverType, string dbDriverName) : this((int)dbDriverType, dbDriverName) { }
    }
}
