/*
 * Wraps an ADO.NET IDataReader behind methods that return status codes and pass values back
 * through out parameters. Each Do method calls the reader inside a try. On any exception it
 * records the message through Failed, sets the out value to a default, and returns
 * DBDriverConstants.FAILURE, so callers must check the code and can fetch the message with
 * DoGetLastState. Column schemas come from the subclass's GetColumnSchema on first request and
 * stay cached until DoNextResult moves on. Dispose closes the reader and disposes both the reader
 * and the command given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Pribemex.DB.Base {
    /// <summary>
    /// Holds both the reader and the command that produced it, and Dispose releases both.
    /// </summary>
    public abstract class DataReaderBase : IDisposable {
        private bool _disposed = false;
        protected readonly System.Data.IDataReader _reader;
        private readonly IDbCommand _command;
        protected readonly ISQLHelper _sqlHelper;
        /// <summary>
        /// Cache of column schemas for the current result set; an empty list means not yet loaded
        /// or cleared by DoNextResult.
        /// </summary>
        private readonly List<IColumnSchema> _columns;
        /// <summary>
        /// Supplied by each driver and called from DoGetColumnSchema whenever the cache is empty.
        /// </summary>
        protected abstract IList<IColumnSchema> GetColumnSchema(System.Data.IDataReader reader);
        /// <summary>
        /// Message of the most recent failure; it starts empty and a later successful call does not
        /// clear it.
        /// </summary>
        private string _errMessage = string.Empty;
        /// <summary>
        /// Code that the int overload of DoGetFieldType reports for byte[] columns; it lies outside
        /// the TypeCode values (0 to 18), so it cannot collide with them.
        /// </summary>
        protected readonly int  _bytesType = 99;
        public DataReaderBase(IDbCommand command, System.Data.IDataReader reader, ISQLHelper sqlHelper) { 
            _reader = reader;
            _command = command;
            _sqlHelper = sqlHelper;
            _columns = new List<IColumnSchema>();
        }

        #region Do Func

        /// <summary>
        /// bCanRead is false both at the end of the rows and after an error, so only the return
        /// code tells the two apart.
        /// </summary>
        public int DoRead(out bool bCanRead) {
            try {
                bCanRead = _reader.Read();
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            bCanRead = false;
            return DBDriverConstants.FAILURE;
        }

        public int DoIsClosed(out bool bIsClosed) {
            try {
                bIsClosed = _reader.IsClosed;
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            bIsClosed = false;
            return DBDriverConstants.FAILURE;
        }

        public int DoRecordsAffected(out int iRecordsAffected) {
            try {
                iRecordsAffected = _reader.RecordsAffected;
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            iRecordsAffected = 0;
            return DBDriverConstants.FAILURE;
        }

        public int DoNextResult(out bool bHasNextResult) {
            try {
                // The cache is cleared before advancing because the next result set may have other
                // columns; it is cleared even if NextResult then throws.
                _columns.Clear();
                bHasNextResult = _reader.NextResult();
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            bHasNextResult = false;
            return DBDriverConstants.FAILURE;
        }

        public int DoGetColumnCount(out int iColumnCount) {
            try {
                iColumnCount = _reader.FieldCount;
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            iColumnCount = 0;
            return DBDriverConstants.FAILURE;
        }

        public int DoGetOrdinal(string strName, out int iOrdinal) {
            try {
                iOrdinal = _reader.GetOrdinal(strName);
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            iOrdinal = 0;
            return DBDriverConstants.FAILURE;
        }

        public int DoGetName(int iIndex, out string strName) {
            try {
                strName = _reader.GetName(iIndex);
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            strName = null;
            return DBDriverConstants.FAILURE;
        }

        public int DoGetDataTypeName(int iIndex, out string strDataTypeName) {
            try {
                strDataTypeName = _reader.GetDataTypeName(iIndex);
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            strDataTypeName = null;
            return DBDriverConstants.FAILURE;
        }

        public int DoGetFieldType(int iIndex, out int iFileType) {
            try {
                Type type = _reader.GetFieldType(iIndex);
                var typeCode = Type.GetTypeCode(type);
                // A byte[] reports TypeCode.Object like any other object type, so it is singled
                // out: a byte[] column gives 99, an int column gives TypeCode.Int32 = 9, and a
                // string column gives TypeCode.String = 18.
                if (typeCode == TypeCode.Object && type == typeof(byte[])) {
                    iFileType = _bytesType; 
                } else {
                    iFileType=(int)typeCode;
                }
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            iFileType=0;
            return DBDriverConstants.FAILURE;
        }

        /// <summary>
        /// Returns the reader's Type unchanged, with no mapping to TypeCode or to the byte[] code.
        /// </summary>
        public int DoGetFieldType(int iIndex, out Type iFileType) {
            try {
                iFileType = _reader.GetFieldType(iIndex);
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            iFileType = null;
            return DBDriverConstants.FAILURE;
        }

        /// <summary>
        /// This and the typed getters below call the reader's matching Get method without
        /// converting; if the reader throws for a null or mismatched value, the caller gets FAILURE
        /// and a default, so DoIsDBNull is the way to test for null first.
        /// </summary>
        public int DoGetBool(int iIndex, out bool bValue) {
            try {
                bValue = _reader.GetBoolean(iIndex);
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            bValue = false;
            return DBDriverConstants.FAILURE;
        }

        public int DoGetChar(int iIndex, out char cValue) {
            try {
                cValue = _reader.GetChar(iIndex);
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            cValue = '\0';
            return DBDriverConstants.FAILURE;
        }

        public int DoGetByte(int iIndex, out byte bytValue) {
            try {
                bytValue = _reader.GetByte(iIndex);
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            bytValue = 0;
            return DBDriverConstants.FAILURE;
        }

        public int DoGetShort(int iIndex, out short sValue) {
            try {
                sValue = _reader.GetInt16(iIndex);
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            sValue = 0;
            return DBDriverConstants.FAILURE;
        }

        public int DoGetInt(int iIndex, out int iValue) {
            try {
                iValue = _reader.GetInt32(iIndex);
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            iValue = 0;
            return DBDriverConstants.FAILURE;
        }

        public int DoGetLong(int iIndex, out long lValue) {
            try {
                lValue = _reader.GetInt64(iIndex);
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            lValue = 0;
            return DBDriverConstants.FAILURE;
        }

        public int DoGetFloat(int iIndex, out float fValue) {
            try {
                fValue = _reader.GetFloat(iIndex);
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            fValue = 0;
            return DBDriverConstants.FAILURE;
        }

        public int DoGetDouble(int iIndex, out double dValue) {
            try {
                dValue = _reader.GetDouble(iIndex);
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            dValue = 0;
            return DBDriverConstants.FAILURE;
        }

        public int DoGetDecimal(int iIndex, out decimal decValue) {
            try {
                decValue = _reader.GetDecimal(iIndex);
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            decValue = 0;
            return DBDriverConstants.FAILURE;
        }

        public int DoGetString(int iIndex, out string strValue) {
            try {
                strValue = _reader.GetString(iIndex);
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            strValue = null;
            return DBDriverConstants.FAILURE;
        }

        public int DoGetDateTime(int iIndex, out DateTime datValue) {
            try {
                datValue = _reader.GetDateTime(iIndex);
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            // DateTime.MinValue is the default handed back when the read fails.
            datValue = DateTime.MinValue;
            return DBDriverConstants.FAILURE;
        }

        public int DoGetBytes(int iIndex, out byte[] byts) {
            // byts starts as null so it has a value on every path, including the failure path.
            byts = null;
            try {
                // Reads through GetValue, not GetBytes, so the whole value arrives as one array; a
                // DB null leaves byts null but still returns SUCCESS.
                var value = _reader.GetValue(iIndex);
                if (value != null && value != DBNull.Value) {
                    // A value that is not a byte[] throws InvalidCastException here and comes back
                    // as FAILURE.
                    byts = (byte[])value;
                }
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            return DBDriverConstants.FAILURE;
        }

        public int DoGetValue(int iIndex, out object objValue) {
            try {
                // A DB null comes back as DBNull.Value, as IDataReader.GetValue returns it, and
                // not as null.
                objValue = _reader.GetValue(iIndex);
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            objValue = null;
            return DBDriverConstants.FAILURE;
        }

        public int DoGetGuid(int iIndex, out Guid guidValue) {
            try {
                guidValue = _reader.GetGuid(iIndex);
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            guidValue = Guid.Empty;
            return DBDriverConstants.FAILURE;
        }

        /// <summary>
        /// The only overridable Do method, so a driver can replace how null is detected.
        /// </summary>
        public virtual int DoIsDBNull(int iIndex, out bool bIsDBNull) {
            try {
                bIsDBNull = _reader.IsDBNull(iIndex);
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            bIsDBNull = false;
            return DBDriverConstants.FAILURE;
        }

        public int DoGetColumnSchema(int columnIndex, out IColumnSchema columnSchema) {
            try {
                // The schema is loaded on the first request for each result set; if
                // GetColumnSchema returns no columns, the next call asks again.
                if (_columns.Count == 0) {
                    var columns = GetColumnSchema(_reader);
                    _columns.AddRange(columns);
                }
                // An out-of-range columnIndex throws from the list indexer and is reported as
                // FAILURE.
                columnSchema = _columns[columnIndex];
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            columnSchema = null;
            return DBDriverConstants.FAILURE;
        }

        public int DoClose() {
            try {
                // Closing does not dispose anything; Dispose must still run, and it skips Close
                // when the reader is already closed.
                _reader.Close();
                return DBDriverConstants.SUCCESS;
            } catch (Exception ex) {
                Failed(ex.Message);
            }
            return DBDriverConstants.FAILURE;
        }

        /// <summary>
        /// Always returns SUCCESS; the message is empty until a failure, and after that it is the
        /// last failure's text even if later calls succeeded.
        /// </summary>
        public int DoGetLastState(ref string message) {
            message = _errMessage;
            return DBDriverConstants.SUCCESS;
        }
        #endregion

        /// <summary>
        /// The _disposed flag makes repeated calls do nothing, and the reader is disposed before
        /// the command that produced it.
        /// </summary>
        public void Dispose() {
            if (!_disposed) {
                if (!_reader.IsClosed) {
                    _reader.Close();
                }
                _reader.Dispose();
                _command.Dispose();
            }
            _disposed = true;
        }

        /// <summary>
        /// Only stores the message; the exception itself is dropped, so the caller sees just the
        /// FAILURE code.
        /// </summary>
        protected void Failed(string strMessage) {
            _errMessage = strMessage;
        }
    }
}
