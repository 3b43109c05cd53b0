/*
 * Reads stored-procedure metadata from an ADO.NET connection through DbConnection.GetSchema and
 * serves it through IProcedureSchema. Most index-based lookups forward to ProcedureSchemaBase's
 * Do* methods, which draw on the overrides GetProcedures and GetProcedureParameters defined here.
 * GetProcedures reads the "Procedures" collection and tries several column names for each value,
 * because providers name them differently. Parameter lookups find which parameter collections the
 * provider advertises, query each one with owner and name restrictions, and map the returned rows
 * to ParamaterSchemaBase objects. Exceptions are swallowed, so callers get empty or partial
 * results instead, and no schema is read while the connection is not open.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Pribemex.DB.Base;
namespace Pribemex.DB.Custom.Standard
{
	class ProcedureSchema :
	  ProcedureSchemaBase,
	  IProcedureSchema
	{
		private readonly DbConnection _dbConnection;
		public ProcedureSchema (IDbConnection dbConnection, IDBDriver dbDriver) : base(dbDriver)
		{
			// The cast happens once, because GetSchema is defined on DbConnection and not on
			// IDbConnection; an object that is not a DbConnection makes the constructor throw
			// InvalidCastException.
			_dbConnection = (DbConnection)dbConnection;
		}
		public int GetCount ()
		{
			return DoGetCount();
		}
		public string GetDefinition (int index)
		{
			return string.Empty;
		}
		public string GetDefinition (string strOwner, string strName)
		{
			return string.Empty;
		}
		public string GetName (int iIndex)
		{
			return DoGetName(iIndex);
		}
		public string GetOwner (int iIndex)
		{
			return DoGetOwner(iIndex);
		}
		public string GetSpecificName (int iIndex)
		{
			return DoGetSpecificName(iIndex);
		}
		public string GetSpecificName (string strOwner, string strName)
		{
			return DoGetSpecificName(strOwner, strName);
		}
		public int GetNumber (int iIndex)
		{
			return DoGetNumber(iIndex);
		}
		/// <summary>
		/// The name-based number, object id and return-value lookups return fixed defaults, while
		/// the matching index-based ones go to the base class.
		/// </summary>
		public int GetNumber (string strOwner, string strName)
		{
			return 0;
		}
		public int GetObjectId (int iIndex)
		{
			return DoGetObjectId(iIndex);
		}
		public int GetObjectId (string strOwner, string strName)
		{
			return 0;
		}
		public bool IsSystem (int iIndex)
		{
			return DoGetIsSystem(iIndex);
		}
		public bool IsSystem (string strOwner, string strName)
		{
			return DoGetIsSystem(strOwner, strName);
		}
		public bool HasReturnValue (int index)
		{
			return false;
		}
		public bool HasReturnValue (string strOwner, string strName)
		{
			return false;
		}
		public int GetParameterCount (int iIndex)
		{
			return DoGetParameterCount(iIndex);
		}
		public int GetParameterCount (string strOwner, string strName)
		{
			return DoGetParameterCount(strOwner, strName);
		}
		public IParameterSchema GetParameter (int iIndex, int parameterIndex)
		{
			return DoGetParameter(iIndex, parameterIndex);
		}
		public IParameterSchema GetParameter (string strOwner, string strName, int parameterIndex)
		{
			return DoGetParameter(strOwner, strName, parameterIndex);
		}
		public IParameterSchema GetReturnValue (int iIndex)
		{
			return DoGetReturnValue(iIndex);
		}
		public IParameterSchema GetReturnValue (string strOwner, string strName)
		{
			return DoGetReturnValue(strOwner, strName);
		}
		public IReadOnlyList<ProcedureInfo> GetProcedureInfo (string strName)
		{
			string strOwner = string.Empty;
			string strProcName = string.Empty;
			// Only the last two dot-separated segments are used: "dbo.MyProc" gives owner "dbo"
			// and name "MyProc", and "db.dbo.MyProc" drops "db". An unqualified name takes its
			// owner from GetOwner(). Split always returns at least one element, so the two
			// branches cover every input.
			string[] procnamesegs = strName.Split ('.');
			if (procnamesegs.Length == 1) {
				strProcName = _sqlHelper.RemoveDelimitIdentifier (strName);
				strOwner = GetOwner ();
			} else if (procnamesegs.Length > 1) {
				strProcName = _sqlHelper.RemoveDelimitIdentifier (procnamesegs[procnamesegs.Length - 1]);
				strOwner = _sqlHelper.RemoveDelimitIdentifier (procnamesegs[procnamesegs.Length - 2]);
			}
			return CreateProcedureInfo (strOwner, strProcName);
		}
		/// <summary>
		/// Returns an empty list when the connection is not open; if an exception occurs, the
		/// procedures added before it are still returned.
		/// </summary>
		protected override IList<DBObject> GetProcedures ()
		{
			var dbObjects = new List<DBObject>();
			try
			{
				if (_dbConnection.State != ConnectionState.Open)
					return dbObjects;

				//Get procedures schemas
				var procedureSchemas = _dbConnection.GetSchema("Procedures");
				foreach (var row in procedureSchemas.Rows)
				{
					var dataRowObj = row as DataRow;
					if (dataRowObj != null)
					{
						var dataRow = dataRowObj;
						//.Net providers
						var owner = procedureSchemas.GetCellValue<string>(dataRow, ProcedureSchemaInfo.OWNER);
						// Each fallback runs only while owner is still blank, so the first
						// non-blank value among PROCEDURE_SCHEMA, ROUTINE_SCHEMA, SPECIFIC_SCHEMA
						// and OWNER wins; owner may still end up blank.
						if (string.IsNullOrWhiteSpace(owner))
							owner = procedureSchemas.GetCellValue<string>(dataRow, ProcedureSchemaInfo.ROUTING_SCHEMA);
						//.Net OLEDB specific
						if (string.IsNullOrWhiteSpace(owner))
							owner = procedureSchemas.GetCellValue<string>(dataRow, ProcedureSchemaInfo.SPECIFIC_SCHEMA);
						//DevArt providers
						if (string.IsNullOrWhiteSpace(owner))
							owner = procedureSchemas.GetCellValue<string>(dataRow, ProcedureSchemaInfo.OWNER1);



						// Name uses the same first-non-blank chain over PROCEDURE_NAME,
						// ROUTING_NAME, SPECIFIC_NAME and OBJECT_NAME.
						var name = procedureSchemas.GetCellValue<string>(dataRow, ProcedureSchemaInfo.NAME);
						if (string.IsNullOrWhiteSpace(name))
							name = procedureSchemas.GetCellValue<string>(dataRow, ProcedureSchemaInfo.ROUTING_NAME);
						if (string.IsNullOrWhiteSpace(name))
							name = procedureSchemas.GetCellValue<string>(dataRow,
								ProcedureSchemaInfo.SPECIFIC_NAME);
						if (string.IsNullOrWhiteSpace(name))
							name = procedureSchemas.GetCellValue<string>(dataRow,
								ProcedureSchemaInfo.ROUTING_NAME1);

						// Rows with no usable name are dropped, while a blank owner is kept as it
						// is.
						if (!string.IsNullOrWhiteSpace(name))
						{
							var remarks = procedureSchemas.GetCellValue<string>(dataRow,
								ProcedureSchemaInfo.REMARKS);

							dbObjects.Add(new DBObject(0, name, name, owner, remarks, false));
						}
					}
				}
			}
			catch
			{
				// ignored
			}
			return dbObjects;
		}
		/// <summary>
		/// Only the first ProcedureInfo is used, which comes from the first parameter collection
		/// that returned a table; if there is none, the result is an empty list.
		/// </summary>
		protected override List<IParameterSchema> GetProcedureParameters (string owner, string name)
		{
			var objPI = CreateProcedureInfo(owner, name).FirstOrDefault();
			return objPI == null ? new List<IParameterSchema>() : objPI.Parameters.ToList();
		}
		/// <summary>
		/// Produces one ProcedureInfo for each parameter collection that returned a table, tagged
		/// with that collection's DBObjectType. If the connection is closed or GetParameterSchemas
		/// throws, the list comes back empty. One case that throws is two advertised collection
		/// names that differ only in case, which the case-insensitive collectionList rejects.
		/// </summary>
		private List<ProcedureInfo> CreateProcedureInfo(string owner, string name)
		{
			var procedureInfos = new List<ProcedureInfo>();
			try
			{
				if (_dbConnection.State != ConnectionState.Open)
					return procedureInfos;

				//It'll be great if we can get procedures parameters with single GetSchema call, unfortunately there is no such mechanism defined.
				//Loop for each restrictions schema - "ProcedureParameters"(standard .Net providers)
				//						   			- "Procedure Parameters"(standard .Net OLEDB providers)
				//						   			- "MacroParameters"(Devart providers)
				foreach (var item in GetParameterSchemas(owner, name))
				{
					if (item.Value != null)
					{
						var parameters = CreateProcedureParameters(item.Value);
						procedureInfos.Add(new ProcedureInfo(name, item.Key, parameters));
					}
				}
			}
			catch
			{
				// ignored
			}
			return procedureInfos;
		}
		/// <summary>
		/// Restrictions depend on how many the collection declares. With three or fewer the array
		/// is {owner, name, null}. With more, a leading null moves owner and name to the second and
		/// third slots, so four restrictions give {null, owner, name, null}.
		/// </summary>
		private IDictionary<DBObjectType, DataTable> GetParameterSchemas(string strOwner, string strName)
		{
			var schemas = new Dictionary<DBObjectType, DataTable>();
			const string keyNumberOfRestrictions = "NumberOfRestrictions";
			var collectionList = new Dictionary<string, KeyValuePair<DBObjectType, string[]>>(
				System.StringComparer.OrdinalIgnoreCase);
			var restrictionSchemaList = new Dictionary<string, DBObjectType>
			{
				{"ProcedureParameters", DBObjectType.ProcedureParameters}, //standard .Net providers
				{"Procedure Parameters", DBObjectType.ProcedureParameters}, //standard .Net OLEDB providers
				{"MacroParameters", DBObjectType.Macro} //Devart providers
			};
			var allSchemas = _dbConnection.GetSchema();
			foreach (var row in allSchemas.Rows)
			{
				var dataRow = row as DataRow;
				if (dataRow != null)
				{
					var schemaRow = dataRow;
					var collectionName = allSchemas.GetCellValue<string>(schemaRow, "COLLECTIONNAME");

					DBObjectType dbObjType;
					// This lookup is case-sensitive, so a collection reported as
					// "procedureparameters" is not matched, even though collectionList ignores
					// case.
					if (restrictionSchemaList.TryGetValue(collectionName, out dbObjType))
					{
						var numberOfRestrictions = allSchemas.GetCellValue<int>(schemaRow, keyNumberOfRestrictions);
						if (numberOfRestrictions <= 3)
							collectionList.Add(collectionName,
								new KeyValuePair<DBObjectType, string[]>(dbObjType, new[] { strOwner, strName, null }));
						else
							collectionList.Add(collectionName,
								new KeyValuePair<DBObjectType, string[]>(dbObjType,
									new[] { null, strOwner, strName, null }));
					}
				}
			}

			foreach (var column in collectionList)
			{
				// Both ProcedureParameters spellings map to the same DBObjectType, so when a
				// provider offers both, the second Add throws and is ignored and one table per
				// type is kept; a collection whose query fails is simply left out.
				try
				{
					var tableColumns = _dbConnection.GetSchema(column.Key, column.Value.Value);
					schemas.Add(column.Value.Key, tableColumns);
				}
				catch
				{
					// ignored
				}
			}
			return schemas;
		}
		/// <summary>
		/// Uses the same first-non-blank fallback as GetProcedures for name, direction and data
		/// type. Any exception throws away the parameters built so far and returns an empty list
		/// rather than a partial one.
		/// </summary>
		private List<IParameterSchema> CreateProcedureParameters(DataTable dataTable)
		{
			var procedureParameters = new List<IParameterSchema>();
			try
			{
				foreach (var row in dataTable.Rows)
				{
					var dataRowObj = row as DataRow;
					if (dataRowObj != null)
					{
						var dataRow = dataRowObj;

						var name = dataTable.GetCellValue<string>(dataRow, ProcedureParameterSchemaInfo.NAME);
						if (string.IsNullOrWhiteSpace(name))
							name = dataTable.GetCellValue<string>(dataRow, ProcedureParameterSchemaInfo.NAME1);

						var position = dataTable.GetCellValue<int>(dataRow, ProcedureParameterSchemaInfo.POSITION);

						var length = dataTable.GetCellValue<int>(dataRow, ProcedureParameterSchemaInfo.LENGTH);
						var scale = dataTable.GetCellValue<int>(dataRow, ProcedureParameterSchemaInfo.SCALE);

						var direction = dataTable.GetCellValue<string>(dataRow, ProcedureParameterSchemaInfo.DIRECTION);
						if (string.IsNullOrWhiteSpace(direction))
							direction = dataTable.GetCellValue<string>(dataRow, ProcedureParameterSchemaInfo.DIRECTION1);

						var type = dataTable.GetCellValue<string>(dataRow, ProcedureParameterSchemaInfo.DATATYPE);
						if (string.IsNullOrWhiteSpace(type))
							type = dataTable.GetCellValue<string>(dataRow, ProcedureParameterSchemaInfo.DATATYPE1);

						var defaultValue = dataTable.GetCellValue<object>(dataRow, ProcedureParameterSchemaInfo.DEFAULTVALUE);

						procedureParameters.Add(new ParamaterSchemaBase (position, name, ToDirection(direction), type,
							length, scale, length, defaultValue));
					}
				}

				return procedureParameters;
			}
			catch
			{
				// ignored
			}

			return new List<IParameterSchema>();
		}
		private ParameterDirection ToDirection(string direction)
		{
			// Worked cases: null or "" gives Input; "OUT" lowercases to "out" and gives Output;
			// "4" matches no case, parses to 4 > 2 and gives Output; "0" or "abc" gives Input.
			if (string.IsNullOrWhiteSpace(direction))
				return ParameterDirection.Input;
			// Accepts both text modes ("in", "out", "inout") and numeric codes ("1", "2", higher
			// codes as output) from providers that report direction as a number; matching ignores case.
			switch (direction.ToLower())
			{
				case "inout":
					return ParameterDirection.InputOutput;
				case "1":
					return ParameterDirection.Input;
				case "in":
					return ParameterDirection.Input;
				case "2":
					return ParameterDirection.InputOutput;
				case "out":
					return ParameterDirection.Output;
				default:
					int code;
					return int.TryParse(direction, out code) && code > 2
						? ParameterDirection.Output
						: ParameterDirection.Input;
			}
		}
		#region Procedure Schema
		/// <summary>
		/// Column names read from the Procedures collection; each "1" constant is the last fallback
		/// in its chain.
		/// </summary>
		private class ProcedureSchemaInfo
		{
			public const string SCHEMANAME = "Procedures";
			public const string NAME = "PROCEDURE_NAME";
			public const string OWNER = "PROCEDURE_SCHEMA";
			public const string REMARKS = "REMARKS";
			public const string ROUTING_NAME = "ROUTING_NAME";
			public const string ROUTING_SCHEMA = "ROUTINE_SCHEMA";
			public const string ROUTING_TYPE = "ROUTING_TYPE";
			public const string SPECIFIC_NAME = "SPECIFIC_NAME";
			public const string SPECIFIC_SCHEMA = "SPECIFIC_SCHEMA";

			public const string OWNER1 = "OWNER";
			public const string ROUTING_NAME1 = "OBJECT_NAME";
		}
		#endregion
		#region Procedure Parameter Schema
		/// <summary>
		/// Column names read from the parameter collections; for name, direction and data type, the
		/// "1" constant is read only when the first column is blank.
		/// </summary>
		private class ProcedureParameterSchemaInfo
		{
			public const string POSITION = "ORDINAL_POSITION";
			public const string NAME = "COLUMN_NAME";
			public const string NAME1 = "PARAMETER_NAME";
			public const string DIRECTION = "COLUMN_TYPE";
			public const string DIRECTION1 = "PARAMETER_MODE";
			public const string DATATYPE = "TYPE_NAME";
			public const string DATATYPE1 = "DATA_TYPE";
			public const string LENGTH = "COLUMN_SIZE";
			public const string SCALE = "DECIMAL_DIGITS";
			public const string DEFAULTVALUE = "COLUMN_DEF";
		}
		#endregion
	}
}
