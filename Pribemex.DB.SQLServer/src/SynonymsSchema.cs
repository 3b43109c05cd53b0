/*
 * Lists SQL Server synonyms by running a query on sys.synonyms through the base class's ExecuteSql
 * and turning each result row into a DBObject. Counts, names, owners, index-based system flags and
 * column lookups forward to the base Do* methods. Definitions here are always empty, the
 * owner/name IsSystem overload always returns false, and GetSynonymColumns always returns an empty
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pribemex.DB.Base;

namespace Pribemex.DB.SQLServer;

/// <summary>
/// Provides SQLServer specific implementation.
/// </summary>
internal class SynonymsSchema : SynonymsSchemaBase, ISynonymsSchema
{
    /// <summary>
    /// Column 0 is the synonym name and column 1 is the schema name aliased as sn. The callback
    /// reads them by these positions.
    /// </summary>
    private readonly string _synonmsSqlText = "select name, SCHEMA_NAME(schema_id) as sn from sys.synonyms";

    public SynonymsSchema(IDBDriver dbDriver)
        : base(dbDriver)
    {
    }

    public int GetCount() => base.DoGetCount();

    public int GetColumnCount(int synonymsIndex)
    {
        return base.DoGetColumnCount(synonymsIndex);
    }

    public int GetColumnCount(string strOwner, string strName)
    {
        return base.DoGetColumnCount(strOwner, strName);
    }

    public string GetName(int synonymsIndex)
    {
        return base.DoGetName(synonymsIndex);
    }

    public string GetOwner(int synonymsIndex)
    {
        return base.DoGetOwner(synonymsIndex);
    }

    public string GetDefinition(int synonymsIndex)
    {
        return string.Empty;
    }

    public string GetDefinition(string strOwner, string strName)
    {
        return string.Empty;
    }

    public bool IsSystem(int iIndex)
    {
        return base.DoGetIsSystem(iIndex);
    }

    public bool IsSystem(string strOwner, string strName)
    {
        return false;
    }

    public IColumnSchema GetColumnInfo(int synonymsIndex, int columnIndex)
    {
        return base.DoGetColumnInfo(synonymsIndex, columnIndex);
    }

    public IColumnSchema GetColumnInfo(string strOwner, string strName, int columnIndex)
    {
        return base.DoGetColumnInfo(strOwner, strName, columnIndex);
    }

    protected override IList<DBObject> GetSynonyms()
    {
        var synonymsInfo = new List<DBObject>();
        // Reads each row by ordinal and appends a DBObject to the list captured from the enclosing
        // method.
        void callback(IDataReader reader)
        {
            reader.GetString(0, out var name);
            reader.GetString(1, out var owner);
            // The name is supplied in both the second and third positions, and the owner comes
            // from the schema column.
            synonymsInfo.Add(new(0, name, name, owner, string.Empty, false));
        }
        base.ExecuteSql(_synonmsSqlText, DBDriverCommandBehavior.DEFAULT, callback);

        return synonymsInfo;
    }

    protected override IList<IColumnSchema> GetSynonymColumns(string strOwner, string strName) => new List<IColumnSchema>();

    /// <summary>
    /// Ordinals matching the query's column order: name at 0, owner at 1.
    /// </summary>
    class SynonymsInfoIndex
    {
        public const int OWNER_INDEX = 1;
        public const int NAME_INDEX = 0;
    }
}
