/*
 * Collects a table's name, owner and column definitions and renders them as a CREATE TABLE
 * statement. Columns are added one at a time, each needing a non-blank name that is unique
 * regardless of case, and are kept in insertion order. Index getters return fixed defaults for
 * indexes out of range. DoToString quotes the owner, table and column names through the delegate
 * passed in, or leaves them bare when it is null, and subclasses may override GetColumnSql to
 * change how the column list is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pribemex.DB.Base
{
    public abstract class TableInfoBase
    {
        /// <summary>
        /// Quoting function for identifiers; may be null, in which case names are used as given.
        /// </summary>
        private readonly Func<string, string> _delimitIdentifier;
        protected readonly ISQLHelper _sqlHelper;
        protected readonly IList<ColumnInfo> _columns;
        private string _table = string.Empty;
        private string _owner = string.Empty;

        public TableInfoBase(Func<string,string> delimitIdentifier, ISQLHelper sqlHelper)
        {
            _sqlHelper = sqlHelper;
            _delimitIdentifier = delimitIdentifier;
            _columns = new List<ColumnInfo>();
        }

        public void DoSetName(string strName)
        {
            _table = strName;
        }

        public void DoSetOwner(string strOwner)
        {
            _owner = strOwner;
        }

        public string DoGetName()
        {
            return _table;
        }

        public string DoGetOwner()
        {
            return _owner;
        }
        
        /// <summary>
        /// Returns FAILURE for a blank name or type, or for a name already present in any letter
        /// case. The length is passed as both length and precision, so length 10 and scale 2 call
        /// GetFullDataTypeName(type, 10, 10, 2).
        /// </summary>
        public int DoAddColumn(string strName, string strDataType, int length, int scale, bool bIdentity, bool bIsNullable, string strDefaultValue)
        {
            if (!string.IsNullOrWhiteSpace(strDataType) && !string.IsNullOrWhiteSpace(strName) &&
                _columns.Any(m => string.Equals(m.Name, strName, StringComparison.OrdinalIgnoreCase)) == false)
            {
                string dataType = _sqlHelper.GetFullDataTypeName(strDataType, length, length, scale);
                
                _columns.Add(new ColumnInfo(strName, dataType, bIdentity, bIsNullable, strDefaultValue));
                
                return DBDriverConstants.SUCCESS;
            }

            return DBDriverConstants.FAILURE;
        }

        public int DoAddColumn(IColumnSchema column)
        {
            // A blank or duplicate name is skipped silently and SUCCESS is still returned. The
            // data type is taken already formatted from the column schema, and the default value
            // is converted to text, or null if it is null.
            if (!string.IsNullOrWhiteSpace(column.GetName()) &&
                _columns.Any(m => string.Equals(m.Name, column.GetName(), StringComparison.OrdinalIgnoreCase)) == false)
            {
                _columns.Add(new ColumnInfo(column.GetName(), column.GetFullDataTypeName(), column.IsIdentity(), column.GetNullable(), column.GetDefaultValue()?. ToString()));
            }

            return DBDriverConstants.SUCCESS;
        }

        public int DoGetColumnCount()
        {
            return _columns.Count;
        }

        public string DoGetColumnDataType(int iColumnIndex)
        {
            if (iColumnIndex >= 0 && _columns.Count > iColumnIndex)
            {
                return _columns[iColumnIndex].DataType;
            }

            return string.Empty;
        }

        public string DoGetColumnDefaultValue(int iColumnIndex)
        {
            if (iColumnIndex >= 0 && _columns.Count > iColumnIndex)
            {
                return _columns[iColumnIndex].DefaultValue;
            }

            return string.Empty;
        }

        public string DoGetColumnName(int iColumnIndex)
        {
            if (iColumnIndex >= 0 && _columns.Count > iColumnIndex)
            {
                return _columns[iColumnIndex].Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// An out-of-range index reports the column as nullable, and DoIdentity likewise reports
        /// identity, rather than returning false.
        /// </summary>
        public bool DoIsColumnNullable(int iColumnIndex)
        {
            if (iColumnIndex >= 0 && _columns.Count > iColumnIndex)
            {
                return _columns[iColumnIndex].IsNullable;
            }

            return true;
        }

        public bool DoIdentity(int iColumnIndex)
        {
            if (iColumnIndex >= 0 && _columns.Count > iColumnIndex)
            {
                return _columns[iColumnIndex].Identity;
            }

            return true;            
        }

        public string DoToString(){
            // Example: owner dbo and table T with double-quote delimiters give "dbo"."T"; a blank
            // owner leaves only the quoted table name.
            string name = !string.IsNullOrWhiteSpace(_owner) ? DelimitIdentifier(_owner) + "." + DelimitIdentifier(_table) : DelimitIdentifier(_table);

            string columnSql = GetColumnSql();
            
            return string.Format("CREATE TABLE {0} ({1});", name, columnSql);
        }

        protected virtual string GetColumnSql()
        {
            List<string> columns = new List<string>();
            foreach (var column in _columns)
            {
                 // Each column reads as name, type, optional IDENTITY, then NULL or NOT NULL, then
                 // DEFAULT with the value inserted verbatim; for example "Id" int IDENTITY NOT
                 // NULL.
                 columns.Add (DelimitIdentifier(column.Name) + " " + column.DataType + (column.Identity ? " IDENTITY" :string.Empty) 
                                                    + (column.IsNullable ? " NULL" : " NOT NULL")  
                                                    + (!string.IsNullOrWhiteSpace(column.DefaultValue) ? " DEFAULT " + column.DefaultValue: ""));
            }
            // Columns are separated by a comma and CRLF, so the statement spans several lines.
            return string.Join(",\r\n", columns);
        }

        protected string DelimitIdentifier(string strName)
        {
            return _delimitIdentifier != null ? _delimitIdentifier(strName) : strName;
        }

        protected class ColumnInfo
        {
            public ColumnInfo(string strName, string strDataType, bool bIdentity, bool bIsNullable, string strDefaultValue)
            {
                Name = strName;
                DataType = strDataType;
                DefaultValue = strDefaultValue;
                Identity = bIdentity;
                IsNullable = bIsNullable;
            }

            public string Name { get; }

            public string DataType { get; }

            public string DefaultValue { get; }

            public bool Identity { get; }

            public bool IsNullable { get; }
        }
    }
}
