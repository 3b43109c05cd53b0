/*
 * Lists database events by index: name, owner and definition text.
 */
namespace Pribemex.DB.Base {
	public interface IEventSchema {
		int GetCount();
		string GetName(int iIndex);
		string GetOwner(int iIndex);
		string GetDefinition(int iIndex);
	}
}
