/*
 * Reads PostgreSQL metadata for tables, columns, primary keys, foreign keys, indexes and
 * referencing tables from information_schema and pg_catalog, and turns the result rows into
 * Pribemex.DB.Base schema objects. Most public methods forward straight to a Do* method of
 * TableSchemaBase, addressing a table either by its position or by owner and name; the protected
 * Get* overrides further down are where this class runs its queries. Every override follows one
 * pattern: it formats a SQL template with the owner and table name passed through EscapeLiteral,
 * and hands ExecuteSql a row handler. The handler reads columns by the constants of the nested
 * index classes and adds the result to a list the closure captures. Keys and indexes span several
 * rows, so each row is matched by name to an entry already built, or starts a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Pribemex.DB.Base;

namespace Pribemex.DB.PostgreSql
{
    /// <summary>
    /// Table 元数据操作部件
    /// </summary>
    internal class TableSchema : TableSchemaBase, ITableSchema
    {
        #region Table SQL
        /// <summary>
        /// Lists the base tables of every schema with no schema filter; GetTables decides isSystem
        /// afterwards from the schema name. object_id is the constant 0, so tables read here carry
        /// id 0, while GetObjectId(owner, name) runs _tableIdSqlText to get the real oid.
        /// </summary>
        private readonly string _tableSqlText = @"
select 0 as object_id, table_schema, table_name 
  from information_schema.tables 
 where table_type='BASE TABLE'";

        /// <summary>
        /// Returns one row per column of {0}.{1}. The left join to pg_attribute resolves the table
        /// through a double-quoted regclass literal and pairs each column by attnum =
        /// ordinal_position. That join supplies atttypid and atttypmod, so format_type gives the
        /// declared type with its modifiers, for example character varying(20) or integer[].
        /// comments is selected as a constant null.
        /// </summary>
        private readonly string _tableColumnSqlText = @"
select ordinal_position, 
       column_name, 
       data_type, 
       udt_name, 
	   format_type(atttypid, atttypmod) full_type,
       character_maximum_length, 
       numeric_precision, 
       numeric_scale, 
   	   is_nullable, 
   	   null as comments, 
       column_default, 
       is_identity,
       datetime_precision
  from information_schema.columns
  left join pg_attribute att
    on att.attrelid='""{0}"".""{1}""'::regclass 
   and att.attnum=ordinal_position
 where table_schema= '{0}' and table_name = '{1}'";

        /// <summary>
        /// Returns one row per column of each foreign key on {0}.{1}, so a two-column key yields
        /// two rows with the same constraint_name. The two scalar subqueries fetch the referenced
        /// table's schema and name from constraint_column_usage. limit 1 is there because a
        /// multi-column key lists that table once per referenced column. There is no order by, so
        /// GetForeignKey numbers the key columns in the order the rows arrive.
        /// </summary>
        private readonly string _foreignKeySqlText = @"
select t_col.constraint_name, 
       t_rc.delete_rule,
       t_col.table_schema, 
	   t_col.table_name, 
	   t_col.column_name, 
       (select table_schema from information_schema.constraint_column_usage t_cu where t_col.constraint_schema = t_cu.constraint_schema and t_col.constraint_name = t_cu.constraint_name limit 1) as pk_table_schema,
	   (select table_name from information_schema.constraint_column_usage t_cu where t_col.constraint_schema = t_cu.constraint_schema and t_col.constraint_name = t_cu.constraint_name limit 1) as pk_table_name
  from information_schema.key_column_usage t_col
 inner join information_schema.referential_constraints t_rc
    on t_col.constraint_schema = t_rc.constraint_schema and t_col.constraint_name = t_rc.constraint_name 
 inner join information_schema.table_constraints t_c
    on t_col.constraint_schema = t_c.constraint_schema and t_col.constraint_name = t_c.constraint_name 
 where t_c.constraint_schema <> 'pg_catalog' and t_c.constraint_type='FOREIGN KEY' 
   and t_col.table_schema = '{0}' and t_col.table_name='{1}'";

        /// <summary>
        /// Returns one row per primary-key column of {0}.{1}. GetPrimaryKey groups the rows by
        /// constraint_name and numbers the columns in arrival order, because there is no order by.
        /// </summary>
        private readonly string _primaryKeySqlText = @"
select t_col.constraint_name, 
       t_col.table_schema, 
	   t_col.table_name, 
	   t_col.column_name
  from information_schema.key_column_usage t_col
 inner join information_schema.table_constraints t_c
    on t_col.constraint_schema = t_c.constraint_schema and t_col.constraint_name = t_c.constraint_name 
 where t_c.constraint_schema <> 'pg_catalog' and t_c.constraint_type='PRIMARY KEY' 
   and t_col.table_schema = '{0}' and t_col.table_name='{1}'";

        /// <summary>
        /// Returns one row per column of each index on the table, found by looking up each
        /// attribute's attnum in the indkey array. array_position yields null for an attribute that
        /// is not part of the index, so the &gt;= 0 test keeps only indexed columns. The index name
        /// comes from the index's own pg_class row. Sorting by indexrelid and then by key position
        /// is what GetIndex depends on for its grouping.
        /// </summary>
        private readonly string _indexSqlText = @"
select (select relname from pg_class where oid = t_idx.indexrelid) as indexname,
       t_idx.indisunique, 
       t_idx.indisprimary, 
       t_idx.indisclustered,
       attname,
	   attnum
  from pg_index t_idx
  left join pg_class t_c on t_idx.indrelid = t_c.oid
  left join pg_namespace t_ns on t_c.relnamespace= t_ns.oid,
       pg_attribute t_attr
 where t_c.oid= t_attr.attrelid
   and array_position(t_idx.indkey, t_attr.attnum) >= 0
   and t_ns.nspname='{0}'
   and t_c.relname='{1}'
 order by t_idx.indexrelid, array_position(t_idx.indkey, t_attr.attnum)";
        /// <summary>
        /// Finds the tables whose foreign keys reference {0}.{1}: constraint_column_usage names the
        /// referenced table of each constraint, and table_constraints gives the table that owns it.
        /// distinct collapses the repeats from multi-column keys, and seq is always the constant 1.
        /// </summary>
        private readonly string _dependentTableSqlText = @"
select distinct t_c.table_schema, t_c.table_name, 1 as seq 
  from information_schema.constraint_column_usage t_cu
 inner join information_schema.table_constraints t_c 
    on t_cu.constraint_schema = t_c.constraint_schema and t_cu.constraint_name = t_c.constraint_name
 where  t_c.constraint_type='FOREIGN KEY' and t_cu.table_schema='{0}' and t_cu.table_name='{1}'";

        /// <summary>
        /// Resolves "schema"."table" through regclass to its pg_class oid and casts it to int. The
        /// double quotes make mixed-case names resolve exactly as written.
        /// </summary>
        private readonly string _tableIdSqlText = "select '\"{0}\".\"{1}\"'::regclass::oid::int;";
        /// <summary>
        /// obj_description returns the comment attached to the table's oid, or null when the table
        /// has none.
        /// </summary>
        private readonly string _tableCommentsSqlText1 = "select obj_description('\"{0}\".\"{1}\"'::regclass::oid)";

        #endregion

        #region Table Info Index
        /// <summary>
        /// Column positions in the select list of _tableSqlText; they must follow the query's
        /// column order.
        /// </summary>
        private static class TableInfoIndex
        {
            public const int OBJECTID_INDEX = 0;
            public const int OWNER_INDEX = 1;
            public const int NAME_INDEX = 2;
            public const int TYPE_INDEX = 3;
            public const int COMMENT_INDEX = 4;
        }

        #endregion

        #region Column Info Index
        /// <summary>
        /// Column positions in the select list of _tableColumnSqlText. Each constant must match the
        /// query's column order; for example FULLTYPE_INDEX 4 is the format_type(...) full_type
        /// column.
        /// </summary>
        private static class ColumnInfoIndex
        {
            public const int NUMBER_INDEX = 0;
            public const int NAME_INDEX = 1;
            public const int DATATYPE_INDEX = 2;
            public const int UDATATYPE_INDEX = 3;
            public const int FULLTYPE_INDEX = 4;
            /// <summary>
            /// LENGTH_INDEX reads character_maximum_length, which GetColumns stores in dataLength.
            /// PRECISION_INDEX reads numeric_precision, which it stores in characterLength.
            /// </summary>
            public const int LENGTH_INDEX = 5;
            public const int PRECISION_INDEX = 6;
            public const int SCALE_INDEX = 7;
            public const int NULLABLE_INDEX = 8;
            public const int COMMENT_INDEX = 9;
            public const int DEFAULTVALUE_INDEX = 10;
            public const int IDENTITY_INDEX = 11;
            public const int DATETIME_PRECISION_INDEX = 12;
        }

        #endregion

        #region ForeignKey Info Index
        /// <summary>
        /// Column positions in _foreignKeySqlText. OWNER_INDEX and TABLE_INDEX describe the table
        /// that owns the constraint. PKTABLEOWNER_INDEX and PKTABLENAME_INDEX come from the
        /// subqueries that name the referenced table.
        /// </summary>
        private static class ForeignKeyIndex
        {
            public const int NAME_INDEX = 0;
            public const int DELETERULE_INDEX = 1;
            public const int OWNER_INDEX = 2;
            public const int TABLE_INDEX = 3;
            public const int COLUMNNAME_INDEX = 4;
            public const int PKTABLEOWNER_INDEX = 5;
            public const int PKTABLENAME_INDEX = 6;
        }

        #endregion

        #region PrimaryKey Info Index
        /// <summary>
        /// Column positions in the select list of _primaryKeySqlText.
        /// </summary>
        private static class PrimaryKeyIndex
        {
            public const int NAME_INDEX = 0;
            public const int TABLESCHEMA_INDEX = 1;
            public const int TABLENAME_INDEX = 2;
            public const int COLUMNNAME_INDEX = 3;
        }

        #endregion

        #region Index Info Index
        /// <summary>
        /// Column positions in the select list of _indexSqlText; COLUMNSEQ_INDEX is the attnum
        /// column.
        /// </summary>
        private class IndexInfoIndex
        {
            public const int NAME_INDEX = 0;
            public const int UNIQUE_INDEX = 1;
            public const int ISPRIMARYKEY_INDEX = 2;
            public const int CLUSTERED_INDEX = 3;
            public const int COLUMNNAME_INDEX = 4;
            public const int COLUMNSEQ_INDEX = 5;
        }

        #endregion

        #region DependentTaleIndex
        /// <summary>
        /// Column positions in _dependentTableSqlText; KEYSEQ_INDEX is the constant seq column.
        /// </summary>
        private static class DependentTaleIndex
        {
            public const int FKTABLEOWNER_INDEX = 0;
            public const int FKTABLENAME_INDEX = 1;
            public const int KEYSEQ_INDEX = 2;
        }
        #endregion

        #region 构造函数和属性
        /// <summary>
        /// ExecuteSql and _sqlHelper, used throughout the overrides, are not declared in this class
        /// and come through TableSchemaBase, which receives dbDriver here.
        /// </summary>
        public TableSchema(IDBDriver dbDriver) : base(dbDriver)
        {

        }
        #endregion

        #region 公开方法，所有操作都应该附带有表的索引、表格名和表格所有者名这三个参数

        #region 表格方法
        /// <summary>
        /// 获取表格个数
        /// </summary>
        /// <returns></returns>
        public int GetCount()
        {
            // The tableIndex overloads address a table by its position; the string overloads below
            // take the owner (schema) and table name instead.
            return DoGetCount();
        }

        /// <summary>
        /// 获取表格名称
        /// </summary>
        /// <param name="tableIndex">表格顺序</param>
        /// <returns></returns>
        public string GetName(int tableIndex)
        {
            return DoGetName(tableIndex);
        }

        /// <summary>
        /// 获取表格所有者
        /// </summary>
        /// <param name="tableIndex">表格顺序</param>
        /// <returns></returns>
        public string GetOwner(int tableIndex)
        {
            return DoGetOwner(tableIndex);
        }

        /// <summary>
        /// 获取表注解
        /// </summary>
        /// <param name="tableIndex">表格顺序</param>
        /// <returns></returns>
        public string GetComments(int tableIndex)
        {
            return DoGetComments(tableIndex);
        }

        /// <summary>
        /// 获取表注解
        /// </summary>
        /// <param name="strOwner">表该所有者</param>
        /// <param name="strTable">表的名称</param>
        /// <returns></returns>
        public string GetComments(string strOwner, string strTable)
        {
            // Quotes in the owner or name are doubled so they cannot end the literal early; for
            // example, table a'b in schema s is formatted as '"s"."a''b"'. DoGetComments receives
            // the finished SQL rather than a table position.
            return DoGetComments(string.Format(_tableCommentsSqlText1, EscapeLiteral(strOwner), EscapeLiteral(strTable)));
        }

        /// <summary>
        /// 获取表ID
        /// </summary>
        /// <param name="tableIndex">表格顺序</param>
        /// <returns></returns>
        public int GetObjectId(int tableIndex)
        {
            return DoGetObjectId(tableIndex);
        }

        /// <summary>
        /// 获取表ID
        /// </summary>
        /// <param name="strOwner">表该所有者</param>
        /// <param name="strTable">表的名称</param>
        /// <returns></returns>
        public int GetObjectId(string strOwner, string strTable)
        {
            // Returns the table's pg_class oid from _tableIdSqlText, unlike the tableIndex
            // overload, whose tables were read with object_id 0.
            return DoGetObjectId(string.Format(_tableIdSqlText, EscapeLiteral(strOwner), EscapeLiteral(strTable)));
        }

        /// <summary>
        /// 判断表格是否系统表格
        /// </summary>
        /// <param name="tableIndex">表格顺序</param>
        /// <returns></returns>
        public bool IsSystem(int tableIndex)
        {
            return DoGetIsSystem(tableIndex);
        }

        /// <summary>
        /// 判断表格是否系统表格
        /// </summary>
        /// <param name="strOwner">表格所有者</param>
        /// <param name="strTable">表格名称</param>
        /// <returns></returns>
        public bool IsSystem(string strOwner, string strTable)
        {
            // Only the owner decides the result: strTable is not consulted, matching how GetTables
            // sets isSystem from the schema name alone.
            return _sqlHelper.IsSystemOwner(strOwner);
        }
        #endregion

        #region 列方法
        /// <summary>
        /// 获取列个数
        /// </summary>
        /// <param name="tableIndex">表顺序</param>
        /// <returns></returns>
        public int GetColumnCount(int tableIndex)
        {
            return DoGetColumnCount(tableIndex);
        }

        /// <summary>
        /// 获取列个数
        /// </summary>
        /// <param name="strOwner">表该所有者</param>
        /// <param name="strTable">表的名称</param>
        /// <returns></returns>
        public int GetColumnCount(string strOwner, string strTable)
        {
            // Name-based lookups like this one reach GetColumns below with the same owner and
            // name, through the base class.
            return DoGetColumnCount(strOwner, strTable);
        }

        /// <summary>
        /// 获取列名称
        /// </summary>
        /// <param name="tableIndex">表顺序</param>
        /// <param name="columnIndex">列顺序</param>
        /// <returns></returns>
        public string GetColumnName(int tableIndex, int columnIndex)
        {
            return DoGetColumnName(tableIndex, columnIndex);
        }

        /// <summary>
        /// 获取列名称
        /// </summary>
        /// <param name="strOwner">表该所有者</param>
        /// <param name="strTable">表名称</param>
        /// <param name="iColumnIndex">列的顺序，从1开始</param>
        /// <returns></returns>
        public string GetColumnName(string strOwner, string strTable, int iColumnIndex)
        {
            return DoGetColumnName(strOwner, strTable, iColumnIndex);
        }

        /// <summary>
        /// 获取列信息
        /// </summary>
        /// <param name="tableIndex">表顺序</param>
        /// <param name="columnIndex">列顺序</param>
        /// <returns></returns>
        public IColumnSchema GetColumnInfo(int tableIndex, int columnIndex)
        {
            return DoGetColumn(tableIndex, columnIndex);
        }

        /// <summary>
        /// 获取列信息
        /// </summary>
        /// <param name="strOwner">表该所有者</param>
        /// <param name="strTable">表名称</param>
        /// <param name="iColumnIndex">列的顺序</param>
        /// <returns></returns>
        public IColumnSchema GetColumnInfo(string strOwner, string strTable, int iColumnIndex)
        {
            // The returned column's index is zero-based, because GetColumns stores
            // ordinal_position minus one.
            return DoGetColumn(strOwner, strTable, iColumnIndex);
        }
        #endregion

        #region 外键方法
        /// <summary>
        /// 获取外键的数量
        /// </summary>
        /// <param name="tableIndex">表格顺序</param>
        /// <returns></returns>
        public int GetForeignKeyCount(int tableIndex)
        {
            return DoGetForeignKeyCount(tableIndex);
        }

        /// <summary>
        /// 获取外键的数量
        /// </summary>
        /// <param name="strOwner">表格所有者</param>
        /// <param name="strTable">表格名称</param>
        /// <returns></returns>
        public int GetForeignKeyCount(string strOwner, string strTable)
        {
            return DoGetForeignKeyCount(strOwner, strTable);
        }

        /// <summary>
        /// 获取外键的名称
        /// </summary>
        /// <param name="tableIndex">表格顺序</param>
        /// <param name="foreignKeyIndex">外键的顺序</param>
        /// <returns></returns>
        public string GetForeignKeyName(int tableIndex, int foreignKeyIndex)
        {
            return DoGetForeignKeyName(tableIndex, foreignKeyIndex);
        }

        /// <summary>
        /// 获取外键的名称
        /// </summary>
        /// <param name="strOwner">表格所有者</param>
        /// <param name="strTable">表格名称</param>
        /// <param name="iForeignKeyIndex">外键的顺序</param>
        /// <returns></returns>
        public string GetForeignKeyName(string strOwner, string strTable, int iForeignKeyIndex)
        {
            return DoGetForeignKeyName(strOwner, strTable, iForeignKeyIndex);
        }

        /// <summary>
        /// 获取外键的信息
        /// </summary>
        /// <param name="tableIndex">表格顺序</param>
        /// <param name="foreignKeyIndex">外键的顺序</param>
        /// <returns></returns>
        public IForeignKeySchema GetForeignKeyInfo(int tableIndex, int foreignKeyIndex)
        {
            return DoGetForeignKeyInfo(tableIndex, foreignKeyIndex);
        }

        /// <summary>
        /// 获取外键的信息
        /// </summary>
        /// <param name="strOwner">表格所有者</param>
        /// <param name="strTable">表格名称</param>
        /// <param name="iForeignKeyIndex">外键的顺序</param>
        /// <returns></returns>
        public IForeignKeySchema GetForeignKeyInfo(string strOwner, string strTable, int iForeignKeyIndex)
        {
            // The column list of the returned key is numbered from 1 in the row order of
            // _foreignKeySqlText.
            return DoGetForeignKeyInfo(strOwner, strTable, iForeignKeyIndex);
        }
        #endregion

        #region 索引方法
        /// <summary>
        /// 获取索引的数量
        /// </summary>
        /// <param name="tableIndex">表格顺序</param>
        /// <returns></returns>
        public int GetIndexCount(int tableIndex)
        {
            return DoGetIndexCount(tableIndex);
        }

        /// <summary>
        /// 获取索引的数量
        /// </summary>
        /// <param name="strOwner">表格所有者</param>
        /// <param name="strTable">表格名称</param>
        /// <returns></returns>
        public int GetIndexCount(string strOwner, string strTable)
        {
            return DoGetIndexCount(strOwner, strTable);
        }

        /// <summary>
        /// 获取索引的名称
        /// </summary>
        /// <param name="tableIndex">表格顺序</param>
        /// <param name="indexIndex">索引的顺序</param>
        /// <returns></returns>
        public string GetIndexName(int tableIndex, int indexIndex)
        {
            return DoGetIndexName(tableIndex, indexIndex);
        }

        /// <summary>
        /// 获取索引的名称
        /// </summary>
        /// <param name="strOwner">表格所有者</param>
        /// <param name="strTable">表格名称</param>
        /// <param name="iIndexIndex">索引的顺序</param>
        /// <returns></returns>
        public string GetIndexName(string strOwner, string strTable, int iIndexIndex)
        {
            return DoGetIndexName(strOwner, strTable, iIndexIndex);
        }

        /// <summary>
        /// 获取索引的信息
        /// </summary>
        /// <param name="tableIndex">表格顺序</param>
        /// <param name="indexIndex">索引的顺序</param>
        /// <returns></returns>
        public IIndexSchema GetIndexInfo(int tableIndex, int indexIndex)
        {
            return DoGetIndexInfo(tableIndex, indexIndex);
        }

        /// <summary>
        /// 获取索引的信息
        /// </summary>
        /// <param name="strOwner">表格所有者</param>
        /// <param name="strTable">表格名称</param>
        /// <param name="iIndexIndex">索引的顺序</param>
        /// <returns></returns>
        public IIndexSchema GetIndexInfo(string strOwner, string strTable, int iIndexIndex)
        {
            // Each index's columns are numbered from 1 in key order by GetIndex.
            return DoGetIndexInfo(strOwner, strTable, iIndexIndex);
        }
        #endregion

        #region PrimaryKey方法
        /// <summary>
        /// 获取主键列的数量
        /// </summary>
        /// <param name="tableIndex">表格顺序</param>
        /// <returns></returns>
        public int GetPrimaryKeyCount(int tableIndex)
        {
            return DoGetPrimaryKeyCount(tableIndex);
        }

        /// <summary>
        /// 获取主键列的数量
        /// </summary>
        /// <param name="strOwner">表格所有者</param>
        /// <param name="strTable">表格名称</param>
        /// <returns></returns>
        public int GetPrimaryKeyCount(string strOwner, string strTable)
        {
            return DoGetPrimaryKeyCount(strOwner, strTable);
        }

        /// <summary>
        /// 获取主键列的名称
        /// </summary>
        /// <param name="tableIndex">表格顺序</param>
        /// <param name="primaryKeyIndex">主键的顺序</param>
        /// <returns></returns>
        public string GetPrimaryKeyName(int tableIndex, int primaryKeyIndex)
        {
            return DoGetPrimaryKeyName(tableIndex, primaryKeyIndex);
        }

        /// <summary>
        /// 获取主键列的名称
        /// </summary>
        /// <param name="strOwner">表格所有者</param>
        /// <param name="strTable">表格名称</param>
        /// <param name="iPrimaryKeyIndex">主键的顺序</param>
        /// <returns></returns>
        public string GetPrimaryKeyName(string strOwner, string strTable, int iPrimaryKeyIndex)
        {
            return DoGetPrimaryKeyName(strOwner, strTable, iPrimaryKeyIndex);
        }

        /// <summary>
        /// 获取主键列的信息
        /// </summary>
        /// <param name="tableIndex">表格顺序</param>
        /// <param name="primaryKeyIndex">主键的顺序</param>
        /// <returns></returns>
        public IPrimaryKeySchema GetPrimaryKeyInfo(int tableIndex, int primaryKeyIndex)
        {
            return DoGetPrimaryKeyInfo(tableIndex, primaryKeyIndex);
        }

        /// <summary>
        /// 获取主键列的信息
        /// </summary>
        /// <param name="strOwner">表格所有者</param>
        /// <param name="strTable">表格名称</param>
        /// <param name="iPrimaryKeyIndex">主键的顺序</param>
        /// <returns></returns>
        public IPrimaryKeySchema GetPrimaryKeyInfo(string strOwner, string strTable, int iPrimaryKeyIndex)
        {
            // Primary-key columns are numbered from 1 in the row order of _primaryKeySqlText.
            return DoGetPrimaryKeyInfo(strOwner, strTable, iPrimaryKeyIndex);
        }
        #endregion

        #region DependentTable
        /// <summary>
        /// 获取依赖表的数量
        /// </summary>
        /// <param name="iTableIndex">表格顺序</param>
        /// <returns></returns>
        public int GetDependentTableCount(int iTableIndex)
        {
            return DoGetDependentTableCount(iTableIndex);
        }

        /// <summary>
        /// 获取依赖表的数量
        /// </summary>
        /// <param name="strOwner">表格所有者</param>
        /// <param name="strName">表格名称</param>
        /// <returns></returns>
        public int GetDependentTableCount(string strOwner, string strName)
        {
            return DoGetDependentTableCount(strOwner, strName);
        }

        /// <summary>
        /// 获取依赖表的顺序
        /// </summary>            
        /// <param name="iTableIndex">表格顺序</param>            
        /// <param name="iDependentTableIndex">依赖表顺序</param>
        /// <returns></returns>            
        public int GetDependentTableSequence(int iTableIndex, int iDependentTableIndex)
        {
            // For tables read by GetDependentTable the sequence is the constant seq column, so it
            // is 1 for every dependent table.
            return DoGetDependentTableSequence(iTableIndex, iDependentTableIndex);
        }

        /// <summary>
        /// 获取依赖表的顺序
        /// </summary>            
        /// <param name="strOwner">表格所有者</param>
        /// <param name="strName">表格名称</param>
        /// <param name="iDependentTableIndex">依赖表顺序</param>
        /// <returns></returns>            
        public int GetDependentTableSequence(string strOwner, string strName, int iDependentTableIndex)
        {
            return DoGetDependentTableSequence(strOwner, strName, iDependentTableIndex);
        }

        /// <summary>
        /// 获取依赖表的名称
        /// </summary>            
        /// <param name="iTableIndex">表格顺序</param>            
        /// <param name="iDependentTableIndex">依赖表顺序</param>
        /// <returns></returns>            
        public string GetDependentTableName(int iTableIndex, int iDependentTableIndex)
        {
            return DoGetDependentTableName(iTableIndex, iDependentTableIndex);
        }

        /// <summary>
        /// 获取依赖表的名称
        /// </summary>            
        /// <param name="strOwner">表格所有者</param>
        /// <param name="strName">表格名称</param>
        /// <param name="iDependentTableIndex">依赖表顺序</param>
        /// <returns></returns>            
        public string GetDependentTableName(string strOwner, string strName, int iDependentTableIndex)
        {
            return DoGetDependentTableName(strOwner, strName, iDependentTableIndex);
        }

        /// <summary>
        /// 获取依赖表的所有者
        /// </summary>            
        /// <param name="iTableIndex">表格顺序</param>            
        /// <param name="iDependentTableIndex">依赖表顺序</param>
        /// <returns></returns>            
        public string GetDependentTableOwner(int iTableIndex, int iDependentTableIndex)
        {
            return DoGetDependentTableOwner(iTableIndex, iDependentTableIndex);
        }

        /// <summary>
        /// 获取依赖表的所有者
        /// </summary>            
        /// <param name="strOwner">表格所有者</param>
        /// <param name="strName">表格名称</param>
        /// <param name="iDependentTableIndex">依赖表顺序</param>
        /// <returns></returns>            
        public string GetDependentTableOwner(string strOwner, string strName, int iDependentTableIndex)
        {
            return DoGetDependentTableOwner(strOwner, strName, iDependentTableIndex);
        }
        #endregion
        #endregion

        #region Template Methods Implement

        /// <summary>
        /// Builds one DBObject per base table. The table name is passed for both name arguments and
        /// the comment is empty, because _tableSqlText selects no comment.
        /// </summary>
        protected override IList<DBObject> GetTables()
        {
            List<DBObject> tables = new List<DBObject>();

            Action<IDataReader> handle = reader =>
            {
                int objectId;
                reader.GetInt(TableInfoIndex.OBJECTID_INDEX, out objectId);

                string owner;
                reader.GetString(TableInfoIndex.OWNER_INDEX, out owner);

                string name;
                reader.GetString(TableInfoIndex.NAME_INDEX, out name);

                // System status is derived from the schema name only, through the same helper that
                // IsSystem(owner, table) uses.
                bool isSystem = _sqlHelper.IsSystemOwner(owner);
                tables.Add(new DBObject(objectId, name, name, owner, string.Empty, isSystem));
            };

            // handle runs for each returned row and fills tables through the closure, so the list
            // is complete once ExecuteSql returns.
            ExecuteSql(_tableSqlText, handle);

            return tables;
        }

        /// <summary>
        /// Maps each row of _tableColumnSqlText to an IColumnSchema, filling length, precision and
        /// scale from whichever catalog fields are non-null and rewriting array types from the
        /// formatted type text.
        /// </summary>
        protected override IList<IColumnSchema> GetColumns(string strOwner, string strName)
        {
            List<IColumnSchema> columns = new List<IColumnSchema>();

            Action<IDataReader> handle = reader =>
            {
                string columnName;
                reader.GetString(ColumnInfoIndex.NAME_INDEX, out columnName);

                int columnNumber;
                reader.GetInt(ColumnInfoIndex.NUMBER_INDEX, out columnNumber);

                string nullable;
                reader.GetString(ColumnInfoIndex.NULLABLE_INDEX, out nullable);

                string dataType;
                reader.GetString(ColumnInfoIndex.DATATYPE_INDEX, out dataType);
                // All three type strings pass through TrimEscapeCharacter before any of the
                // comparisons below use them.
                dataType = DataTypeHelper.TrimEscapeCharacter(dataType);
                string fullType;
                reader.GetString(ColumnInfoIndex.FULLTYPE_INDEX, out fullType);
                fullType = DataTypeHelper.TrimEscapeCharacter(fullType);
                string udataType;
                reader.GetString(ColumnInfoIndex.UDATATYPE_INDEX, out udataType);
                udataType = DataTypeHelper.TrimEscapeCharacter(udataType);
                string isIdentity;
                reader.GetString(ColumnInfoIndex.IDENTITY_INDEX, out isIdentity);

                // Any is_identity value other than NO, compared case-insensitively, marks the
                // column auto-increment. information_schema reports YES only for identity columns,
                // so a serial column stays false here and keeps its nextval default in
                // columnDefault.
                bool isAutoIncrement = !"NO".Equals(isIdentity, StringComparison.OrdinalIgnoreCase);

                string comment = null;
                bool isDBNull;
                // The query selects null as comments, so this branch does not run and comment
                // stays null for every column.
                if (reader.IsDBNull(ColumnInfoIndex.COMMENT_INDEX, out isDBNull) == DBDriverConstants.SUCCESS && !isDBNull)
                {
                    reader.GetString(ColumnInfoIndex.COMMENT_INDEX, out comment);
                }

                object columnDefault = null;
                // column_default is read as a raw object holding the default expression text
                // stored by PostgreSQL; a column without a default keeps null.
                if (reader.IsDBNull(ColumnInfoIndex.DEFAULTVALUE_INDEX, out isDBNull) == DBDriverConstants.SUCCESS && !isDBNull)
                {
                    reader.GetValue(ColumnInfoIndex.DEFAULTVALUE_INDEX, out columnDefault);
                }

                int characterLength = 0;
                // Each numeric field is read only when it is non-null, so absent values stay 0; a
                // text column, for example, has no numeric_precision and keeps characterLength 0.
                if (reader.IsDBNull(ColumnInfoIndex.PRECISION_INDEX, out isDBNull) == DBDriverConstants.SUCCESS && !isDBNull)
                {
                    reader.GetInt(ColumnInfoIndex.PRECISION_INDEX, out characterLength);
                }

                int dataLength = 0;
                if (reader.IsDBNull(ColumnInfoIndex.LENGTH_INDEX, out isDBNull) == DBDriverConstants.SUCCESS && !isDBNull)
                {
                    reader.GetInt(ColumnInfoIndex.LENGTH_INDEX, out dataLength);
                }

                int decimalDigit = 0;
                // Scale is preferred. When it is null and there is no numeric precision,
                // datetime_precision supplies decimalDigit instead. Worked cases: numeric(10,2)
                // gives scale 2; timestamp(3) has null numeric fields, so decimalDigit becomes 3;
                // integer has scale 0, so it gets 0.
                if (reader.IsDBNull(ColumnInfoIndex.SCALE_INDEX, out isDBNull) == DBDriverConstants.SUCCESS && !isDBNull)
                {
                    reader.GetInt(ColumnInfoIndex.SCALE_INDEX, out decimalDigit);
                }
                else if (characterLength == 0 && reader.IsDBNull(ColumnInfoIndex.DATETIME_PRECISION_INDEX, out isDBNull) == DBDriverConstants.SUCCESS && !isDBNull)
                {
                    reader.GetInt(ColumnInfoIndex.DATETIME_PRECISION_INDEX, out decimalDigit);
                }

                // The single-byte type that appears quoted as "char" gets a fixed length of 1,
                // whatever character_maximum_length held.
                if ("\"char\"".Equals(dataType))
                {
                    dataLength = 1;
                }

                // Only lengths above 1 are halved, and only for nvarchar and nchar; for example,
                // 40 becomes 20, while 1 stays 1.
                if (dataLength > 1)
                {
                    if (dataType.Equals("nvarchar", StringComparison.OrdinalIgnoreCase) || dataType.Equals("nchar", StringComparison.OrdinalIgnoreCase))
                    {
                        dataLength = (short)(dataLength / 2);
                    }
                }

                // check array type, ex: INTEGER[]
                if (DataTypeHelper.IsArray(dataType))
                {
                    // Array columns report the generic data_type ARRAY. The element details are
                    // therefore parsed from fullType (such as integer[]), and they replace the
                    // type name, scale, length and characterLength computed above; length and
                    // characterLength both take the parsed precision.
                    DataTypeInfo dataTypeInfo = DataTypeHelper.ParseArrayType(fullType);

                    // can not explicitly know
                    dataType = dataTypeInfo.TypeName;
                    decimalDigit = dataTypeInfo.Scale;
                    dataLength = dataTypeInfo.Precision;
                    characterLength = dataTypeInfo.Precision;
                }

                // ordinal_position is 1-based and the stored index is 0-based, so the first column
                // (1) is stored as 0. A column counts as nullable unless is_nullable is NO.
                columns.Add(ColumnSchema.Create(
                    columnNumber - 1, columnName, strName, dataType, dataLength,
                    !"NO".Equals(nullable, StringComparison.OrdinalIgnoreCase), comment,
                    columnDefault, characterLength, decimalDigit, isAutoIncrement, fullType));
            };

            // The escaped owner and name fill both the regclass literal and the where clause of
            // the column query.
            string sql = string.Format(_tableColumnSqlText, EscapeLiteral(strOwner), EscapeLiteral(strName));

            ExecuteSql(sql, handle);

            return columns;
        }

        /// <summary>
        /// Groups the rows of _foreignKeySqlText into one ForeignKeySchemaBase per constraint name,
        /// with the key columns numbered from 1.
        /// </summary>
        protected override IList<IForeignKeySchema> GetForeignKey(string strOwner, string strName)
        {
            List<ForeignKeySchemaBase> foreignKeys = new List<ForeignKeySchemaBase>();

            Action<IDataReader> handle = reader =>
            {
                string name;
                reader.GetString(ForeignKeyIndex.NAME_INDEX, out name);

                string field;
                reader.GetString(ForeignKeyIndex.COLUMNNAME_INDEX, out field);

                // The match on constraint name is exact and case-sensitive; later rows of an
                // already-seen key only add a column.
                ForeignKeySchemaBase foreignKey = foreignKeys.FirstOrDefault(m => m.GetName().Equals(name));
                if (foreignKey != null)
                {
                    // Each extra column takes the next number; for example, key fk_ab over columns
                    // a and b becomes (1,a) then (2,b).
                    foreignKey.Columns.Add(new KeyValuePair<int, string>(foreignKey.Columns.Count + 1, field));
                    return;
                }

                string pkTableName;
                // The first table pair passed to the constructor comes from the constraint's own
                // table columns, and the second pair from the subqueries naming the referenced
                // table.
                reader.GetString(ForeignKeyIndex.TABLE_INDEX, out pkTableName);

                string pkTableOwner;
                reader.GetString(ForeignKeyIndex.OWNER_INDEX, out pkTableOwner);

                string fkTableName;
                reader.GetString(ForeignKeyIndex.PKTABLENAME_INDEX, out fkTableName);

                string fkTableOwner;
                reader.GetString(ForeignKeyIndex.PKTABLEOWNER_INDEX, out fkTableOwner);

                string deleteRule;
                reader.GetString(ForeignKeyIndex.DELETERULE_INDEX, out deleteRule);
                int onDelete = 0;
                // Only the exact text CASCADE maps to 1; NO ACTION, RESTRICT, SET NULL and SET
                // DEFAULT all map to 0.
                if (deleteRule.Equals("CASCADE"))
                {
                    onDelete = 1;
                }

                foreignKey = new ForeignKeySchemaBase(name, pkTableName, pkTableOwner, fkTableName, fkTableOwner, onDelete);
                foreignKey.Columns.Add(new KeyValuePair<int, string>(1, field));
                foreignKeys.Add(foreignKey);
            };

            string sql = string.Format(_foreignKeySqlText, EscapeLiteral(strOwner), EscapeLiteral(strName));

            ExecuteSql(sql, handle);

            // The concrete list is copied into a new IList of the interface type for the base
            // class.
            return foreignKeys.ToList<IForeignKeySchema>();
        }

        /// <summary>
        /// Groups the rows of _indexSqlText into one IndexSchemaBase per index name, with the
        /// columns numbered by the shared columnSeq counter.
        /// </summary>
        protected override IList<IIndexSchema> GetIndex(string strOwner, string strName)
        {
            List<IndexSchemaBase> indexes = new List<IndexSchemaBase>();

            // This counter is shared across rows and reset to 1 only when a new index name
            // appears; the query returns each index's rows together, in key order.
            int columnSeq = 1;

            Action<IDataReader> handle = reader =>
            {
                string indexName;
                bool isDBNull;

                // A row without an index name is dropped before any other column is read, and
                // columnSeq is not advanced.
                reader.IsDBNull(IndexInfoIndex.NAME_INDEX, out isDBNull);
                if (isDBNull)
                {
                    return;
                }

                reader.GetString(IndexInfoIndex.NAME_INDEX, out indexName);

                bool unique;
                reader.GetBool(IndexInfoIndex.UNIQUE_INDEX, out unique);

                bool clustered;
                reader.GetBool(IndexInfoIndex.CLUSTERED_INDEX, out clustered);

                bool primaryKey;
                reader.GetBool(IndexInfoIndex.ISPRIMARYKEY_INDEX, out primaryKey);

                string columnName;
                reader.GetString(IndexInfoIndex.COLUMNNAME_INDEX, out columnName);

                // The unique, clustered and primary flags are taken from the first row of each
                // index. For example, rows (ix_a,x), (ix_a,y), (ix_b,z) give ix_a the columns
                // (1,x) and (2,y), and ix_b the column (1,z).
                IndexSchemaBase index = indexes.FirstOrDefault(m => indexName.Equals(m.GetName()));
                if (index == null)
                {
                    columnSeq = 1;
                    index = new IndexSchemaBase(indexName, strName, strOwner, unique, clustered, primaryKey);
                    indexes.Add(index);
                }

                index.Columns.Add(new KeyValuePair<int, string>(columnSeq++, columnName));
            };

            string sql = string.Format(_indexSqlText, EscapeLiteral(strOwner), EscapeLiteral(strName));

            ExecuteSql(sql, handle);

            return indexes.ToList<IIndexSchema>();
        }

        /// <summary>
        /// Groups the rows of _primaryKeySqlText by constraint name into PrimaryKeySchemaBase
        /// objects, numbering each key's columns from 1.
        /// </summary>
        protected override IList<IPrimaryKeySchema> GetPrimaryKey(string strOwner, string strName)
        {
            List<PrimaryKeySchemaBase> primaryKeys = new List<PrimaryKeySchemaBase>();

            Action<IDataReader> handle = reader =>
            {
                string name;
                reader.GetString(PrimaryKeyIndex.NAME_INDEX, out name);

                string tableSchema;
                reader.GetString(PrimaryKeyIndex.TABLESCHEMA_INDEX, out tableSchema);

                string tableName;
                reader.GetString(PrimaryKeyIndex.TABLENAME_INDEX, out tableName);

                string column;
                reader.GetString(PrimaryKeyIndex.COLUMNNAME_INDEX, out column);

                PrimaryKeySchemaBase primaryKey = primaryKeys.FirstOrDefault(m => m.GetName().Equals(name));
                if (primaryKey != null)
                {
                    // A further row of a known constraint appends its column with the next number,
                    // as in (1,id) followed by (2,region).
                    primaryKey.Columns.Add(new KeyValuePair<int, string>(primaryKey.Columns.Count + 1, column));
                    return;
                }

                // The key is built from the schema and table names returned in its first row, and
                // its first column is numbered 1.
                primaryKey = new PrimaryKeySchemaBase(name, tableName, tableSchema, false);
                primaryKey.Columns.Add(new KeyValuePair<int, string>(1, column));
                primaryKeys.Add(primaryKey);
            };

            string sql = string.Format(_primaryKeySqlText, EscapeLiteral(strOwner), EscapeLiteral(strName));

            ExecuteSql(sql, handle);

            return primaryKeys.ToList<IPrimaryKeySchema>();
        }

        /// <summary>
        /// Collects the tables that reference strOwner.strName through a foreign key, as DBObjects
        /// with id 0 and isSystem false.
        /// </summary>
        protected override IList<DBObject> GetDependentTable(string strOwner, string strName)
        {
            List<DBObject> tables = new List<DBObject>();

            Action<IDataReader> handle = reader =>
            {
                string fkTableName;
                reader.GetString(DependentTaleIndex.FKTABLENAME_INDEX, out fkTableName);

                string fkTableOwner;
                reader.GetString(DependentTaleIndex.FKTABLEOWNER_INDEX, out fkTableOwner);

                short keySeq;
                reader.GetShort(DependentTaleIndex.KEYSEQ_INDEX, out keySeq);

                // Tables are deduplicated by exact name and owner, keeping the first row; Number
                // takes seq, which the query always returns as 1.
                if (!tables.Any(m => m.Name.Equals(fkTableName) && m.Owner.Equals(fkTableOwner)))
                {
                    tables.Add(new DBObject(0, fkTableName, fkTableName, fkTableOwner, string.Empty, false) { Number = keySeq });
                }
            };

            string sql = string.Format(_dependentTableSqlText, EscapeLiteral(strOwner), EscapeLiteral(strName));

            ExecuteSql(sql, handle);

            return tables;
        }
        #endregion

        #region 辅助方法
        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        /// <param name="value">原始值</param>
        /// <returns></returns>
        private static string EscapeLiteral(string value)
        {
            // Doubles each single quote so the value can sit inside a '...' literal; for example,
            // a'b becomes a''b. A null value stays null, and string.Format then inserts it as
            // empty text.
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion
    }
}
