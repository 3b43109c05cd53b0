/*
 * Describes one column for data readers and table or view schemas: position, size, nullability,
 * identity, table, type and default.
 */
namespace Pribemex.DB.Base {
	public interface IColumnSchema {
		int GetNumber();
		int GetLength();
		int GetScale();
		int GetPrecision();
		bool GetNullable();
		bool IsIdentity();
		bool IsNotInWhere();
		string GetName();
		string GetTable();
		string GetDataType();
		string GetFullDataTypeName();
		string GetComments();
		object GetDefaultValue();
	}
}
