/*
 * Reads table metadata from an ASE catalog for the ODBC driver: tables, columns, foreign keys,
 * indexes, primary keys and the tables that reference a given table. The public ITableSchema
 * members forward to Do* methods of TableSchemaBase. The protected overrides supply the ASE data:
 * each formats a catalog query or sp_helpindex call, runs it through ExecuteSql with a row
 * callback, and turns each row into schema objects. Owner and table names go into the SQL as
 * quoted literals after EscapeSqlLiteral doubles their quotes. The nested index classes hold the
 * column positions each callback reads, so they must follow the column order of the matching
 * query.
 */
using Pribemex.DB.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pribemex.DB.Odbc.ASE
{


    /// <summary>
    /// Description: implementation of ITableSchema, manage the table structure.
    /// </summary>

    internal class TableSchema : TableSchemaBase, ITableSchema
    {
        #region constructor

        public TableSchema(IDBDriver dbDriver) : base(dbDriver) { }
        #endregion
        #region const values
        /// <summary>
        /// Lists user tables (type U) and system tables (type S) from sysobjects. remarks is always
        /// selected as null, and issystem is 1 only for type S. The column order must match
        /// TableInfoIndex.
        /// </summary>
        private readonly string _tableSqlText = "select id, user_name(uid) as username, name, null as remarks, case type when 'S' then 1 else 0 end as issystem from sysobjects where type='U' or type = 'S'";
        /// <summary>
        /// Returns the columns of one table in colid order. {0} is the owner and {1} the table, and
        /// {1} is also echoed back as the tablename column. The status bit 8 yields 'No'/'yes' for
        /// nullable, and bit 128 yields 'Yes'/'No' for identity. The default text comes from
        /// syscomments through cdefault. The column order must match ColumnInfoIndex.
        /// </summary>
        private readonly string _tableColumnSqlText = @"
select '{1}' as tablename,
       cols.name, 
       cols.colid, 
       ts.name, 
       cols.prec, 
       cols.length, 
       cols.scale, 
       case when cols.status & 8 = 0 then 'No' else 'yes' end as nullable, 
       null as colcomment, 
       cms.text as coldefvalue,
       case when cols.status & 128 = 128 then 'Yes' else 'No' end as isidentity
from syscolumns cols
left join syscomments cms on cols.cdefault = cms.id
left join systypes ts on ts.usertype=cols.usertype
where cols.id=object_id('{0}.{1}')
order by cols.colid";
        /// <summary>
        /// Returns one row per foreign key on the table given as {0} (owner.table). r1 supplies the
        /// referencing table and its key columns fokey1..fokey9. r2 is the same constraint joined
        /// on reftabid to reach the referenced table and refkey1..refkey9. Each column list is
        /// joined with ';', and the positions read are those in ForeignKeyIndex.
        /// </summary>
        private readonly string _foreignKeySqlText = @"
select object_name(r1.constrid) fkname, 
       user_name(o1.uid) ftableschema,
       object_name(o1.id) ftable, 
       col_name(o1.id, r1.fokey1) + ';'+ 
       col_name(o1.id, r1.fokey2) + ';'+ 
       col_name(o1.id, r1.fokey3) + ';'+ 
       col_name(o1.id, r1.fokey4) + ';'+ 
       col_name(o1.id, r1.fokey5) + ';'+ 
       col_name(o1.id, r1.fokey6) + ';'+ 
       col_name(o1.id, r1.fokey7) + ';'+
       col_name(o1.id, r1.fokey8) + ';'+
       col_name(o1.id, r1.fokey9) as fcols,
       user_name(o2.uid) ptableschema,
       object_name(o2.id) ptable, 
       col_name(o2.id, r1.refkey1) + ';' + 
       col_name(o2.id, r1.refkey2) + ';' + 
       col_name(o2.id, r1.refkey3) + ';' + 
       col_name(o2.id, r1.refkey4) + ';' + 
       col_name(o2.id, r1.refkey5) + ';' + 
       col_name(o2.id, r1.refkey6) + ';' + 
       col_name(o2.id, r1.refkey7) + ';' + 
       col_name(o2.id, r1.refkey8) + ';' + 
       col_name(o2.id, r1.refkey9) as pcols
  from sysreferences r1 left join sysobjects o1 on r1.tableid=o1.id, 
       sysreferences r2 left join sysobjects o2 on r2.reftabid=o2.id 
 where r1.constrid=r2.constrid and
       r1.tableid = object_id('{0}')";
        /// <summary>
        /// Calls the system procedure instead of a catalog query; its rows give the index name, key
        /// column text and a description string, read at the positions in IndexInfoIndex.
        /// </summary>
        private readonly string _indexSqlText = "sp_helpindex '{0}'";
        /// <summary>
        /// Returns the names of the table's indexes whose status2 has the 2 bit set;
        /// GetPrimaryKeyName takes the first one as the primary key.
        /// </summary>
        private readonly string _primaryKeySqlText = "select name from sysindexes where status2 & 2 = 2 and id = object_id('{0}')";
        /// <summary>
        /// Finds tables whose sysreferences rows point at {0} through reftabid, that is, tables
        /// holding foreign keys to it. seq is the constant 1.
        /// </summary>
        private readonly string _dependentTableSqlText = @"
select user_name(sysobjects.uid) own, sysobjects.name, 1 as seq
  from sysreferences left join sysobjects on tableid=sysobjects.id 
 where reftabid = object_id('{0}')";
        private readonly string _tableIdSqlText = "select object_id('{0}')";
        /// <summary>
        /// Returns the sysobjects type code, which IsSystem compares with 'S'.
        /// </summary>
        private readonly string _isSystemSqlText = "select type from sysobjects where id=object_id('{0}')";
        #endregion

        #region ITableSchema members


        public int GetCount()
        {
            //引用基类的成员
            return DoGetCount();
        }

        public string GetName(int tableIndex)
        {
            return DoGetName(tableIndex);
        }

        public string GetOwner(int tableIndex)
        {
            return DoGetOwner(tableIndex);
        }

        public string GetComments(int tableIndex)
        {
            return DoGetComments(tableIndex);
        }

        public string GetComments(string strOwner, string strTable)
        {
            return string.Empty;
        }

        public int GetObjectId(int tableIndex)
        {
            return DoGetObjectId(tableIndex);
        }

        /// <summary>
        /// Builds object_id('owner.table') with the combined name escaped, then lets the base class
        /// run it and read the id.
        /// </summary>
        public int GetObjectId(string strOwner, string strTable)
        {
            return DoGetObjectId(string.Format(this._tableIdSqlText, EscapeSqlLiteral(strOwner + "." + strTable))); ;
        }

        public bool IsSystem(int tableIndex)
        {
            return DoGetIsSystem(tableIndex);
        }

        /// <summary>
        /// Queries the type code directly rather than using the table list. If no row comes back,
        /// isSystem stays empty and the result is false. Trim lets a padded code such as 'S ' still
        /// match, ignoring case.
        /// </summary>
        public bool IsSystem(string strOwner, string strTable)
        {
            string isSystem = string.Empty;
            Action<IDataReader> action = delegate(IDataReader reader)
            {
                reader.GetString(0, out isSystem);
            };
            ExecuteSql(string.Format(this._isSystemSqlText, EscapeSqlLiteral(strOwner + "." + strTable)), action);
            return "S".Equals(isSystem?.Trim()?.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        public int GetColumnCount(int tableIndex)
        {
            return DoGetColumnCount(tableIndex);
        }

        public int GetColumnCount(string strOwner, string strTable)
        {
            return DoGetColumnCount(strOwner, strTable);
        }

        public string GetColumnName(int tableIndex, int columnIndex)
        {
            return DoGetColumnName(tableIndex, columnIndex);

        }

        public string GetColumnName(string strOwner, string strTable, int iColumnIndex)
        {
            return DoGetColumnName(strOwner, strTable, iColumnIndex);
        }

        public IColumnSchema GetColumnInfo(int tableIndex, int columnIndex)
        {
            return DoGetColumn(tableIndex, columnIndex);
        }

        public IColumnSchema GetColumnInfo(string strOwner, string strTable, int iColumnIndex)
        {
            return DoGetColumn(strOwner, strTable, iColumnIndex);
        }

        public int GetForeignKeyCount(int tableIndex)
        {
            return DoGetForeignKeyCount(tableIndex);
        }

        public int GetForeignKeyCount(string strOwner, string strTable)
        {
            return DoGetForeignKeyCount(strOwner, strTable);
        }

        public string GetForeignKeyName(int tableIndex, int foreignKeyIndex)
        {
            return DoGetForeignKeyName(tableIndex, foreignKeyIndex);
        }

        public string GetForeignKeyName(string strOwner, string strTable, int iForeignKeyIndex)
        {
            return DoGetForeignKeyName(strOwner, strTable, iForeignKeyIndex);
        }

        public IForeignKeySchema GetForeignKeyInfo(int tableIndex, int foreignKeyIndex)
        {
            return DoGetForeignKeyInfo(tableIndex, foreignKeyIndex);
        }

        public IForeignKeySchema GetForeignKeyInfo(string strOwner, string strTable, int iForeignKeyIndex)
        {
            return DoGetForeignKeyInfo(strOwner, strTable, iForeignKeyIndex);
        }

        public int GetIndexCount(int tableIndex)
        {
            return DoGetIndexCount(tableIndex);
        }

        public int GetIndexCount(string strOwner, string strTable)
        {
            return DoGetIndexCount(strOwner, strTable);
        }

        public string GetIndexName(int tableIndex, int indexIndex)
        {
            return DoGetIndexName(tableIndex, indexIndex);
        }

        public string GetIndexName(string strOwner, string strTable, int iIndexIndex)
        {
            return DoGetIndexName(strOwner, strTable, iIndexIndex);
        }

        public IIndexSchema GetIndexInfo(int tableIndex, int indexIndex)
        {
            return DoGetIndexInfo(tableIndex, indexIndex);
        }

        public IIndexSchema GetIndexInfo(string strOwner, string strTable, int iIndexIndex)
        {
            return DoGetIndexInfo(strOwner, strTable, iIndexIndex);
        }

        public int GetPrimaryKeyCount(int tableIndex)
        {
            return DoGetPrimaryKeyCount(tableIndex);
        }

        public int GetPrimaryKeyCount(string strOwner, string strTable)
        {
            return DoGetPrimaryKeyCount(strOwner, strTable);
        }

        public string GetPrimaryKeyName(int tableIndex, int primaryKeyIndex)
        {
            return DoGetPrimaryKeyName(tableIndex, primaryKeyIndex);
        }

        public string GetPrimaryKeyName(string strOwner, string strTable, int iPrimaryKeyIndex)
        {
            return DoGetPrimaryKeyName(strOwner, strTable, iPrimaryKeyIndex);
        }

        public IPrimaryKeySchema GetPrimaryKeyInfo(int tableIndex, int primaryKeyIndex)
        {
            return DoGetPrimaryKeyInfo(tableIndex, primaryKeyIndex);
        }

        public IPrimaryKeySchema GetPrimaryKeyInfo(string strOwner, string strTable, int iPrimaryKeyIndex)
        {
            return DoGetPrimaryKeyInfo(strOwner, strTable, iPrimaryKeyIndex);
        }

        public int GetDependentTableCount(int iTableIndex)
        {
            return DoGetDependentTableCount(iTableIndex);
        }

        public int GetDependentTableCount(string strOwner, string strName)
        {
            return DoGetDependentTableCount(strOwner, strName);
        }

        public int GetDependentTableSequence(int iTableIndex, int iDependentTableIndex)
        {
            return DoGetDependentTableSequence(iTableIndex, iDependentTableIndex);
        }

        public int GetDependentTableSequence(string strOwner, string strName, int iDependentTableIndex)
        {
            return DoGetDependentTableSequence(strOwner, strName, iDependentTableIndex);
        }

        public string GetDependentTableName(int iTableIndex, int iDependentTableIndex)
        {
            return DoGetDependentTableName(iTableIndex, iDependentTableIndex);
        }

        public string GetDependentTableName(string strOwner, string strName, int iDependentTableIndex)
        {
            return DoGetDependentTableName(strOwner, strName, iDependentTableIndex);
        }

        public string GetDependentTableOwner(int iTableIndex, int iDependentTableIndex)
        {
            return DoGetDependentTableOwner(iTableIndex, iDependentTableIndex);
        }

        public string GetDependentTableOwner(string strOwner, string strName, int iDependentTableIndex)
        {
            return DoGetDependentTableOwner(strOwner, strName, iDependentTableIndex);
        }
        #endregion

        #region TableSchemaBase abstract method implements	
        /// <summary>
        /// Runs the table list query once. Each row becomes a DBObject that uses the table name for
        /// both name arguments and is marked as system when issystem is 1.
        /// </summary>
        protected override IList<DBObject> GetTables()
        {
            IList<DBObject> tables = new List<DBObject>();
            Action<IDataReader> action = delegate(IDataReader reader)
            {
                int objectId = 0;
                reader.GetInt(TableInfoIndex.OBJECTID_INDEX, out objectId);
                string owner;
                reader.GetString(TableInfoIndex.OWNER_INDEX, out owner);
                string name;
                reader.GetString(TableInfoIndex.NAME_INDEX, out name);
                object obj;
                reader.GetValue(TableInfoIndex.COMMENT_INDEX, out obj);
                int typeValue;
                reader.GetInt(TableInfoIndex.ISSYSTEM_INDEX, out typeValue);
                // The query always selects remarks as null, so the comment is null unless the
                // reader reports a non-null object.
                tables.Add(new DBObject(objectId, name, name, owner, obj != null ? obj.ToString() : null, typeValue == 1));
            };
            ExecuteSql(_tableSqlText, action);
            return tables;
        }

        /// <summary>
        /// Reads each column row of one table into a ColumnSchema. Owner and table are passed
        /// separately because the query needs them as {0} and {1}.
        /// </summary>
        protected override IList<IColumnSchema> GetColumns(string strOwner, string strName)
        {
            IList<IColumnSchema> columns = new List<IColumnSchema>();
            Action<IDataReader> action = delegate(IDataReader reader)
            {
                string tableName;
                reader.GetString(ColumnInfoIndex.TABLE_INDEX, out tableName);
                string columnName;
                reader.GetString(ColumnInfoIndex.NAME_INDEX, out columnName);
                int number;
                reader.GetInt(ColumnInfoIndex.NUMBER_INDEX,out number);
                int length;
                reader.GetInt(ColumnInfoIndex.LENGTH_INDEX,out length);
                string nullable;
                reader.GetString(ColumnInfoIndex.NULLABLE_INDEX,out nullable);
                string dataType;
                reader.GetString(ColumnInfoIndex.DATATYPE_INDEX,out dataType);
                string isIdentity;
                reader.GetString(ColumnInfoIndex.IDENTITY_INDEX, out isIdentity);
                string comment = null;
                bool isDBNull;
                // The comment is read only when the null check itself succeeds and reports
                // non-null; otherwise it stays null. The same guard protects the default value,
                // precision and scale, which stay null or 0 when the catalog has null.
                if ( reader.IsDBNull(ColumnInfoIndex.COMMENT_INDEX,out isDBNull)==DBDriverConstants.SUCCESS && !isDBNull)
                {
                    reader.GetString(ColumnInfoIndex.COMMENT_INDEX, out comment);
                }

                string defaultValue = null;
                if (reader.IsDBNull(ColumnInfoIndex.DEFAULTVALUE_INDEX, out isDBNull) == DBDriverConstants.SUCCESS && !isDBNull)
                {
                    reader.GetString(ColumnInfoIndex.DEFAULTVALUE_INDEX, out defaultValue);
                    // syscomments holds the whole default clause, so the leading keyword is cut
                    // off, ignoring case: 'DEFAULT 0' becomes '0', and "default 'x'" becomes "'x'"
                    // after Trim.
                    if (defaultValue.StartsWith("default", StringComparison.OrdinalIgnoreCase))
                    {
                        defaultValue = defaultValue.Substring(7).Trim();
                    }
                }

                byte procesion = 0;
                if (reader.IsDBNull(ColumnInfoIndex.PROCESION_INDEX, out isDBNull) == DBDriverConstants.SUCCESS && !isDBNull)
                {
                    reader.GetByte(ColumnInfoIndex.PROCESION_INDEX, out procesion);
                }

                byte scale = 0;
                if (reader.IsDBNull(ColumnInfoIndex.SCALE_INDEX, out isDBNull) == DBDriverConstants.SUCCESS && !isDBNull)
                {
                    reader.GetByte(ColumnInfoIndex.SCALE_INDEX, out scale);
                }

                // Adjusts the length by data type. unichar and univarchar lengths are halved (20
                // becomes 10), and nchar and nvarchar lengths are divided by 3 (30 becomes 10).
                // Integer division drops the remainder, so 31 for nchar gives 10. Other types, and
                // lengths of 0 or 1, are unchanged.
                if (length > 1)
                {
                    if (dataType.Equals("unichar", StringComparison.OrdinalIgnoreCase) || dataType.Equals("univarchar", StringComparison.OrdinalIgnoreCase))
                    {
                        length = (short)(length / 2);
                    }
                    else if (length > 1)
                    {
                        if (dataType.Equals("nchar", StringComparison.OrdinalIgnoreCase) || dataType.Equals("nvarchar", StringComparison.OrdinalIgnoreCase))
                        {
                            length = (short)(length / 3);
                        }
                    }
                }

                // The query returns 'yes' for nullable but 'Yes' for identity, so both are
                // compared ignoring case.
                bool bNullable = "YES".Equals(nullable, StringComparison.OrdinalIgnoreCase);
                bool bIdentity = "YES".Equals(isIdentity, StringComparison.OrdinalIgnoreCase);
                string fullDataType = this._sqlHelper.GetFullDataTypeName(dataType, length, procesion, scale);
                // colid starts at 1; subtracting 1 gives zero-based numbers, so colid 1 becomes 0.
                columns.Add(new ColumnSchema(number - 1, columnName, tableName, dataType, length, bNullable, comment, defaultValue, procesion, scale, bIdentity, fullDataType));
            };
            // Owner and table are escaped separately because the query quotes them together in
            // object_id('{0}.{1}') and also echoes {1} alone.
            ExecuteSql(string.Format(_tableColumnSqlText, EscapeSqlLiteral(strOwner), EscapeSqlLiteral(strName)), action);
            return columns;
        }

        /// <summary>
        /// Builds one ForeignKeySchemaBase per constraint row. The referencing table and owner come
        /// from the row's o1 columns, and the referenced table and owner come from the o2 columns.
        /// </summary>
        protected override IList<IForeignKeySchema> GetForeignKey(string strOwner, string strName)
        {
            List<ForeignKeySchemaBase> foreignKeys = new List<ForeignKeySchemaBase>();
            Action<IDataReader> action = delegate(IDataReader reader)
            {
                string keyName;
                reader.GetString(ForeignKeyIndex.NAME_INDEX, out keyName);
                string columnName;
                reader.GetString(ForeignKeyIndex.COLUMNNAME_INDEX, out columnName);
                string pkTableOwner;
                reader.GetString(ForeignKeyIndex.PKTABLEOWNER_INDEX,out pkTableOwner);
                string pkTableName;
                reader.GetString(ForeignKeyIndex.PKTABLENAME_INDEX, out pkTableName);
                string forOwner;
                reader.GetString(ForeignKeyIndex.OWNER_INDEX,out forOwner);
                string forName;
                reader.GetString(ForeignKeyIndex.TABLE_INDEX, out forName);
                ForeignKeySchemaBase keyShema = new ForeignKeySchemaBase(keyName, forName, forOwner, pkTableName, pkTableOwner, 1);
                // Splits the ';'-joined column list and numbers only the non-blank names from 1,
                // so 'cust_id;;order_id' gives (1, cust_id) and (2, order_id). A blank list leaves
                // the key with no columns.
                if (!string.IsNullOrWhiteSpace(columnName))
                {
                    string[] columns = columnName.Split(';');
                    int colseq = 1;
                    foreach (string colName in columns)
                    {
                        if (!string.IsNullOrWhiteSpace(colName))
                        {
                            keyShema.Columns.Add(new KeyValuePair<int, string>(colseq++, colName.Trim()));
                        }
                    }
                }
                foreignKeys.Add(keyShema);
            };
            // Unlike the column query, this one takes owner and table as a single {0} literal.
            this.ExecuteSql(string.Format(this._foreignKeySqlText, EscapeSqlLiteral(strOwner + "." + strName)), action);
            return foreignKeys.ToList<IForeignKeySchema>();
        }

        /// <summary>
        /// Turns each sp_helpindex row into an IndexSchemaBase. The table and owner come from the
        /// arguments, not from the row.
        /// </summary>
        protected override IList<IIndexSchema> GetIndex(string strOwner, string strName)
        {
            List<IndexSchemaBase> indexes = new List<IndexSchemaBase>();
            Action<IDataReader> action = delegate(IDataReader reader)
            {
                bool emptyIndex;
                reader.IsDBNull(0, out emptyIndex);
                //空索引 跳过
                if (emptyIndex)
                    return;
                string indexName;
                reader.GetString(IndexInfoIndex.NAME_INDEX, out indexName);
                string columnName;
                reader.GetString(IndexInfoIndex.COLUMNNAME_INDEX, out columnName);
                string indexDesc;
                reader.GetString(IndexInfoIndex.DESC_INDEX, out indexDesc);
                // Both flags come from the description text. Because 'nonclustered' contains
                // 'clustered', clustered is set only when 'nonclustered' is absent. For example,
                // 'nonclustered, unique located on default' gives unique true and clustered false.
                bool bIsUnique = indexDesc.Contains("unique", StringComparison.OrdinalIgnoreCase);
                bool bIsClustered = indexDesc.Contains("clustered", StringComparison.OrdinalIgnoreCase) && !indexDesc.Contains("nonclustered", StringComparison.OrdinalIgnoreCase);
                IndexSchemaBase indexSchema = new IndexSchemaBase(indexName, strName, strOwner, bIsUnique, bIsClustered, false);
                // ParseColumns removes sort suffixes and numbers the columns from 1.
                foreach (KeyValuePair<int, string> pair in ParseColumns(columnName))
                {
                    indexSchema.Columns.Add(pair);
                }
                indexes.Add(indexSchema);
            };
            this.ExecuteSql(string.Format(_indexSqlText, EscapeSqlLiteral(strOwner + "." + strName)), action);
            return indexes.ToList<IIndexSchema>();
        }

        protected override IList<IPrimaryKeySchema> GetPrimaryKey(string strOwner, string strName)
        {
            //sp_helpindex 没有办法判断是否主键。
            //主键还得通过ＳＱＬ
            string primarkeyName = GetPrimaryKeyName(strOwner, strName);
            List<PrimaryKeySchemaBase> primaryKeys = new List<PrimaryKeySchemaBase>();
            // If no key name is found, sp_helpindex is not called and an empty list is returned.
            // Otherwise the procedure runs again, and only rows whose name equals the key name
            // exactly (case-sensitive) become keys.
            if (!string.IsNullOrWhiteSpace(primarkeyName))
            {
                Action<IDataReader> action = delegate(IDataReader reader)
                {
                    bool emptyIndex;
                    reader.IsDBNull(0, out emptyIndex);
                    //空索引 跳过
                    if (emptyIndex)
                        return;
                    string indexName;
                    reader.GetString(IndexInfoIndex.NAME_INDEX, out indexName);
                    if (primarkeyName.Equals(indexName))
                    {
                        string columnName;
                        reader.GetString(IndexInfoIndex.COLUMNNAME_INDEX, out columnName);
                        string indexDesc;
                        reader.GetString(IndexInfoIndex.DESC_INDEX, out indexDesc);
                        // Uses the same clustered test as GetIndex; uniqueness is not read for a
                        // primary key.
                        bool bIsClustered = indexDesc.Contains("clustered", StringComparison.OrdinalIgnoreCase) && !indexDesc.Contains("nonclustered", StringComparison.OrdinalIgnoreCase);
                        PrimaryKeySchemaBase keySchema = new PrimaryKeySchemaBase(primarkeyName, strName, strOwner, bIsClustered);
                        foreach (KeyValuePair<int, string> pair in ParseColumns(columnName))
                        {
                            keySchema.Columns.Add(pair);
                        }
                        primaryKeys.Add(keySchema);
                    }
                };
                this.ExecuteSql(string.Format(_indexSqlText, EscapeSqlLiteral(strOwner + "." + strName)), action);
            }
            return primaryKeys.ToList<IPrimaryKeySchema>();
        }

        /// <summary>
        /// Collects the tables that reference the given table. Each owner and name pair is added
        /// only once, even if it has several foreign keys here, compared case-sensitively. The
        /// object id is 0, the comment is empty and system is false. Number takes seq, which the
        /// query always sets to 1.
        /// </summary>
        protected override IList<DBObject> GetDependentTable(string strOwner, string strName)
        {
            IList<DBObject> tables = new List<DBObject>();
            Action<IDataReader> action = delegate(IDataReader reader)
            {
                string name;
                string owner;
                reader.GetString(DependentTaleIndex.FKTABLEOWNER_INDEX, out owner);
                reader.GetString(DependentTaleIndex.FKTABLENAME_INDEX, out name);
                short sequence;
                reader.GetShort(DependentTaleIndex.KEYSEQ_INDEX, out sequence);
                if (!tables.Any(m => 
                        
                        
                        m.Name.Equals(name) && m.Owner.Equals(owner)))
                {
                    tables.Add(new DBObject(0, name, name, owner, string.Empty, false) { Number = sequence });
                }
            };
            this.ExecuteSql(string.Format(this._dependentTableSqlText, EscapeSqlLiteral(strOwner + "." + strName)), action);
            return tables;
        }
        #endregion
        #region helper methods
        /// <summary>
        /// Turns sp_helpindex key text into 1-based positions. Each comma-separated part loses
        /// everything after its last inner space and is then trimmed, so 'id, name DESC' gives {1:
        /// id, 2: name}. The space must be at an index above 0, so a part like ' id', whose only
        /// space is the leading one, is kept whole. Empty text yields {1: ''}.
        /// </summary>
        private IDictionary<int, string> ParseColumns(string columnText)
        {
            int sequence = 1;
            Dictionary<int, string> columns = new Dictionary<int, string>();
            foreach (string part in columnText.Split(','))
            {
                string column = part;
                int spaceIndex = column.LastIndexOf(' ');
                if (spaceIndex > 0)
                {
                    column = column.Substring(0, spaceIndex);
                }
                columns.Add(sequence, column.Trim());
                sequence++;
            }
            return columns;
        }

        /// <summary>
        /// Runs the sysindexes query and keeps the first non-blank name. Later rows are ignored
        /// because keyName is no longer blank. Returns an empty string when no row matches.
        /// </summary>
        private string GetPrimaryKeyName(string strOwner, string strName)
        {
            string keyName = string.Empty;
            Action<IDataReader> action = delegate(IDataReader reader)
            {
                if (string.IsNullOrWhiteSpace(keyName))
                {
                    reader.GetString(PrimaryInfoIndex.NAME_INDEX, out keyName);
                }
            };
            ExecuteSql(string.Format(_primaryKeySqlText, EscapeSqlLiteral(strOwner + "." + strName)), action);
            return keyName;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside the '...' literal it is formatted
        /// into, for example a'b becomes a''b. Null passes through as null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }
        #endregion

        /// <summary>
        /// Column positions in the result of _tableSqlText: id, username, name, remarks, issystem.
        /// </summary>
        private static class TableInfoIndex
        {
            public const int OBJECTID_INDEX = 0;
            public const int OWNER_INDEX = 1;
            public const int NAME_INDEX = 2;
            public const int COMMENT_INDEX = 3;
            public const int ISSYSTEM_INDEX = 4;
        }
        /// <summary>
        /// Column positions in the result of _tableColumnSqlText. PROCESION_INDEX is cols.prec, and
        /// DATATYPE_INDEX is the systypes name.
        /// </summary>
        private static class ColumnInfoIndex
        {
            public const int TABLE_INDEX = 0;
            public const int NAME_INDEX = 1;
            public const int NUMBER_INDEX = 2;
            public const int DATATYPE_INDEX = 3;
            public const int PROCESION_INDEX = 4;
            public const int LENGTH_INDEX = 5;
            public const int SCALE_INDEX = 6;
            public const int NULLABLE_INDEX = 7;
            public const int COMMENT_INDEX = 8;
            public const int DEFAULTVALUE_INDEX = 9;
            public const int IDENTITY_INDEX = 10;
        }
        /// <summary>
        /// Column positions in the result of _foreignKeySqlText. COLUMNNAME_INDEX is fcols, the
        /// ';'-joined referencing columns.
        /// </summary>
        private static class ForeignKeyIndex
        {
            public const int NAME_INDEX = 0;
            public const int OWNER_INDEX = 1;
            public const int TABLE_INDEX = 2;
            public const int COLUMNNAME_INDEX = 3;
            public const int PKTABLEOWNER_INDEX = 4;
            public const int PKTABLENAME_INDEX = 5;

        }
        /// <summary>
        /// Column positions in each sp_helpindex row, as read by GetIndex and GetPrimaryKey.
        /// </summary>
        private static class IndexInfoIndex
        {
            public const int NAME_INDEX = 0;
            public const int COLUMNNAME_INDEX = 1;
            public const int DESC_INDEX = 2;            
        }
        /// <summary>
        /// Position of name in the single-column result of _primaryKeySqlText.
        /// </summary>
        private static class PrimaryInfoIndex
        {
            public const int NAME_INDEX = 0;
            public const int COLUMN_INDEX = 1;
        }
        /// <summary>
        /// Column positions in the result of _dependentTableSqlText: owner, name, seq. seq is read
        /// as a short.
        /// </summary>
        private static class DependentTaleIndex
        {
            public const int FKTABLEOWNER_INDEX = 0;
            public const int FKTABLENAME_INDEX = 1;
            public const int KEYSEQ_INDEX = 2;
        }
    }
}
