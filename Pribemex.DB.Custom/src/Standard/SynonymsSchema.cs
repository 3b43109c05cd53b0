/*
 * Exposes synonym metadata through ISynonymsSchema by forwarding the count, name, owner, column
 * and index-based system lookups to SynonymsSchemaBase. Both data hooks that the base draws on,
 * GetSynonyms and GetSynonymColumns, return new empty lists here. Definitions are always empty
 * strings, and the name-based IsSystem always returns false.
 */
using System.Collections.Generic;
using Pribemex.DB.Base;

namespace Pribemex.DB.Custom.Standard
{
	class SynonymsSchema :
	  SynonymsSchemaBase,
	  ISynonymsSchema
	{
		public SynonymsSchema(IDBDriver dbDriver) : base(dbDriver)
		{
		}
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
			return false;
		}

		/// <summary>
		/// A new list is created on each call, so changing a returned list does not affect later
		/// calls.
		/// </summary>
		protected override IList<DBObject> GetSynonyms()   
		{
			return new List<DBObject>(); 
		}

		protected override IList<IColumnSchema> GetSynonymColumns(string strOwner, string strName)      
		{
			var columns = new List<IColumnSchema>();
			return columns;
		}

	}
}
