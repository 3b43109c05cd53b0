/*
 * Exposes SQL Anywhere synonyms through ISynonymsSchema, with the two source overrides that
 * SynonymsSchemaBase calls returning empty lists. Count, name, owner, column and index-based
 * system checks forward to base Do-prefixed methods. Definitions are always an empty string and
 * the owner/name system check always returns false.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.SQLAnywhere;

internal class SynonymsSchema(IDBDriver dbDriver) : SynonymsSchemaBase(dbDriver), ISynonymsSchema
{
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

    /// <summary>
    /// Both definition overloads return an empty string for any index or name.
    /// </summary>
    public string GetDefinition(int synonymsIndex)
    {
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
        return DoGetIsSystem(iIndex);
    }

    public bool IsSystem(string strOwner, string strName)
    {
        // Answers false without consulting the base, unlike the index-based overload.
        return false;
    }

    protected override IList<DBObject> GetSynonyms()
    {
        // A new empty list is created on each call, so no synonym objects exist to report.
        return new List<DBObject>();
    }

    protected override IList<IColumnSchema> GetSynonymColumns(string strOwner, string strName)
    {
        // Returns an empty column list for any owner and name.
        return new List<IColumnSchema>();
    }
}
