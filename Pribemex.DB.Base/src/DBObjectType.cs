/*
 * Kinds of database object; ProcedureParameters reuses Procedure's value, 2.
 */
namespace Pribemex.DB.Base {
	public enum DBObjectType {
		Table = 0,
		View = 1,
		Procedure = 2,
		Function = 3,
		Synonyms = 4,
		Macro = 5,
		ProcedureParameters = Procedure
	}
}
