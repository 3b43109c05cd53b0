/*
 * Builds and runs the SQL for five catalog tables. Each table is described once by a static
 * CatalogTable that holds its name, its key columns and its typed column list. Every Do... method
 * picks a table and a value array in that table's column order, then calls a statement builder
 * (InsertFormat, DeleteFormat, UpdateStatement, Select or Exist). Each builder returns a composite
 * format string with {0}, {1} markers. BuildSql fills those markers in one of two ways: with
 * driver parameter markers plus a DBArgumentList for Execute and the queries, or with SQL literals
 * for the ...Script forms. The constructor must run first, since it fetches the helper and schemas
 * from the driver and fixes the marker style that AddArgument uses, and CopyScript chains a Select
 * with insert generation to script rows already stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Pribemex.DB.Base.Common;

namespace Pribemex.DB.Base
{
    /// <summary>
    /// Shared work of every driver's IPBEnvironment: the five catalog tables pb_cat_tbl, pb_cat_col,
    /// pb_cat_edt, pb_cat_fmt and pb_cat_vld. Statements run through the driver with their values as
    /// arguments; the Get...Script forms return the same statements with the values written as SQL
    /// literals. A subclass supplies the small-integer type name, the unique index statement, how
    /// several inserts are joined into one script, and the table id text (a number or a SQL
    /// expression that the server resolves), which is written into the statement as it is.
    /// </summary>
    public abstract class PBEnvironmentBase
    {
        private readonly IDBDriver _dbDriver;
        protected readonly ISQLHelper _sqlHelper;
        protected readonly ITableSchema _tableSchema;
        private readonly IMetadataTypeSchema _metadataTypeSchema;
        /// <summary>
        /// Prefix used by GetTableFullName and compared by CheckTableExist and DoIsPbSystemTable; a
        /// null or empty owner means names stay unqualified.
        /// </summary>
        private readonly string _defaultOwner;
        /// <summary>
        /// Fixed in the constructor; AddArgument uses it to decide whether an argument name carries
        /// the identifier and whether the marker is a question mark.
        /// </summary>
        private readonly int _placeHolderType;
        private readonly char _parameterIdentifier;

        /// <summary>
        /// One catalog table: its name, its unique index and key columns, and its columns in the
        /// order the Insert methods take their values. A null type stands for the subclass's small
        /// integer type.
        /// </summary>
        private sealed class CatalogTable
        {
            /// <summary>
            /// Columns keep the order given here; InsertFormat, Select, TblValues and ColValues all
            /// depend on that same order, so adding or moving a column means changing the value
            /// builders too.
            /// </summary>
            public CatalogTable(string name, string[] keys, params (string Name, string Type)[] columns)
            {
                Name = name;
                Keys = keys;
                Columns = columns;
            }

            public string Name { get; }
            /// <summary>
            /// Name of the unique index InitTable creates, for example pb_cat_fmt_idx.
            /// </summary>
            public string IndexName => Name + "_idx";
            /// <summary>
            /// Key columns in the order the WHERE clauses of delete, exist and update bind them;
            /// callers pass key values in this order.
            /// </summary>
            public string[] Keys { get; }
            public (string Name, string Type)[] Columns { get; }
            /// <summary>
            /// Built anew on each read.
            /// </summary>
            public string[] ColumnNames => Columns.Select(c => c.Name).ToArray();
        }

        /// <summary>
        /// Text written into a statement as it is (the table id), never bound as an argument.
        /// </summary>
        private sealed class SqlText
        {
            public SqlText(string text)
            {
                Text = text;
            }

            public string Text { get; }
        }

        /// <summary>
        /// Column types shared by the table definitions below; a null type in a tuple is replaced
        /// at CREATE time by GetSmallIntTypeName.
        /// </summary>
        private const string _name254 = "varchar(254)";
        private const string _owner128 = "varchar(128)";
        private const string _flag1 = "char(1)";
        private const string _face32 = "varchar(32)";
        private const string _int = "int";

        /// <summary>
        /// 25 columns: name, id, owner, then three groups of seven font settings, then a comment.
        /// TblValues must produce the same 25 values in this order.
        /// </summary>
        private static readonly CatalogTable _tblTable = new CatalogTable("pb_cat_tbl", new[] { "pbt_tnam", "pbt_ownr" },
            ("pbt_tnam", _name254), ("pbt_tid", _int), ("pbt_ownr", _owner128),
            ("pbt_dfhgt", null), ("pbt_dfwgy", null), ("pbt_dfitl", _flag1), ("pbt_dfunl", _flag1), ("pbt_dfchr", null), ("pbt_dfptc", null), ("pbt_dffce", _face32),
            ("pbt_hfhgt", null), ("pbt_hfwgt", null), ("pbt_hfitl", _flag1), ("pbt_hfunl", _flag1), ("pbt_hfchr", null), ("pbt_hfptc", null), ("pbt_hffce", _face32),
            ("pbt_lfhgt", null), ("pbt_lfwgt", null), ("pbt_lfitl", _flag1), ("pbt_lfunl", _flag1), ("pbt_lfchr", null), ("pbt_lfptc", null), ("pbt_lffce", _face32),
            ("pbt_tcmnt", _name254));

        /// <summary>
        /// 20 columns; the unique key is table name, owner and column name, and ColValues lays out
        /// its 20 values in this order.
        /// </summary>
        private static readonly CatalogTable _colTable = new CatalogTable("pb_cat_col", new[] { "pbc_tnam", "pbc_ownr", "pbc_cnam" },
            ("pbc_tnam", _name254), ("pbc_tid", _int), ("pbc_ownr", _owner128), ("pbc_cnam", _name254),
            ("pbc_cid", null), ("pbc_labl", _name254), ("pbc_lpos", null), ("pbc_hdr", _name254), ("pbc_hpos", null),
            ("pbc_jtfy", null), ("pbc_mask", _name254), ("pbc_case", null), ("pbc_hght", null), ("pbc_wdth", null),
            ("pbc_ptm", _name254), ("pbc_bmap", _name254), ("pbc_init", _name254), ("pbc_cmnt", _name254),
            ("pbc_edit", _name254), ("pbc_tag", _name254));

        /// <summary>
        /// Keyed by name and sequence, so one name can own several rows; the delete by name below
        /// removes all of them.
        /// </summary>
        private static readonly CatalogTable _edtTable = new CatalogTable("pb_cat_edt", new[] { "pbe_name", "pbe_seqn" },
            ("pbe_name", _name254), ("pbe_edt", _name254), ("pbe_type", null), ("pbe_cntr", _int),
            ("pbe_seqn", null), ("pbe_flag", null), ("pbe_work", _name254));

        /// <summary>
        /// Keyed by name alone, so one row per name.
        /// </summary>
        private static readonly CatalogTable _fmtTable = new CatalogTable("pb_cat_fmt", new[] { "pbf_name" },
            ("pbf_name", _name254), ("pbf_frmt", _name254), ("pbf_type", null), ("pbf_cntr", _int));

        private static readonly CatalogTable _vldTable = new CatalogTable("pb_cat_vld", new[] { "pbv_name" },
            ("pbv_name", _name254), ("pbv_vald", _name254), ("pbv_type", null), ("pbv_cntr", _int),
            ("pbv_msg", _name254));

        /// <summary>
        /// The list DoIsPbSystemTable checks names against.
        /// </summary>
        private static readonly CatalogTable[] _catalogTables = { _tblTable, _colTable, _edtTable, _fmtTable, _vldTable };

        public PBEnvironmentBase(IDBDriver dbDriver, string defaultOwner)
        {
            _dbDriver = dbDriver;
            _defaultOwner = defaultOwner;
            // The out calls fill readonly fields, which is allowed only in the constructor; the
            // helper must be in place before the marker style is chosen, because the non-Standard
            // branch asks it.
            _dbDriver.GetSQLHelper(out _sqlHelper);
            _dbDriver.GetTableSchema(out _tableSchema);
            _dbDriver.GetMetadataTypeSchema(out _metadataTypeSchema);
            // The Standard (any ADO.NET provider) driver's helper reports question marks, but its
            // type entries name every parameter "@name" and providers such as SQLite bind only by
            // name, so it gets named markers.
            _dbDriver.GetDatabaseType(out int databaseType);
            _placeHolderType = databaseType == (int)DatabaseType.Standard
                ? (int)ParameterPlaceHolderType.Named : _sqlHelper.GetParameterPlaceHolderType();
            // Used both in the argument names and in the markers that AddArgument writes into the
            // SQL.
            _parameterIdentifier = _sqlHelper.GetParameterIdentifier();
        }

        #region Members the subclass supplies

        /// <summary>
        /// Type written for every column whose definition type is null, such as pbt_dfhgt or
        /// pbf_type.
        /// </summary>
        protected abstract string GetSmallIntTypeName();

        /// <summary>
        /// Receives the bare catalog table name, not the owner-qualified form that CREATE TABLE
        /// uses, plus the index name and key columns; InitTable runs the result with no arguments.
        /// </summary>
        protected abstract string GetCreateIndexSql(string strTable, string indexName, IList<string> columns);

        /// <summary>
        /// Receives one finished insert per stored row; CopyScript calls it only when at least one
        /// row was read.
        /// </summary>
        protected abstract string FormatInsertScript(IList<string> inserts);

        /// <summary>
        /// A table counts as existing when the driver's table schema gives it an object id under
        /// the default owner.
        /// </summary>
        protected virtual ISQLResult CheckTableExist(string strTableName, out bool tableExist)
        {
            // An object id above zero counts as found; zero or less counts as missing.
            tableExist = _tableSchema.GetObjectId(_defaultOwner, strTableName) > 0;
            // The result is success with zero rows in every case, so only the out flag carries the
            // answer; InitTable treats any other code from an override as a failure.
            return new SQLResultBase(DBDriverConstants.SUCCESS, 0, string.Empty, string.Empty);
        }

        /// <summary>
        /// The table qualified by the default owner, or the bare name when there is no owner.
        /// </summary>
        protected string GetTableFullName(string table)
            => string.IsNullOrEmpty(_defaultOwner) ? table : $"{_defaultOwner}.{table}";

        #endregion

        #region Init

        /// <summary>
        /// Each Init method creates its table and index only when the table is missing; see
        /// InitTable.
        /// </summary>
        protected ISQLResult DoInitPBCatColTable()
            => InitTable(_colTable);

        protected ISQLResult DoInitPBCatEdtTable()
            => InitTable(_edtTable);

        protected ISQLResult DoInitPBCatFmtTable()
            => InitTable(_fmtTable);

        protected ISQLResult DoInitPBCatTblTable()
            => InitTable(_tblTable);

        protected ISQLResult DoInitPBCatVldTable()
            => InitTable(_vldTable);

        #endregion

        #region Get data

        /// <summary>
        /// With no keys there is no WHERE clause and no arguments; rows come back sorted by the
        /// table's key columns.
        /// </summary>
        protected ISQLResult DoGetPBCatColData(out IDataReader dataReader)
            => Select(_colTable, null, null, out dataReader);

        /// <summary>
        /// Filters on name and owner but sorts by the full key, so the rows of one table come out
        /// ordered by pbc_cnam.
        /// </summary>
        protected ISQLResult DoGetPBCatColData(string strTnam, string strOwnr, out IDataReader dataReader)
            => Select(_colTable, new[] { "pbc_tnam", "pbc_ownr" }, new object[] { strTnam, strOwnr }, out dataReader);

        protected ISQLResult DoGetPBCatEdtData(out IDataReader dataReader)
            => Select(_edtTable, null, null, out dataReader);

        protected ISQLResult DoGetPBCatFmtData(out IDataReader dataReader)
            => Select(_fmtTable, null, null, out dataReader);

        protected ISQLResult DoGetPBCatTblData(out IDataReader dataReader)
            => Select(_tblTable, null, null, out dataReader);

        protected ISQLResult DoGetPBCatTblData(string strTnam, string strOwnr, out IDataReader dataReader)
            => Select(_tblTable, new[] { "pbt_tnam", "pbt_ownr" }, new object[] { strTnam, strOwnr }, out dataReader);

        protected ISQLResult DoGetPBCatVldData(out IDataReader dataReader)
            => Select(_vldTable, null, null, out dataReader);

        #endregion

        #region Delete

        /// <summary>
        /// Filters on pbe_name alone, so every sequence row of that name is removed.
        /// </summary>
        protected ISQLResult DoDeletePBCatEdtTableDataByName(string strName)
            => Execute(DeleteFormat(_edtTable, new[] { "pbe_name" }), new object[] { strName });

        /// <summary>
        /// Script twins build the same statement with no argument list, so the name is written as a
        /// quoted literal.
        /// </summary>
        protected string DoGetDeletePBCatEdtTableDataByNameScript(string strName)
            => BuildSql(DeleteFormat(_edtTable, new[] { "pbe_name" }), new object[] { strName }, null);

        /// <summary>
        /// The format table's only key is the name, so this matches a single name.
        /// </summary>
        protected ISQLResult DoDeletePBCatFmtTableDataByName(string strName)
            => Execute(DeleteFormat(_fmtTable, _fmtTable.Keys), new object[] { strName });

        protected string DoGetDeletePBCatFmtTableDataByNameScript(string strName)
            => BuildSql(DeleteFormat(_fmtTable, _fmtTable.Keys), new object[] { strName }, null);

        protected ISQLResult DoDeletePBCatVldTableDataByName(string strName)
            => Execute(DeleteFormat(_vldTable, _vldTable.Keys), new object[] { strName });

        protected string DoGetDeletePBCatVldTableDataByNameScript(string strName)
            => BuildSql(DeleteFormat(_vldTable, _vldTable.Keys), new object[] { strName }, null);

        /// <summary>
        /// Parameters arrive owner first, but the values follow the key order pbt_tnam, pbt_ownr,
        /// so the table name is bound to the first marker.
        /// </summary>
        protected ISQLResult DoDeletePBCatTblData(string strOwnr, string strTnam)
            => Execute(DeleteFormat(_tblTable, _tblTable.Keys), new object[] { strTnam, strOwnr });

        protected string DoGetDeletePBCatTblDataScript(string strOwnr, string strTnam)
            => BuildSql(DeleteFormat(_tblTable, _tblTable.Keys), new object[] { strTnam, strOwnr }, null);

        /// <summary>
        /// Uses two of the three column keys, so it removes every column row of the table; the
        /// values again follow key order, name before owner.
        /// </summary>
        protected ISQLResult DoDeletePBCatColData(string strOwnr, string strTnam)
            => Execute(DeleteFormat(_colTable, new[] { "pbc_tnam", "pbc_ownr" }), new object[] { strTnam, strOwnr });

        protected string DoGetDeletePBCatColDataScript(string strOwnr, string strTnam)
            => BuildSql(DeleteFormat(_colTable, new[] { "pbc_tnam", "pbc_ownr" }), new object[] { strTnam, strOwnr }, null);

        /// <summary>
        /// Full key, with values in the order tnam, ownr, cnam.
        /// </summary>
        protected ISQLResult DoDeletePBCatColData(string strOwnr, string strTnam, string strCnam)
            => Execute(DeleteFormat(_colTable, _colTable.Keys), new object[] { strTnam, strOwnr, strCnam });

        protected string DoGetDeletePBCatColDataScript(string strOwnr, string strTnam, string strCnam)
            => BuildSql(DeleteFormat(_colTable, _colTable.Keys), new object[] { strTnam, strOwnr, strCnam }, null);

        #endregion

        #region Update

        /// <summary>
        /// Values come in column order; UpdateStatement moves the key values pbe_name and pbe_seqn
        /// behind the others, so the statement sets pbe_edt, pbe_type, pbe_cntr, pbe_flag and
        /// pbe_work.
        /// </summary>
        protected ISQLResult DoUpdatePBCatEdtTableData(string strName, string strEdt, int iType, int iCntr, int iSeqn, int iFlag, string strWork)
            => Update(_edtTable, new object[] { strName, strEdt, iType, iCntr, iSeqn, iFlag, strWork });

        protected string DoGetUpdatePBCatEdtTableDataScript(string strName, string strEdt, int iType, int iCntr, int iSeqn, int iFlag, string strWork)
            => UpdateScript(_edtTable, new object[] { strName, strEdt, iType, iCntr, iSeqn, iFlag, strWork });

        /// <summary>
        /// For the format table the statement comes out as UPDATE ... SET pbf_frmt = {0}, pbf_type
        /// = {1}, pbf_cntr = {2} WHERE pbf_name = {3}, with the values reordered to strFrmt, iType,
        /// iCntr, strName.
        /// </summary>
        protected ISQLResult DoUpdatePBCatFmtTableData(string strName, string strFrmt, int iType, int iCntr)
            => Update(_fmtTable, new object[] { strName, strFrmt, iType, iCntr });

        protected string DoGetUpdatePBCatFmtTableDataScript(string strName, string strFrmt, int iType, int iCntr)
            => UpdateScript(_fmtTable, new object[] { strName, strFrmt, iType, iCntr });

        protected ISQLResult DoUpdatePBCatVldTableData(string strName, string strVald, int iType, int iCntr, string strMsg)
            => Update(_vldTable, new object[] { strName, strVald, iType, iCntr, strMsg });

        protected string DoGetUpdatePBCatVldTableDataScript(string strName, string strVald, int iType, int iCntr, string strMsg)
            => UpdateScript(_vldTable, new object[] { strName, strVald, iType, iCntr, strMsg });

        /// <summary>
        /// Table name, owner, then the table id text: the order the subclasses pass for an update,
        /// unlike the column insert.
        /// </summary>
        protected ISQLResult DoUpdatePBCatColTableData(string strTname, string strOwnr, string strTid, string strCnam,
            int iCid, string strLabl, int iLpos, string strHdr, int iHpos, int iJtfy, string strMask, int iCase,
            int iHght, int iWdth, string strPtm, string strBmap, string strInit, string strCmnt, string strEdit,
            string strTag)
        {
            // ColValues takes name, id, owner, so the owner and id are swapped back to column
            // order here; the id is not a key, so it lands in the SET list as text.
            return Update(_colTable, ColValues(strTname, strTid, strOwnr, strCnam, iCid, strLabl, iLpos, strHdr, iHpos, iJtfy,
                strMask, iCase, iHght, iWdth, strPtm, strBmap, strInit, strCmnt, strEdit, strTag));
        }

        protected string DoGetUpdatePBCatColTableDataScript(string strTname, string strOwnr, string strTid, string strCnam,
            int iCid, string strLabl, int iLpos, string strHdr, int iHpos, int iJtfy, string strMask, int iCase,
            int iHght, int iWdth, string strPtm, string strBmap, string strInit, string strCmnt, string strEdit,
            string strTag)
        {
            return UpdateScript(_colTable, ColValues(strTname, strTid, strOwnr, strCnam, iCid, strLabl, iLpos, strHdr, iHpos, iJtfy,
                strMask, iCase, iHght, iWdth, strPtm, strBmap, strInit, strCmnt, strEdit, strTag));
        }

        protected ISQLResult DoUpdatePBCatTblTableData(string strTname, string strOwnr, string strTid, int iDFhgt, int iDFwgy,
            string strDFitl, string strDFunl, int iDFchr, int iDFptc, string strDFfce, int iHFhgt,
            int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc, string strHFfce,
            int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc,
            string strLFfce, string strTCmnt)
        {
            // TblValues takes name, owner, id and moves the id to second place, as in the column
            // list.
            return Update(_tblTable, TblValues(strTname, strOwnr, strTid, iDFhgt, iDFwgy, strDFitl, strDFunl, iDFchr, iDFptc, strDFfce,
                iHFhgt, iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc, strHFfce, iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr, iLFptc,
                strLFfce, strTCmnt));
        }

        protected string DoGetUpdatePBCatTblTableDataScript(string strTname, string strOwnr, string strTid, int iDFhgt, int iDFwgy,
            string strDFitl, string strDFunl, int iDFchr, int iDFptc, string strDFfce, int iHFhgt,
            int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc, string strHFfce,
            int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc,
            string strLFfce, string strTCmnt)
        {
            return UpdateScript(_tblTable, TblValues(strTname, strOwnr, strTid, iDFhgt, iDFwgy, strDFitl, strDFunl, iDFchr, iDFptc, strDFfce,
                iHFhgt, iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc, strHFfce, iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr, iLFptc,
                strLFfce, strTCmnt));
        }

        #endregion

        #region Insert

        /// <summary>
        /// Runs with bound arguments; the Script twin below writes the same values as literals.
        /// </summary>
        protected ISQLResult DoInsertPBCatEdtTableData(string strName, string strEdt, int iType, int iCntr, int iSeqn, int iFlag, string strWork)
            => Execute(InsertFormat(_edtTable), new object[] { strName, strEdt, iType, iCntr, iSeqn, iFlag, strWork });

        protected string DoGetInsertPBCatEdtTableDataScript(string strName, string strEdt, int iType, int iCntr, int iSeqn, int iFlag, string strWork)
            => BuildSql(InsertFormat(_edtTable), new object[] { strName, strEdt, iType, iCntr, iSeqn, iFlag, strWork }, null);

        protected ISQLResult DoInsertPBCatFmtTableData(string strName, string strFrmt, int iType, int iCntr)
            => Execute(InsertFormat(_fmtTable), new object[] { strName, strFrmt, iType, iCntr });

        protected string DoGetInsertPBCatFmtTableDataScript(string strName, string strFrmt, int iType, int iCntr)
            => BuildSql(InsertFormat(_fmtTable), new object[] { strName, strFrmt, iType, iCntr }, null);

        protected ISQLResult DoInsertPBCatVldTableData(string strName, string strVald, int iType, int iCntr, string strMsg)
            => Execute(InsertFormat(_vldTable), new object[] { strName, strVald, iType, iCntr, strMsg });

        protected string DoGetInsertPBCatVldTableDataScript(string strName, string strVald, int iType, int iCntr, string strMsg)
            => BuildSql(InsertFormat(_vldTable), new object[] { strName, strVald, iType, iCntr, strMsg }, null);

        protected ISQLResult DoInsertPBCatTblTableData(string strTname, string strOwnr, string strTid, int iDFhgt, int iDFwgy,
            string strDFitl, string strDFunl, int iDFchr, int iDFptc, string strDFfce, int iHFhgt,
            int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc, string strHFfce,
            int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc,
            string strLFfce, string strTCmnt)
        {
            // The table id is written into the VALUES list as given, so strTid has to be valid
            // SQL, such as a number or an expression.
            return Execute(InsertFormat(_tblTable), TblValues(strTname, strOwnr, strTid, iDFhgt, iDFwgy, strDFitl, strDFunl, iDFchr, iDFptc,
                strDFfce, iHFhgt, iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc, strHFfce, iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr,
                iLFptc, strLFfce, strTCmnt));
        }

        protected string DoGetInsertPBCatTblTableDataScript(string strTname, string strOwnr, string strTid, int iDFhgt, int iDFwgy,
            string strDFitl, string strDFunl, int iDFchr, int iDFptc, string strDFfce, int iHFhgt,
            int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc, string strHFfce,
            int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc,
            string strLFfce, string strTCmnt)
        {
            return BuildSql(InsertFormat(_tblTable), TblValues(strTname, strOwnr, strTid, iDFhgt, iDFwgy, strDFitl, strDFunl, iDFchr, iDFptc,
                strDFfce, iHFhgt, iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc, strHFfce, iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr,
                iLFptc, strLFfce, strTCmnt), null);
        }

        /// <summary>
        /// Table name, table id text, then owner: the order the subclasses pass for a column insert.
        /// </summary>
        protected ISQLResult DoInsertPBCatColTableData(string strTname, string strTid, string strOwnr, string strCnam,
            int iCid, string strLabl, int iLpos, string strHdr, int iHpos, int iJtfy, string strMask, int iCase,
            int iHght, int iWdth, string strPtm, string strBmap, string strInit, string strCmnt, string strEdit,
            string strTag)
        {
            // Parameters already come in column order, with the id text second.
            return Execute(InsertFormat(_colTable), ColValues(strTname, strTid, strOwnr, strCnam, iCid, strLabl, iLpos, strHdr, iHpos,
                iJtfy, strMask, iCase, iHght, iWdth, strPtm, strBmap, strInit, strCmnt, strEdit, strTag));
        }

        protected string DoGetInsertPBCatColTableDataScript(string strTname, string strTid, string strOwnr, string strCnam,
            int iCid, string strLabl, int iLpos, string strHdr, int iHpos, int iJtfy, string strMask, int iCase,
            int iHght, int iWdth, string strPtm, string strBmap, string strInit, string strCmnt, string strEdit,
            string strTag)
        {
            return BuildSql(InsertFormat(_colTable), ColValues(strTname, strTid, strOwnr, strCnam, iCid, strLabl, iLpos, strHdr, iHpos,
                iJtfy, strMask, iCase, iHght, iWdth, strPtm, strBmap, strInit, strCmnt, strEdit, strTag), null);
        }

        /// <summary>
        /// The inserts that rebuild the pb_cat_tbl row of one table, read from the database now,
        /// with the table id replaced by strTid. Empty when the table has no row.
        /// </summary>
        protected string DoGetPBCatTblInsertScript(string strOwnr, string strTnam, string strTid)
            => CopyScript(_tblTable, "pbt_tid", new[] { "pbt_tnam", "pbt_ownr" }, new object[] { strTnam, strOwnr }, strTid);

        /// <summary>
        /// The inserts that rebuild the pb_cat_col rows of one table, one per column, joined by
        /// FormatInsertScript. Empty when the table has no rows.
        /// </summary>
        protected string DoGetPBCatColInsertScript(string strOwnr, string strTnam, string strTid)
            => CopyScript(_colTable, "pbc_tid", new[] { "pbc_tnam", "pbc_ownr" }, new object[] { strTnam, strOwnr }, strTid);

        #endregion

        #region Exist

        /// <summary>
        /// Key values in key order: name, then owner.
        /// </summary>
        protected ISQLResult DoExistPBCatTblTableData(string strOwnr, string strTnam, out bool exist)
            => Exist(_tblTable, new object[] { strTnam, strOwnr }, out exist);

        /// <summary>
        /// Name, owner, then column name, matching _colTable.Keys.
        /// </summary>
        protected ISQLResult DoExistPBCatColTableData(string strOwnr, string strTnam, string strCnam, out bool exist)
            => Exist(_colTable, new object[] { strTnam, strOwnr, strCnam }, out exist);

        /// <summary>
        /// True for the five catalog table names, in any case, under the default owner (or any
        /// owner when either owner is empty).
        /// </summary>
        protected bool DoIsPbSystemTable(string strOwner, string strTable)
        {
            // A name match alone is not enough when both owners are given and differ.
            bool isCatalogName = _catalogTables.Any(t => t.Name.Equals(strTable, StringComparison.OrdinalIgnoreCase));
            return isCatalogName && (string.IsNullOrEmpty(strOwner) || string.IsNullOrEmpty(_defaultOwner) ||
                strOwner.Equals(_defaultOwner, StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        #region Statements

        /// <summary>
        /// Puts the table id in second place, after the name and before the owner, matching
        /// _tblTable's column order even though the parameters take owner before id. The id is
        /// wrapped so that BuildSql writes it as text instead of binding it.
        /// </summary>
        private static object[] TblValues(string strTname, string strOwnr, string strTid, int iDFhgt, int iDFwgy,
            string strDFitl, string strDFunl, int iDFchr, int iDFptc, string strDFfce, int iHFhgt,
            int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc, string strHFfce,
            int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc,
            string strLFfce, string strTCmnt)
        {
            return new object[] { strTname, new SqlText(strTid), strOwnr, iDFhgt, iDFwgy, strDFitl, strDFunl, iDFchr, iDFptc, strDFfce,
                iHFhgt, iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc, strHFfce, iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr, iLFptc,
                strLFfce, strTCmnt };
        }

        /// <summary>
        /// Parameters already follow _colTable's column order; only the id is wrapped.
        /// </summary>
        private static object[] ColValues(string strTname, string strTid, string strOwnr, string strCnam,
            int iCid, string strLabl, int iLpos, string strHdr, int iHpos, int iJtfy, string strMask, int iCase,
            int iHght, int iWdth, string strPtm, string strBmap, string strInit, string strCmnt, string strEdit,
            string strTag)
        {
            return new object[] { strTname, new SqlText(strTid), strOwnr, strCnam, iCid, strLabl, iLpos, strHdr, iHpos, iJtfy,
                strMask, iCase, iHght, iWdth, strPtm, strBmap, strInit, strCmnt, strEdit, strTag };
        }

        private ISQLResult InitTable(CatalogTable table)
        {
            // A failed check is returned as is. An existing table returns the check's success
            // result without running any statement, so calling an Init method again leaves the
            // table untouched.
            var result = CheckTableExist(table.Name, out bool exist);
            if (result.GetDBCode() != DBDriverConstants.SUCCESS || exist)
            {
                return result;
            }

            // Key columns get NOT NULL. For pb_cat_fmt this gives pbf_name varchar(254) NOT NULL,
            // pbf_frmt varchar(254), pbf_type with the small-integer type name, and pbf_cntr int.
            var columns = table.Columns.Select(c => $"{c.Name} {c.Type ?? GetSmallIntTypeName()}" +
                (table.Keys.Contains(c.Name) ? " NOT NULL" : string.Empty));
            // No arguments are bound because the definition holds no values.
            result = _dbDriver.ExecuteNonQuery($"CREATE TABLE {GetTableFullName(table.Name)} ({string.Join(", ", columns)})", null);
            if (result.GetDBCode() != DBDriverConstants.SUCCESS)
            {
                return result;
            }
            // Runs only after CREATE TABLE succeeded, and its result becomes the method's result.
            return _dbDriver.ExecuteNonQuery(GetCreateIndexSql(table.Name, table.IndexName, table.Keys), null);
        }

        private string InsertFormat(CatalogTable table)
        {
            // One composite-format placeholder per column, {0}, {1} and so on, filled later by
            // BuildSql; the tripled braces in the interpolated string yield the single-braced
            // marker around the index.
            var markers = table.Columns.Select((c, i) => $"{{{i}}}");
            // For pb_cat_fmt this yields INSERT INTO with the qualified name, then (pbf_name,
            // pbf_frmt, pbf_type, pbf_cntr) VALUES ({0}, {1}, {2}, {3}).
            return $"INSERT INTO {GetTableFullName(table.Name)} ({string.Join(", ", table.ColumnNames)}) VALUES ({string.Join(", ", markers)})";
        }

        private string DeleteFormat(CatalogTable table, IList<string> keys)
        {
            // Markers start at {0}, so the values passed with the statement must follow the order
            // of the keys list.
            return $"DELETE FROM {GetTableFullName(table.Name)}{WhereFormat(keys, 0)}";
        }

        private static string WhereFormat(IList<string> columns, int firstIndex)
        {
            // Null or empty columns give no WHERE clause, which Select uses to read a whole table.
            if (columns == null || columns.Count == 0)
            {
                return string.Empty;
            }
            // firstIndex shifts the markers so they continue after earlier ones: with columns a
            // and b and firstIndex 3, the result is WHERE a = {3} AND b = {4}.
            return " WHERE " + string.Join(" AND ", columns.Select((c, i) => $"{c} = {{{firstIndex + i}}}"));
        }

        /// <summary>
        /// The update sets every column but the key and finds the row by the key; values come in
        /// the table's column order and are reordered to the statement's order here.
        /// </summary>
        private (string Format, object[] Values) UpdateStatement(CatalogTable table, object[] values)
        {
            var names = table.ColumnNames;
            // Positions of the non-key columns in column order; they take markers {0} onward.
            var setIndexes = Enumerable.Range(0, names.Length).Where(i => !table.Keys.Contains(names[i])).ToList();
            // Positions of the key columns, in the Keys order the WHERE clause uses.
            var keyIndexes = table.Keys.Select(k => Array.IndexOf(names, k)).ToList();
            var sets = setIndexes.Select((index, i) => $"{names[index]} = {{{i}}}");
            var format = $"UPDATE {GetTableFullName(table.Name)} SET {string.Join(", ", sets)}{WhereFormat(table.Keys, setIndexes.Count)}";
            // Values are picked at the set positions first, then at the key positions, so the
            // array lines up with the markers. For pb_cat_col the keys sit at 0, 2 and 3, which
            // leaves 17 set columns on {0} to {16} and the WHERE clause on {17} to {19}.
            return (format, setIndexes.Concat(keyIndexes).Select(i => values[i]).ToArray());
        }

        private ISQLResult Update(CatalogTable table, object[] values)
        {
            var statement = UpdateStatement(table, values);
            // Runs the statement with its values bound as arguments in the reordered order.
            return Execute(statement.Format, statement.Values);
        }

        private string UpdateScript(CatalogTable table, object[] values)
        {
            // Same statement, with the values written as literals.
            var statement = UpdateStatement(table, values);
            return BuildSql(statement.Format, statement.Values, null);
        }

        private ISQLResult Select(CatalogTable table, IList<string> keys, object[] values, out IDataReader dataReader)
        {
            // Lists the columns in definition order, which CopyScript relies on when it reads them
            // by ordinal.
            var format = $"SELECT {string.Join(", ", table.ColumnNames)} FROM {GetTableFullName(table.Name)}{WhereFormat(keys, 0)}" +
                $" ORDER BY {string.Join(", ", table.Keys)}";
            // Queries always bind their values as arguments.
            var arguments = new DBArgumentList();
            // A null values array becomes an empty one, so BuildSql can still run on a format that
            // has no markers.
            var sql = BuildSql(format, values ?? Array.Empty<object>(), arguments);
            return _dbDriver.ExecuteQuery(sql, DBDriverCommandBehavior.DEFAULT, arguments, out dataReader);
        }

        private ISQLResult Exist(CatalogTable table, object[] keyValues, out bool exist)
        {
            // Stays false when the query fails or yields no reader.
            exist = false;
            // Selects only the first key column, since only the presence of a row counts.
            var format = $"SELECT {table.Keys[0]} FROM {GetTableFullName(table.Name)}{WhereFormat(table.Keys, 0)}";
            var arguments = new DBArgumentList();
            var sql = BuildSql(format, keyValues, arguments);
            var result = _dbDriver.ExecuteQuery(sql, DBDriverCommandBehavior.DEFAULT, arguments, out var dataReader);
            if (result.GetDBCode() == DBDriverConstants.SUCCESS && dataReader != null)
            {
                try
                {
                    // The out flag becomes true when a row was read. Read's own return code is not
                    // checked, and the method returns the query's result.
                    dataReader.Read(out exist);
                }
                finally
                {
                    // The reader is closed even if Read throws.
                    dataReader.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the rows found by the key values and writes one insert per row, with the id column
        /// set to strTid.
        /// </summary>
        private string CopyScript(CatalogTable table, string idColumn, IList<string> keys, object[] keyValues, string strTid)
        {
            var inserts = new List<string>();
            // Position of the id column, which is overwritten in every copied row.
            var idIndex = Array.IndexOf(table.ColumnNames, idColumn);
            var result = Select(table, keys, keyValues, out var dataReader);
            if (result.GetDBCode() != DBDriverConstants.SUCCESS || dataReader == null)
            {
                // A failed select or a missing reader gives an empty script, the same as when no
                // rows match.
                return string.Empty;
            }
            try
            {
                // Stops at the first read that fails or finds no further row.
                while (dataReader.Read(out bool canRead) == DBDriverConstants.SUCCESS && canRead)
                {
                    // Slots for NULL columns stay null, and ToSqlLiteral later writes them as
                    // NULL.
                    var values = new object[table.Columns.Length];
                    for (int i = 0; i < values.Length; i++)
                    {
                        dataReader.IsDBNull(i, out bool isNull);
                        if (!isNull)
                        {
                            // Reads by ordinal, which works because Select lists the columns in
                            // the same order InsertFormat uses.
                            dataReader.GetValue(i, out values[i]);
                        }
                    }
                    // The stored id is dropped and replaced by strTid, written as text.
                    values[idIndex] = new SqlText(strTid);
                    // With no argument list every value becomes a literal, so each insert stands
                    // on its own.
                    inserts.Add(BuildSql(InsertFormat(table), values, null));
                }
            }
            finally
            {
                dataReader.Close();
            }
            // Even a single row goes through FormatInsertScript.
            return inserts.Count > 0 ? FormatInsertScript(inserts) : string.Empty;
        }

        private ISQLResult Execute(string format, object[] values)
        {
            // A fresh list for each statement, so marker names restart at p0.
            var arguments = new DBArgumentList();
            var sql = BuildSql(format, values, arguments);
            return _dbDriver.ExecuteNonQuery(sql, arguments);
        }

        /// <summary>
        /// Fills the statement: with an argument list, each value becomes a parameter marker and an
        /// argument; without one, each value is written as a SQL literal. Table id text goes in as
        /// it is either way.
        /// </summary>
        private string BuildSql(string format, IList<object> values, DBArgumentList arguments)
        {
            // One item per value; every marker in the format must be below values.Count, or
            // string.Format throws.
            var items = new object[values.Count];
            for (int i = 0; i < values.Count; i++)
            {
                if (values[i] is SqlText sqlText)
                {
                    // A null id text is written as NULL.
                    items[i] = sqlText.Text ?? "NULL";
                }
                else if (arguments == null)
                {
                    items[i] = ToSqlLiteral(values[i]);
                }
                else
                {
                    items[i] = AddArgument(arguments, values[i]);
                }
            }
            // Items are inserted as they are, so braces inside values or literals are not read as
            // markers.
            return string.Format(format, items);
        }

        /// <summary>
        /// Adds the value as the next argument and returns its marker: "?" where the driver asks
        /// for positional question marks, else its parameter identifier and a name. A null is
        /// bound as DBNull typed as a string.
        /// </summary>
        private string AddArgument(DBArgumentList arguments, object value)
        {
            // The name uses the count before adding, so the first argument is p0 and the next p1.
            var name = $"p{arguments.GetCount()}";
            var dbValue = new DBValue();
            // With named markers the argument name carries the identifier, for example @p0 when
            // the identifier is @; otherwise it gets the bare name.
            dbValue.InitName(_placeHolderType == (int)ParameterPlaceHolderType.Named ? $"{_parameterIdentifier}{name}" : name);
            // A null is bound as DBNull and typed as string, so the driver still gets a type when
            // there is no value.
            dbValue.SetValue(value ?? DBNull.Value);
            dbValue.SetCSType(value?.GetType() ?? typeof(string));
            arguments.AddArgument(dbValue);
            // Question-mark drivers get ? and depend on the order of the arguments; every other
            // style writes the identifier and name into the SQL.
            return _placeHolderType == (int)ParameterPlaceHolderType.QuestionMark ? "?" : $"{_parameterIdentifier}{name}";
        }

        /// <summary>
        /// Writes a value as a SQL literal through the driver's type entry for its CLR type, or as a
        /// quoted string or invariant number when the driver has none.
        /// </summary>
        private string ToSqlLiteral(object value)
        {
            // The null-conditional chain falls back when the driver has no type schema, no
            // collection or no entry for the value's type.
            var dbType = value == null ? null : _metadataTypeSchema?.GetDBTypeEntityCollection()?.Find(value.GetType());
            if (dbType != null)
            {
                return dbType.GenerateSqlLiteral(value);
            }
            // A null value never gets a type entry, so it always reaches this check.
            if (value == null)
            {
                return "NULL";
            }
            // Strings double their single quotes, so it's becomes 'it''s'; other values use
            // invariant formatting, so 1.5 stays 1.5 whatever the current culture.
            return value is string text ? $"'{text.Replace("'", "''")}'" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
