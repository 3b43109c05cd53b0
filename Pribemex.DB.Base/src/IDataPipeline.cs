/*
 * Maps a type name, returning the result through an out parameter.
 */
namespace Pribemex.DB.Base {
	public interface IDataPipeline {
		int GetMappingTypeName(string typeName, out string mappingTypeName);
	}
}
