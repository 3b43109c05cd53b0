/*
 * Names the three forms a SQL parameter placeholder can take.
 */
namespace Pribemex.DB.Base
{
	/// <summary>
	/// SQL语句中参数占位符的形式
	/// </summary>
	public enum ParameterPlaceHolderType
	{
		Colon = 1,
		QuestionMark = 2,
		Named = 3
	}
}
