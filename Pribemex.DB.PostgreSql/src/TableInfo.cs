/*
 * A PostgreSQL table definition that passes each ITableInfo call unchanged to the matching Do*
 * member of its base class. Its own logic is limited to the column list of the CREATE TABLE
 * statement. TableManager.CreateTable runs the text returned by ToString as SQL, and that text
 * comes from DoToString. The identifier-quoting function received by the constructor is the one
 * used for the column names below.
 */
using System;
using System.Collections.Generic;
using Pribemex.DB.Base;

namespace Pribemex.DB.PostgreSql
{
    internal class TableInfo : TableInfoBase, ITableInfo
    {
        public TableInfo(Func<string, string> delimitIdentifier, ISQLHelper sqlHelper) : 
            base(delimitIdentifier, sqlHelper)
        {
        }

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

        public void SetName(string strName)
        {
            DoSetName(strName);
        }

        public void SetOwner(string strOwner)
        {
            DoSetOwner(strOwner);
        }

        public bool Identity(int iColumnIndex)
        {
            return DoIdentity(iColumnIndex);
        }

        public override string ToString()
        {
            return DoToString();
        }

        protected override string GetColumnSql()
        {
            // Each column becomes one clause, in order: the quoted name, the stored DataType text,
            // NULL or NOT NULL, an optional identity clause, and DEFAULT followed by the raw
            // default text when it is not blank. For example, a non-nullable identity column with
            // DataType int and no default gives DelimitIdentifier(name) + " int NOT NULL GENERATED
            // ALWAYS AS IDENTITY".
            var columnSqlList = new List<string>();
            foreach (ColumnInfo column in _columns)
            {
                columnSqlList.Add($"{DelimitIdentifier(column.Name)} {column.DataType}" +
                    $"{(column.IsNullable ? " NULL" : " NOT NULL")}" +
                    $"{(column.Identity ? " GENERATED ALWAYS AS IDENTITY" : string.Empty)}" +
                    $"{(!string.IsNullOrWhiteSpace(column.DefaultValue) ? " DEFAULT " + column.DefaultValue : "")}");
            }
            // Clauses are joined with a comma and CRLF, so an empty column list yields an empty
            // string.
            return string.Join(",\r\n", columnSqlList);
        }
    }
}
