using System;

namespace Pribemex.DB.Base
{
    /// <summary>
    /// Marks a driver class with its numeric type (or DatabaseType) and assembly name; AllowMultiple = false allows
    /// only one pair per class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DBDriverAttribute(int dbDriverType,string dbDriverName) : Attribute
    {
        public int DBDrvierType { get; } = dbDriverType;
        public string DBDriverName { get; } = dbDriverName;

        public DBDriverAttribute(Common.DatabaseType dbDriverType, string dbDriverName) : this((int)dbDriverType, dbDriverName) { }
    }
}
