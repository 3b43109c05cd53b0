/*
 * Wraps another reader and forwards every call to it unchanged, passing out and ref arguments
 * straight through and returning the inner call's int result as its own. It adds no state,
 * buffering or translation of values. Behaviour on null columns, bad indexes or a closed reader is
 * therefore whatever the wrapped reader does.
 */
using System;
using System.Data.Odbc;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.ASE
{
    internal class DataReader : IDataReader
    {
        /// <summary>
        /// Set once by the constructor and never replaced. No null check is made, so a null reader
        /// only surfaces when the first method is forwarded.
        /// </summary>
        private readonly IDataReader _reader;

        public DataReader(IDataReader reader)
        {
            _reader = reader;
        }

        public int NextResult(out bool hasNextResult)
            => _reader.NextResult(out hasNextResult);

        public int Read(out bool canRead)
            => _reader.Read(out canRead);

        public int IsDBNull(int iIndex, out bool isDBNull)
            => _reader.IsDBNull(iIndex, out isDBNull);

        public int RecordsAffected(out int recordsAffected)
            => _reader.RecordsAffected(out recordsAffected);

        public int GetBool(int iIndex, out bool boolValue)
            => _reader.GetBool(iIndex, out boolValue);

        public int GetByte(int iIndex, out byte byteValue)
            => _reader.GetByte(iIndex, out byteValue);

        public int GetChar(int iIndex, out char charValue)
            => _reader.GetChar(iIndex, out charValue);

        public int GetColumnCount(out int columnCount)
            => _reader.GetColumnCount(out columnCount);

        public int GetColumnSchema(int columnIndex, out IColumnSchema? columnSchema)
            => _reader.GetColumnSchema(columnIndex, out columnSchema);

        public int GetDataTypeName(int iIndex, out string dateTypeName)
            => _reader.GetDataTypeName(iIndex, out dateTypeName);

        public int GetDateTime(int iIndex, out DateTime dateTime)
            => _reader.GetDateTime(iIndex, out dateTime);

        public int GetDecimal(int iIndex, out decimal decimalValue)
            => _reader.GetDecimal(iIndex, out decimalValue);

        public int GetDouble(int iIndex, out double doubleValue)
            => _reader.GetDouble(iIndex, out doubleValue);

        /// <summary>
        /// The two GetFieldType overloads differ only by the out parameter type, one yielding an
        /// int and one a Type; the compiler chooses between them by the argument passed.
        /// </summary>
        public int GetFieldType(int iIndex, out int fileType)
            => _reader.GetFieldType(iIndex, out fileType);

        public int GetFieldType(int iIndex, out Type fileType)
            => _reader.GetFieldType(iIndex, out fileType);

        public int GetFloat(int iIndex, out float floatValue)
            => _reader.GetFloat(iIndex, out floatValue);

        public int GetInt(int iIndex, out int intValue)
            => _reader.GetInt(iIndex, out intValue);

        public int GetLong(int iIndex, out long longValue)
            => _reader.GetLong(iIndex, out longValue);

        public int GetName(int iIndex, out string name)
            => _reader.GetName(iIndex, out name);

        public int GetOrdinal(string name, out int ordinal)
            => _reader.GetOrdinal(name, out ordinal);

        public int GetShort(int iIndex, out short shortValue)
            => _reader.GetShort(iIndex, out shortValue);

        public int GetString(int iIndex, out string stringValue)
            => _reader.GetString(iIndex, out stringValue);

        public int GetValue(int iIndex, out object objectValue)
            => _reader.GetValue(iIndex, out objectValue);

        public int GetGuid(int iIndex, out Guid guidValue)
            => _reader.GetGuid(iIndex, out guidValue);

        public int GetBytes(int iIndex, out byte[] byts)
            => _reader.GetBytes(iIndex, out byts);

        public int IsClosed(out bool isClosed)
            => _reader.IsClosed(out isClosed);

        /// <summary>
        /// The error text is passed by ref, so whatever the inner reader writes into it reaches the
        /// caller.
        /// </summary>
        public int GetLastState(ref string strErrorText)
            => _reader.GetLastState(ref strErrorText);

        /// <summary>
        /// Close forwards to the inner reader, since this wrapper holds nothing else of its own to
        /// release.
        /// </summary>
        public int Close()
            => _reader.Close();
    }
}
