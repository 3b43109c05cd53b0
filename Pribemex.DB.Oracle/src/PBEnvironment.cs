/*
 * Reads and writes the PowerBuilder catalog tables (PBCatCol, PBCatEdt, PBCatFmt, PBCatTbl,
 * PBCatVld) on Oracle on top of a shared base environment. Most public members forward unchanged
 * to the base class's Do* methods. Each operation comes in two forms: one that runs it and returns
 * an ISQLResult, and one that returns the SQL text. The Col and Tbl insert and update methods
 * first resolve the table's object id from upper-cased owner and table names. The overrides at the
 * end supply the Oracle-specific pieces: the small-integer type name, the unique-index statement,
 * the begin/end wrapping of insert scripts and upper-cased table-existence checks.
 */
using System.Collections.Generic;
using System.Text;
using Pribemex.DB.Base;
using static Pribemex.DB.Base.DBDriverConstants;

namespace Pribemex.DB.Oracle
{
    internal class PBEnvironment : PBEnvironmentBase, IPBEnvironment
    {
        /// <summary>
        /// Static because it is read in the base constructor call of the initializer below, where
        /// instance fields cannot yet be used; it is passed there as the owner argument.
        /// </summary>
        private static readonly string _defaultOwner = "SYSTEM";
        /// <summary>
        /// Placeholders are {0} for the index name, {1} for the table name and {2} for the
        /// comma-joined column list; only GetCreateIndexSql fills it, and every index built from it
        /// is UNIQUE.
        /// </summary>
        private string _createIndexFmt = "CREATE UNIQUE INDEX {0} ON {1} ({2})";

        /// <summary>
        /// The driver and owner go straight to the base class, which holds the state used below,
        /// such as _sqlHelper and _tableSchema.
        /// </summary>
        public PBEnvironment(IDBDriver dBDriver) : base(dBDriver, _defaultOwner) { }

        #region 	Create PowerBuilder system tables

        public ISQLResult InitPBCatColTable()
        {
            // Each Init method forwards to the base implementation, which can call back into the
            // overrides at the end of this class, such as GetSmallIntTypeName and
            // GetCreateIndexSql.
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

        #endregion 	Create PowerBuilder system tables

        #region 	Get PowerBuilder system table data

        //PBCatCol
        public ISQLResult GetPBCatColTableData(out IDataReader dataReader)
        {
            // The reader comes back through the out parameter; check the returned ISQLResult
            // before using it, then read until Read reports no more rows and close it, as
            // ProcedureSchema.GetProcedureDefinition does.
            return DoGetPBCatColData(out dataReader);
        }

        public ISQLResult GetPBCatColTableData(string strTnam, string strOwnr, out IDataReader dataReader)
        {
            // Narrows the read to one table; owner and table are passed through as given, with no
            // case conversion in this class.
            return DoGetPBCatColData(strTnam, strOwnr, out dataReader);
        }

        //PBCatEdt
        public ISQLResult GetPBCatEdtTableData(out IDataReader dataReader)
        {
            return DoGetPBCatEdtData(out dataReader);
        }

        //PBCatFmt
        public ISQLResult GetPBCatFmtTableData(out IDataReader dataReader)
        {
            return DoGetPBCatFmtData(out dataReader);
        }

        //PBCatTbl
        public ISQLResult GetPBCatTblTableData(out IDataReader dataReader)
        {
            return DoGetPBCatTblData(out dataReader);
        }

        public ISQLResult GetPBCatTblTableData(string strTnam, string strOwnr, out IDataReader dataReader)
        {
            return DoGetPBCatTblData(strTnam, strOwnr, out dataReader);
        }

        //PBCatVld
        public ISQLResult GetPBCatVldTableData(out IDataReader dataReader)
        {
            return DoGetPBCatVldData(out dataReader);
        }

        #endregion 	Get PowerBuilder system table data

        #region 	Delete PowerBuilder system table data

        public ISQLResult DeletePBCatEdtTableDataByName(string strName)
        {
            // The execute form and the matching Get...Script form take the same arguments; the
            // script form hands back text instead of running it.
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

        public string GetPBCatTblInsertScript(string strPbtOwnr, string strPbtTnam)
        {
            // Owner and table are upper-cased and placed inside the quotes without escaping.
            // Example: owner "HR", table "EMP" gives a dictionary lookup of owner 'HR', name 'EMP'.
            string strPbtTid = $"(select object_id from all_objects where owner = '{strPbtOwnr.ToUpper()}' and object_name = '{strPbtTnam.ToUpper()}' and object_type in ('TABLE', 'VIEW'))";
            // The id stays a subquery inside the script, so the server resolves it when the script
            // runs. The Insert and Update methods below instead look the id up at call time
            // through GetObjectId.
            return DoGetPBCatTblInsertScript(strPbtOwnr, strPbtTnam, strPbtTid);
        }

        public string GetPBCatColInsertScript(string strPbtOwnr, string strPbtTnam)
        {
            // This is the same subquery as in GetPBCatTblInsertScript, so column rows and the
            // table row get the same id when both scripts run against the same dictionary.
            string strPbtTid = $"(select object_id from all_objects where owner = '{strPbtOwnr.ToUpper()}' and object_name = '{strPbtTnam.ToUpper()}' and object_type in ('TABLE', 'VIEW'))";
            return DoGetPBCatColInsertScript(strPbtOwnr, strPbtTnam, strPbtTid);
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

        //Tbl
        public ISQLResult DeletePBCatTblTableData(string strOwnr, string strTnam)
        {
            // Table-level delete and script methods take owner first and then table, the reverse
            // of the Insert and Update methods, which take table first and then owner.
            return DoDeletePBCatTblData(strOwnr, strTnam);
        }

        public string GetDeletePBCatTblTableDataScript(string strOwnr, string strTnam)
        {
            return DoGetDeletePBCatTblDataScript(strOwnr, strTnam);
        }

        //Col
        public ISQLResult DeletePBCatColTableData(string strOwnr, string strTnam)
        {
            // Without a column name the call is keyed by owner and table only; the three-argument
            // overload below adds the column name.
            return DoDeletePBCatColData(strOwnr, strTnam);
        }

        public string GetDeletePBCatColTableDataScript(string strOwnr, string strTnam)
        {
            return DoGetDeletePBCatColDataScript(strOwnr, strTnam);
        }

        public ISQLResult DeletePBCatColTableData(string strOwnr, string strTnam, string strCnam)
        {
            return DoDeletePBCatColData(strOwnr, strTnam, strCnam);
        }

        public string GetDeletePBCatColTableDataScript(string strOwnr, string strTnam, string strCnam)
        {
            return DoGetDeletePBCatColDataScript(strOwnr, strTnam, strCnam);
        }

        #endregion 	Delete PowerBuilder system table data

        #region Update PowerBuilder system table data

        // Edt
        public ISQLResult UpdatePBCatEdtTableData(string strName, string strEdt, int iType, int iCntr, int iSeqn, int iFlag, string strWork)
        {
            // Edt, Fmt and Vld rows are keyed by name, and their values pass through untouched;
            // only the Col and Tbl methods add a resolved object id.
            return DoUpdatePBCatEdtTableData(strName, strEdt, iType, iCntr, iSeqn, iFlag, strWork);
        }

        public string GetUpdatePBCatEdtTableDataScript(string strName, string strEdt, int iType, int iCntr, int iSeqn, int iFlag, string strWork)
        {
            return DoGetUpdatePBCatEdtTableDataScript(strName, strEdt, iType, iCntr, iSeqn, iFlag, strWork);
        }

        // Fmt
        public ISQLResult UpdatePBCatFmtTableData(string strName, string strFrmt, int iType, int iCntr)
        {
            return DoUpdatePBCatFmtTableData(strName, strFrmt, iType, iCntr);
        }

        public string GetUpdatePBCatFmtTableDataScript(string strName, string strFrmt, int iType, int iCntr)
        {
            return DoGetUpdatePBCatFmtTableDataScript(strName, strFrmt, iType, iCntr);
        }

        // Vld
        public ISQLResult UpdatePBCatVldTableData(string strName, string strVald, int iType, int iCntr, string strMsg)
        {
            return DoUpdatePBCatVldTableData(strName, strVald, iType, iCntr, strMsg);
        }

        public string GetUpdatePBCatVldTableDataScript(string strName, string strVald, int iType, int iCntr, string strMsg)
        {
            return DoGetUpdatePBCatVldTableDataScript(strName, strVald, iType, iCntr, strMsg);
        }

        // Col
        public ISQLResult UpdatePBCatColTableData(string strTname, string strOwnr, string strCnam, int iCid, string strLabl, int iLpos,
                                                    string strHdr, int iHpos, int iJtfy, string strMask, int iCase, int iHght, int iWdth,
                                                    string strPtm, string strBmap, string strInit, string strCmnt, string strEdit, string strTag)
        {
            // GetObjectId runs before the delegate call and queries through _tableSchema, so even
            // the script form below touches the database. The id is placed right after the owner
            // in the argument list.
            return DoUpdatePBCatColTableData(strTname, strOwnr, GetObjectId(strOwnr, strTname), strCnam, iCid, strLabl, iLpos,
                strHdr, iHpos, iJtfy, strMask, iCase, iHght, iWdth, strPtm, strBmap, strInit, strCmnt, strEdit, strTag);
        }

        public string GetUpdatePBCatColTableDataScript(string strTname, string strOwnr, string strCnam, int iCid, string strLabl, int iLpos,
                                                        string strHdr, int iHpos, int iJtfy, string strMask, int iCase, int iHght, int iWdth,
                                                        string strPtm, string strBmap, string strInit, string strCmnt, string strEdit, string strTag)
        {
            return DoGetUpdatePBCatColTableDataScript(strTname, strOwnr, GetObjectId(strOwnr, strTname), strCnam, iCid, strLabl, iLpos, 
                strHdr, iHpos, iJtfy, strMask, iCase, iHght, iWdth, strPtm, strBmap, strInit, strCmnt, strEdit, strTag);
        }

        // Tbl
        public ISQLResult UpdatePBCatTblTableData(string strTname, string strOwnr, int iDFhgt, int iDFwgy, string strDFitl, string strDFunl, int iDFchr, int iDFptc, string strDFfce, int iHFhgt, int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc, string strHFfce, int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc, string strLFfce, string strTCmnt)
        {
            // Only the object id is added here; the other values pass through in their declared
            // order, so any change to the parameter order must be mirrored in the base call.
            return DoUpdatePBCatTblTableData(strTname, strOwnr, GetObjectId(strOwnr, strTname), iDFhgt, iDFwgy, strDFitl, strDFunl, iDFchr, iDFptc, strDFfce, iHFhgt, iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc, strHFfce, iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr, iLFptc, strLFfce, strTCmnt);
        }

        public string GetUpdatePBCatTblTableDataScript(string strTname, string strOwnr, int iDFhgt, int iDFwgy, string strDFitl, string strDFunl, int iDFchr, int iDFptc, string strDFfce, int iHFhgt, int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc, string strHFfce, int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc, string strLFfce, string strTCmnt)
        {
            return DoGetUpdatePBCatTblTableDataScript(strTname, strOwnr, GetObjectId(strOwnr, strTname), iDFhgt, iDFwgy, strDFitl, strDFunl, iDFchr, iDFptc, strDFfce, iHFhgt, iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc, strHFfce, iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr, iLFptc, strLFfce, strTCmnt);
        }

        #endregion Update PowerBuilder system table data

        #region 	Insert PowerBuilder system table data

        // Edt
        public ISQLResult InsertPBCatEdtTableData(string strName, string strEdt, int iType, int iCntr, int iSeqn, int iFlag, string strWork)
        {
            return DoInsertPBCatEdtTableData(strName, strEdt, iType, iCntr, iSeqn, iFlag, strWork);
        }

        public string GetInsertPBCatEdtTableDataScript(string strName, string strEdt, int iType, int iCntr, int iSeqn, int iFlag, string strWork)
        {
            return DoGetInsertPBCatEdtTableDataScript(strName, strEdt, iType, iCntr, iSeqn, iFlag, strWork);
        }

        // Fmt
        public ISQLResult InsertPBCatFmtTableData(string strName, string strFrmt, int iType, int iCntr)
        {
            return DoInsertPBCatFmtTableData(strName, strFrmt, iType, iCntr);
        }

        public string GetInsertPBCatFmtTableDataScript(string strName, string strFrmt, int iType, int iCntr)
        {
            return DoGetInsertPBCatFmtTableDataScript(strName, strFrmt, iType, iCntr);
        }

        // Vld
        public ISQLResult InsertPBCatVldTableData(string strName, string strVald, int iType, int iCntr, string strMsg)
        {
            return DoInsertPBCatVldTableData(strName, strVald, iType, iCntr, strMsg);
        }

        public string GetInsertPBCatVldTableDataScript(string strName, string strVald, int iType, int iCntr, string strMsg)
        {
            return DoGetInsertPBCatVldTableDataScript(strName, strVald, iType, iCntr, strMsg);
        }

        // Tbl
        public ISQLResult InsertPBCatTblTableData(string strTname, string strOwnr, int iDFhgt, int iDFwgy, string strDFitl, string strDFunl, int iDFchr, int iDFptc, string strDFfce, int iHFhgt, int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc, string strHFfce, int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc, string strLFfce, string strTCmnt)
        {
            // The id comes from the dictionary entry for the upper-cased owner and table at the
            // moment of the call, not when the resulting statement runs.
            return DoInsertPBCatTblTableData(strTname, strOwnr, GetObjectId(strOwnr, strTname), iDFhgt, iDFwgy, strDFitl, strDFunl, iDFchr, iDFptc, strDFfce, iHFhgt, iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc, strHFfce, iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr, iLFptc, strLFfce, strTCmnt);
        }

        public string GetInsertPBCatTblTableDataScript(string strTname, string strOwnr, int iDFhgt, int iDFwgy, string strDFitl, string strDFunl, int iDFchr, int iDFptc, string strDFfce, int iHFhgt, int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc, string strHFfce, int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc, string strLFfce, string strTCmnt)
        {
            return DoGetInsertPBCatTblTableDataScript(strTname, strOwnr, GetObjectId(strOwnr, strTname), iDFhgt, iDFwgy, strDFitl, strDFunl, iDFchr, iDFptc, strDFfce, iHFhgt, iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc, strHFfce, iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr, iLFptc, strLFfce, strTCmnt);
        }

        // Col
        public ISQLResult InsertPBCatColTableData(string strTname, string strOwnr, string strCnam, int iCid, string strLabl, int iLpos,
                                                    string strHdr, int iHpos, int iJtfy, string strMask, int iCase, int iHght, int iWdth,
                                                    string strPtm, string strBmap, string strInit, string strCmnt, string strEdit, string strTag)
        {
            return DoInsertPBCatColTableData(strTname, GetObjectId(strOwnr, strTname), strOwnr, strCnam, iCid, strLabl, iLpos,
                strHdr, iHpos, iJtfy, strMask, iCase, iHght, iWdth, strPtm, strBmap, strInit, strCmnt, strEdit, strTag);
        }

        public string GetInsertPBCatColTableDataScript(string strTname, string strOwnr, string strCnam, int iCid, string strLabl, int iLpos,
                                                        string strHdr, int iHpos, int iJtfy, string strMask, int iCase, int iHght, int iWdth,
                                                        string strPtm, string strBmap, string strInit, string strCmnt, string strEdit, string strTag)
        {
            return DoGetInsertPBCatColTableDataScript(strTname, GetObjectId(strOwnr, strTname), strOwnr, strCnam, iCid, strLabl, iLpos,
                strHdr, iHpos, iJtfy, strMask, iCase, iHght, iWdth, strPtm, strBmap, strInit, strCmnt, strEdit, strTag);
        }

        #endregion 	Insert PowerBuilder system table data

        #region 	Exist PowerBuilder system table data

        public ISQLResult ExistPBCatTblTableData(string strOwnr, string strTnam, out bool exist)
        {
            // The answer comes back through the out parameter; read it only after checking the
            // returned ISQLResult.
            return DoExistPBCatTblTableData(strOwnr, strTnam, out exist);
        }

        public ISQLResult ExistPBCatColTableData(string strOwnr, string strTnam, string strCnam, out bool exist)
        {
            return DoExistPBCatColTableData(strOwnr, strTnam, strCnam, out exist);
        }

        #endregion 	Exist PowerBuilder system table data

        protected override string GetSmallIntTypeName()
        {
            // Oracle accepts SMALLINT as an ANSI type name and stores it as a NUMBER column.
            return "smallint";
        }

        protected override string GetCreateIndexSql(string strTable, string indexName, IList<string> columns)
        {
            // Both names go through GetTableFullName, so the index name is qualified the same way
            // as its table.
            string tbl = GetTableFullName(strTable);
            string index = GetTableFullName(indexName);
            // The columns are joined with a bare comma, so ["A","B"] becomes (A,B) after the ON
            // clause.
            return string.Format(_createIndexFmt, index, tbl, string.Join(',', columns));
        }

        protected override string FormatInsertScript(IList<string> inserts)
        {
            StringBuilder sql = new StringBuilder();
            // The inserts are wrapped in a begin ... end block so the whole list goes to the
            // server as one script.
            sql.AppendLine("begin");
            foreach (var item in inserts)
            {
                // Every statement gets the helper's terminator. With ';', inserts I1 and I2 give
                // the lines begin, I1;, I2; and end;, and an empty list gives only begin and end.
                sql.AppendLine($"{item}{_sqlHelper.GetStatementTerminator()}");
            }
            sql.AppendLine($"end{_sqlHelper.GetStatementTerminator()}");
            return sql.ToString();
        }

        protected override ISQLResult CheckTableExist(string strTableName, out bool tableExist)
        {
            // The name is upper-cased because unquoted Oracle identifiers are stored in upper case
            // in the dictionary; a null name passes through as null because of the ?. operator.
            return base.CheckTableExist(strTableName?.ToUpper(), out tableExist);
        }

        private string GetObjectId(string strOwner, string strTable)
        {
            // Owner and table are upper-cased for the lookup, and a null argument throws
            // NullReferenceException at ToUpper. The id from _tableSchema is turned into text with
            // ToString.
            return this._tableSchema.GetObjectId(strOwner.ToUpper(), strTable.ToUpper()).ToString();
        }
    }

}
