/*
 * Builds Oracle DDL text for tables, columns, primary keys, foreign keys and indexes by filling
 * the format templates below, and runs it through _dbDriver.ExecuteNonQuery. Each public
 * Get…Script method only returns the text, and the matching action method runs it. Identifiers go
 * through DelimitIdentifier, and values placed inside quoted literals go through EscapeLiteral.
 * Column lists arrive as JSON string arrays and are turned into SQL lists by PaseColumns. To read
 * an identity value, the code first finds the column's sequence from the data dictionary, caches
 * that name in _sequences, and then selects the sequence's currval.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Text.Json;

using Pribemex.DB.Base;
using System.Diagnostics.CodeAnalysis;
namespace Pribemex.DB.Oracle
{
    internal class TableManager : TableManagerBase, ITableManager
    {
        /// <summary>
        /// Per-instance cache from "OWNER.TABLE.COLUMN", or "TABLE.COLUMN" when no owner is given,
        /// to a sequence name. Entries are only added after a lookup succeeds, so a failed lookup
        /// queries the dictionary again on the next call. Nothing is ever removed.
        /// </summary>
        IDictionary<string, string> _sequences;
        private readonly string _renameTableSql = "ALTER TABLE {0}.{1} RENAME TO {2}";
        private readonly string _dropTableSql = "DROP TABLE {0}.{1}";
        /// <summary>
        /// Placeholders are owner, table, column, full datatype, identity clause and nullability.
        /// An empty identity clause leaves extra spaces in the text.
        /// </summary>
        private readonly string _addColumSql = @"ALTER TABLE {0}.{1} ADD {2} {3} {4} {5}";
        /// <summary>
        /// Placeholders are owner, table, constraint name, default expression and column. AddColumn
        /// and GetAddColumnScript issue this as a separate statement after the column is added.
        /// </summary>
        private readonly string _addColumnDefSql = @"ALTER TABLE {0}.{1} ADD CONSTRAINT {2} DEFAULT({3}) FOR {4}";
        private readonly string _renameColumnSql = @"ALTER TABLE {0}.{1} RENAME COLUMN {2} TO {3}";
        private readonly string _dropColumnSql = "ALTER TABLE {0}.{1} DROP COLUMN {2}";
        /// <summary>
        /// Unlike the other templates, {0} receives the already qualified "owner.table" string. {3}
        /// is the "DEFAULT …" clause or empty, and {4} is the nullability literal.
        /// </summary>
        private readonly string _alterColumnSql = @"ALTER TABLE {0} MODIFY {1} {2} {3} {4}";
        ////////////////////////Primary KEYS///////////////////////////
        private readonly string _createNonClusteredPrimaryKeySql = @"ALTER TABLE {0}.{1} ADD CONSTRAINT {2} PRIMARY KEY ({3})";
        /// <summary>
        /// Used both to rename indexes and to rename primary keys. It names only the index, with no
        /// owner or table.
        /// </summary>
        private readonly string _renameIndex = @"ALTER INDEX {0} RENAME TO {1}";
        /// <summary>
        /// Used to drop both primary and foreign keys.
        /// </summary>
        private readonly string _dropConstraintSql = @"ALTER TABLE {0}.{1} DROP CONSTRAINT {2}";
        //////////////////FOREIGN KEY//////////////////////////////////
        private readonly string _createForeignKeySql = @"ALTER TABLE {0}.{1} ADD CONSTRAINT {2} FOREIGN KEY ({3}) REFERENCES {4}";
        private readonly string _renameForeignKeySql = @"ALTER TABLE {0}.{1} RENAME CONSTRAINT {2} TO {3}";
        //////////////////NON CLUSTERED INDEX//////////////////////////
        private readonly string _createNonClusteredIndexSql = @"CREATE INDEX {0} ON {1}.{2} ({3})";
        private readonly string _createUniqueNonClusteredIndexSql = @"CREATE UNIQUE INDEX {0} ON {1}.{2} ({3})";
        /// <summary>
        /// Takes only the index name. The owner and table passed to GetDropIndexScript do not
        /// appear in the statement.
        /// </summary>
        private readonly string _dropIndexSql = @"DROP INDEX {0}";
        //////CHECK TABLE EXISTS BEGIN/////////////////
        string _checkTablSql = "select TABLE_NAME from All_TABLES where OWNER = '{0}' AND  TABLE_NAME = '{1}'";
        //////CHECK TABLE EXISTS END/////////////////
        string _userIdentitySql = @"
select data_default from user_tab_columns where table_name='{0}' and column_name='{1}'";
        /// <summary>
        /// Same lookup as the query above, but it reads all_tab_columns and is restricted to the
        /// given owner.
        /// </summary>
        string _allIdentitySql = @"
select data_default from all_tab_columns where owner='{0}' and table_name='{1}' and column_name='{2}'";
        /// <summary>
        /// Fallback when the column default names no sequence. It finds a sequence that a trigger
        /// on the table depends on. The column is not part of the filter.
        /// </summary>
        string _userSeqSql = @"
SELECT SEQS.SEQUENCE_NAME 
  FROM USER_TABLES TABS 
  JOIN USER_TRIGGERS TRIGS ON TRIGS.TABLE_NAME = TABS.TABLE_NAME 
  JOIN USER_DEPENDENCIES DEPS ON DEPS.NAME = TRIGS.TRIGGER_NAME 
  JOIN USER_SEQUENCES SEQS ON SEQS.SEQUENCE_NAME = DEPS.REFERENCED_NAME 
 WHERE TABS.TABLE_NAME='{0}'";
        /// <summary>
        /// Owner-qualified form of the trigger-to-sequence fallback. Each join also matches on
        /// owner, so same-named objects in other schemas are not mixed in.
        /// </summary>
        string _allSeqSql = @"
SELECT SEQS.SEQUENCE_NAME 
  FROM ALL_TABLES TABS 
  JOIN ALL_TRIGGERS TRIGS ON TRIGS.TABLE_OWNER = TABS.OWNER AND TRIGS.TABLE_NAME = TABS.TABLE_NAME  
  JOIN ALL_DEPENDENCIES DEPS ON DEPS.OWNER = TRIGS.OWNER AND DEPS.NAME = TRIGS.TRIGGER_NAME 
  JOIN ALL_SEQUENCES SEQS ON SEQS.SEQUENCE_OWNER = DEPS.REFERENCED_OWNER AND SEQS.SEQUENCE_NAME = DEPS.REFERENCED_NAME 
 WHERE TABS.OWNER='{0}' AND TABS.TABLE_NAME='{1}'";

        /// <summary>
        /// The sequence name is inserted as found in the dictionary, without DelimitIdentifier.
        /// Oracle only serves currval after the sequence has produced nextval in the same session.
        /// </summary>
        string _currVlaueSql = "select {0}.currval from dual";

        public TableManager( IDBDriver dbDriver ) : base( dbDriver )
        {
            //sequences   key(OWNER.TABLE.COLUMN) value(SequenceName).
            _sequences = new Dictionary<string, string>();
        }
        ///////////////////////////TABLE OPERATE BEGIN////////////////////
        public override ITableInfo NewTableInfo()
        {
            // The table description shares this manager's identifier delimiting and the base
            // _sqlHelper. CreateTable later turns it into DDL through ToString.
            return new TableInfo( DelimitIdentifier, _sqlHelper );
        }
        public ISQLResult CreateTable( ITableInfo tableInfo )
        {
            // The whole CREATE statement comes from the table description's ToString, so the
            // ITableInfo must be fully populated before this call.
            string strSQL = tableInfo.ToString();
            return _dbDriver.ExecuteNonQuery( strSQL );
        }
        public ISQLResult RenameTable( string strOwner, string strName, string strNewName )
        {
            string strSQL = GetRenameTableScript( strOwner, strName, strNewName );
            return _dbDriver.ExecuteNonQuery( strSQL );
        }
        public ISQLResult DropTable( string strOwner, string strName )
        {
            string strSql = GetDropTableScript( strOwner, strName );
            return _dbDriver.ExecuteNonQuery( strSql );
        }
        public string GetRenameTableScript( string strOwner, string strName, string strNewName )
        {
            return string.Format( _renameTableSql, DelimitIdentifier( strOwner ), DelimitIdentifier(strName), DelimitIdentifier( strNewName ) );
        }
        public string GetDropTableScript( string strOwner, string strName )
        {
            string strDropScript = string.Format( _dropTableSql, DelimitIdentifier( strOwner ), DelimitIdentifier( strName ) );
            return strDropScript;
        }
        ///////////////////////////TABLE OPERATE END////////////////////
        /////////////////////////COLUMN OPERATE BEGIN///////////////////////
        public ISQLResult AddColumn( string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity, bool nullable, string defValue )
        {
            // Adding a column takes two statements. The column is created first, because the
            // default constraint refers to it.
            string strScript = InternalGetAddColumnScript( strOwner, strTable, strName, strDataType, length, scale, identity, nullable );
            ISQLResult result = _dbDriver.ExecuteNonQuery( strScript );

            // The default step runs only when the column was added and defValue is not blank. If
            // that second step fails, its result is returned, but the column stays added.
            if( result.GetDBCode() == DBDriverConstants.SUCCESS && !string.IsNullOrWhiteSpace( defValue ) )
            {
                string strAddScript = InternalGetAddColumnDefValueScript( strOwner, strTable, strName, defValue );
                result = _dbDriver.ExecuteNonQuery( strAddScript );
            }
            return result;
        }
        public ISQLResult RenameColumn( string strOwner, string strTable, string strName, string strNewName )
        {
            string strSQL = GetRenameColumnScript( strOwner, strTable, strName, strNewName );
            return _dbDriver.ExecuteNonQuery( strSQL );
        }
        public ISQLResult DropColumn( string strOwner, string strTable, string strName )
        {
            string strSql = GetDropColumnScript( strOwner, strTable, strName );
            return _dbDriver.ExecuteNonQuery( strSql );
        }
        public ISQLResult AlterColumn( string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity, string nullable, string defValue )
        {
            string strSQL = GetAlterColumnScript( strOwner, strTable, strName, strDataType, length, scale, identity, nullable, defValue );
            return _dbDriver.ExecuteNonQuery( strSQL );
        }
        public string GetAlterColumnScript( string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity, string nullable, string defValue )
        {
            // GetNullableLiteral is a base-class method that maps the nullable string to the
            // literal placed last in the MODIFY clause.
            string strNullable = GetNullableLiteral( nullable );
            // Example: defValue "0" becomes "DEFAULT 0". A null or blank value is left as it is,
            // and string.Format renders null as an empty string.
            if( !string.IsNullOrWhiteSpace( defValue ) ) defValue = "DEFAULT " + defValue;
            // Owner and table are joined here into one qualified name, because the MODIFY template
            // has a single table placeholder.
            return string.Format( _alterColumnSql, DelimitIdentifier(strOwner)+"."+DelimitIdentifier(strTable), DelimitIdentifier( strName ), GetFullDatatypeName( strDataType, length, scale ), defValue, strNullable );
        }
        public string GetRenameColumnScript( string strOwner, string strTable, string strName, string strNewName )
        {
            return string.Format( _renameColumnSql, DelimitIdentifier( strOwner ), DelimitIdentifier( strTable ), DelimitIdentifier( strName ), DelimitIdentifier( strNewName ) );
        }
        public string GetAddColumnScript( string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity, bool nullable, string defValue )
        {
            // Both statements are returned on separate lines, column first, for a caller that runs
            // them as a script.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine( InternalGetAddColumnScript( strOwner, strTable, strName, strDataType, length, scale, identity, nullable ) );
            strSql.AppendLine( InternalGetAddColumnDefValueScript( strOwner, strTable, strName, defValue ) );
            return strSql.ToString();
        }
        public string GetDropColumnScript( string strOwner, string strTable, string strName )
        {
            return string.Format( _dropColumnSql, DelimitIdentifier( strOwner ), DelimitIdentifier( strTable ), DelimitIdentifier( strName ) );
        }
        /////////////////////////COLUMN OPERATE END///////////////////////
        //////////////////////////KEYS OPERATE BEGIN/////////////////////
        public ISQLResult CreatePrimaryKey( string strOwner, string strTable, string strName, string columns, bool bClustered )
        {
            string strSQL = GetCreatePrimaryKeyScript( strOwner, strTable, strName, columns, bClustered );
            return _dbDriver.ExecuteNonQuery( strSQL );
        }
        public ISQLResult RenamePrimaryKey( string strOwner, string strTable, string strName, string strNewName )
        {
            string strSQL = GetRenamePrimaryKeyScript( strOwner, strTable, strName, strNewName );
            return _dbDriver.ExecuteNonQuery( strSQL );
        }
        public ISQLResult DropPrimaryKey( string strOwner, string strTable, string strName )
        {
            string strSql = GetDropPrimaryKeyScript( strOwner, strTable, strName );
            return _dbDriver.ExecuteNonQuery( strSql );
        }
        public string GetRenamePrimaryKeyScript( string strOwner, string strTable, string strName, string strNewName )
        {
            // The key is renamed through ALTER INDEX on the index of the same name, so only the
            // old and new names go into the text.
            return string.Format( _renameIndex, DelimitIdentifier( strName ), DelimitIdentifier( strNewName ) );
        }
        public string GetCreatePrimaryKeyScript( string strOwner, string strTable, string strName, string columns, bool bClustered )
        {
            // columns is JSON text such as ["ID","CODE"]. It becomes the two delimited names
            // joined by a comma with no space.
            string strCols = PaseColumns( columns );
            return DoGetCreatePrimaryKeyScript( strOwner, strTable, strName, strCols, bClustered );
        }
        public string GetDropPrimaryKeyScript( string strOwner, string strTable, string strName )
        {
            return string.Format( _dropConstraintSql, DelimitIdentifier( strOwner ), DelimitIdentifier( strTable ), DelimitIdentifier( strName ) );
        }
        //////FOREIGN KEY//////////////////////////
        public ISQLResult CreateForeignKey( string strOwner, string strTable, string strName, string columns, string strPrimaryTableOwner, string strPrimaryTableName, string primaryTableColumns )
        {
            string strSQL = GetCreateForeignKeyScript( strOwner, strTable, strName, columns, strPrimaryTableOwner, strPrimaryTableName, primaryTableColumns );
            return _dbDriver.ExecuteNonQuery( strSQL );
        }
        public ISQLResult RenameForeignKey( string strOwner, string strTable, string strName, string strNewName )
        {
            string strSQL = GetRenameForeignKeyScript( strOwner, strTable, strName, strNewName );
            return _dbDriver.ExecuteNonQuery( strSQL );
        }
        public ISQLResult DropForeignKey( string strOwner, string strTable, string strName )
        {
            string strSql = GetDropForeignKeyScript( strOwner, strTable, strName );
            return _dbDriver.ExecuteNonQuery( strSql );
        }
        public string GetRenameForeignKeyScript( string strOwner, string strTable, string strName, string strNewName )
        {
            return string.Format( _renameForeignKeySql, DelimitIdentifier( strOwner ), DelimitIdentifier( strTable ), DelimitIdentifier( strName ), DelimitIdentifier( strNewName ) );
        }
        public string GetCreateForeignKeyScript( string strOwner, string strTable, string strName, string columns, string strPrimaryTableOwner, string strPrimaryTableName, string primaryTableColumns )
        {
            // The key's own columns and the referenced table's columns are parsed separately. Both
            // lists should have the same length and order.
            string strCols = PaseColumns( columns );
            string strPrimaryTableCols = PaseColumns( primaryTableColumns );
            return DoGetCreateForeignKeyScript( strOwner, strTable, strName, strCols, strPrimaryTableOwner, strPrimaryTableName, strPrimaryTableCols );
        }
        public string GetDropForeignKeyScript( string strOwner, string strTable, string strName )
        {
            return string.Format( _dropConstraintSql, DelimitIdentifier( strOwner ), DelimitIdentifier( strTable ), DelimitIdentifier( strName ) );
        }
        ///////////////INDEX//////////////////////////
        public ISQLResult CreateIndex( string strOwner, string strTable, string strName, string columns, bool unique, bool ascending, bool bClustered )
        {
            string strSQL = GetCreateIndexScript( strOwner, strTable, strName, columns, unique, ascending, bClustered );
            return _dbDriver.ExecuteNonQuery( strSQL );
        }
        public ISQLResult RenameIndex( string strOwner, string strTable, string strName, string strNewName )
        {
            string strSQL = GetRenameIndexScript( strOwner, strTable, strName, strNewName );
            return _dbDriver.ExecuteNonQuery( strSQL );
        }
        public ISQLResult DropIndex( string strOwner, string strTable, string strName )
        {
            string strSql = GetDropIndexScript( strOwner, strTable, strName );
            return _dbDriver.ExecuteNonQuery( strSql );
        }
        public string GetRenameIndexScript( string strOwner, string strTable, string strName, string strNewName )
        {
            // A null name is turned into an empty string before delimiting, so the statement is
            // still formatted.
            if( strName == null ) strName = "";
            return string.Format( _renameIndex, DelimitIdentifier( strName ), DelimitIdentifier( strNewName ) );
        }
        public string GetCreateIndexScript( string strOwner, string strTable, string strName, string columns, bool unique, bool ascending, bool bClustered )
        {
            // Passing ascending makes PaseColumns add ASC or DESC to every column, so one
            // direction applies to the whole index.
            string strCols = PaseColumns( columns, ascending );
            return DoGetCreateIndexScript( strOwner, strTable, strName, strCols, unique, ascending, bClustered );
        }
        public string GetDropIndexScript( string strOwner, string strTable, string strName )
        {
            return string.Format( _dropIndexSql, DelimitIdentifier( strName ) );
        }
         ///////////////INDEX END///////////

        /////////////////////////KEYS OPERATE END/////////////////////
        ///////////GET TABLE SCRIPT BEGIN/////////////
        public string GetTableScript( string strOwner, string strTable )
        {
            // Generating the table script is left entirely to the base class.
            return base.DoGetTableScript(strOwner, strTable);
        }
        ///////////GET TABLE SCRIPT END/////////////
        //////////CHECK TABLE EXISTS BEGIN///////////
        public ISQLResult ExistTable( string strOwner, string strTable, out bool bExists )
        {
            // The base class runs the query built by DoGetCheckTableScript and sets bExists from
            // the result.
            return base.DoExistTable( strOwner, strTable, out bExists );
        }
        //////////CHECK TABLE EXISTS END///////////
        //////////////GET IDENTITY BEGIN///////////
        public ISQLResult GetIdentityValue(out object objValue)
        {
            // Without a table and column there is no sequence to look up. This overload reports
            // success with a null value.
            objValue = null;
            return new SQLResultBase( DBDriverConstants.SUCCESS, 0, string.Empty, string.Empty );
        }
        public ISQLResult GetIdentityValue( string strOwner, string strTable, string strColumn, out object objValue )
        {
            objValue = null;
            object value = null;
            // On a cache miss this can run up to two dictionary queries before currval is read.
            string seqName = GetSeqName( strOwner, strTable, strColumn );
            // A missing sequence is also reported as success with a null objValue, so callers must
            // check the value and not only the code.
            if(string.IsNullOrEmpty(seqName))
            {
                return new SQLResultBase( DBDriverConstants.SUCCESS, 0, string.Empty, string.Empty );
            }
            // The callback writes to the captured local. objValue gets that value only after the
            // query is known to have succeeded.
            Action<IDataReader> executing = (IDataReader reader) =>
            {
                reader.GetValue( 0, out value );
            };
            string sqlText = string.Format( _currVlaueSql, seqName );
            ISQLResult dbresult = ExecuteSql( sqlText, executing );
            // On failure objValue stays null, and the driver's result is passed back unchanged.
            if( dbresult.GetDBCode() == DBDriverConstants.SUCCESS )
            {
                objValue = value;
            }
            return dbresult;
        }
        //////////////GET IDENTITY END///////////

        #region Private Logic
        protected override string DoGetCreatePrimaryKeyScript( string strOwner, string strTable, string strName, string columns, bool bClustered )
        {
            // The columns arrive already delimited and joined by PaseColumns. Only the owner,
            // table and constraint name are delimited here.
            return string.Format( _createNonClusteredPrimaryKeySql, DelimitIdentifier( strOwner ), DelimitIdentifier( strTable ), DelimitIdentifier( strName ), columns );
        }
        protected override string DoGetCreateForeignKeyScript( string strOwner, string strTable, string strName, string columns, string strPrimaryTableOwner, string strPrimaryTableName, string primaryTableCols )
        {
            // Example: owner HR, table DEPT and columns "ID" give HR.DEPT(ID), with each part
            // delimited.
            string strPrimaryTable = DelimitIdentifier( strPrimaryTableOwner ) + "." + DelimitIdentifier( strPrimaryTableName );
            // With no referenced columns, REFERENCES names the table alone, and Oracle then uses
            // that table's primary key.
            if( !string.IsNullOrWhiteSpace( primaryTableCols ) ) strPrimaryTable += "(" + primaryTableCols + ")";
            return string.Format( _createForeignKeySql, DelimitIdentifier( strOwner ), DelimitIdentifier( strTable ), DelimitIdentifier( strName ), columns, strPrimaryTable );
        }
        protected override string DoGetCreateIndexScript( string strOwner, string strTable, string strName, string columns, bool unique, bool ascending, bool bClustered )
        {
            // Only uniqueness picks the template. The sort direction is already inside columns,
            // and bClustered does not change the text.
            string strSql = unique ? _createUniqueNonClusteredIndexSql : _createNonClusteredIndexSql;
            return string.Format( strSql, DelimitIdentifier( strName ), DelimitIdentifier( strOwner ), DelimitIdentifier( strTable ), columns );
        }
        //////CHECK TABLE EXISTS BEGIN/////////////////
        protected override string DoGetCheckTableScript( string strOwner, string strTable )
        {
            // Escaping matters here because owner and table sit inside single-quoted literals, not
            // identifiers. Example: O'NEIL becomes O''NEIL.
            return string.Format( _checkTablSql, EscapeLiteral( strOwner ), EscapeLiteral( strTable ) );
        }
        ////////////////////////////////
        private string PaseColumns( string columns, bool? ascending = null )
        {
            // Malformed JSON makes the deserializer throw a JsonException. An empty array "[]"
            // produces an empty string.
            string[]? cols = JsonSerializer.Deserialize<string[]>( columns );
            for( int i = 0; i < cols.Length; i++ )
            {
                if( ascending != null )
                {
                    // Example: ["A","B"] with ascending false gives the delimited A and B, each
                    // followed by " DESC".
                    cols[ i ] = ascending.Value ? DelimitIdentifier( cols[ i ] ) + " ASC" : DelimitIdentifier( cols[ i ] ) + " DESC";
                }
                else
                {
                    cols[ i ] = DelimitIdentifier( cols[ i ] );
                }
            }
            return string.Join( ',', cols );
        }
        private string InternalGetAddColumnScript( string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity, bool nullable )
        {
            // Example: a non-null NUMBER identity column yields the "GENERATED ALWAYS AS IDENTITY"
            // and "NOT NULL" clauses after the datatype. For a non-identity column the identity
            // clause is empty.
            string scriptIdentity = identity ? "GENERATED ALWAYS AS IDENTITY" : string.Empty;
            string scriptNullable = nullable ? "NULL" : "NOT NULL";
            return string.Format( _addColumSql, DelimitIdentifier( strOwner ), DelimitIdentifier( strTable ), DelimitIdentifier( strName ), GetFullDatatypeName( strDataType, length, scale ), scriptIdentity, scriptNullable );
        }
        private string InternalGetAddColumnDefValueScript( string strOwner, string strTable, string strName, string defValue )
        {
            // The constraint name is built from the raw table and column names and is not
            // delimited. Example: table EMP and column SAL give DF_EMP_SAL.
            return string.Format( _addColumnDefSql, DelimitIdentifier( strOwner ), DelimitIdentifier( strTable ), "DF_" + strTable + "_" + strName, defValue, DelimitIdentifier( strName ) );
        }
        private string GetSeqName( string strOwner, string strTable, string strColumn )
        {
            // Keys with and without an owner are stored separately. Example: "HR.EMP.ID" versus
            // "EMP.ID".
            string key = !string.IsNullOrWhiteSpace( strOwner ) ? $"{strOwner}.{strTable}.{strColumn}" : strTable + "." + strColumn;
            // The dictionary is queried only on a cache miss, because of short-circuit evaluation,
            // and a name is cached only when one was found. On a miss the result of the query is
            // returned even if it is blank.
            if( !_sequences.TryGetValue( key, out string value ) && TryQuerySeqName( strOwner, strTable, strColumn, out value ) )
            {
                _sequences[ key ] = value;
            }
            return value;
        }
        private bool TryQuerySeqName( string strOwner, string strTable, string strColumn, out string seqName )
        {
            // A blank owner switches to the USER_ views for the current schema. Otherwise the ALL_
            // views are filtered by that owner.
            if( string.IsNullOrWhiteSpace( strOwner ) )
            {
                string sqlText = string.Format( _userIdentitySql, EscapeLiteral( strTable ), EscapeLiteral( strColumn ) );
                seqName = QuerySeqName( sqlText );
                // The column-default lookup is tried first. The trigger dependency query runs only
                // if it gives nothing.
                if( string.IsNullOrWhiteSpace( seqName ) )
                {
                    sqlText = string.Format( _userSeqSql, EscapeLiteral( strTable ) );
                    seqName = QuerySeqName( sqlText );
                }
            }
            else
            {
                string sqlText = string.Format( _allIdentitySql, EscapeLiteral( strOwner ), EscapeLiteral( strTable ), EscapeLiteral( strColumn ) );
                seqName = QuerySeqName( sqlText );
                if( string.IsNullOrWhiteSpace( seqName ) )
                {
                    sqlText = string.Format( _allSeqSql, EscapeLiteral( strOwner ), EscapeLiteral( strTable ) );
                    seqName = QuerySeqName( sqlText );
                }
            }
            // Success means some non-blank name was found by either query.
            return !string.IsNullOrWhiteSpace( seqName );
        }
        private string QuerySeqName( string sqlText )
        {
            // Starting from empty means a query with no rows, or a failed one whose result is
            // ignored, looks the same as finding no sequence.
            string seqName = string.Empty;
            Action<IDataReader> executing = ( IDataReader reader ) =>
            {
                reader.GetString( 0, out seqName );
            };
            ExecuteSql( sqlText, executing );
            if( !string.IsNullOrWhiteSpace( seqName ) )
            {
                // The dictionary text can carry surrounding whitespace, so it is trimmed before
                // the suffix test.
                seqName = seqName.Trim( );
                var suffix = ".nextval";
                // The test ignores case. Example: "SEQ_EMP.NEXTVAL" becomes "SEQ_EMP". Text
                // without the suffix is kept whole.
                if( seqName.EndsWith( suffix, StringComparison.OrdinalIgnoreCase ) )
                {
                    seqName = seqName.Substring( 0, seqName.Length - suffix.Length );
                }
            }
            return seqName;
        }
        private static string EscapeLiteral( string value )
        {
            // A null value is returned as null, because the null-conditional operator skips the
            // Replace call.
            return value?.Replace( "'", "''" );
        }
        #endregion
    }
}
