/*
 * Caches schema metadata and answers position-based lookups for tables and for one table's
 * columns, indexes, foreign keys, primary keys and dependent tables. A subclass supplies the raw
 * lists through the abstract Get... methods, and the Internal... helpers copy them into private
 * lists that act as caches. The table list loads on the first DoGetCount call and is then kept.
 * Each per-table list holds one table at a time: its count method reloads it for the given table,
 * and the matching name, info and column getters read it without reloading, so the count call for
 * that table must come first. Out-of-range positions yield empty text, null or zero rather than
 * exceptions.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pribemex.DB.Base
{
    public abstract class TableSchemaBase
    {
        /// <summary>
        /// Table list filled by InternalGetTables; every iTableIndex argument in this class is a
        /// position in this list.
        /// </summary>
        private readonly List<DBObject> _tables;
        /// <summary>
        /// These per-kind lists cache one table at a time. The latest count call for a kind clears
        /// its list and refills it for that table, and the other getters of that kind read the list
        /// as it stands.
        /// </summary>
        private readonly List<IIndexSchema> _indexes;
        private readonly List<IColumnSchema> _columns ;
        private readonly List<IForeignKeySchema> _foreignKeys;
        private readonly List<IPrimaryKeySchema> _primaryKeys;
        private readonly List<DBObject> _dependentTables;

        /// <summary>
        /// Exposed to subclasses so their Get... implementations can run queries and use the SQL
        /// helper and metadata type schema.
        /// </summary>
        protected readonly IDBDriver _dbDriver;
        protected readonly ISQLHelper _sqlHelper;
        protected readonly IMetadataTypeSchema _metadataTypeSchema;

        /// <summary>
        /// The driver must be non-null because it is dereferenced here to fill the two helpers
        /// through out parameters; every cache starts empty.
        /// </summary>
        public TableSchemaBase(IDBDriver dbDriver)
        {
            _dbDriver = dbDriver;
            _dbDriver.GetSQLHelper(out _sqlHelper);
            _dbDriver.GetMetadataTypeSchema(out _metadataTypeSchema);
            _tables = new List<DBObject>();
            _columns = new List<IColumnSchema>();
            _indexes = new List<IIndexSchema>();
            _foreignKeys = new List<IForeignKeySchema>();
            _primaryKeys = new List<IPrimaryKeySchema>();
            _dependentTables = new List<DBObject>();
        }

        /// <summary>
        /// Each hook returns the raw entries for one kind. Its result is passed to List.AddRange,
        /// which throws on null, so a hook has to return a list even when it finds nothing.
        /// </summary>
        protected abstract IList<DBObject> GetTables();
        protected abstract IList<IIndexSchema> GetIndex(string strOwner, string strName);
        protected abstract IList<IForeignKeySchema> GetForeignKey(string strOwner, string strName);
        protected abstract IList<IPrimaryKeySchema> GetPrimaryKey(string strOwner, string strName);
        protected abstract IList<IColumnSchema> GetColumns(string strOwner, string strName);
        protected abstract IList<DBObject> GetDependentTable(string strOwner, string strName);

        /// <summary>
        /// Loads the table list on first use; position-based table lookups such as DoGetName see
        /// only what this call has loaded.
        /// </summary>
        public int DoGetCount() 
        { 
            return InternalGetTables().Count;
        }

        /// <summary>
        /// Returns empty text for a negative position, a position past the end, or any call made
        /// before DoGetCount has loaded the tables.
        /// </summary>
        public string DoGetName(int iTableIndex)
        {
            var table = InternalGetTable(iTableIndex);
            if (table != null)
            {
                return table.Name;
            }

            return string.Empty;
        }
        
        public string DoGetOwner(int iTableIndex)
        {
            var table = InternalGetTable(iTableIndex);
            if (table != null)
            {
                return table.Owner;
            }

            return string.Empty;
        }

        /// <summary>
        /// Zero marks a position that matches no loaded table.
        /// </summary>
        public int DoGetObjectId(int iTableIndex)
        {
            var table = InternalGetTable(iTableIndex);
            if (table != null)
            {
                return table.ObjectId;
            }

            return 0;
        }
        
        /// <summary>
        /// Runs the given query and reads an int from column 0 of every returned row, so the last
        /// row wins; with no rows or a failed query the result stays 0.
        /// </summary>
        public int DoGetObjectId(string sqlText)
        {
            int objectId = 0;
            var ret = ExecuteSql(sqlText, reader
                =>
            {
                reader.GetInt(0, out objectId);
            });

            return objectId;
        }

        /// <summary>
        /// False both for a non-system table and for a position that matches no loaded table.
        /// </summary>
        public bool DoGetIsSystem(int iTableIndex)
        {
            var table = InternalGetTable(iTableIndex);
            return table != null && table.IsSystem;
        }
        
        /// <summary>
        /// Decides by owner alone through the SQL helper; the table name plays no part.
        /// </summary>
        public bool DoGetIsSystem(string strOwner, string strTable)
        {
            return _sqlHelper.IsSystemOwner(strOwner);
        }

        /// <summary>
        /// Unlike the name and owner getters, a missing table yields null here rather than empty
        /// text.
        /// </summary>
        public string? DoGetComments(int iTableIndex)
        {
            var table = InternalGetTable(iTableIndex);
            if (table != null)
            {
                return table.Comments;
            }

            return null;
        }

        /// <summary>
        /// Reads column 0 of each row, and the last row wins; no rows, a failed query or a database
        /// null all give an empty string.
        /// </summary>
        public string DoGetComments(string sqlText)
        {
            object? comments = null;
            var ret = ExecuteSql(sqlText, reader
                =>
            {
                reader.GetValue(0, out comments);
            });

            if (comments == null || comments == System.DBNull.Value)
            {
                return string.Empty;
            }

            return comments.ToString();
        }

        /// <summary>
        /// Count calls pass true to reload the column cache for this table, so one must precede
        /// DoGetColumnName or DoGetColumn for the same table, for example DoGetColumnCount(2) and
        /// then DoGetColumnName(2, 0).
        /// </summary>
        public int DoGetColumnCount(int iTableIndex)
        {
            return InternalGetColumns(iTableIndex, true).Count;
        }
        
        public int DoGetColumnCount(string strOwner, string strTable)
        {
            return InternalGetColumns(strOwner, strTable, true).Count;
        }

        /// <summary>
        /// Reads the cached columns without reloading, so the result belongs to whichever table was
        /// counted last, whatever iTableIndex names.
        /// </summary>
        public string DoGetColumnName(int iTableIndex, int iColumnIndex)
        {
            var list = InternalGetColumns(iTableIndex);
            // Rejects negative and past-the-end positions, so a bad position yields empty text
            // instead of an exception.
            if (iColumnIndex >= 0 && list.Count > iColumnIndex)
            {
                return list[iColumnIndex].GetName();
            }
            
            return string.Empty;
        }

        public string DoGetColumnName(string strOwner, string strTable, int iColumnIndex)
        {
            var list = InternalGetColumns(strOwner, strTable);
            if (iColumnIndex >= 0 && list.Count > iColumnIndex)
            {
                return list[iColumnIndex].GetName();
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Returns the cached column object itself, or null for a position outside the cached list.
        /// </summary>
        public IColumnSchema DoGetColumn(int iTableIndex, int iColumnIndex)
        {
            var list = InternalGetColumns(iTableIndex);
            if (iColumnIndex >= 0 && list.Count > iColumnIndex)
            {
                return list[iColumnIndex];
            }

            return null;
        }

        public IColumnSchema DoGetColumn(string strOwner, string strTable, int iColumnIndex)
        {
            var list = InternalGetColumns(strOwner, strTable);
            if (iColumnIndex >= 0 && list.Count > iColumnIndex)
            {
                return list[iColumnIndex];
            }

            return null;
        }
        
        /// <summary>
        /// Reloads the foreign key cache for the table; the name and info getters below read that
        /// cache without reloading.
        /// </summary>
        public int DoGetForeignKeyCount(int iTableIndex)
        {
            return InternalGetForeignKey(iTableIndex, true).Count;
        }
        
        public int DoGetForeignKeyCount(string strOwner, string strTable)
        {
            return InternalGetForeignKey(strOwner, strTable, true).Count;
        }

        public string DoGetForeignKeyName(int iTableIndex, int iForeignKeyIndex)
        {
            var list = InternalGetForeignKey(iTableIndex);
            if (iForeignKeyIndex >= 0 && list.Count > iForeignKeyIndex)
            {
                return list[iForeignKeyIndex].GetName();
            }
            
            return string.Empty;
        }

        public string DoGetForeignKeyName(string strOwner, string strTable, int iForeignKeyIndex)
        {
            var list = InternalGetForeignKey(strOwner, strTable);
            if (iForeignKeyIndex >= 0 && list.Count > iForeignKeyIndex)
            {
                return list[iForeignKeyIndex].GetName();
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Returns the cached key object itself, so callers see the same instance as the name
        /// getter until the next count call reloads the cache.
        /// </summary>
        public IForeignKeySchema DoGetForeignKeyInfo(int iTableIndex, int iForeignKeyIndex)
        {
            var list = InternalGetForeignKey(iTableIndex);
            if (iForeignKeyIndex >= 0 && list.Count > iForeignKeyIndex)
            {
                return list[iForeignKeyIndex];
            }

            return null;
        }

        public IForeignKeySchema DoGetForeignKeyInfo(string strOwner, string strTable, int iForeignKeyIndex)
        {
            var list = InternalGetForeignKey(strOwner, strTable);
            if (iForeignKeyIndex >= 0 && list.Count > iForeignKeyIndex)
            {
                return list[iForeignKeyIndex];
            }

            return null;
        }

        /// <summary>
        /// Reloads the index cache for the table, which DoGetIndexName and DoGetIndexInfo then read
        /// as it stands.
        /// </summary>
        public int DoGetIndexCount(int iTableIndex)
        {
            return InternalGetIndex(iTableIndex, true).Count;
        }
        
        public int DoGetIndexCount(string strOwner, string strTable)
        {
            return InternalGetIndex(strOwner, strTable, true).Count;
        }

        public string DoGetIndexName(int iTableIndex, int iIndexIndex)
        {
            var list = InternalGetIndex(iTableIndex);
            if (iIndexIndex >= 0 && list.Count > iIndexIndex)
            {
                return list[iIndexIndex].GetName();
            }
            
            return string.Empty;
        }

        public string DoGetIndexName(string strOwner, string strTable, int iIndexIndex)
        {
            var list = InternalGetIndex(strOwner, strTable);
            if (iIndexIndex >= 0 && list.Count > iIndexIndex)
            {
                return list[iIndexIndex].GetName();
            }
            
            return string.Empty;
        }

        public IIndexSchema DoGetIndexInfo(int iTableIndex, int iIndexIndex)
        {
            var list = InternalGetIndex(iTableIndex);
            if (iIndexIndex >= 0 && list.Count > iIndexIndex)
            {
                return list[iIndexIndex];
            }

            return null;
        }

        public IIndexSchema DoGetIndexInfo(string strOwner, string strTable, int iIndexIndex)
        {
            var list = InternalGetIndex(strOwner, strTable);
            if (iIndexIndex >= 0 && list.Count > iIndexIndex)
            {
                return list[iIndexIndex];
            }

            return null;
        }
        
        /// <summary>
        /// Reloads the primary key cache for the table; the later name and info getters read it
        /// without reloading.
        /// </summary>
        public int DoGetPrimaryKeyCount(int iTableIndex)
        {
            return InternalGetPrimaryKey(iTableIndex, true).Count;
        }
        
        public int DoGetPrimaryKeyCount(string strOwner, string strTable)
        {
            return InternalGetPrimaryKey(strOwner, strTable, true).Count;
        }

        public string DoGetPrimaryKeyName(int iTableIndex, int iPrimaryKeyIndex)
        {
            var list = InternalGetPrimaryKey(iTableIndex);
            if (iPrimaryKeyIndex >= 0 && list.Count > iPrimaryKeyIndex)
            {
                return list[iPrimaryKeyIndex].GetName();
            }

            return string.Empty;
        }

        public string DoGetPrimaryKeyName(string strOwner, string strTable, int iPrimaryKeyIndex)
        {
            var list = InternalGetPrimaryKey(strOwner, strTable);
            if (iPrimaryKeyIndex >= 0 && list.Count > iPrimaryKeyIndex)
            {
                return list[iPrimaryKeyIndex].GetName();
            }

            return string.Empty;
        }
        
        public IPrimaryKeySchema DoGetPrimaryKeyInfo(int iTableIndex, int iPrimaryKeyIndex)
        {
            var list = InternalGetPrimaryKey(iTableIndex);
            if (iPrimaryKeyIndex >= 0 && list.Count > iPrimaryKeyIndex)
            {
                return list[iPrimaryKeyIndex];
            }

            return null;
        }

        public IPrimaryKeySchema DoGetPrimaryKeyInfo(string strOwner, string strTable, int iPrimaryKeyIndex)
        {
            var list = InternalGetPrimaryKey(strOwner, strTable);
            if (iPrimaryKeyIndex >= 0 && list.Count > iPrimaryKeyIndex)
            {
                return list[iPrimaryKeyIndex];
            }

            return null;
        }

        /// <summary>
        /// Reloads the dependent table cache, which the name, owner and sequence getters then read.
        /// </summary>
        public int DoGetDependentTableCount(int iTableIndex)
        {
            return InternalGetDependentTable(iTableIndex, true).Count;
        }
        
        public int DoGetDependentTableCount(string strOwner, string strTable)
        {
            return InternalGetDependentTable(strOwner, strTable, true).Count;
        }

        /// <summary>
        /// A position outside the cache gives null here, not the empty text returned for columns or
        /// keys.
        /// </summary>
        public string DoGetDependentTableName(int iTableIndex, int iDependentTableIndex)
        {
            var list = InternalGetDependentTable(iTableIndex);
            if (list.Count > iDependentTableIndex && iDependentTableIndex >= 0)
            {
                return list[iDependentTableIndex].Name;
            }

            return null;
        }

        public string DoGetDependentTableName(string strOwner, string strTable, int iDependentTableIndex)
        {
            var list = InternalGetDependentTable(strOwner, strTable);
            if (list.Count > iDependentTableIndex && iDependentTableIndex >= 0)
            {
                return list[iDependentTableIndex].Name;
            }

            return null;
        }

        public string DoGetDependentTableOwner(int iTableIndex, int iDependentTableIndex)
        {
            var list = InternalGetDependentTable(iTableIndex);
            if (list.Count > iDependentTableIndex && iDependentTableIndex >= 0)
            {
                return list[iDependentTableIndex].Owner;
            }

            return null;
        }

        public string DoGetDependentTableOwner(string strOwner, string strTable, int iDependentTableIndex)
        {
            var list = InternalGetDependentTable(strOwner, strTable);
            if (list.Count > iDependentTableIndex && iDependentTableIndex >= 0)
            {
                return list[iDependentTableIndex].Owner;
            }

            return null;
        }

        /// <summary>
        /// Returns the entry's Number, or 0 when the position is out of range.
        /// </summary>
        public int DoGetDependentTableSequence(int iTableIndex, int iDependentTableIndex)
        {
            var list = InternalGetDependentTable(iTableIndex);
            if (list.Count > iDependentTableIndex && iDependentTableIndex >= 0)
            {
                return list[iDependentTableIndex].Number;
            }

            return 0;
        }

        public int DoGetDependentTableSequence(string strOwner, string strTable, int iDependentTableIndex)
        {
            var list = InternalGetDependentTable(strOwner, strTable);
            if (list.Count > iDependentTableIndex && iDependentTableIndex >= 0)
            {
                return list[iDependentTableIndex].Number;
            }

            return 0;
        }

        /// <summary>
        /// Skips the query when there is no driver or no result. Otherwise it calls the optional
        /// callback once per row while Read returns SUCCESS with data and closes the reader in
        /// finally; callers here get their values through the callback.
        /// </summary>
        protected bool ExecuteSql(string sqlText, System.Action<IDataReader> readData)
        {
            if (_dbDriver != null)
            {
                var ret = _dbDriver.ExecuteQuery(sqlText, DBDriverCommandBehavior.DEFAULT, null, out var dataReader);
                if (ret != null && ret.GetDBCode() == DBDriverConstants.SUCCESS)
                {
                    try
                    {
                        while (dataReader.Read(out var hasData) == DBDriverConstants.SUCCESS && hasData)
                        {
                            readData?.Invoke(dataReader);
                        }
                    }
                    finally
                    {
                        dataReader?.Close();
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// An empty cache triggers a load, so if GetTables returns no rows the next call queries
        /// again instead of keeping the empty result.
        /// </summary>
        private IList<DBObject> InternalGetTables()
        {
            if (_tables.Count < 1)
            {
                var tables = GetTables();
                _tables.AddRange(tables);
            }
            
            return _tables;
        }
        /// <summary>
        /// Reads the cache as it stands and never loads it, which is why DoGetCount has to run
        /// first.
        /// </summary>
        private DBObject InternalGetTable(int tableIndex)
        {
            if (tableIndex >= 0 && _tables.Count > tableIndex)
            {
                return _tables[tableIndex];
            }

            return null;
        }

        /// <summary>
        /// Matches owner and name with case-sensitive ordinal string equality and returns the first
        /// hit, or null.
        /// </summary>
        private DBObject InternalGetTable(string strOwner, string strTable)
        {
            return _tables.FirstOrDefault(m =>
                m.Owner.Equals(strOwner) && m.Name.Equals(strTable));
        }
        
        /// <summary>
        /// Turns the table position into owner and name first. An unknown position gives empty
        /// strings, and with reacquire set the cache is then cleared and left empty.
        /// </summary>
        private IList<IColumnSchema> InternalGetColumns(int iTableIndex, bool reacquireColumns = false)
        {
            var strOwner = DoGetOwner(iTableIndex);
            var strTable = DoGetName(iTableIndex);
            return InternalGetColumns(strOwner, strTable, reacquireColumns);
        }
        
        /// <summary>
        /// With reacquire set, the cache is cleared before loading, so a blank table name leaves it
        /// empty. Unlike the other kinds, only the table name is checked, so columns still load
        /// when the owner is blank.
        /// </summary>
        private IList<IColumnSchema> InternalGetColumns(string strOwner, string strTable, bool reacquireColumns = false)
        {
            if (reacquireColumns)
            {
                _columns.Clear();
                if (!string.IsNullOrWhiteSpace(strTable))
                {
                    var columns = GetColumns(strOwner, strTable);
                    _columns.AddRange(columns);
                }
            }

            return _columns;
        }

        private IList<IIndexSchema> InternalGetIndex(int iTableIndex, bool reacquireIndex = false)
        {
            var strOwner = DoGetOwner(iTableIndex);
            var strTable = DoGetName(iTableIndex);

            return InternalGetIndex(strOwner, strTable, reacquireIndex);
        }
        /// <summary>
        /// Both owner and table must be non-blank before the subclass is asked; otherwise the
        /// cleared cache stays empty.
        /// </summary>
        private IList<IIndexSchema> InternalGetIndex(string strOwner, string strTable, bool reacquireIndex = false)
        {
            if (reacquireIndex)
            {
                _indexes.Clear();
                if (!string.IsNullOrWhiteSpace(strOwner) && !string.IsNullOrWhiteSpace(strTable))
                {
                    var indexes = GetIndex(strOwner, strTable);
                    _indexes.AddRange(indexes);
                }
            }

            return _indexes;
        }

        private IList<IForeignKeySchema> InternalGetForeignKey(int iTableIndex, bool reacquireForeignKey = false)
        {
            var strOwner = DoGetOwner(iTableIndex);
            var strTable = DoGetName(iTableIndex);
            return InternalGetForeignKey(strOwner, strTable, reacquireForeignKey);
        }

        private IList<IForeignKeySchema> InternalGetForeignKey(string strOwner, string strTable,
            bool reacquireForeignKey = false)
        {
            if (reacquireForeignKey)
            {
                _foreignKeys.Clear();
                if (!string.IsNullOrWhiteSpace(strOwner) && !string.IsNullOrWhiteSpace(strTable))
                {
                    var foreignKeys = GetForeignKey(strOwner, strTable);
                    _foreignKeys.AddRange(foreignKeys);
                }
            }


            return _foreignKeys;
        }

        private IList<IPrimaryKeySchema> InternalGetPrimaryKey(int iTableIndex, bool reacquirePrimaryKey = false)
        {
            var strOwner = DoGetOwner(iTableIndex);
            var strTable = DoGetName(iTableIndex);

            return InternalGetPrimaryKey(strOwner, strTable, reacquirePrimaryKey);
        }

        private IList<IPrimaryKeySchema> InternalGetPrimaryKey(string strOwner, string strTable,
            bool reacquirePrimaryKey = false)
        {
            if (reacquirePrimaryKey)
            {
                _primaryKeys.Clear();
                if (!string.IsNullOrWhiteSpace(strOwner) && !string.IsNullOrWhiteSpace(strTable))
                {
                    var primaryKeys = GetPrimaryKey(strOwner, strTable);
                    _primaryKeys.AddRange(primaryKeys);
                }
            }

            return _primaryKeys;
        }

        /// <summary>
        /// Resolves owner and name only when reloading; without reacquire the cache is returned
        /// untouched, as in the string overload.
        /// </summary>
        private IList<DBObject> InternalGetDependentTable(int iTableIndex, bool reacquireDepTable = false)
        {
            if (reacquireDepTable)
            {
                var strOwner = DoGetOwner(iTableIndex);
                var strTable = DoGetName(iTableIndex);
                _dependentTables.Clear();
                if (!string.IsNullOrWhiteSpace(strOwner) && !string.IsNullOrWhiteSpace(strTable))
                {
                    var tables = GetDependentTable(strOwner, strTable);
                    _dependentTables.AddRange(tables);
                }
            }


            return _dependentTables;
        }
        /// <summary>
        /// Shares one cache with the position overload, so a count by position or by name replaces
        /// whatever the other loaded.
        /// </summary>
        private IList<DBObject> InternalGetDependentTable(string strOwner, string strTable, bool reacquireDepTable = false)
        {
            if (reacquireDepTable)
            {
                _dependentTables.Clear();
                if (!string.IsNullOrWhiteSpace(strOwner) && !string.IsNullOrWhiteSpace(strTable))
                {
                    var tables = GetDependentTable(strOwner, strTable);
                    _dependentTables.AddRange(tables);
                }
            }


            return _dependentTables;
        }
    }
}
