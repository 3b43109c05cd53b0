/*
 * Lists stored procedures of a database through a driver and answers index-based or name-based
 * questions about them and their parameters. Subclasses supply the procedure list and each
 * procedure's parameters. GetProcedures runs on the first DoGetCount, and its result is cached in
 * _procedures, which every index lookup reads. Parameter lookups share one cached ParameterInfo: a
 * call that passes reacquireParameters true reloads it for one procedure, and a call passing false
 * reuses whatever is cached. So DoGetCount must come before index lookups, and DoGetParameterCount
 * must come before DoGetParameter or DoGetReturnValue(int) for the same procedure.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pribemex.DB.Base
{
    public abstract class ProcedureSchemaBase
    {
        protected readonly IDBDriver _dbDriver;
        protected readonly ISQLHelper _sqlHelper;
        /// <summary>
        /// Cache of the procedure list; it stays empty until DoGetCount fills it and is not
        /// reloaded while it holds any entry.
        /// </summary>
        private readonly List<DBObject> _procedures;
        /// <summary>
        /// Return value and non-return parameters of the procedure last loaded with
        /// reacquireParameters true; null when that procedure's name was blank.
        /// </summary>
        private ParameterInfo _parameterInfo;

        /// <summary>
        /// Get procedure
        /// </summary>
        protected abstract IList<DBObject> GetProcedures();

        /// <summary>
        /// Get procedure parameter
        /// </summary>
        /// <param name="strOwner">Owner</param>
        /// <param name="strName">Procedure name</param>
        protected abstract IList<IParameterSchema> GetProcedureParameters(string strOwner, string strName);

        public ProcedureSchemaBase(IDBDriver dbDriver)
        {
            _dbDriver = dbDriver;
            _procedures = new List<DBObject>();
            // The driver hands out its SQL helper through an out parameter; it is used here for
            // system-owner checks and for removing identifier delimiters.
            _dbDriver.GetSQLHelper(out _sqlHelper);
        }

        public int DoGetCount()
        {
            return InternalGetProcedures().Count;
        }

        /// <summary>
        /// Returns 0 for an index outside the cached list, including any call made before
        /// DoGetCount has loaded it.
        /// </summary>
        public int DoGetObjectId(int iIndex)
        {
            DBObject procedure = InternalGetProcedure(iIndex);
            if (procedure != null)
            {
                return procedure.ObjectId;
            }

            return 0;
        }

        /// <summary>
        /// Runs the given SQL and stores the integer in column 0 of each row, so the last row read
        /// wins; the result stays 0 when the query fails or returns no rows.
        /// </summary>
        public int DoGetObjectId(string sqlText)
        {
            var objectId = 0;
            Action<IDataReader> readData = (reader)=>reader.GetInt(0, out objectId);

            ExecuteSql(sqlText, readData);

            return objectId;
        }

        public string DoGetName(int iIndex)
        {
            DBObject procedure = InternalGetProcedure(iIndex);
            if (procedure != null)
            {
                return procedure.Name;
            }

            return string.Empty;
        }

        public string DoGetOwner(int iIndex)
        {
            DBObject procedure = InternalGetProcedure(iIndex);
            if (procedure != null)
            {
                return procedure.Owner;
            }

            return string.Empty;
        }

        public int DoGetNumber(int iIndex)
        {
            DBObject procedure = InternalGetProcedure(iIndex);
            if (procedure != null)
            {
                return procedure.Number;
            }

            return 0;
        }

        public string DoGetSpecificName(int iIndex)
        {
            DBObject procedure = InternalGetProcedure(iIndex);
            if (procedure != null)
            {
                return procedure.SpecificName;
            }

            return string.Empty;
        }

        /// <summary>
        /// The name-based lookup has no separate specific name, so the given name is returned
        /// unchanged and the owner is ignored.
        /// </summary>
        public string DoGetSpecificName(string strOwner, string strName)
        {
            return strName;
        }

        public bool DoGetIsSystem(int iIndex)
        {
            DBObject procedure = InternalGetProcedure(iIndex);

            return procedure != null && procedure.IsSystem;
        }

        /// <summary>
        /// Decides only from the owner, through the SQL helper; the procedure name plays no part.
        /// </summary>
        public bool DoGetIsSystem(string strOwner, string strName)
        {
            return _sqlHelper.IsSystemOwner(strOwner);
        }

        /// <summary>
        /// Reloads the parameters of the procedure at iIndex and replaces the shared cache, so a
        /// following DoGetParameter or DoGetReturnValue(int) reads this procedure; the count leaves
        /// out the return value.
        /// </summary>
        public int DoGetParameterCount(int iIndex)
        {
            ParameterInfo parameterInfo = InternalGetParameterInfo(iIndex, true);
            if (parameterInfo == null)
            {
                return 0;
            }
            return parameterInfo.Parameters.Count;
        }

        public int DoGetParameterCount(string strOwner, string strName)
        {
            ParameterInfo parameterInfo = InternalGetParameterInfo(strOwner, strName, true);
            if (parameterInfo == null)
            {
                return 0;
            }
            return parameterInfo.Parameters.Count;
        }

        public IParameterSchema DoGetParameter(int iIndex, int iParameterIndex)
        {
            // Passes false, so the cached ParameterInfo is read no matter which procedure iIndex
            // names; returns null when nothing is cached or the parameter index is out of range.
            ParameterInfo parameterInfo = InternalGetParameterInfo(iIndex,false);
            if (iParameterIndex >= 0 && parameterInfo?.Parameters.Count > iParameterIndex)
            {
                return parameterInfo.Parameters[iParameterIndex];
            }

            return null;
        }

        public IParameterSchema DoGetParameter(string strOwner, string strName, int iParameterIndex)
        {
            ParameterInfo parameterInfo = InternalGetParameterInfo(strOwner, strName, false);
            if (iParameterIndex >= 0 && parameterInfo?.Parameters.Count > iParameterIndex)
            {
                return parameterInfo.Parameters[iParameterIndex];
            }

            return null;
        }

        /// <summary>
        /// Reads the cached return value without reloading, whereas the name-based overload below
        /// reloads first and so replaces the shared cache.
        /// </summary>
        public IParameterSchema DoGetReturnValue(int iIndex)
        {
            return InternalGetParameterInfo(iIndex, false)?.ReturnValue;
        }

        public IParameterSchema DoGetReturnValue(string strOwner, string strName)
        {
            return InternalGetParameterInfo(strOwner: strOwner, strName: strName, reacquireParameters:true)?.ReturnValue;
        }

        /// <summary>
        /// Example: dbo."MyProc" splits into owner dbo and name MyProc. A name without a dot takes
        /// GetOwner() as its owner, which is empty unless a subclass overrides it, and with three
        /// or more parts only the last two count. The single returned item keeps strName as given,
        /// and its parameters still include any return value, because no split by direction is made
        /// here.
        /// </summary>
        public IReadOnlyList<ProcedureInfo> DoGetProcedureInfo(string strName)
        {
            IList<IParameterSchema> parameters = new List<IParameterSchema>();

            string[] pkgInfo = strName.Split('.');
            if (pkgInfo.Length == 1)
            {
                string name = _sqlHelper.RemoveDelimitIdentifier(strName);
                string strOwner = GetOwner();

                parameters = GetProcedureParameters(strOwner, name);
            }
            else if (pkgInfo.Length > 1)
            {
                string strProcName = _sqlHelper.RemoveDelimitIdentifier(pkgInfo[pkgInfo.Length - 1]);
                string strOwner = _sqlHelper.RemoveDelimitIdentifier(pkgInfo[pkgInfo.Length - 2]);

                parameters = GetProcedureParameters(strOwner, strProcName);
            }

            return new List<ProcedureInfo>()
            {
                new ProcedureInfo(strName, DBObjectType.Procedure, new List<IParameterSchema>(parameters)) 
            };
        }

        /// <summary>
        /// 获取当前连接字符串的UID
        /// </summary>
        protected virtual string GetOwner()
        {
            return string.Empty;
        }

        /// <summary>
        /// Searches only the cached list, comparing name and owner case-sensitively; yields -1 when
        /// no procedure matches.
        /// </summary>
        protected int GetProcedureIndex(string strOwner, string strName)
        {
            DBObject procedure = InternalGetProcedure(strOwner, strName);
            return _procedures.IndexOf(procedure);
        }

        /// <summary>
        /// Rows go to readData one at a time until Read reports failure or no more rows, and the
        /// reader is closed even if readData throws. The return value reflects only whether the
        /// query itself succeeded, not whether every row was read.
        /// </summary>
        protected bool ExecuteSql(string sqlText, Action<IDataReader> readData)
        {
            ISQLResult result = _dbDriver.ExecuteQuery(sqlText, DBDriverCommandBehavior.DEFAULT,null, out var data);
            if (result.GetDBCode() == DBDriverConstants.SUCCESS)
            {
                try
                {
                    while (data.Read(out bool bRead) == DBDriverConstants.SUCCESS && bRead)
                    {
                        readData(data);
                    }
                }
                finally
                {
                    data.Close();
                }
            }

            return result.GetDBCode() == DBDriverConstants.SUCCESS;
        }

        private IList<DBObject> InternalGetProcedures()
        {
            // A load happens only while the cache is empty, so a database with no procedures is
            // queried again on every call.
            if (_procedures.Count < 1)
            {
                IList<DBObject> procedures = GetProcedures();
                _procedures.AddRange(procedures);
            }

            return _procedures;
        }

        private DBObject InternalGetProcedure(int index)
        {
            if (_procedures.Count > index && index >= 0)
            {
                return _procedures[index];
            }

            return null;
        }
        private DBObject InternalGetProcedure(string strOwner, string strName)
        {
            return _procedures.FirstOrDefault(m => m.Name.Equals(strName) && m.Owner.Equals(strOwner));
        }

        /// <summary>
        /// Owner and specific name come from the cached list; an out-of-range index gives empty
        /// strings, which with reacquire true sets the cache to null.
        /// </summary>
        private ParameterInfo InternalGetParameterInfo(int iIndex, bool reacquireParameters)
        {
            string strOwner = DoGetOwner(iIndex);
            string strName = DoGetSpecificName(iIndex);

            return InternalGetParameterInfo(strOwner, strName, reacquireParameters);
        }

        private ParameterInfo InternalGetParameterInfo(string strOwner, string strName, bool reacquireParameters)
        {
            if (reacquireParameters)
            {
                _parameterInfo = null;
                if (!string.IsNullOrWhiteSpace(strName))
                {
                    IList<IParameterSchema> parameters = GetProcedureParameters(strOwner, strName);
                    // Splits by direction: each parameter whose direction is
                    // ParameterDirection.ReturnValue is left out of the list, and the first of
                    // them becomes ReturnValue, or null if there is none.
                    List<IParameterSchema> parameterArray = parameters.Where(m => m.GetDirection() != (int)System.Data.ParameterDirection.ReturnValue).ToList();
                    IParameterSchema returnValue = parameters.FirstOrDefault(m => m.GetDirection() == (int)System.Data.ParameterDirection.ReturnValue);

                    _parameterInfo = new ParameterInfo(returnValue, parameterArray);
                }
            }

            // With reacquireParameters false the owner and name are ignored, and the info last
            // loaded is returned.
            return _parameterInfo;
        }

        private class ParameterInfo
        {
            public ParameterInfo(IParameterSchema returnValue, IList<IParameterSchema> parameters)
            {
                Parameters = parameters;
                ReturnValue = returnValue;
            }

            /// <summary>
            /// 获取过程返回值
            /// </summary>
            public IParameterSchema ReturnValue { get; }

            /// <summary>
            /// 获取过程参数数组
            /// </summary>
            public IList<IParameterSchema> Parameters { get; }
        }
    }
}
