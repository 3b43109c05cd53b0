/*
 * Connects the shared catalog-table logic in PBEnvironmentBase to PostgreSQL for the five PBCat
 * tables (Col, Edt, Fmt, Tbl, Vld). Almost every public member forwards straight to the matching
 * base "Do" method. Operations mostly come in pairs: one returns an ISQLResult, and a Get…Script
 * twin returns the SQL text as a string. The Tbl and Col inserts and updates, and the Tbl and Col
 * insert-script methods, also pass a PostgreSQL expression that looks up the table's object id.
 * The class also supplies the dialect details the base asks for: the smallint type name, the
 * unique-index DDL and how insert statements are joined.
 */
using Pribemex.DB.Base;
using System.Collections.Generic;

namespace Pribemex.DB.PostgreSql;

/// <summary>
/// Holds no state of its own beyond the index format string, so every call depends only on its
/// arguments and on what the base class keeps from the driver and owner given at construction.
/// </summary>
internal class PBEnvironment : PBEnvironmentBase, IPBEnvironment
{
    #region Constructors
    /// <summary>
    /// The default owner must be a static field because C# does not allow instance fields to be
    /// read inside a base constructor initializer.
    /// </summary>
    public PBEnvironment(IDBDriver dBDriver) : base(dBDriver, _defaultOwner)
    {
    }

    #endregion

    #region InitPBCatTables methods

    /// <summary>
    /// Each Init method forwards unchanged to the base routine for one catalog table and returns
    /// its result without inspecting it.
    /// </summary>
    public ISQLResult InitPBCatColTable()
    {
        return DoInitPBCatColTable();
    }

    public ISQLResult InitPBCatEdtTable()
    {
        return DoInitPBCatEdtTable();
    }

    public ISQLResult InitPBCatFmtTable()
    {
        return DoInitPBCatFmtTable();
    }

    public ISQLResult InitPBCatTblTable()
    {
        return DoInitPBCatTblTable();
    }

    public ISQLResult InitPBCatVldTable()
    {
        return DoInitPBCatVldTable();
    }

    #endregion

    #region GetPBCatTableData methods

    /// <summary>
    /// The parameterless overload passes no table or owner filter. The overload below narrows the
    /// read by table name and owner, and the base assigns dataReader in both cases.
    /// </summary>
    public ISQLResult GetPBCatColTableData(out IDataReader dataReader)
    {
        return DoGetPBCatColData(out dataReader);
    }

    public ISQLResult GetPBCatColTableData(string strTnam, string strOwnr, out IDataReader dataReader)
    {
        return DoGetPBCatColData(strTnam, strOwnr, out dataReader);
    }

    public ISQLResult GetPBCatEdtTableData(out IDataReader dataReader)
    {
        return DoGetPBCatEdtData(out dataReader);
    }

    public ISQLResult GetPBCatFmtTableData(out IDataReader dataReader)
    {
        return DoGetPBCatFmtData(out dataReader);
    }

    public ISQLResult GetPBCatTblTableData(out IDataReader dataReader)
    {
        return DoGetPBCatTblData(out dataReader);
    }

    public ISQLResult GetPBCatTblTableData(string strTnam, string strOwnr, out IDataReader dataReader)
    {
        return DoGetPBCatTblData(strTnam, strOwnr, out dataReader);
    }

    public ISQLResult GetPBCatVldTableData(out IDataReader dataReader)
    {
        return DoGetPBCatVldData(out dataReader);
    }

    #endregion

    #region DeletePBCatTableData methods

    /// <summary>
    /// Deletes Edt rows matching strName. GetDeletePBCatEdtTableDataByNameScript below takes the
    /// same argument and returns the SQL as text instead.
    /// </summary>
    public ISQLResult DeletePBCatEdtTableDataByName(string strName)
    {
        return DoDeletePBCatEdtTableDataByName(strName);
    }

    public string GetDeletePBCatEdtTableDataByNameScript(string strName)
    {
        return DoGetDeletePBCatEdtTableDataByNameScript(strName);
    }

    /// <summary>
    /// Checks an owner and table pair against the base's notion of a PowerBuilder system table, so
    /// callers can skip catalog rows for such tables.
    /// </summary>
    public bool IsPbSystemTable(string strOwner, string strTable)
    {
        return DoIsPbSystemTable(strOwner, strTable);
    }

    /// <summary>
    /// Passes the object id as SQL expression text rather than a number, so the id is looked up by
    /// the server when the generated script runs.
    /// </summary>
    public string GetPBCatTblInsertScript(string strPbtOwnr, string strPbtTnam)
    {
        return DoGetPBCatTblInsertScript(strPbtOwnr, strPbtTnam, GetObjectIdScript(strPbtOwnr, strPbtTnam));
    }

    public string GetPBCatColInsertScript(string strPbtOwnr, string strPbtTnam)
    {
        return DoGetPBCatColInsertScript(strPbtOwnr, strPbtTnam, GetObjectIdScript(strPbtOwnr, strPbtTnam));
    }

    public ISQLResult DeletePBCatFmtTableDataByName(string strName)
    {
        return DoDeletePBCatFmtTableDataByName(strName);
    }

    public string GetDeletePBCatFmtTableDataByNameScript(string strName)
    {
        return DoGetDeletePBCatFmtTableDataByNameScript(strName);
    }

    public ISQLResult DeletePBCatVldTableDataByName(string strName)
    {
        return DoDeletePBCatVldTableDataByName(strName);
    }

    public string GetDeletePBCatVldTableDataByNameScript(string strName)
    {
        return DoGetDeletePBCatVldTableDataByNameScript(strName);
    }

    /// <summary>
    /// Table-level delete keyed by owner and table. The three-argument overloads further down
    /// narrow the Col delete to a single column.
    /// </summary>
    public ISQLResult DeletePBCatTblTableData(string strOwnr, string strTnam)
    {
        return DoDeletePBCatTblData(strOwnr, strTnam);
    }

    public string GetDeletePBCatTblTableDataScript(string strOwnr, string strTnam)
    {
        return DoGetDeletePBCatTblDataScript(strOwnr, strTnam);
    }

    public ISQLResult DeletePBCatColTableData(string strOwnr, string strTnam)
    {
        return DoDeletePBCatColData(strOwnr, strTnam);
    }

    public string GetDeletePBCatColTableDataScript(string strOwnr, string strTnam)
    {
        return DoGetDeletePBCatColDataScript(strOwnr, strTnam);
    }

    /// <summary>
    /// Unlike the two-argument overload, this removes only the row for strCnam instead of every Col
    /// row of the table.
    /// </summary>
    public ISQLResult DeletePBCatColTableData(string strOwnr, string strTnam, string strCnam)
    {
        return DoDeletePBCatColData(strOwnr, strTnam, strCnam);
    }

    public string GetDeletePBCatColTableDataScript(string strOwnr, string strTnam, string strCnam)
    {
        return DoGetDeletePBCatColDataScript(strOwnr, strTnam, strCnam);
    }

    #endregion

    #region UpdatePBCatTableData methods

    /// <summary>
    /// The Edt, Fmt and Vld update methods take no owner or table, so no object-id expression is
    /// built for them; they forward their arguments in the order received.
    /// </summary>
    public ISQLResult UpdatePBCatEdtTableData(string strName, string strEdt, int iType, int iCntr, int iSeqn, int iFlag, string strWork)
    {
        return DoUpdatePBCatEdtTableData(strName, strEdt, iType, iCntr, iSeqn, iFlag, strWork);
    }

    public string GetUpdatePBCatEdtTableDataScript(string strName, string strEdt, int iType, int iCntr, int iSeqn, int iFlag, string strWork)
    {
        return DoGetUpdatePBCatEdtTableDataScript(strName, strEdt, iType, iCntr, iSeqn, iFlag, strWork);
    }

    public ISQLResult UpdatePBCatFmtTableData(string strName, string strFrmt, int iType, int iCntr)
    {
        return DoUpdatePBCatFmtTableData(strName, strFrmt, iType, iCntr);
    }

    public string GetUpdatePBCatFmtTableDataScript(string strName, string strFrmt, int iType, int iCntr)
    {
        return DoGetUpdatePBCatFmtTableDataScript(strName, strFrmt, iType, iCntr);
    }

    public ISQLResult UpdatePBCatVldTableData(string strName, string strVald, int iType, int iCntr, string strMsg)
    {
        return DoUpdatePBCatVldTableData(strName, strVald, iType, iCntr, strMsg);
    }

    public string GetUpdatePBCatVldTableDataScript(string strName, string strVald, int iType, int iCntr, string strMsg)
    {
        return DoGetUpdatePBCatVldTableDataScript(strName, strVald, iType, iCntr, strMsg);
    }

    /// <summary>
    /// Callers pass table then owner, but GetObjectIdScript takes owner then table. The expression
    /// is placed third, after owner, in the base call.
    /// </summary>
    public ISQLResult UpdatePBCatColTableData(string strTname, string strOwnr, string strCnam,
            int iCid, string strLabl, int iLpos, string strHdr, int iHpos, int iJtfy, string strMask, int iCase,
            int iHght, int iWdth, string strPtm, string strBmap, string strInit, string strCmnt, string strEdit,
            string strTag)
    {
        return DoUpdatePBCatColTableData(strTname, strOwnr, GetObjectIdScript(strOwnr, strTname), strCnam,
            iCid, strLabl, iLpos, strHdr, iHpos, iJtfy, strMask, iCase,
            iHght, iWdth, strPtm, strBmap, strInit, strCmnt, strEdit,
            strTag);
    }

    /// <summary>
    /// Script twin of the method above; it builds the same object-id expression and returns the SQL
    /// text instead of a result.
    /// </summary>
    public string GetUpdatePBCatColTableDataScript(string strTname, string strOwnr, string strCnam,
            int iCid, string strLabl, int iLpos, string strHdr, int iHpos, int iJtfy, string strMask, int iCase,
            int iHght, int iWdth, string strPtm, string strBmap, string strInit, string strCmnt, string strEdit,
            string strTag)
    {
        return DoGetUpdatePBCatColTableDataScript(strTname, strOwnr, GetObjectIdScript(strOwnr, strTname), strCnam,
            iCid, strLabl, iLpos, strHdr, iHpos, iJtfy, strMask, iCase,
            iHght, iWdth, strPtm, strBmap, strInit, strCmnt, strEdit,
            strTag);
    }

    /// <summary>
    /// Same pattern as the Col update: the object-id expression for owner and table is inserted
    /// third, and every other argument is passed through in order.
    /// </summary>
    public ISQLResult UpdatePBCatTblTableData(string strTname, string strOwnr, int iDFhgt, int iDFwgy,
            string strDFitl, string strDFunl, int iDFchr, int iDFptc, string strDFfce, int iHFhgt,
            int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc, string strHFfce,
            int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc,
            string strLFfce, string strTCmnt)
    {
        return DoUpdatePBCatTblTableData(strTname, strOwnr, GetObjectIdScript(strOwnr, strTname), iDFhgt, iDFwgy,
            strDFitl, strDFunl, iDFchr, iDFptc, strDFfce, iHFhgt,
            iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc, strHFfce,
            iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr, iLFptc,
            strLFfce, strTCmnt);
    }

    public string GetUpdatePBCatTblTableDataScript(string strTname, string strOwnr, int iDFhgt, int iDFwgy,
            string strDFitl, string strDFunl, int iDFchr, int iDFptc, string strDFfce, int iHFhgt,
            int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc, string strHFfce,
            int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc,
            string strLFfce, string strTCmnt)
    {
        return DoGetUpdatePBCatTblTableDataScript(strTname, strOwnr, GetObjectIdScript(strOwnr, strTname), iDFhgt, iDFwgy,
            strDFitl, strDFunl, iDFchr, iDFptc, strDFfce, iHFhgt,
            iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc, strHFfce,
            iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr, iLFptc,
            strLFfce, strTCmnt);
    }

    #endregion

    #region InsertPBCatTableData methods

    /// <summary>
    /// The Edt, Fmt and Vld inserts need no object id, so they forward their arguments unchanged.
    /// </summary>
    public ISQLResult InsertPBCatEdtTableData(string strName, string strEdt, int iType, int iCntr,
            int iSeqn, int iFlag, string strWork)
    {
        return DoInsertPBCatEdtTableData(strName, strEdt, iType, iCntr, iSeqn, iFlag, strWork);
    }

    public string GetInsertPBCatEdtTableDataScript(string strName, string strEdt, int iType, int iCntr,
            int iSeqn, int iFlag, string strWork)
    {
        return DoGetInsertPBCatEdtTableDataScript(strName, strEdt, iType, iCntr, iSeqn, iFlag, strWork);
    }

    public ISQLResult InsertPBCatFmtTableData(string strName, string strFrmt, int iType, int iCntr)
    {
        return DoInsertPBCatFmtTableData(strName, strFrmt, iType, iCntr);
    }

    public string GetInsertPBCatFmtTableDataScript(string strName, string strFrmt, int iType, int iCntr)
    {
        return DoGetInsertPBCatFmtTableDataScript(strName, strFrmt, iType, iCntr);
    }

    public ISQLResult InsertPBCatVldTableData(string strName, string strVald, int iType, int iCntr, string strMsg)
    {
        return DoInsertPBCatVldTableData(strName, strVald, iType, iCntr, strMsg);
    }

    public string GetInsertPBCatVldTableDataScript(string strName, string strVald, int iType, int iCntr, string strMsg)
    {
        return DoGetInsertPBCatVldTableDataScript(strName, strVald, iType, iCntr, strMsg);
    }

    /// <summary>
    /// The object-id expression is placed third, after table and owner, matching the Tbl update
    /// call.
    /// </summary>
    public ISQLResult InsertPBCatTblTableData(string strTname, string strOwnr, int iDFhgt, int iDFwgy,
            string strDFitl, string strDFunl, int iDFchr, int iDFptc, string strDFfce, int iHFhgt,
            int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc, string strHFfce,
            int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc,
            string strLFfce, string strTCmnt)
    {
        return DoInsertPBCatTblTableData(strTname, strOwnr, GetObjectIdScript(strOwnr, strTname), iDFhgt, iDFwgy,
            strDFitl, strDFunl, iDFchr, iDFptc, strDFfce, iHFhgt,
            iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc, strHFfce,
            iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr, iLFptc,
            strLFfce, strTCmnt);
    }

    public string GetInsertPBCatTblTableDataScript(string strTname, string strOwnr, int iDFhgt, int iDFwgy,
            string strDFitl, string strDFunl, int iDFchr, int iDFptc, string strDFfce, int iHFhgt,
            int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc, string strHFfce,
            int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc,
            string strLFfce, string strTCmnt)
    {
        return DoGetInsertPBCatTblTableDataScript(strTname, strOwnr, GetObjectIdScript(strOwnr, strTname), iDFhgt, iDFwgy,
            strDFitl, strDFunl, iDFchr, iDFptc, strDFfce, iHFhgt,
            iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc, strHFfce,
            iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr, iLFptc,
            strLFfce, strTCmnt);
    }

    /// <summary>
    /// Here the object-id expression goes second, ahead of strOwnr, while the Col update puts it
    /// after the owner. Any change must keep this order matched to the base method's parameter
    /// list.
    /// </summary>
    public ISQLResult InsertPBCatColTableData(string strTname, string strOwnr, string strCnam,
            int iCid, string strLabl, int iLpos, string strHdr, int iHpos, int iJtfy, string strMask, int iCase,
            int iHght, int iWdth, string strPtm, string strBmap, string strInit, string strCmnt, string strEdit,
            string strTag)
    {
        return DoInsertPBCatColTableData(strTname, GetObjectIdScript(strOwnr, strTname), strOwnr, strCnam,
             iCid, strLabl, iLpos, strHdr, iHpos, iJtfy, strMask, iCase,
             iHght, iWdth, strPtm, strBmap, strInit, strCmnt, strEdit,
             strTag);
    }

    /// <summary>
    /// Script twin of the Col insert; it uses the same argument order, with the object id second
    /// and the owner third.
    /// </summary>
    public string GetInsertPBCatColTableDataScript(string strTname, string strOwnr, string strCnam,
            int iCid, string strLabl, int iLpos, string strHdr, int iHpos, int iJtfy, string strMask, int iCase,
            int iHght, int iWdth, string strPtm, string strBmap, string strInit, string strCmnt, string strEdit,
            string strTag)
    {
        return DoGetInsertPBCatColTableDataScript(strTname, GetObjectIdScript(strOwnr, strTname), strOwnr, strCnam,
            iCid, strLabl, iLpos, strHdr, iHpos, iJtfy, strMask, iCase,
            iHght, iWdth, strPtm, strBmap, strInit, strCmnt, strEdit,
            strTag);
    }

    #endregion

    #region ExistPBCatTableData methods

    /// <summary>
    /// The existence flag comes back through exist; the returned ISQLResult reports how the lookup
    /// itself went.
    /// </summary>
    public ISQLResult ExistPBCatTblTableData(string strOwnr, string strTnam, out bool exist)
    {
        return DoExistPBCatTblTableData(strOwnr, strTnam, out exist);
    }

    public ISQLResult ExistPBCatColTableData(string strOwnr, string strTnam, string strCnam, out bool exist)
    {
        return DoExistPBCatColTableData(strOwnr, strTnam, strCnam, out exist);
    }

    #endregion
    #region Internal methods
    /// <summary>
    /// PostgreSQL's name for its two-byte integer column type, returned to the base wherever it
    /// asks for that type name.
    /// </summary>
    protected override string GetSmallIntTypeName()
    {
        return "smallint";
    }

    /// <summary>
    /// Qualifies the table name before formatting. For example, index "ix1" on columns ["a","b"]
    /// gives "CREATE UNIQUE INDEX ix1 ON &lt;full name&gt; (a,b)", with no space after the comma;
    /// an empty column list yields "()".
    /// </summary>
    protected override string GetCreateIndexSql(string strTable, string indexName, IList<string> columns)
    {
        string tableFullName = GetTableFullName(strTable);
        return string.Format(_createIndexFmt, indexName, tableFullName, string.Join(',', columns));
    }

    /// <summary>
    /// Joins statements with ';' and adds no trailing separator. For example, ["A","B"] becomes
    /// "A;B", a single statement is returned as is, and an empty list gives an empty string.
    /// </summary>
    protected override string FormatInsertScript(IList<string> inserts)
    {
        return string.Join(';', inserts);
    }

    /// <summary>
    /// Builds a text literal holding owner.table, each part delimited by the SQL helper, then casts
    /// it through regclass and oid to int. For example, with quoting it yields
    /// '"public"."t1"'::regclass::oid::int, which makes PostgreSQL resolve the table's numeric id
    /// when the SQL runs.
    /// </summary>
    private string GetObjectIdScript(string strOwner, string strTable)
    {
        string fullName = $"{_sqlHelper.DelimitIdentifierAccordingDBParam(strOwner)}.{_sqlHelper.DelimitIdentifierAccordingDBParam(strTable)}";
        return $"'{fullName}'::regclass::oid::int";
    }
    #endregion
    #region Fields

    /// <summary>
    /// Owner handed to the base constructor; "public" is PostgreSQL's default schema.
    /// </summary>
    private static readonly string _defaultOwner = "public";

    /// <summary>
    /// Placeholder {0} is the index name, {1} the qualified table and {2} the comma-joined columns.
    /// </summary>
    private string _createIndexFmt = "CREATE UNIQUE INDEX {0} ON {1} ({2})";
    #endregion
}
