/*
 * Lists Oracle synonyms that point at tables or views, reads their columns and rebuilds CREATE
 * SYNONYM text by sending data-dictionary queries through the base class's ExecuteSql with a
 * per-row reader callback. The base class works from the list that the GetSynonyms override
 * returns, and the index-based members delegate to it. Owner and name values placed in quoted SQL
 * literals go through EscapeLiteral first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Pribemex.DB.Base;

namespace Pribemex.DB.Oracle
{
  internal class SynonymsSchema : SynonymsSchemaBase, ISynonymsSchema
  {

    /// <summary>
    /// Returns the current user's synonyms together with Oracle-maintained ones, keeping only those
    /// whose target object is a VIEW or TABLE; its columns are read in the order named in
    /// SynonymsInfoIndex.
    /// </summary>
    private readonly string _synonmsSqlText = "SELECT S.SYNONYM_NAME, S.OWNER, O.ORACLE_MAINTAINED FROM SYS.ALL_SYNONYMS S, SYS.ALL_OBJECTS O WHERE O.OWNER = S.TABLE_OWNER AND O.OBJECT_NAME = S.TABLE_NAME AND O.OBJECT_TYPE IN ('VIEW','TABLE') AND (S.OWNER = '{0}' OR O.ORACLE_MAINTAINED = 'Y')";
    private readonly string _synonymsTableSqlText = @"SELECT TABLE_OWNER, TABLE_NAME FROM SYS.ALL_SYNONYMS WHERE OWNER='{0}' AND SYNONYM_NAME='{1}'";
    /// <summary>
    /// The owner is inserted unquoted and the name inside double quotes; GetSynonymColumns runs
    /// this with schema-only behavior, so only column metadata is needed.
    /// </summary>
    private readonly string _synonmsSqlColumns = "SELECT * FROM {0}.\"{1}\"";
    private readonly string _synonymsDefinition = @"CREATE SYNONYM {0} FOR {1}";

    private readonly string _isSystemSqlText = @"
SELECT O.ORACLE_MAINTAINED 
  FROM SYS.ALL_SYNONYMS S, SYS.ALL_OBJECTS O
 WHERE O.OWNER = S.TABLE_OWNER 
   AND O.OBJECT_NAME = S.TABLE_NAME 
   AND O.OBJECT_TYPE IN ('VIEW','TABLE') 
   AND S.OWNER = '{0}' 
   AND SYNONYM_NAME='{1}' ";

    public SynonymsSchema(IDBDriver dbDriver) : base(dbDriver)
    {
    }

    public int GetCount() => DoGetCount();

    public int GetColumnCount(int synonymsIndex) => DoGetColumnCount(synonymsIndex);

    public int GetColumnCount(string strOwner, string strName) => DoGetColumnCount(strOwner, strName);

    public string GetName(int synonymsIndex) => DoGetName(synonymsIndex);

    public string GetOwner(int synonymsIndex) => DoGetOwner(synonymsIndex);

    /// <summary>
    /// Resolves owner and name from the index and then uses the owner/name overload, so both
    /// overloads build the same text.
    /// </summary>
    public string GetDefinition(int synonymsIndex)
    {
      var owner = GetOwner(synonymsIndex);
      var name = GetName(synonymsIndex);

      return GetDefinition(owner, name);
    }

    public bool IsSystem(int iIndex) => DoGetIsSystem(iIndex);

    public bool IsSystem(string strOwner, string strName)
    {
      // If the query returns no row, result stays empty and the method returns false.
      var result = string.Empty; ;

      void action(IDataReader reader)
      {
        reader.GetString(0, out result);
      }

      ExecuteSql(string.Format(_isSystemSqlText, EscapeLiteral(strOwner), EscapeLiteral(strName)), DBDriverCommandBehavior.DEFAULT, action);

      // 'Y' is oracle-defined system synonyms
      return "Y".Equals(result, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// With owner HR, name EMP_S and target HR.EMPLOYEES, this gives "CREATE SYNONYM HR.EMP_S FOR
    /// HR.EMPLOYEES"; the names are not delimited, and a blank target owner or table gives an empty
    /// string.
    /// </summary>
    public string GetDefinition(string strOwner, string strName)
    {
      var (tableOwner, tableName) = GetSynonymsTable(strOwner, strName);

      if (!string.IsNullOrWhiteSpace(tableOwner) && !string.IsNullOrWhiteSpace(tableName))
        return string.Format(_synonymsDefinition, strOwner + "." + strName, tableOwner + "." + tableName);

      return string.Empty;
    }

    public IColumnSchema GetColumnInfo(int synonymsIndex, int columnIndex) => DoGetColumnInfo(synonymsIndex, columnIndex);

    public IColumnSchema GetColumnInfo(string strOwner, string strName, int columnIndex) => DoGetColumnInfo(strOwner, strName, columnIndex);


    protected override IList<DBObject> GetSynonyms()
    {
      var synonymsInfo = new List<DBObject>();

      void action(IDataReader reader)
      {
        reader.GetString(SynonymsInfoIndex.NAME_INDEX, out var name);
        reader.GetString(SynonymsInfoIndex.OWNER_INDEX, out var owner);
        reader.GetString(SynonymsInfoIndex.ORACLE_MAINTAINED_INDEX, out var isSystem);

        // The ORACLE_MAINTAINED check here is case-sensitive, while IsSystem(string, string)
        // compares without regard to case.
        synonymsInfo.Add(new DBObject(0, name, name, owner, string.Empty, isSystem.Equals("Y")));
      }

      // The current user fills the '{0}' owner filter, so other users' synonyms appear only if
      // Oracle maintains them.
      _dbDriver.GetCurrentUser(out var currentUser);

      ExecuteSql(string.Format(_synonmsSqlText, EscapeLiteral(currentUser)), DBDriverCommandBehavior.DEFAULT, action);

      return synonymsInfo;
    }

    protected override IList<IColumnSchema> GetSynonymColumns(string strOwner, string strName)
    {
      // Doubling any double quote keeps the name a single quoted identifier; the owner is inserted
      // as given.
      var strSQL = string.Format(_synonmsSqlColumns, strOwner, strName?.Replace("\"", "\"\""));
      var code = _dbDriver.ExecuteQuery(strSQL, DBDriverCommandBehavior.SCHEMAOOLY, null, out var reader);

      var columnsInfo = new List<IColumnSchema>();
      // The reader is read and closed only when the query succeeds; on failure an empty list is
      // returned.
      if (code.GetDBCode() == DBDriverConstants.SUCCESS)
      {
        reader.GetColumnCount(out var columnCount);
        for (var i = 0; i < columnCount; ++i)
        {
          // A column whose schema cannot be read is skipped, so the list can hold fewer entries
          // than columnCount.
          if (reader.GetColumnSchema(i, out var columnSchema) == DBDriverConstants.SUCCESS)
            columnsInfo.Add(columnSchema);
        }

        reader.Close();
      }

      return columnsInfo;
    }

    /// <summary>
    /// Both values stay empty strings when no synonym matches, and GetDefinition treats that as
    /// having no definition.
    /// </summary>
    private Tuple<string, string> GetSynonymsTable(string owner, string name)
    {
      var tableOwner = string.Empty;
      var tableName = string.Empty;

      void action(IDataReader reader)
      {
        reader.GetString(0, out tableOwner);
        reader.GetString(1, out tableName);
      }

      ExecuteSql(string.Format(_synonymsTableSqlText, EscapeLiteral(owner), EscapeLiteral(name)), DBDriverCommandBehavior.DEFAULT, action);

      return new Tuple<string, string>(tableOwner, tableName);
    }

    /// <summary>
    /// Doubles single quotes for use inside '...' literals; null passes through as null.
    /// </summary>
    private static string EscapeLiteral(string value) => value?.Replace("'", "''");

    /// <summary>
    /// The first three constants match the column positions in _synonmsSqlText; the others give the
    /// positions used by the table and is-system queries, which read literal 0 and 1.
    /// </summary>
    private class SynonymsInfoIndex
    {
      public const int NAME_INDEX = 0;
      public const int OWNER_INDEX = 1;
      public const int ORACLE_MAINTAINED_INDEX = 2;

      public const int TABLE_OWNER = 0;
      public const int TABLE_NAME = 1;

      public const int ISSYSTEM = 0;
    }
  }
}
