using System.Collections.Generic;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.Informix
{
	/// <summary>
	/// Informix view of the metadata type table. Every lookup goes through the shared base class;
	/// this class adds only Informix entries to the type map.
	/// </summary>
	internal class MetadataTypeSchema : MetadataTypeSchemaBase, IMetadataTypeSchema
	{
		public MetadataTypeSchema(IDBDriver dbDriver, DBTypeEntityCollection dBTypeEntityCollection)
			: base(dbDriver, dBTypeEntityCollection)
		{
		}

		/// <summary>
		/// Summary :Get the count for Metadatatypes from plugin.
		/// </summary> 
		public int GetCount()
		{
			return DoGetCount();
		}

		/// <summary>
		/// Summary :Get the default length by index for Metadatatypes from plugin.
		/// </summary>
		/// <param name="index">index of the array.</param>
		public int GetDefaultLength(int index)
		{
			return DoGetDefaultLength(index);
		}

		public int GetDefaultLength(string strName)
		{
			return DoGetDefaultLength(strName);
		}

		/// <summary>
		/// Summary :Get the maximum length by index for Metadatatypes from plugin.
		/// </summary>
		/// <param name="index">index of the array.</param>
		public int GetMaxLength(int index)
		{
			return DoGetMaxLength(index);
		}

		public int GetMaxLength(string strName)
		{
			return DoGetMaxLength(strName);
		}

		/// <summary>
		/// Summary :Get the maximum scale by index for Metadatatypes from plugin.
		/// </summary>
		/// <param name="index">index of the array.</param>
		public int GetMaxScale(int index)
		{
			return DoGetMaxScale(index);
		}

		public int GetMaxScale(string strName)
		{
			return DoGetMaxScale(strName);
		}

		/// <summary>
		/// Summary :GetName by index for Metadatatypes from plugin.
		/// </summary>
		/// <param name="index">index of the array.</param> 
		public string GetName(int index)
		{
			return DoGetName(index);
		}

		/// <summary>
		/// Summary :Get the PB programing DBParameterType by index for object from plugin.
		/// </summary>
		/// <param name="iIndex">index of the array.</param>
		public int GetPBAdoType(int iIndex)
		{
			// The base type is cast to int because the interface exposes plain integers.
			return (int)DoGetPBAdoType(iIndex);
		}

		public int GetPBAdoType(string strName)
		{
			return (int)DoGetPBAdoType(strName);
		}

		/// <summary>
		/// Summary :Get the PBDataType by index for Metadatatypes from plugin.
		/// </summary>
		/// <param name="iIndex">index of the array.</param>
		public int GetPBDataType(int iIndex)
		{
			return (int)DoGetPBDataType(iIndex);
		}

		public int GetPBDataType(string strName)
		{
			return (int)DoGetPBDataType(strName);
		}

		/// <summary>
		/// Summary :Get the bind length by index for Metadatatypes from plugin.
		/// </summary>
		/// <param name="iIndex">index of the array.</param>
		public int GetBindLength(int iIndex)
		{
			return DoGetBindLength(iIndex);
		}

		public int GetBindLength(string strName)
		{
			return DoGetBindLength(strName);
		}

		/// <summary>
		/// Summary :Get type name for defining database column. 
		/// </summary> 
		public string GetTypeNameByPBAdoType(int iPBAdoType)
		{
			// The incoming integer is cast straight to the enum without a range check, so unknown
			// values go to the base lookup unchanged.
			return DoGetTypeNameByPBAdoType((PBAdoType)iPBAdoType);
		}

		/// <summary>
		/// Summary :Get type name for defining database column. 
		/// </summary> 
		public string GetTypeNameByPBDataType(int iPBDataType)
		{
			return DoGetTypeNameByPBDataType((PBDataType)iPBDataType);
		}

		/// <summary>
		/// Summary :Get the status whether length can be specified by schema.
		/// </summary>
		/// <param name="index">index of the array.</param> 
		public bool IsLengthValid(int index)
		{
			return DoGetIsLengthValid(index);
		}

		public bool IsLengthValid(string strName)
		{
			return DoGetIsLengthValid(strName);
		}

		/// <summary>
		/// Summary :Get the status whether scale can be specified by schema.
		/// </summary>
		/// <param name="index">index of the array.</param> 
		public bool IsScaleValid(int index)
		{
			return DoGetIsScaleValid(index);
		}

		public bool IsScaleValid(string strName)
		{
			return DoGetIsScaleValid(strName);
		}

		public DBTypeEntityCollection GetDBTypeEntityCollection()
		{
			return DoGetDBTypeEntityCollection();
		}

		/// <summary>
		/// Starts from the base map and adds or overrides Informix-specific names, so keys already
		/// in the base map are replaced rather than duplicated.
		/// </summary>
		protected override IDictionary<string, KeyValuePair<PBAdoType, PBDataType>> CreatePBTypeMap()
		{
			var pbtypeMap = base.CreatePBTypeMap();

			// The numeric ADO type codes are cast directly because the enum has no named members
			// used for them here.
			pbtypeMap["serial"] = new KeyValuePair<PBAdoType, PBDataType>((PBAdoType)63, PBDataType.INT);
			pbtypeMap["int8"] = new KeyValuePair<PBAdoType, PBDataType>((PBAdoType)64, PBDataType.LONG);
			pbtypeMap["smallfloat"] = new KeyValuePair<PBAdoType, PBDataType>((PBAdoType)61, PBDataType.FLOAT4);

			// This key is upper case while the keys above are lower case; lookups only hit it when
			// the caller's spelling matches, unless the base map compares keys case-insensitively.
			pbtypeMap["LVARCHAR"] = new KeyValuePair<PBAdoType, PBDataType>((PBAdoType)66, PBDataType.VCHAR);

			// These keys include the full qualifier text, so only a type name written exactly this
			// way maps here; other DATETIME ranges fall back to whatever the base map gives.
			pbtypeMap["DATETIME HOUR TO FRACTION(5)"] = new KeyValuePair<PBAdoType, PBDataType>((PBAdoType)52, PBDataType.DATETIME);
			pbtypeMap["DATETIME YEAR TO FRACTION(5)"] = new KeyValuePair<PBAdoType, PBDataType>((PBAdoType)67, PBDataType.DATETIME);

			return pbtypeMap;
		}
	}
}
