using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.Standard;

/// <summary>
/// Represents information about groups in the Odbc database.
/// </summary>
internal class GroupSchema(IDBDriver dbDriver) : GroupSchemaBase(dbDriver), IGroupSchema
{
    /// <summary>
    /// Gets the number of groups for the database.
    /// </summary>
    /// <returns>A integer value indicating the result of the operation.</returns>
    public new int GetCount()
    {
        return DoGetCount();
    }

    /// <summary>
    /// Gets the group name at the specified index in the Groups collection.
    /// </summary>
    /// <param name="iGroupIndex">The index of the group in the collection.</param>
    /// <returns>
    /// The name of the group at the specified index.
    /// An empty string if an error occurred.
    /// </returns>
    public new string GetName(int iGroupIndex)
    {
        return DoGetName(iGroupIndex);
    }

    /// <summary>
    /// Gets the number of members for the group at the
    /// specified index in the Groups collection.
    /// </summary>
    /// <param name="iGroupIndex">The index of the group in the collection.</param>
    /// <returns>A integer value indicating the result of the operation.</returns>
    public new int GetMemberCount(int iGroupIndex)
    {
        return DoGetMemberCount(iGroupIndex);
    }

    /// <summary>
    /// Gets the number of members for the group with the
    /// specified name in the Groups collection.
    /// </summary>
    /// <param name="strGroupName">The name of the group.</param>
    /// <returns>A integer value indicating the result of the operation.</returns>
    public new int GetMemberCount(string strGroupName)
    {
        return DoGetMemberCount(strGroupName);
    }

    /// <summary>
    /// Gets the name of the specified member of the specified group.
    /// </summary>
    /// <param name="iGroupIndex">The index of the group in the collection.</param>
    /// <param name="iMemberIndex">The index of the member in the collection.</param>
    /// <returns>
    /// The name of the specified member of the specified group.
    /// An empty string if an error occurred.
    /// </returns>
    public new string GetMemberName(int iGroupIndex, int iMemberIndex)
    {
        return DoGetMemberName(iGroupIndex, iMemberIndex);
    }

    /// <summary>
    /// Gets the name of the specified member of the group with
    /// the specified name.
    /// </summary>
    /// <param name="strGroupName">The name of the group.</param>
    /// <param name="iMemberIndex">The index of the member in the collection.</param>
    /// <returns>
    /// The name of the specified member of the group with the
    /// specified name.An empty string if an error occurred.
    /// </returns>
    public new string GetMemberName(string strGroupName, int iMemberIndex)
    {
        return DoGetMemberName(strGroupName, iMemberIndex);
    }

    /// <summary>
    /// No groups are reported, so every count is zero and every name lookup falls into the base
    /// class error path.
    /// </summary>
    protected override IList<string> GetGroups()
    {
        return [];
    }

    /// <summary>
    /// Members are never reported for any group name.
    /// </summary>
    protected override IList<string> GetMembers(string strGroup)
    {
        return [];
    }
}
