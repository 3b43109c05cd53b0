/*
 * Describes a database object whose id, names, owner, comments and system flag are fixed when it
 * is built; only Number can still be set afterwards.
 */
namespace Pribemex.DB.Base
{
	public class DBObject
	{
		public DBObject(int iObjectId, string strName, string specificName, string strOwner, string strComments, bool bIsSystem)
		{
			this.Name = strName;
			this.Owner = strOwner;
			this.Comments = strComments;
			this.IsSystem = bIsSystem;
			this.ObjectId = iObjectId;
            this.SpecificName = specificName;
        }

        public int Number { get; set; }
        public int ObjectId { get; }
		public string Name { get; }
		public string Owner { get; }
		public string Comments { get; }
        public string SpecificName { get; }
		public bool IsSystem { get; }
    }
}
