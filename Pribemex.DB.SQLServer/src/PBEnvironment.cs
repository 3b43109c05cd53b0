/*
 * Exposes the operations on the PBCat catalog tables by forwarding each call to the matching Do
 * method of PBEnvironmentBase, with "dbo" passed to the base as the default owner. These
 * operations cover initialising, reading, checking existence, inserting, updating and deleting.
 * Most operations come in pairs: one returns an ISQLResult from a Do method, and the other returns
 * a string from the matching DoGet...Script method, with the same arguments. The table (PBCatTbl)
 * and column (PBCatCol) insert and update paths add a SQL Server object_id(...) expression built
 * from owner and table name. The table id therefore travels as SQL text rather than as a number
 * fetched here. The three protected overrides give the base its SQL Server specifics: the smallint
 * type name, a unique nonclustered index statement, and ';' between insert statements.
 */
using Pribemex.DB.Base;
using System;
using System.Collections.Generic;

namespace Pribemex.DB.SQLServer
{
    class PBEnvironment : PBEnvironmentBase, IPBEnvironment
    {
        /// <summary>
        /// Owner handed to the base constructor; it is static because a constructor initializer can
        /// only reach static members.
        /// </summary>
        private static readonly string _defaultOwner = "dbo";
        /// <summary>
        /// Placeholders are {0} index name, {1} full table name as returned by GetTableFullName,
        /// {2} comma-joined column list; filled only by GetCreateIndexSql.
        /// </summary>
        private string _createIndexFmt = "CREATE UNIQUE NONCLUSTERED INDEX {0} ON {1} ({2})";

        /// <summary>
        /// The driver and the "dbo" owner both go to the base, which holds them; this class keeps
        /// no per-instance connection state of its own.
        /// </summary>
        public PBEnvironment(IDBDriver dBDriver) : base(dBDriver, _defaultOwner)
        {
        }

        /// <summary>
        /// Each Init method forwards straight to the base with no SQL Server specific arguments;
        /// only the overrides at the end of the class change the SQL the base produces.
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


        /// <summary>
        /// Parameterless readers hand back the reader produced by the base through the out
        /// argument; the ISQLResult is the only signal of success.
        /// </summary>
        public ISQLResult GetPBCatColTableData(out IDataReader dataReader)
        {
            return DoGetPBCatColData(out dataReader);
        }

        /// <summary>
        /// Overload that passes table name and owner to the base so the read can be narrowed to one
        /// table, unlike the parameterless form above.
        /// </summary>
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

        /// <summary>
        /// Same narrowing by table name and owner as the PBCatCol overload, applied to the table
        /// catalog.
        /// </summary>
        public ISQLResult GetPBCatTblTableData(string strTnam, string strOwnr, out IDataReader dataReader)
        {
            return DoGetPBCatTblData(strTnam, strOwnr, out dataReader);
        }


        public ISQLResult GetPBCatVldTableData(out IDataReader dataReader)
        {
            return DoGetPBCatVldData(out dataReader);
        }

        /// <summary>
        /// The edit, format and validation catalogs are deleted by name only; no owner or object id
        /// is involved for them.
        /// </summary>
        public ISQLResult DeletePBCatEdtTableDataByName(string strName)
        {
            return DoDeletePBCatEdtTableDataByName(strName);
        }

        public string GetDeletePBCatEdtTableDataByNameScript(string strName)
        {
            return DoGetDeletePBCatEdtTableDataByNameScript(strName);
        }

        public bool IsPbSystemTable(string strOwner, string strTable)
        {
            return DoIsPbSystemTable(strOwner, strTable);
        }

        /// <summary>
        /// Unlike the edit, format and validation scripts, the table and column insert scripts also
        /// receive an object_id(...) expression built from the same owner and table name. For
        /// example, owner "dbo" and table "Orders" give object_id('dbo.Orders').
        /// </summary>
        public string GetPBCatTblInsertScript(string strPbtOwnr, string strPbtTnam)
        {
            return DoGetPBCatTblInsertScript(strPbtOwnr, strPbtTnam, GetObjectIdExpression(strPbtOwnr, strPbtTnam));
        }

        public string GetPBCatColInsertScript(string strPbtOwnr, string strPbtTnam)
        {
            return DoGetPBCatColInsertScript(strPbtOwnr, strPbtTnam, GetObjectIdExpression(strPbtOwnr, strPbtTnam));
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
        /// Table-level delete forwards owner first, then table name, in the same order it receives
        /// them.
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
        /// Three-argument overload narrows the column delete to a single column name; the
        /// two-argument form above passes only owner and table.
        /// </summary>
        public ISQLResult DeletePBCatColTableData(string strOwnr, string strTnam, string strCnam)
        {
            return DoDeletePBCatColData(strOwnr, strTnam, strCnam);
        }

        public string GetDeletePBCatColTableDataScript(string strOwnr, string strTnam, string strCnam)
        {
            return DoGetDeletePBCatColDataScript(strOwnr, strTnam, strCnam);
        }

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

        public ISQLResult UpdatePBCatColTableData(string strTname, string strOwnr, string strCnam, int iCid, string strLabl, int iLpos, string strHdr, int iHpos, int iJtfy, string strMask, int iCase, int iHght, int iWdth, string strPtm, string strBmap, string strInit, string strCmnt, string strEdit, string strTag)
        {
            // The object id expression is inserted third, after table name and owner, and built
            // from those two values. Escaping of quotes happens inside GetObjectIdExpression.
            return DoUpdatePBCatColTableData(strTname, strOwnr, GetObjectIdExpression(strOwnr, strTname), strCnam, iCid, strLabl, iLpos, strHdr, iHpos, iJtfy,
              strMask, iCase, iHght, iWdth, strPtm, strBmap, strInit, strCmnt, strEdit, strTag);
        }

        public string GetUpdatePBCatColTableDataScript(string strTname, string strOwnr, string strCnam, int iCid, string strLabl, int iLpos, string strHdr, int iHpos, int iJtfy, string strMask, int iCase, int iHght, int iWdth, string strPtm, string strBmap, string strInit, string strCmnt, string strEdit, string strTag)
        {
            return DoGetUpdatePBCatColTableDataScript(strTname, strOwnr, GetObjectIdExpression(strOwnr, strTname), strCnam, iCid, strLabl, iLpos, strHdr, iHpos, iJtfy,
              strMask, iCase, iHght, iWdth, strPtm, strBmap, strInit, strCmnt, strEdit, strTag);
        }

        public ISQLResult UpdatePBCatTblTableData(string strTname, string strOwnr, int iDFhgt, int iDFwgy, string strDFitl, string strDFunl, int iDFchr, int iDFptc, string strDFfce, int iHFhgt, int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc, string strHFfce, int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc, string strLFfce, string strTCmnt)
        {
            // Same pattern as the column update: table name, owner, then the object id expression,
            // followed by the font and comment values unchanged.
            return DoUpdatePBCatTblTableData(strTname, strOwnr, GetObjectIdExpression(strOwnr, strTname), iDFhgt, iDFwgy, strDFitl, strDFunl, iDFchr, iDFptc, strDFfce, iHFhgt, iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc, strHFfce, iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr, iLFptc, strLFfce, strTCmnt);
        }

        public string GetUpdatePBCatTblTableDataScript(string strTname, string strOwnr, int iDFhgt, int iDFwgy, string strDFitl, string strDFunl, int iDFchr, int iDFptc, string strDFfce, int iHFhgt, int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc, string strHFfce, int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc, string strLFfce, string strTCmnt)
        {
            return DoGetUpdatePBCatTblTableDataScript(strTname, strOwnr, GetObjectIdExpression(strOwnr, strTname), iDFhgt, iDFwgy, strDFitl, strDFunl, iDFchr, iDFptc, strDFfce, iHFhgt, iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc, strHFfce, iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr, iLFptc, strLFfce, strTCmnt);
        }

        public ISQLResult InsertPBCatEdtTableData(string strName, string strEdt, int iType, int iCntr, int iSeqn, int iFlag, string strWork)
        {
            return DoInsertPBCatEdtTableData(strName, strEdt, iType, iCntr, iSeqn, iFlag, strWork);
        }

        public string GetInsertPBCatEdtTableDataScript(string strName, string strEdt, int iType, int iCntr, int iSeqn, int iFlag, string strWork)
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

        public ISQLResult InsertPBCatTblTableData(string strTname, string strOwnr, int iDFhgt, int iDFwgy, string strDFitl, string strDFunl, int iDFchr, int iDFptc, string strDFfce, int iHFhgt, int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc, string strHFfce, int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc, string strLFfce, string strTCmnt)
        {
            return DoInsertPBCatTblTableData(strTname, strOwnr, GetObjectIdExpression(strOwnr, strTname), iDFhgt, iDFwgy, strDFitl, strDFunl, iDFchr, iDFptc, strDFfce, iHFhgt, iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc, strHFfce, iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr, iLFptc, strLFfce, strTCmnt);
        }

        public string GetInsertPBCatTblTableDataScript(string strTname, string strOwnr, int iDFhgt, int iDFwgy, string strDFitl, string strDFunl, int iDFchr, int iDFptc, string strDFfce, int iHFhgt, int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc, string strHFfce, int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc, string strLFfce, string strTCmnt)
        {
            return DoGetInsertPBCatTblTableDataScript(strTname, strOwnr, GetObjectIdExpression(strOwnr, strTname), iDFhgt, iDFwgy, strDFitl, strDFunl, iDFchr, iDFptc, strDFfce, iHFhgt, iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc, strHFfce, iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr, iLFptc, strLFfce, strTCmnt);
        }

        public ISQLResult InsertPBCatColTableData(string strTname, string strOwnr, string strCnam, int iCid, string strLabl, int iLpos, string strHdr, int iHpos, int iJtfy, string strMask, int iCase, int iHght, int iWdth, string strPtm, string strBmap, string strInit, string strCmnt, string strEdit, string strTag)
        {
            // Here the object id expression is passed second, before the owner, in the order the
            // base insert method is called with.
            return DoInsertPBCatColTableData(strTname, GetObjectIdExpression(strOwnr, strTname), strOwnr, strCnam, iCid, strLabl, iLpos, strHdr, iHpos, iJtfy,
              strMask, iCase, iHght, iWdth, strPtm, strBmap, strInit, strCmnt, strEdit, strTag);
        }

        public string GetInsertPBCatColTableDataScript(string strTname, string strOwnr, string strCnam, int iCid, string strLabl, int iLpos, string strHdr, int iHpos, int iJtfy, string strMask, int iCase, int iHght, int iWdth, string strPtm, string strBmap, string strInit, string strCmnt, string strEdit, string strTag)
        {
            return DoGetInsertPBCatColTableDataScript(strTname, GetObjectIdExpression(strOwnr, strTname), strOwnr, strCnam, iCid, strLabl, iLpos, strHdr, iHpos, iJtfy,
               strMask, iCase, iHght, iWdth, strPtm, strBmap, strInit, strCmnt, strEdit, strTag);
        }

        /// <summary>
        /// The existence result arrives through the out flag; the ISQLResult reports whether the
        /// lookup itself succeeded.
        /// </summary>
        public ISQLResult ExistPBCatTblTableData(string strOwnr, string strTnam, out bool exist)
        {
            return DoExistPBCatTblTableData(strOwnr, strTnam, out exist);
        }

        public ISQLResult ExistPBCatColTableData(string strOwnr, string strTnam, string strCnam, out bool exist)
        {
            return DoExistPBCatColTableData(strOwnr, strTnam, strCnam, out exist);
        }

        /// <summary>
        /// Type name the base uses wherever it needs a small integer column.
        /// </summary>
        protected override string GetSmallIntTypeName()
        {
            return "smallint";
        }

        /// <summary>
        /// For index "ix1", table "pbcattbl" and columns ["pbt_tnam", "pbt_ownr"], the statement is
        /// CREATE UNIQUE NONCLUSTERED INDEX ix1 ON &lt;full name&gt; (pbt_tnam,pbt_ownr). The
        /// columns are joined with no spaces, and an empty list gives "()".
        /// </summary>
        protected override string GetCreateIndexSql(string strTable, string indexName, IList<string> columns)
        {
            var strFullTableName = GetTableFullName(strTable);
            return string.Format(_createIndexFmt, indexName, strFullTableName, string.Join(',', columns));
        }

        protected override string FormatInsertScript(IList<string> inserts)
        {
            // The statements are joined with ';' and no trailing separator. One insert comes back
            // unchanged, and an empty list gives an empty string.
            return string.Join(';', inserts);
        }

        private static string GetObjectIdExpression(string strOwnr, string strTnam)
        {
            // Single quotes are doubled so names stay inside the SQL literal: owner "dbo" and
            // table "O'Hara" give object_id('dbo.O''Hara'). A null part becomes empty text, so a
            // null owner gives object_id('.O''Hara').
            return $"object_id('{strOwnr?.Replace("'", "''")}.{strTnam?.Replace("'", "''")}')";
        }
    }
}
