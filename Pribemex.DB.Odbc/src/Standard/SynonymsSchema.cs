/*
 * Provides synonym metadata for the Standard ODBC driver, supplying no synonyms at all. Both
 * overrides that feed SynonymsSchemaBase return new empty lists. The public counts, names and
 * column lookups forward to the base Do-methods, so they answer from those empty lists. The
 * definition lookups and the name-based IsSystem return fixed values without consulting anything.
 */
using System.Collections.Generic;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.Standard
{
    internal class SynonymsSchema : SynonymsSchemaBase, ISynonymsSchema
    {
        public SynonymsSchema(IDBDriver dbDriver) : base(dbDriver)
        {
        }

        public int GetCount()
        {
            return DoGetCount();
        }

        public int GetColumnCount(int synonymsIndex)
        {
            return DoGetColumnCount(synonymsIndex);
        }

        public int GetColumnCount(string strOwner, string strName)
        {
            return DoGetColumnCount(strOwner, strName);
        }

        public string GetName(int synonymsIndex)
        {
            return DoGetName(synonymsIndex);
        }

        public string GetOwner(int synonymsIndex)
        {
            return DoGetOwner(synonymsIndex);
        }

        public string GetDefinition(int synonymsIndex)
        {
            // Returns an empty string for any index, including out-of-range ones, because no
            // synonym data is read.
            return string.Empty;
        }

        public string GetDefinition(string strOwner, string strName)
        {
            return string.Empty;
        }

        public IColumnSchema GetColumnInfo(int synonymsIndex, int columnIndex)
        {
            return DoGetColumnInfo(synonymsIndex, columnIndex);
        }

        public IColumnSchema GetColumnInfo(string strOwner, string strName, int columnIndex)
        {
            return DoGetColumnInfo(strOwner, strName, columnIndex);
        }

        public bool IsSystem(int iIndex)
        {
            // The index form asks the base class, while the owner-and-name overload below always
            // answers false.
            return DoGetIsSystem(iIndex);
        }

        public bool IsSystem(string strOwner, string strName)
        {
            return false;
        }

        protected override IList<DBObject> GetSynonyms()
        {
            // A fresh empty list is built on every call, so callers cannot share or alter a cached
            // collection through it.
            var dbObjects = new List<DBObject>();
            return dbObjects;
        }

        protected override IList<IColumnSchema> GetSynonymColumns(string strOwner, string strName)
        {
            // Every owner and name, including null, gets an empty column list.
            return new List<IColumnSchema>();
        }
    }
}
