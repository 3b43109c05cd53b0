/*
 * Holds a table's name, owner and column list for this driver, forwarding each accessor, mutator
 * and ToString to TableInfoBase. Its own logic is GetColumnSql, which turns the collected columns
 * into column-definition text. That text joins name, data type, DEFAULT or IDENTITY, and
 * nullability for each column, in the order the columns were added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pribemex.DB.Base;
using Pribemex.DB.Sharing;

namespace Pribemex.DB.Odbc.ASE
{
    internal class TableInfo: TableInfoBase, ITableInfo
    {
        public TableInfo(Func<string,string> delimitIdentifier,ISQLHelper sqlHelper) : base(delimitIdentifier,sqlHelper)
        { }

        public string GetName()
        {
            return DoGetName();
        }

        public string GetOwner()
        {
            return DoGetOwner();
        }

        public int AddColumn(string strName, string strDataType, int iLength, int iScale, bool bIdentity, bool bIsNullable, string strDefValue)
        {
            return DoAddColumn(strName, strDataType, iLength, iScale, bIdentity, bIsNullable, strDefValue);
        }

        public int AddColumn(IColumnSchema column)
        {
            return DoAddColumn(column);
        }

        public int GetColumnCount()
        {
            return DoGetColumnCount();
        }

        public string GetColumnDataType(int iColumnIndex)
        {
            return DoGetColumnDataType(iColumnIndex);
        }

        public string GetColumnDefaultValue(int iColumnIndex)
        {
            return DoGetColumnDefaultValue(iColumnIndex);
        }

        public string GetColumnName(int iColumnIndex)
        {
            return DoGetColumnName(iColumnIndex);
        }

        public bool IsColumnNullable(int iColumnIndex)
        {
            return DoIsColumnNullable(iColumnIndex);
        }

        public bool Identity(int iColumnIndex)
        {
            return DoIdentity(iColumnIndex);
        }

        public void SetName(string strName)
        {
            DoSetName(strName);
        }

        public void SetOwner(string strOwner)
        {
            DoSetOwner(strOwner);
        }

        public override string ToString()
        {
            return DoToString();
        }

        protected override string GetColumnSql()
        {
            var fields = new List<string>();
            // Columns are emitted in the order they sit in _columns.
            foreach (var column in _columns)
            {
                string strColumnString;
                // A column with a default gets name, type, DEFAULT and NULL or NOT NULL, with no
                // IDENTITY.
                if (!string.IsNullOrWhiteSpace(column.DefaultValue))
                {
                    // For example, a column qty of type int with default 0 that disallows nulls
                    // becomes "qty int DEFAULT 0 NOT NULL".
                    strColumnString = $"{column.Name} {column.DataType} DEFAULT {column.DefaultValue}" +
                                      (column.IsNullable ? " NULL" : " NOT NULL");
                }
                else
                {
                    // Without a default, IDENTITY may appear; a non-null identity column id of
                    // type int becomes "id int IDENTITY NOT NULL".
                    strColumnString = column.Name + " " + column.DataType +
                                      (column.Identity ? " IDENTITY" : string.Empty) +
                                      (column.IsNullable ? " NULL" : " NOT NULL");
                }

                fields.Add(strColumnString);
            }
             
            // Definitions are separated by a comma and CRLF, and an empty column list gives an
            // empty string.
            return string.Join(",\r\n", fields);
        }
    }
}
