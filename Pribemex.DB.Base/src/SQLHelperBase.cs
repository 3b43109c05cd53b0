/*
 * Provides SQL text and identifier handling for a database dialect: fixed statement templates for
 * user and group administration, quoting and unquoting of identifiers, a system-owner test, and
 * full data type names. Subclasses can override the delimiter characters, which default to a
 * double quote on both sides, and must supply the system owner. Data type names are resolved
 * through the metadata type schema. Optional quoting reads the DelimitIdentifier flag from the
 * connection parameters.
 */
using System;
using System.Collections.Generic;

namespace Pribemex.DB.Base
{
    public abstract class SQLHelperBase
    {
        protected readonly IDBParam _dbParam;
        protected readonly IMetadataTypeSchema _metadataTypeSchema;

        protected virtual string LeftDelimitIdentifier => "\"";

        protected virtual string RightDelimitIdentifier => "\"";

        public SQLHelperBase(IMetadataTypeSchema metadataTypeSchema, IDBParam dbParam)
        {
            _dbParam = dbParam;
            _metadataTypeSchema = metadataTypeSchema;
        }

        /// <summary>
        /// Each segment method returns a fixed template whose &amp;-prefixed tokens, such as
        /// &amp;GroupID, &amp;UserID and &amp;Password, are returned unreplaced.
        /// </summary>
        public string DoGetAddGroupSegment()
        {
            return "GRANT GROUP TO &GroupID";
        }
        public string DoGetAddMembersSegment()
        {
            return "GRANT MEMBERSHIP IN GROUP &GroupID TO &UserID";
        }
        public string DoGetAddUserSegment()
        {
            return "GRANT CONNECT TO &UserID IDENTIFIED BY &Password";
        }

        public string DoGetChangeUserSegment()
        {
            return "GRANT CONNECT TO &UserID IDENTIFIED BY &Password";
        }

        public string DoGetDefaultUserAuthoritySegment()
        {
            return "GRANT RESOURCE TO &UserID";
        }
        public string DoGetDeleteMembersSegment()
        {
            return "REVOKE MEMBERSHIP IN GROUP &GroupID FROM &UserID";
        }
        public string DoGetDeleteUserSegment()
        {
            return "REVOKE CONNECT FROM &UserID";
        }

        public string DoGetDeleteGroupSegment()
        {
            return "REVOKE GROUP FROM &GroupID";
        }

        public string DoGetSelectGroupsSegment()
        {
            return "SELECT user_name FROM SYS.SYSUSERPERMS WHERE user_group ='Y'";
        }

        public string DoGetSelectMembersSegment()
        {
            // The &sqlsub token sits inside single quotes, so whatever replaces it becomes a
            // string literal.
            return "SELECT member_name FROM SYS.SYSGROUPS WHERE group_name='&sqlsub'";
        }

        public string DoGetSelectTableUsersSegment()
        {
            return "SELECT if user_group='Y' then '*' || user_name else user_name endif FROM SYS.SYSUSERPERMS";
        }
        public string DoGetSelectUsersSegment()
        {
            return "SELECT user_name FROM SYS.SYSUSERPERMS";    
        }

        public string DoGetShowPlanSyntaxSegment()
        {
            return "select plan('&sqlsub')";
        }
        public string DoGetStatementTerminator()
        {
            return ";";
        }
        /// <summary>
        /// Trims, then removes exactly one character from each end only when both delimiters are
        /// present, matching the single-character defaults; for example "Orders" in quotes becomes
        /// Orders. Null or blank input comes back as is.
        /// </summary>
        public string DoRemoveDelimitIdentifier(string strName)
        {
            if (string.IsNullOrWhiteSpace(strName))
            {
                return strName;
            }

            strName = strName.Trim();
            if (strName.StartsWith(LeftDelimitIdentifier) && strName.EndsWith(RightDelimitIdentifier))
            {
                strName = strName.Substring(1);
                strName = strName.Remove(strName.Length - 1);
            }
            return strName;
        }

        /// <summary>
        /// Null or blank names are returned unwrapped, so no empty quoted identifier is produced.
        /// </summary>
        public string DoDelimitIdentifier(string strName)
        {
            if (!string.IsNullOrWhiteSpace(strName))
            {
                return LeftDelimitIdentifier + strName + RightDelimitIdentifier;
            }

            return strName;
        }

        public string DoDelimitIdentifierAccordingDBParam(string strName)
        {
            // Wraps the name only when parameters exist and DelimitIdentifier is present and true;
            // a missing key leaves the name bare.
            if (_dbParam != null &&
                _dbParam.TryGetValue("DelimitIdentifier", out bool delimitIdentifier) && delimitIdentifier)
            {
                return DoDelimitIdentifier(strName);
            }

            return strName;
        }

        /// <summary>
        /// 判断Owner是否是系统Owner。
        /// </summary>
        /// <param name="strOwner">Owner</param>
        /// <returns></returns>
        public bool DoIsSystemOwner(string strOwner)
        {
            string systemOwner = GetSystemOwner();
            if (string.IsNullOrWhiteSpace(systemOwner))
            {
                return false;
            }

            // A case-insensitive substring test: the owner counts as system when it appears
            // anywhere in the system owner string, for example sys within SYS. An empty owner also
            // matches, since IndexOf of an empty string is 0.
            return (systemOwner.IndexOf(strOwner, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        public abstract string GetSystemOwner();

        public string DoGetFullDataTypeName(string strDataType, int iLength, int iPrecision, int iScale)
        {
            // A type name found in the collection is rendered by its type entity with the given
            // length, precision and scale; an unknown name is returned unchanged.
            DBTypeEntity type = _metadataTypeSchema.GetDBTypeEntityCollection().Find(strDataType);
            if (type != null)
            {
                return type.GenerateFullDataTypeName(iLength, iPrecision, iScale);
            }
            return strDataType;
        }

        public char DoGetParameterIdentifier() => '@';

        public bool DoIsNullAsDefaultValue() => false;
    }
}
