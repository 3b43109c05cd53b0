/*
 * Wraps another IDataReader and forwards every member call to it unchanged, returning the inner
 * reader's int status and passing its out and ref values straight back. The wrapper holds only the
 * inner reader, so row position, closed state and error text all live in that object. Calls follow
 * the inner reader's own order rules, such as Read before the typed getters.
 */
using System;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.SQLAnywhere
{
    internal class DataReader : IDataReader
    {
        /// <summary>
        /// The single wrapped reader that every member delegates to. It is set once in the
        /// constructor and never replaced.
        /// </summary>
        private readonly IDataReader _reader;

        public DataReader(IDataReader reader)
        {
            // The reader is stored without a null check, so it must be non-null before any member
            // is called.
            this._reader = reader;
        }

        public int NextResult(out bool hasNextResult)
        {
            // The int result is the inner reader's status code, passed back untouched. The bool
            // out reports whether another result set follows.
            return _reader.NextResult(out hasNextResult);
        }

        public int Read(out bool canRead)
        {
            // Advances the inner reader by one row. canRead is whatever the inner reader reports,
            // so a false value means there are no more rows to read from it.
            return _reader.Read(out canRead);
        }

        public int IsDBNull(int iIndex, out bool isDBNull)
        {
            // Check this before a typed getter on a column that may hold NULL, since the getters
            // report only what the inner reader gives for such a cell.
            return _reader.IsDBNull(iIndex, out isDBNull);
        }

        public int RecordsAffected(out int recordsAffected)
        {
            return _reader.RecordsAffected(out recordsAffected);
        }

        public int GetBool(int iIndex, out bool boolValue)
        {
            return _reader.GetBool(iIndex, out boolValue);
        }

        public int GetByte(int iIndex, out byte byteValue)
        {
            return _reader.GetByte(iIndex, out byteValue);
        }

        public int GetChar(int iIndex, out char charValue)
        {
            return _reader.GetChar(iIndex, out charValue);
        }

        public int GetColumnCount(out int columnCount)
        {
            return _reader.GetColumnCount(out columnCount);
        }

        /// <summary>
        /// Returns the IColumnSchema object the inner reader supplies, without wrapping it or
        /// copying it into another type.
        /// </summary>
        public int GetColumnSchema(int columnIndex, out IColumnSchema columnSchema)
        {
            return _reader.GetColumnSchema(columnIndex, out columnSchema);
        }

        public int GetDataTypeName(int iIndex, out string dateTypeName)
        {
            return _reader.GetDataTypeName(iIndex, out dateTypeName);
        }

        public int GetDateTime(int iIndex, out DateTime dateTime)
        {
            return _reader.GetDateTime(iIndex, out dateTime);
        }

        public int GetDecimal(int iIndex, out decimal decimalValue)
        {
            return _reader.GetDecimal(iIndex, out decimalValue);
        }

        public int GetDouble(int iIndex, out double doubleValue)
        {
            return _reader.GetDouble(iIndex, out doubleValue);
        }

        public int GetFieldType(int iIndex, out int fileType)
        {
            // This overload and the next differ only in the type of the out argument, int or Type.
            // The compiler picks between them from the declared type of the caller's variable.
            return _reader.GetFieldType(iIndex, out fileType);
        }

        public int GetFieldType(int iIndex, out Type fileType)
        {
            return _reader.GetFieldType(iIndex, out fileType);
        }

        public int GetFloat(int iIndex, out float floatValue)
        {
            return _reader.GetFloat(iIndex, out floatValue);
        }

        public int GetInt(int iIndex, out int intValue)
        {
            return _reader.GetInt(iIndex, out intValue);
        }

        public int GetLong(int iIndex, out long longValue)
        {
            return _reader.GetLong(iIndex, out longValue);
        }

        public int GetName(int iIndex, out string name)
        {
            return _reader.GetName(iIndex, out name);
        }

        public int GetOrdinal(string name, out int ordinal)
        {
            return _reader.GetOrdinal(name, out ordinal);
        }

        public int GetShort(int iIndex, out short shortValue)
        {
            return _reader.GetShort(iIndex, out shortValue);
        }

        public int GetString(int iIndex, out string stringValue)
        {
            return _reader.GetString(iIndex, out stringValue);
        }

        public int GetValue(int iIndex, out object objectValue)
        {
            return _reader.GetValue(iIndex, out objectValue);
        }

        public int GetGuid(int iIndex, out Guid guidValue)
        {
            return _reader.GetGuid(iIndex, out guidValue);
        }

        public int GetBytes(int iIndex, out byte[] byts)
        {
            // The byte array comes from the inner reader as it is, and the wrapper neither sizes
            // it nor copies it.
            return _reader.GetBytes(iIndex, out byts);
        }

        public int IsClosed(out bool isClosed)
        {
            return _reader.IsClosed(out isClosed);
        }

        public int GetLastState(ref string strErrorText)
        {
            // The string is passed by ref, so the inner reader can both read the caller's text and
            // replace it.
            return _reader.GetLastState(ref strErrorText);
        }

        public int Close()
        {
            // Closes the inner reader. The wrapper has nothing of its own to release.
            return _reader.Close();
        }
    }
}
