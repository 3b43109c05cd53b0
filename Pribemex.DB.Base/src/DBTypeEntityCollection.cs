/*
 * Abstract lookup of the DBTypeEntity descriptions a driver supports, by type name or by CLR type;
 * the IDBValue overload takes the value's CLR type and reuses Find(Type).
 */
using System;
using System.Collections.Generic;

namespace Pribemex.DB.Base
{
    public abstract class DBTypeEntityCollection
    {
        public abstract IReadOnlyList<DBTypeEntity> DBTypeEntrys { get; }

        public abstract DBTypeEntity? Find(string typeName);

        public abstract DBTypeEntity? Find(Type clrType);

        public virtual DBTypeEntity? Find(IDBValue dbValue)
        {
            var clrType = dbValue.GetCSType();
            return Find(clrType);
        }
    }
}
