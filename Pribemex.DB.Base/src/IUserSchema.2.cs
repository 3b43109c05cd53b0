namespace Pribemex.DB.Base
{
	/// <summary>
	/// Summary description for IUserSchema.
	/// </summary>    
	public interface IUserSchema
	{
		/// <summary>
		/// Index-based GetName is bounded by this count.
		/// </summary>
		int GetCount();

		string GetName(int iIndex);

		/// <summary>
		/// Reports the user of the current connection, independent of the indexed list.
		/// </summary>
		string GetCurrentName();
	}
}
