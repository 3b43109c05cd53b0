/*
 * Reads Oracle table metadata (tables, columns, foreign keys, indexes, primary keys and referenced
 * tables) by formatting catalog queries and handing each result row to a callback passed to
 * ExecuteSql. The public interface members forward to Do* helpers inherited from TableSchemaBase.
 * The protected overrides build the lists of schema objects from the query rows. The current user
 * name, read once in the constructor, decides whether column and foreign key lookups use the
 * USER_* views or the ALL_* views filtered by owner. Every owner, table or index name has its
 * single quotes doubled before it is formatted into SQL text.
 */
using Pribemex.DB.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ColumnSchema = Pribemex.DB.Odbc.Standard.ColumnSchema;

namespace Pribemex.DB.Oracle
{
    /// <summary>
    /// Oracle implementation of ITableSchema; each protected override runs one catalog query, and
    /// for indexes and primary keys one extra query per index, building its result from the row
    /// callbacks.
    /// </summary>
    internal class TableSchema : TableSchemaBase, ITableSchema
    {
        #region variables
        /// <summary>
        /// Set once by the constructor. GetColumns and GetForeignKey compare it case-sensitively
        /// with the requested owner, so an owner that differs only in case takes the ALL_* path.
        /// </summary>
        string _currentUser;
        #endregion

        #region variables of sql statement
        /// <summary>
        /// Lists the current user's tables plus every table outside the USERS tablespace. Columns 2
        /// and 3 are constants, so every object id is 0. The '' literal comes back from Oracle as
        /// NULL, so every comment is empty. The last column is 'N' for USERS and 'Y' otherwise. The
        /// select order must match TableInfoIndex.
        /// </summary>
        private readonly string _tableSqlText =
            @"
 select owner, table_name, 0, '', case TABLESPACE_NAME when 'USERS' then 'N' else 'Y' end as ORACLE_MAINTAINED 
   from sys.all_tables 
  where owner='{0}' OR TABLESPACE_NAME <> 'USERS'";

        /// <summary>
        /// Columns of a table in any schema, with hidden columns excluded, ordered by COLUMN_ID.
        /// The select order must match ColumnInfoIndex.
        /// </summary>
        private readonly string _tableColumnSqlText =
            @"
SELECT C.TABLE_NAME, 
       C.COLUMN_NAME, 
       C.DATA_TYPE,  
       C.DATA_PRECISION,
       C.DATA_LENGTH,  
       C.DATA_SCALE, 
       C.NULLABLE,  
       C.DATA_DEFAULT, 
       C.COLUMN_ID,
       CMT.COMMENTS , 
       C.IDENTITY_COLUMN 
  FROM SYS.ALL_TAB_COLS C 
  LEFT JOIN SYS.ALL_COL_COMMENTS CMT
    ON C.OWNER = CMT.OWNER  AND C.TABLE_NAME = CMT.TABLE_NAME  AND C.COLUMN_NAME = CMT.COLUMN_NAME
 WHERE C.OWNER = '{0}'  AND C.TABLE_NAME = '{1}' AND C.HIDDEN_COLUMN = 'NO' ORDER BY C.COLUMN_ID";

        /// <summary>
        /// Same select list and order as _tableColumnSqlText, because the same row callback reads
        /// both. The USER_* views need no owner filter and join comments on table and column name
        /// only.
        /// </summary>
        private readonly string _userTableColumnSqlText =
            @"
 SELECT C.TABLE_NAME, 
       C.COLUMN_NAME, 
       C.DATA_TYPE,  
       C.DATA_PRECISION,
       C.DATA_LENGTH,  
       C.DATA_SCALE, 
       C.NULLABLE,  
       C.DATA_DEFAULT, 
       C.COLUMN_ID,
       CMT.COMMENTS , 
       C.IDENTITY_COLUMN 
  FROM SYS.USER_TAB_COLS C 
  LEFT JOIN SYS.USER_COL_COMMENTS CMT
    ON C.TABLE_NAME = CMT.TABLE_NAME  AND C.COLUMN_NAME = CMT.COLUMN_NAME
 WHERE C.TABLE_NAME = '{0}' AND C.HIDDEN_COLUMN = 'NO' 
 ORDER BY C.COLUMN_ID";

        /// <summary>
        /// One row per foreign key column, ordered by constraint and position, which GetForeignKey
        /// relies on when it groups rows. Placeholders {0}/{2} and {1}/{3} receive the same owner
        /// and table.
        /// </summary>
        private readonly string _foreignKeySqlText =
            "SELECT F.CONSTRAINT_NAME,F.R_OWNER,P.TABLE_NAME,SYS.ALL_CONS_COLUMNS.COLUMN_NAME,F.DELETE_RULE " +
            "FROM SYS.ALL_CONSTRAINTS F, SYS.ALL_CONS_COLUMNS,SYS.ALL_CONSTRAINTS P " +
            "WHERE F.OWNER = '{0}' AND F.TABLE_NAME = '{1}' AND  F.CONSTRAINT_TYPE ='R' " +
            "AND SYS.ALL_CONS_COLUMNS.CONSTRAINT_NAME = F.CONSTRAINT_NAME " +
            "AND SYS.ALL_CONS_COLUMNS.OWNER = '{2}'  AND SYS.ALL_CONS_COLUMNS.TABLE_NAME = '{3}' " +
            "AND P.OWNER = F.R_OWNER AND P.CONSTRAINT_NAME = F.R_CONSTRAINT_NAME ORDER BY F.CONSTRAINT_NAME, SYS.ALL_CONS_COLUMNS.POSITION ";

        /// <summary>
        /// Current-user variant: the referenced constraint is still looked up in ALL_CONSTRAINTS,
        /// so a key that points into another schema is found. The LEFT JOIN keeps a constraint row
        /// even when no column row matches.
        /// </summary>
        private readonly string _userForeignKeySqlText = @"
SELECT F.CONSTRAINT_NAME, F.R_OWNER, P.TABLE_NAME, SYS.USER_CONS_COLUMNS.COLUMN_NAME, F.DELETE_RULE 
  FROM SYS.USER_CONSTRAINTS F 
 INNER JOIN SYS.ALL_CONSTRAINTS P
    ON P.OWNER = F.R_OWNER AND P.CONSTRAINT_NAME = F.R_CONSTRAINT_NAME 
  LEFT JOIN SYS.USER_CONS_COLUMNS 
    ON F.TABLE_NAME = SYS.USER_CONS_COLUMNS.TABLE_NAME 
   AND SYS.USER_CONS_COLUMNS.CONSTRAINT_NAME = F.CONSTRAINT_NAME 
 WHERE F.TABLE_NAME = '{0}' 
   AND F.CONSTRAINT_TYPE ='R' 
 ORDER BY F.CONSTRAINT_NAME, SYS.USER_CONS_COLUMNS.POSITION";

        /// <summary>
        /// The scalar subquery yields 'P' when a primary key constraint has the same name as the
        /// index, otherwise NULL. LOB indexes are excluded. Only three columns are selected.
        /// </summary>
        private readonly string _indexSqlText =
            "SELECT  i.INDEX_NAME,  i.UNIQUENESS, (select A.CONSTRAINT_TYPE FROM SYS.ALL_CONSTRAINTS A WHERE A.OWNER = i.table_owner  AND A.TABLE_NAME = i.table_name AND A.CONSTRAINT_TYPE = 'P' and A.CONSTRAINT_NAME = i.INDEX_NAME) primarykey " +
          "FROM SYS.ALL_INDEXES i WHERE TABLE_OWNER = '{0}'  AND TABLE_TYPE = 'TABLE'  AND TABLE_NAME = '{1}'  AND INDEX_TYPE != 'LOB'";

        /// <summary>
        /// Returns the constraint name and the name of its backing index. GetPrimaryKey reads the
        /// key columns through that index.
        /// </summary>
        private readonly string _primaryKeySqlText =
            "select A.CONSTRAINT_NAME,A.INDEX_NAME FROM SYS.ALL_CONSTRAINTS A WHERE A.OWNER = '{0}'  AND A.TABLE_NAME = '{1}' AND A.CONSTRAINT_TYPE ='P'";

        /// <summary>
        /// Column name, DESCEND value and position for one index. There is no ORDER BY, so each
        /// column carries its own position.
        /// </summary>
        private readonly string _indexColumnSqlText =
            "SELECT  c.column_name,  c.descend, c.column_position FROM SYS.ALL_ind_columns c   WHERE c.table_owner = '{0}'  AND c.table_name  = '{1}' AND c.INDEX_NAME= '{2}'";

        /// <summary>
        /// Same join as _foreignKeySqlText, but it returns the owner and table on the referenced
        /// side of each foreign key, plus the column position. It yields one row per key column.
        /// </summary>
        private readonly string _dependentTableSqlText =
            "SELECT F.R_OWNER,P.TABLE_NAME, SYS.ALL_CONS_COLUMNS.POSITION  " +
            "FROM SYS.ALL_CONSTRAINTS F, SYS.ALL_CONS_COLUMNS,SYS.ALL_CONSTRAINTS P WHERE F.OWNER = '{0}' AND F.TABLE_NAME = '{1}' AND  F.CONSTRAINT_TYPE ='R' AND " +
            "SYS.ALL_CONS_COLUMNS.CONSTRAINT_NAME = F.CONSTRAINT_NAME  " +
            "AND SYS.ALL_CONS_COLUMNS.OWNER = '{2}'  AND SYS.ALL_CONS_COLUMNS.TABLE_NAME = '{3}' " +
            "AND P.OWNER = F.R_OWNER AND P.CONSTRAINT_NAME = F.R_CONSTRAINT_NAME ORDER BY F.CONSTRAINT_NAME, SYS.ALL_CONS_COLUMNS.POSITION ";


        /// <summary>
        /// Object id of a named object in a given schema; the name is matched regardless of object
        /// type.
        /// </summary>
        private readonly string _tableIdSqlText =
           "select object_id from sys.ALL_objects where owner='{0}' and object_name='{1}'";

        /// <summary>
        /// Table comment from ALL_TAB_COMMENTS for one owner and table.
        /// </summary>
        private readonly string _tableCommentsSqlText =
           "select comments from ALL_tab_comments where owner='{0}' and table_name='{1}'";

        /// <summary>
        /// Read by IsSystem(owner, table); the value is 'Y' or 'N'.
        /// </summary>
        private readonly string _isSystemSqlText =
           "SELECT ORACLE_MAINTAINED FROM SYS.ALL_OBJECTS where owner='{0}' and object_name='{1}'";

        #endregion

        #region column info index
        /// <summary>
        /// Ordinals of the select list shared by the two column queries.
        /// </summary>
        private static class ColumnInfoIndex
        {
            public const int TABLE_INDEX = 0;
            public const int NAME_INDEX = 1;
            public const int DATATYPE_INDEX = 2;
            public const int PRECISION_INDEX = 3;
            public const int LENGTH_INDEX = 4;
            public const int SCALE_INDEX = 5;
            public const int NULLABLE_INDEX = 6;
            public const int DEFAULTVALUE_INDEX = 7;
            public const int NUMBER_INDEX = 8;
            public const int COMMENT_INDEX = 9;
            public const int IDENTITY_INDEX = 10;
        }
        #endregion

        #region foreign key info index
        /// <summary>
        /// Ordinals of the foreign key query's select list. GetForeignKey reads the same positions
        /// with literal numbers.
        /// </summary>
        private static class ForeignKeyIndex
        {
            public const int NAME_INDEX = 0;
            public const int PKTABLEOWNER_INDEX = 1;
            public const int PKTABLENAME_INDEX = 2;
            public const int COLUMNNAME_INDEX = 3;
            public const int DELETERULE_INDEX = 4;
        }
        #endregion

        #region dependent table index
        /// <summary>
        /// Ordinals of _dependentTableSqlText's select list.
        /// </summary>
        private static class DependentTaleIndex
        {
            public const int FKTABLEOWNER_INDEX = 0;
            public const int FKTABLENAME_INDEX = 1;
            public const int KEYSEQ_INDEX = 2;
        }
        #endregion

        #region index info index
        /// <summary>
        /// Two overlapping sets: 0 to 3 address _indexSqlText rows, and 0 to 2 address
        /// _indexColumnSqlText rows. _indexSqlText selects no column at CLUSTERED_INDEX.
        /// </summary>
        private static class IndexInfoIndex
        {
            public const int NAME_INDEX = 0;
            public const int UNIQUE_INDEX = 1;
            public const int PRIMARYKEY_INDEX = 2;
            public const int CLUSTERED_INDEX = 3;
            public const int COLUMNNAME_INDEX = 0;
            public const int ASCENDING_INDEX = 1;
            public const int COLUMNSEQ_INDEX = 2;
        }
        #endregion

        #region primary key index
        /// <summary>
        /// Ordinals of _primaryKeySqlText's select list.
        /// </summary>
        private static class PrimarykeyIndex
        {
            public const int NAME_INDEX = 0;
            public const int INDEX_NAME_INDEX = 1;
        }
        #endregion

        #region table info index
        /// <summary>
        /// Ordinals of _tableSqlText's select list.
        /// </summary>
        private static class TableInfoIndex
        {
            public const int OWNER_INDEX = 0;
            public const int NAME_INDEX = 1;
            public const int OBJECTID_INDEX = 2;
            public const int COMMENT_INDEX = 3;
            public const int ORACLE_MAINTAINED_INDEX = 4;
        }
        #endregion

        #region constructor
        /// <summary>
        /// The user name is read here once, so later lookups keep the USER_* or ALL_* choice that
        /// was made for this driver session.
        /// </summary>
        public TableSchema(IDBDriver dbDriver) : base(dbDriver)
        {
            _dbDriver.GetCurrentUser(out _currentUser);
        }
        #endregion

        #region Interface methods about Table
        public int GetCount()
        {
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

        /// <summary>
        /// Explicit interface implementation: the SQL is formatted here and the finished text is
        /// passed to the base helper.
        /// </summary>
        string ITableSchema.GetComments(string strOwner, string strTable)
        {
            return DoGetComments(string.Format(_tableCommentsSqlText, EscapeSqlLiteral(strOwner), EscapeSqlLiteral(strTable)));
        }

        public int GetObjectId(int tableIndex)
        {
            return DoGetObjectId(tableIndex);
        }

        /// <summary>
        /// Formats the object id query for the given owner and name and passes the text to the base
        /// helper.
        /// </summary>
        public int GetObjectId(string strOwner, string strTable)
        {
            return DoGetObjectId(string.Format(_tableIdSqlText, EscapeSqlLiteral(strOwner), EscapeSqlLiteral(strTable)));
        }

        public bool IsSystem(int tableIndex)
        {
            return DoGetIsSystem(tableIndex);
        }

        /// <summary>
        /// Starts from "N", so a missing object gives false. If several objects share the name,
        /// each row overwrites the value and the last one wins.
        /// </summary>
        public bool IsSystem(string strOwner, string strTable)
        {
            string isSystem = "N";
            var readAction = new Action<IDataReader>(reader =>
            {
                reader.GetString(0, out isSystem);
            });
            ExecuteSql(string.Format(_isSystemSqlText, EscapeSqlLiteral(strOwner), EscapeSqlLiteral(strTable)), readAction);
            // The comparison trims and ignores case, and the null-conditional lets a null value
            // count as false. For example, "Y" gives true, while "N" or null gives false.
            return "Y".Equals(isSystem?.Trim(), StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region Interface methods about Column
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

        /// <summary>
        /// Builds one ColumnSchema per catalog row, normalising Oracle type names and sizes.
        /// Precision and scale use -1 to mark NULL.
        /// </summary>
        protected override IList<IColumnSchema> GetColumns(string strOwner, string strName)
        {
            var columns = new List<IColumnSchema>();
            var addFunc = new Action<IDataReader>(reader =>
            {
                reader.GetString(ColumnInfoIndex.TABLE_INDEX, out string tableName);
                reader.GetString(ColumnInfoIndex.NAME_INDEX, out string columnName);
                reader.GetString(ColumnInfoIndex.DATATYPE_INDEX, out string dataType);
                // -1 stays when DATA_PRECISION is NULL or the null check itself fails; the NUMBER
                // handling below tests for it.
                int precision = -1;
                if (reader.IsDBNull(ColumnInfoIndex.PRECISION_INDEX, out bool isDBNul) == DBDriverConstants.SUCCESS && !isDBNul)
                {
                    reader.GetInt(ColumnInfoIndex.PRECISION_INDEX, out precision);
                }
                reader.GetInt(ColumnInfoIndex.LENGTH_INDEX, out int bytes);
                short scale = -1;
                if (reader.IsDBNull(ColumnInfoIndex.SCALE_INDEX, out isDBNul) == DBDriverConstants.SUCCESS && !isDBNul)
                {
                    reader.GetShort(ColumnInfoIndex.SCALE_INDEX, out scale);
                }
                reader.GetString(ColumnInfoIndex.NULLABLE_INDEX, out string nullable);
                object defaultValue = null;
                if (reader.IsDBNull(ColumnInfoIndex.DEFAULTVALUE_INDEX, out isDBNul) == DBDriverConstants.SUCCESS && !isDBNul)
                {
                    reader.GetValue(ColumnInfoIndex.DEFAULTVALUE_INDEX, out defaultValue);
                }
                reader.GetInt(ColumnInfoIndex.NUMBER_INDEX, out int number);
                string comment = null;
                if (reader.IsDBNull(ColumnInfoIndex.COMMENT_INDEX, out isDBNul) == DBDriverConstants.SUCCESS && !isDBNul)
                {
                    reader.GetString(ColumnInfoIndex.COMMENT_INDEX, out comment);
                }
                reader.GetString(ColumnInfoIndex.IDENTITY_INDEX, out string indentity);
                // Lengths of 0 or 1 are left alone. For example, an NVARCHAR2(20) column reports
                // DATA_LENGTH 40 and becomes 20.
                if (bytes > 1)
                {
                    // pb的doTables数据窗口中的nvarchar的长度是从systypes视图返回的,对应的oracle是nvarchar2，要除以2
                    if (dataType.Equals("NVARCHAR", StringComparison.OrdinalIgnoreCase) || dataType.Equals("NVARCHAR2", StringComparison.OrdinalIgnoreCase) || dataType.Equals("NCHAR", StringComparison.OrdinalIgnoreCase))
                    {
                        bytes = (short)(bytes / 2);
                    }
                }

                // A NUMBER with neither precision nor scale is reported as FLOAT. One with scale 0
                // and no precision, such as INTEGER, gets precision 38. Other combinations pass
                // through unchanged.
                if ("NUMBER".Equals(dataType, StringComparison.OrdinalIgnoreCase))
                {
                    if (scale == -1 && precision == -1)
                    {
                        //number类型转换为float
                        dataType = "FLOAT";
                    }
                    else if (scale == 0 && precision == -1)
                    {
                        precision = 38;
                    }
                }
                string fullDataType;
                // DATA_TYPE may carry a fractional precision. For example, "TIMESTAMP(6) WITH TIME
                // ZONE" is kept as the full name and shortened to "TIMESTAMP WITH TIME ZONE".
                // StartsWith is case-sensitive here.
                if (dataType.StartsWith("TIMESTAMP"))
                {
                    fullDataType = dataType;
                    dataType = Regex.Replace(dataType, @"TIMESTAMP\(\d+\)", "TIMESTAMP");
                }
                else if (dataType.StartsWith("INTERVAL YEAR"))
                {
                    fullDataType = dataType;
                    dataType = Regex.Replace(dataType, @"INTERVAL YEAR\(\d+\)", "INTERVAL YEAR");
                }
                else if (dataType.StartsWith("INTERVAL DAY"))
                {
                    fullDataType = dataType;
                    dataType = Regex.Replace(dataType, @"INTERVAL DAY\(\d+\) TO SECOND\(\d+\)", "INTERVAL DAY TO SECOND");
                }
                else
                {
                    // All other types get a full name built from the adjusted length, precision
                    // and scale. For example, that is the halved length for NVARCHAR2, or
                    // precision 38 for scale-0 NUMBER.
                    fullDataType = _sqlHelper.GetFullDataTypeName(dataType, bytes, precision, scale);
                }
                // COLUMN_ID is 1-based and the schema position is 0-based, so column 1 becomes 0.
                // Nullable is true only for "Y", and identity only for "YES".
                columns.Add(new ColumnSchema(number - 1, columnName, tableName, dataType, bytes, (nullable == "Y"), comment, defaultValue, precision, scale, (indentity.Equals("YES")), fullDataType));
            });

            // The owner must equal the current user exactly for the USER_* query to be used.
            string sqlText = strOwner.Equals(_currentUser) ? string.Format(_userTableColumnSqlText, EscapeSqlLiteral(strName)) : string.Format(_tableColumnSqlText, EscapeSqlLiteral(strOwner), EscapeSqlLiteral(strName));
            ExecuteSql(sqlText, addFunc);

            return columns;
        }
        #endregion

        #region Interface methods about ForeignKey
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

        /// <summary>
        /// Rows arrive one per key column, ordered by constraint name and position. Rows with the
        /// same constraint name are folded into one ForeignKeySchemaBase whose column list grows in
        /// that order.
        /// </summary>
        protected override IList<IForeignKeySchema> GetForeignKey(string strOwner, string strName)
        {
            var foreignKeys = new List<ForeignKeySchemaBase>();
            var addFunc = new Action<IDataReader>(reader =>
            {
                reader.GetString(0, out string name);
                reader.GetString(3, out string strColumn);
                // Linear search by exact constraint name; later rows of a known key only add a
                // column.
                var foreignKey = foreignKeys.FirstOrDefault(m => m.GetName().Equals(name));
                if (foreignKey != null)
                {
                    // The sequence is the running count plus one. For example, the second row of a
                    // two-column key gets 2, regardless of the POSITION value in the catalog.
                    foreignKey.Columns.Add(new KeyValuePair<int, string>(foreignKey.Columns.Count + 1, strColumn));
                    return;
                }
                reader.GetString(2, out string foreignTable);
                reader.GetString(1, out string foreignOwner);
                reader.GetString(4, out string deleteRule);
                // Only DELETE_RULE "CASCADE" maps to 1; any other rule, such as "NO ACTION" or
                // "SET NULL", maps to 0.
                int iDeleteRule = 0;
                if (deleteRule.Equals("CASCADE"))
                {
                    iDeleteRule = 1;
                }
                // Arguments are the key name, this table and owner, then the referenced table, its
                // owner and the mapped delete rule.
                foreignKey = new ForeignKeySchemaBase(name, strName, strOwner, foreignTable, foreignOwner, iDeleteRule);
                foreignKey.Columns.Add(new KeyValuePair<int, string>(1, strColumn));
                foreignKeys.Add(foreignKey);
            });

            // The ALL_* text needs owner and table twice, for the constraint and for its columns.
            // The USER_* text needs only the table name.
            string sqlText = !_currentUser.Equals(strOwner) ? string.Format(_foreignKeySqlText, EscapeSqlLiteral(strOwner), EscapeSqlLiteral(strName), EscapeSqlLiteral(strOwner), EscapeSqlLiteral(strName)) : string.Format(_userForeignKeySqlText, EscapeSqlLiteral(strName));
            ExecuteSql(sqlText, addFunc);

            return foreignKeys.ToList<IForeignKeySchema>();
        }
        #endregion

        #region Interface methods about Index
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

        /// <summary>
        /// First collects the table's indexes, then runs one column query per index once the list
        /// is complete.
        /// </summary>
        protected override IList<IIndexSchema> GetIndex(string strOwner, string strName)
        {
            var indexes = new List<IndexSchemaBase>();

            var addFunc = new Action<IDataReader>(reader =>
            {
                // Rows with a NULL index name are skipped.
                reader.IsDBNull(0, out bool isDBNull);
                if (isDBNull)
                {
                    return;
                }
                reader.GetString(0, out string indexName);
                reader.GetString(1, out string unique);
                reader.GetString(2, out string primarykey);
                // Only the 'P' from the scalar subquery marks a primary key; a NULL result gives
                // false.
                bool isPrimaryKey = primarykey != null && primarykey.Equals("P");

                indexes.Add(new IndexSchemaBase(indexName, strName, strOwner, unique.Equals("UNIQUE"), false, isPrimaryKey)); //oracle不支持聚集索引
            });
            ExecuteSql(string.Format(_indexSqlText, EscapeSqlLiteral(strOwner), EscapeSqlLiteral(strName)), addFunc);
            for (int i = 0; i < indexes.Count; i++)
            {
                var ascendingAndSeq = GetIndexColumns(strName, strOwner, indexes[i].GetName());
                // The flag comes from GetIndexColumns, so it reflects the last column row read, or
                // true when the index has no rows.
                indexes[i].Ascending = ascendingAndSeq.Key;
                ascendingAndSeq.Value.ForEach(column =>
                {
                    indexes[i].Columns.Add(column);
                });
            }

            return indexes.ToList<IIndexSchema>();
        }
        #endregion

        #region Interface method about PrimaryKey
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

        /// <summary>
        /// Each primary key constraint yields one entry, and its columns are read from the backing
        /// index named in INDEX_NAME.
        /// </summary>
        protected override IList<IPrimaryKeySchema> GetPrimaryKey(string strOwner, string strName)
        {
            var primaryKeys = new List<PrimaryKeySchema>();

            var addFunc = new Action<IDataReader>((IDataReader reader) =>
            {
                reader.GetString(PrimarykeyIndex.NAME_INDEX, out string pkName);
                reader.GetString(PrimarykeyIndex.INDEX_NAME_INDEX, out string indexName);
                primaryKeys.Add(new PrimaryKeySchema(pkName, indexName, strName, strOwner, false));//oracle不支持聚集索引
            });
            ExecuteSql(string.Format(_primaryKeySqlText, EscapeSqlLiteral(strOwner), EscapeSqlLiteral(strName)), addFunc);
            for (int i = 0; i < primaryKeys.Count; i++)
            {
                // Only the column list is used; the ascending flag from GetIndexColumns is
                // discarded for primary keys.
                GetIndexColumns(strName, strOwner, primaryKeys[i].GetIndexName()).Value.ForEach(column =>
                {
                    primaryKeys[i].Columns.Add(column);
                });
            }

            return primaryKeys.ToList<IPrimaryKeySchema>();
        }
        #endregion

        #region Interface methods about Dependent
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

        /// <summary>
        /// Returns the distinct tables on the referenced side of this table's foreign keys, each
        /// with object id 0 and an empty comment.
        /// </summary>
        protected override IList<DBObject> GetDependentTable(string strOwner, string strName)
        {
            var tables = new List<DBObject>();

            var addFunc = new Action<IDataReader>((IDataReader reader) =>
            {
                reader.GetString(DependentTaleIndex.FKTABLEOWNER_INDEX, out string owner);
                reader.GetString(DependentTaleIndex.FKTABLENAME_INDEX, out string name);
                // Number keeps the POSITION of the first row seen for that table. For example, a
                // two-column key yields positions 1 and 2, and the table keeps 1.
                reader.GetShort(DependentTaleIndex.KEYSEQ_INDEX, out short number);
                // Owner plus name identify a table, so several key columns, or several keys to the
                // same table, add it only once.
                if (!tables.Any(m => m.Name.Equals(name) && m.Owner.Equals(owner)))
                {
                    tables.Add(new DBObject(0, name, name, owner, string.Empty, false)
                    {
                        Number = number
                    });
                }
            });
            ExecuteSql(string.Format(_dependentTableSqlText, EscapeSqlLiteral(strOwner), EscapeSqlLiteral(strName), EscapeSqlLiteral(strOwner), EscapeSqlLiteral(strName)), addFunc);

            return tables;
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Builds the table list from _tableSqlText; each entry uses the table name for both name
        /// arguments.
        /// </summary>
        protected override IList<DBObject> GetTables()
        {
            var tables = new List<DBObject>();

            var addFunc = new Action<IDataReader>(reader =>
            {
                reader.GetString(TableInfoIndex.OWNER_INDEX, out string strOwner);
                reader.GetString(TableInfoIndex.NAME_INDEX, out string strName);
                reader.GetInt(TableInfoIndex.OBJECTID_INDEX, out int objectId);
                // The comment column is the constant '' that Oracle returns as NULL, so the
                // comment stays empty unless the query changes.
                reader.IsDBNull(TableInfoIndex.COMMENT_INDEX, out bool isDBNull);
                string comment = string.Empty;
                if (!isDBNull)
                {
                    reader.GetString(TableInfoIndex.COMMENT_INDEX, out comment);
                }
                reader.GetString(TableInfoIndex.ORACLE_MAINTAINED_INDEX, out string oracleMaintained);
                // True only for 'Y', which the query produces for tables outside the USERS
                // tablespace.
                bool isSystem = oracleMaintained != null && oracleMaintained.Equals("Y");
                tables.Add(new DBObject(objectId, strName, strName, strOwner, comment, isSystem));
            });

            // The user is read again from the driver here rather than taken from _currentUser.
            _dbDriver.GetCurrentUser(out string strUID);
            var sql = string.Format(_tableSqlText, EscapeSqlLiteral(strUID));
            ExecuteSql(sql, addFunc);

            return tables;
        }


        /// <summary>
        /// Returns the ascending flag paired with (position, column name) entries for one index in
        /// the given schema.
        /// </summary>
        private KeyValuePair<bool, List<KeyValuePair<int, string>>> GetIndexColumns(string tableName, string tableOwner, string indexName)
        {
            // Stays true when the query returns no usable rows.
            bool isAsscending = true;
            var columns = new List<KeyValuePair<int, string>>();
            var addFunc = new Action<IDataReader>((IDataReader reader) =>
            {
                reader.IsDBNull(IndexInfoIndex.COLUMNNAME_INDEX, out bool isDBNull);
                if (isDBNull)
                {
                    return;
                }
                reader.GetString(IndexInfoIndex.COLUMNNAME_INDEX, out string columnName);
                reader.GetString(IndexInfoIndex.ASCENDING_INDEX, out string ascending);
                // Each row overwrites the flag, so only the last row read decides it. Any value
                // other than "ASC", such as "DESC", gives false.
                isAsscending = "ASC".Equals(ascending);
                reader.GetShort(IndexInfoIndex.COLUMNSEQ_INDEX, out short sequence);
                columns.Add(new KeyValuePair<int, string>(sequence, columnName));
            });
            ExecuteSql(string.Format(_indexColumnSqlText, EscapeSqlLiteral(tableOwner), EscapeSqlLiteral(tableName), EscapeSqlLiteral(indexName)), addFunc);

            return new KeyValuePair<bool, List<KeyValuePair<int, string>>>(isAsscending, columns);
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside its quoted literal. For example, O'NEIL
        /// becomes O''NEIL. A null value stays null, and string.Format renders it as an empty
        /// string.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }
        #endregion
    }
}
