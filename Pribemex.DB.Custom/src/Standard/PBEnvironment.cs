using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Pribemex.DB.Base;
using IDataReader = Pribemex.DB.Base.IDataReader;

namespace Pribemex.DB.Custom.Standard
{
    /// <summary>
    /// Standard Implementation, used to manipulate the PowerBuilder System Tables Script.
    /// </summary>
    internal class PBEnvironment : PBEnvironmentBase, IPBEnvironment
    {
        /// <summary>
        /// The provider connection kept here is used only by CheckTableExist, for schema queries.
        /// </summary>
        private readonly DbConnection _dbConnection = null;

        public PBEnvironment(IDbConnection dbConnection, IDBDriver dBDriver)
            : base(dBDriver, string.Empty)
        {
            // A direct cast, so the connection must derive from DbConnection; any other
            // IDbConnection throws InvalidCastException here.
            _dbConnection = (DbConnection)dbConnection;
        }

        /// <summary>
        /// Placeholders: {0} is the index name, {1} the full table name, {2} the comma-joined
        /// column list.
        /// </summary>
        private string _createIndexFmt = "CREATE UNIQUE INDEX {0} ON {1} ({2})";

        #region methods that will be invoked by target driver

        /// <summary>
        /// Creates the pb_cat_col table.
        /// </summary>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult InitPBCatColTable()
        {
            // The Init methods create the named catalog table through the base class and report
            // the outcome in the returned ISQLResult.
            return DoInitPBCatColTable();
        }

        /// <summary>
        /// Creates the pb_cat_edt table.
        /// </summary>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult InitPBCatEdtTable()
        {
            return DoInitPBCatEdtTable();
        }

        /// <summary>
        /// Creates the pb_cat_fmt table.
        /// </summary>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult InitPBCatFmtTable()
        {
            return DoInitPBCatFmtTable();
        }

        /// <summary>
        /// Creates the pb_cat_tbl table.
        /// </summary>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult InitPBCatTblTable()
        {
            return DoInitPBCatTblTable();
        }

        /// <summary>
        /// Creates the pb_cat_vld table.
        /// </summary>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult InitPBCatVldTable()
        {
            return DoInitPBCatVldTable();
        }

        /// <summary>
        /// Gets the pb catalog column meta data.
        /// </summary>
        /// <param name="dataReader">An IDataReader object contains the column meta data in pb_cat_col table.</param>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult GetPBCatColTableData(out IDataReader dataReader)
        {
            // The unfiltered overload reads every row of pb_cat_col; the overload below narrows
            // the rows to one table and owner.
            return DoGetPBCatColData(out dataReader);
        }

        /// <summary>
        /// Rows of pb_cat_col for the given table name and owner.
        /// </summary>
        public ISQLResult GetPBCatColTableData(string strTnam, string strOwnr, out IDataReader dataReader)
        {
            return DoGetPBCatColData(strTnam, strOwnr, out dataReader);
        }

        /// <summary>
        /// Gets the pb catalog edit style meta data.
        /// </summary>
        /// <param name="dataReader">An IDataReader object contains the edit style meta data in pb_cat_edt table.</param>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult GetPBCatEdtTableData(out IDataReader dataReader)
        {
            return DoGetPBCatEdtData(out dataReader);
        }

        /// <summary>
        /// Gets the pb catalog format meta data.
        /// </summary>
        /// <param name="dataReader">An IDataReader object contains the format meta data in pb_cat_fmt table.</param>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult GetPBCatFmtTableData(out IDataReader dataReader)
        {
            return DoGetPBCatFmtData(out dataReader);
        }

        /// <summary>
        /// Gets the pb catalog table meta data.
        /// </summary>
        /// <param name="dataReader">An IDataReader object contains the table meta data in pb_cat_tbl table.</param>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult GetPBCatTblTableData(out IDataReader dataReader)
        {
            return DoGetPBCatTblData(out dataReader);
        }

        /// <summary>
        /// Rows of pb_cat_tbl for the given table name and owner.
        /// </summary>
        public ISQLResult GetPBCatTblTableData(string strTnam, string strOwnr, out IDataReader dataReader)
        {
            return DoGetPBCatTblData(strTnam, strOwnr, out dataReader);
        }

        /// <summary>
        /// Gets the pb catalog validation rule meta data.
        /// </summary>
        /// <param name="dataReader">An IDataReader object contains the edit style meta data in pb_cat_edt table.</param>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult GetPBCatVldTableData(out IDataReader dataReader)
        {
            return DoGetPBCatVldData(out dataReader);
        }

        /// <summary>
        /// Delete data from pb_cat_edt table according to name.
        /// </summary>
        /// <param name="strName">The name of the meta data.</param>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult DeletePBCatEdtTableDataByName(string strName)
        {
            // Each Delete method runs the statement; its Get...Script twin returns the same
            // statement as text without running it.
            return DoDeletePBCatEdtTableDataByName(strName);
        }

        /// <summary>
        /// Get delete statement for delete specified meta data in pb_cat_edt.
        /// </summary>
        /// <param name="strName">The name of the meta data.</param>
        /// <returns>An script that can be used for delete specified meta data in pb_cat_edt.</returns>
        public string GetDeletePBCatEdtTableDataByNameScript(string strName)
        {
            return DoGetDeletePBCatEdtTableDataByNameScript(strName);
        }

        /// <summary>
        /// Asks the base class whether the owner and table name identify one of the catalog tables.
        /// </summary>
        public bool IsPbSystemTable(string strOwner, string strTable)
        {
            return DoIsPbSystemTable(strOwner, strTable);
        }

        /// <summary>
        /// Delete data from pb_cat_fmt table according to name.
        /// </summary>
        /// <param name="strName">The name of the meta data.</param>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult DeletePBCatFmtTableDataByName(string strName)
        {
            return DoDeletePBCatFmtTableDataByName(strName);
        }

        /// <summary>
        /// Get delete statement for delete specified meta data in pb_cat_fmt.
        /// </summary>
        /// <param name="strName">The name of the meta data.</param>
        /// <returns>An script that can be used for delete specified meta data in pb_cat_fmt.</returns>
        public string GetDeletePBCatFmtTableDataByNameScript(string strName)
        {
            return DoGetDeletePBCatFmtTableDataByNameScript(strName);
        }

        /// <summary>
        /// Delete pb_cat_vld data by name.
        /// </summary>
        /// <param name="strName"></param>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult DeletePBCatVldTableDataByName(string strName)
        {
            return DoDeletePBCatVldTableDataByName(strName);
        }

        /// <summary>
        /// Get the script to delete pb_cat_vld data by name.
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public string GetDeletePBCatVldTableDataByNameScript(string strName)
        {
            return DoGetDeletePBCatVldTableDataByNameScript(strName);
        }

        /// <summary>
        /// Delete data from pb_cat_tbl table according to owner and table name.
        /// </summary>
        /// <param name="strOwnr">The owner of the table.</param>
        /// <param name="strTnam">The name of the meta data.</param>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult DeletePBCatTblTableData(string strOwnr, string strTnam)
        {
            // Note the argument order: owner first, then table name. The Exist methods use the
            // same order; the Get...TableData overloads take the table name first.
            return DoDeletePBCatTblData(strOwnr, strTnam);
        }

        /// <summary>
        /// Get delete statement for delete meta data by owner and table name from pb_cat_tbl table.
        /// </summary>
        /// <param name="strOwnr">The owner of the table.</param>
        /// <param name="strTnam">The name of the meta data.</param>
        /// <returns>An script that can be used for delete specified meta data by owner and table name from pb_cat_tbl table.</returns>
        public string GetDeletePBCatTblTableDataScript(string strOwnr, string strTnam)
        {
            return DoGetDeletePBCatTblDataScript(strOwnr, strTnam);
        }


        /// <summary>
        /// Delete data from pb_cat_col table according to owner and table name.
        /// </summary>
        /// <param name="strOwnr">The owner of the table.</param>
        /// <param name="strTnam">The name of the meta data.</param>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult DeletePBCatColTableData(string strOwnr, string strTnam)
        {
            return DoDeletePBCatColData(strOwnr, strTnam);
        }

        /// <summary>
        /// Get delete statement for delete meta data by owner and table name from pb_cat_col table.
        /// </summary>
        /// <param name="strOwnr">The owner of the table.</param>
        /// <param name="strTnam">The name of the meta data.</param>
        /// <returns>An script that can be used for delete specified meta data by owner and table name from pb_cat_col table.</returns>
        public string GetDeletePBCatColTableDataScript(string strOwnr, string strTnam)
        {
            return DoGetDeletePBCatColDataScript(strOwnr, strTnam);
        }

        /// <summary>
        /// Delete data from pb_cat_col table according to owner, table name and column name.
        /// </summary>
        /// <param name="strOwnr">The owner of the table.</param>
        /// <param name="strTnam">The name of the meta data.</param>
        /// <param name="strCnam">The column name.</param>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult DeletePBCatColTableData(string strOwnr, string strTnam, string strCnam)
        {
            return DoDeletePBCatColData(strOwnr, strTnam, strCnam);
        }

        /// <summary>
        /// Get delete statement for delete meta data by owner, table name and column name from pb_cat_col table.
        /// </summary>
        /// <param name="strOwnr">The owner of the table.</param>
        /// <param name="strTnam">The name of the meta data.</param>
        /// <param name="strCnam">The column name.</param>
        /// <returns>An script that can be used for delete specified meta data by owner, table name and column name from pb_cat_col table.</returns>
        public string GetDeletePBCatColTableDataScript(string strOwnr, string strTnam, string strCnam)
        {
            return DoGetDeletePBCatColDataScript(strOwnr, strTnam, strCnam);
        }


        /// <summary>
        /// Update specified meta data in pb_cat_edt
        /// </summary>
        /// <param name="strName">The name of the editstyle or user define edit style.</param>
        /// <param name="strEdt">Obsoleted parameter.</param>
        /// <param name="iType">The editstye, the range is [1-10].</param>
        /// <param name="iCntr">The type of Display values original source.</param>
        /// <param name="iSeqn">Obsoleted parameter.</param>
        /// <param name="iFlag">Obsoleted parameter.</param>
        /// <param name="strWork">The Display list of editstyle or user define edit style.</param>
        /// <returns></returns>
        public ISQLResult UpdatePBCatEdtTableData(string strName, string strEdt, int iType, int iCntr, int iSeqn, int iFlag, string strWork)
        {
            // The parameters marked obsolete are still forwarded; the base class decides whether
            // they reach the statement.
            return DoUpdatePBCatEdtTableData(strName, strEdt, iType, iCntr, iSeqn, iFlag, strWork);
        }

        /// <summary>
        /// Get the script to update specified meta data in pb_cat_edt.
        /// </summary>
        /// <param name="strName">The name of the editstyle or user define edit style</param>
        /// <param name="strEdt">Obsoleted parameter.</param>
        /// <param name="iType">The editstye, the range is [1-10].</param>
        /// <param name="iCntr">The type of Display values original source.</param>
        /// <param name="iSeqn">Obsoleted parameter.</param>
        /// <param name="iFlag">Obsoleted parameter.</param>
        /// <param name="strWork">The Display list of editstyle or user define edit style</param>
        /// <returns></returns>
        public string GetUpdatePBCatEdtTableDataScript(string strName, string strEdt, int iType, int iCntr, int iSeqn, int iFlag, string strWork)
        {
            return DoGetUpdatePBCatEdtTableDataScript(strName, strEdt, iType, iCntr, iSeqn, iFlag, strWork);
        }


        /// <summary>
        /// Update specified meta data in pb_cat_fmt.
        /// </summary>
        /// <param name="strName">The name of display format style or user define style.</param>
        /// <param name="strFrmt">The Pattern of Display format.</param>
        /// <param name="iType">The display format type, the range is [1-9].</param>
        /// <param name="iCntr">The type of Display format original source</param>
        /// <returns></returns>
        public ISQLResult UpdatePBCatFmtTableData(string strName, string strFrmt, int iType, int iCntr)
        {
            return DoUpdatePBCatFmtTableData(strName, strFrmt, iType, iCntr);
        }


        /// <summary>
        /// Get the script to update specified meta data in pb_cat_fmt.
        /// </summary>
        /// <param name="strName">The name of display format style or user define style</param>
        /// <param name="strFrmt">The Pattern of Display format.</param>
        /// <param name="iType">The display format type, the range is [1-9].</param>
        /// <param name="iCntr">The type of Display format original source</param>
        /// <returns></returns>
        public string GetUpdatePBCatFmtTableDataScript(string strName, string strFrmt, int iType, int iCntr)
        {
            return DoGetUpdatePBCatFmtTableDataScript(strName, strFrmt, iType, iCntr);
        }


        /// <summary>
        /// Update specified meta data in pb_cat_vld.
        /// </summary>
        /// <param name="strName">The name of validation style.</param>
        /// <param name="strVald">Calling the function that has no parameter return Boolean.</param>
        /// <param name="iType">The type of validation rule original source.</param>
        /// <param name="iCntr">The counter number that assigned by Power Builder to locate validation rule in modified object.</param>
        /// <param name="strMsg">Obsoleted parameter.</param>
        /// <returns></returns>
        public ISQLResult UpdatePBCatVldTableData(string strName, string strVald, int iType, int iCntr, string strMsg)
        {
            return DoUpdatePBCatVldTableData(strName, strVald, iType, iCntr, strMsg);
        }


        /// <summary>
        /// Get the script to update specified meta data in pb_cat_vld.
        /// </summary>
        /// <param name="strName">The name of validation style.</param>
        /// <param name="strVald">The script to be executed.</param>
        /// <param name="iType">The type of validation source, 1--user defined or 0--pribemex.</param>
        /// <param name="iCntr">The counter number assigned to locate the validation in the PB object (debug only);the range is [0-n].</param>
        /// <param name="strMsg">The error message corresponding to validation.</param>
        /// <returns></returns>
        public string GetUpdatePBCatVldTableDataScript(string strName, string strVald, int iType, int iCntr, string strMsg)
        {
            return DoGetUpdatePBCatVldTableDataScript(strName, strVald, iType, iCntr, strMsg);
        }

        /// <summary>
        /// Update specified meta data in pb_cat_col.
        /// </summary>
        /// <param name="strTname">The name of the table the column belongs to(part of primary key).</param>
        /// <param name="strOwnr">The owner id of the table(part of primary key).</param>
        /// <param name="strCnam">The name of the column (part of primary key).</param>
        /// <param name="iCid">Obsoleted parameter.</param>
        /// <param name="strLabl">The column label text.</param>
        /// <param name="iLpos">0.N/A;1.Left normal;2.Right normal;3.Center normal;4.Left enh;5.Right enh;6.Center enh</param>
        /// <param name="strHdr">The column header text.</param>
        /// <param name="iHpos">(0.N/A;1.Left;2.Right;3.Center).</param>
        /// <param name="iJtfy">0.N/A;1.Left;2.Right;3.Center;4.Justified.</param>
        /// <param name="strMask">The display format.</param>
        /// <param name="iCase">(0.N/A;1.Any;2.Upper;3.Lower).</param>
        /// <param name="iHght">The height of the column.</param>
        /// <param name="iWdth">The width of the column.</param>
        /// <param name="strPtm">The pointer name.</param>
        /// <param name="strBmap">The edit style name or bitmap name.</param>
        /// <param name="strInit">The validation rule expression.</param>
        /// <param name="strCmnt">The column comments.</param>
        /// <param name="strEdit">Pribemex specified parameter.</param>
        /// <param name="strTag">Obsoleted parameter.</param>
        /// <returns></returns>
        public ISQLResult UpdatePBCatColTableData(string strTname, string strOwnr, string strCnam, int iCid, string strLabl, int iLpos
            , string strHdr, int iHpos, int iJtfy, string strMask, int iCase, int iHght, int iWdth, string strPtm, string strBmap
            , string strInit, string strCmnt, string strEdit, string strTag)
        {
            // The literal "0" fills the extra base-class parameter after the owner. The pb_cat_col
            // and pb_cat_tbl update, insert and script methods all pass "0" in that base-class
            // parameter list.
            return DoUpdatePBCatColTableData(strTname, strOwnr, "0", strCnam, iCid, strLabl, iLpos
            , strHdr, iHpos, iJtfy, strMask, iCase, iHght, iWdth, strPtm, strBmap
            , strInit, strCmnt, strEdit, strTag);
        }

        /// <summary>
        /// Get the script to update specified meta data in pb_cat_col.
        /// </summary>
        /// <param name="strTname">The name of the table the column belongs to(part of primary key).</param>
        /// <param name="strOwnr">The owner id of the table(part of primary key).</param>
        /// <param name="strCnam">The name of the column (part of primary key).</param>
        /// <param name="iCid">Obsoleted parameter.</param>
        /// <param name="strLabl">The column label text.</param>
        /// <param name="iLpos">0.N/A;1.Left normal;2.Right normal;3.Center normal;4.Left enh;5.Right enh;6.Center enh</param>
        /// <param name="strHdr">The column header text.</param>
        /// <param name="iHpos">(0.N/A;1.Left;2.Right;3.Center).</param>
        /// <param name="iJtfy">0.N/A;1.Left;2.Right;3.Center;4.Justified.</param>
        /// <param name="strMask">The display format.</param>
        /// <param name="iCase">(0.N/A;1.Any;2.Upper;3.Lower).</param>
        /// <param name="iHght">The height of the column.</param>
        /// <param name="iWdth">The width of the column.</param>
        /// <param name="strPtm">The pointer name.</param>
        /// <param name="strBmap">The edit style name or bitmap name.</param>
        /// <param name="strInit">The validation rule expression.</param>
        /// <param name="strCmnt">The column comments.</param>
        /// <param name="strEdit">Pribemex specified parameter.</param>
        /// <param name="strTag">Obsoleted parameter.</param>
        /// <returns></returns>
        public string GetUpdatePBCatColTableDataScript(string strTname, string strOwnr, string strCnam, int iCid, string strLabl, int iLpos
            , string strHdr, int iHpos, int iJtfy, string strMask, int iCase, int iHght, int iWdth, string strPtm, string strBmap
            , string strInit, string strCmnt, string strEdit, string strTag)
        {
            // The same "0" argument as UpdatePBCatColTableData, in the same position, so the
            // script matches the statement that is run.
            return DoGetUpdatePBCatColTableDataScript(strTname, strOwnr, "0", strCnam, iCid, strLabl, iLpos
            , strHdr, iHpos, iJtfy, strMask, iCase, iHght, iWdth, strPtm, strBmap
            , strInit, strCmnt, strEdit, strTag);
        }

        /// <summary>
        /// Update specified meta data in pb_cat_tbl.
        /// </summary>
        /// <param name="strTname">The name of the table,type char(254).</param>
        /// <param name="strOwnr">The owner of the table,type char(128).</param>
        /// <param name="iDFhgt">Default font height,type int(2).</param>
        /// <param name="iDFwgy">Default font weight,type int.</param>
        /// <param name="strDFitl">Default font italic y or n,type char(1).</param>
        /// <param name="strDFunl">Default font underlined y or n,type char(1).</param>
        /// <param name="iDFchr">Default font char set,type int.</param>
        /// <param name="iDFptc">Default font pitch,type int.</param>
        /// <param name="strDFfce">Default font face,type char(32).</param>
        /// <param name="iHFhgt">Header font height,type int.</param>
        /// <param name="iHFwgt">Header font weight,type int.</param>
        /// <param name="strHFitl">Header font italic y or n,type char(1).</param>
        /// <param name="strHFunl">Header font underlined	y or n,type char(1).</param>
        /// <param name="iHFchr">Header font char set,type int.</param>
        /// <param name="iHFptc">Header font pitch,type int.</param>
        /// <param name="strHFfce">Header font face,type char(32).</param>
        /// <param name="iLfhgt">Label font height,type int.</param>
        /// <param name="iLFwgt">Label font weight,type int.</param>
        /// <param name="strLFitl">Label font italic y or n,type char(1).</param>
        /// <param name="strLFunl">Label font underlined y or n,type char(1).</param>
        /// <param name="iLFchr">Label font char set,type int.</param>
        /// <param name="iLFptc">Label font pitch,type int.</param>
        /// <param name="strLFfce">Label font face,type char(32).</param>
        /// <param name="strTCmnt">Table comments,type char(254).</param>
        /// <returns></returns>
        public ISQLResult UpdatePBCatTblTableData(string strTname, string strOwnr, int iDFhgt, int iDFwgy, string strDFitl, string strDFunl
            , int iDFchr, int iDFptc, string strDFfce, int iHFhgt, int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc
            , string strHFfce, int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc, string strLFfce, string strTCmnt)
        {
            // The literal "0" fills the base-class parameter that follows the owner, as in the
            // pb_cat_col update.
            return DoUpdatePBCatTblTableData(strTname, strOwnr, "0", iDFhgt, iDFwgy, strDFitl, strDFunl
            , iDFchr, iDFptc, strDFfce, iHFhgt, iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc
            , strHFfce, iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr, iLFptc, strLFfce, strTCmnt);
        }

        /// <summary>
        /// Get the script to update specified meta data in pb_cat_tbl.
        /// </summary>
        /// <param name="strTname">The name of the table,type char(254).</param>
        /// <param name="strOwnr">The owner of the table,type char(128).</param>
        /// <param name="iDFhgt">Default font height,type int(2).</param>
        /// <param name="iDFwgy">Default font weight,type int.</param>
        /// <param name="strDFitl">Default font italic y or n,type char(1).</param>
        /// <param name="strDFunl">Default font underlined y or n,type char(1).</param>
        /// <param name="iDFchr">Default font char set,type int.</param>
        /// <param name="iDFptc">Default font pitch,type int.</param>
        /// <param name="strDFfce">Default font face,type char(32).</param>
        /// <param name="iHFhgt">Header font height,type int.</param>
        /// <param name="iHFwgt">Header font weight,type int.</param>
        /// <param name="strHFitl">Header font italic y or n,type char(1).</param>
        /// <param name="strHFunl">Header font underlined	y or n,type char(1).</param>
        /// <param name="iHFchr">Header font char set,type int.</param>
        /// <param name="iHFptc">Header font pitch,type int.</param>
        /// <param name="strHFfce">Header font face,type char(32).</param>
        /// <param name="iLfhgt">Label font height,type int.</param>
        /// <param name="iLFwgt">Label font weight,type int.</param>
        /// <param name="strLFitl">Label font italic y or n,type char(1).</param>
        /// <param name="strLFunl">Label font underlined y or n,type char(1).</param>
        /// <param name="iLFchr">Label font char set,type int.</param>
        /// <param name="iLFptc">Label font pitch,type int.</param>
        /// <param name="strLFfce">Label font face,type char(32).</param>
        /// <param name="strTCmnt">Table comments,type char(254).</param>
        /// <returns></returns>
        public string GetUpdatePBCatTblTableDataScript(string strTname, string strOwnr, int iDFhgt, int iDFwgy, string strDFitl, string strDFunl
            , int iDFchr, int iDFptc, string strDFfce, int iHFhgt, int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc
            , string strHFfce, int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc, string strLFfce, string strTCmnt)
        {
            // Same argument layout as UpdatePBCatTblTableData.
            return DoGetUpdatePBCatTblTableDataScript(strTname, strOwnr, "0", iDFhgt, iDFwgy, strDFitl, strDFunl
            , iDFchr, iDFptc, strDFfce, iHFhgt, iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc
            , strHFfce, iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr, iLFptc, strLFfce, strTCmnt);
        }

        /// <summary>
        /// Insert into pb_cat_edt.
        /// </summary>
        /// <param name="strName">The name of the editstyle or user define edit style.</param>
        /// <param name="strEdt">Obsoleted parameter.</param>
        /// <param name="iType">The editstye, the range is [1-10].</param>
        /// <param name="iCntr">The type of Display values original source.</param>
        /// <param name="iSeqn">Obsoleted parameter.</param>
        /// <param name="iFlag">Obsoleted parameter.</param>
        /// <param name="strWork">The Display list of editstyle or user define edit style.</param>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult InsertPBCatEdtTableData(string strName, string strEdt, int iType, int iCntr, int iSeqn, int iFlag, string strWork)
        {
            return DoInsertPBCatEdtTableData(strName, strEdt, iType, iCntr, iSeqn, iFlag, strWork);
        }

        /// <summary>
        /// Gets the insert statement for pb_cat_edt.
        /// </summary>
        /// <param name="strName">The name of the editstyle or user define edit style.</param>
        /// <param name="strEdt">Obsoleted parameter.</param>
        /// <param name="iType">The editstye, the range is [1-10].</param>
        /// <param name="iCntr">The type of Display values original source.</param>
        /// <param name="iSeqn">Obsoleted parameter.</param>
        /// <param name="iFlag">Obsoleted parameter.</param>
        /// <param name="strWork">The Display list of editstyle or user define edit style.</param>
        /// <returns>An script that can be used for insert meta data into pb_cat_edt.</returns>
        public string GetInsertPBCatEdtTableDataScript(string strName, string strEdt, int iType, int iCntr, int iSeqn, int iFlag, string strWork)
        {
            return DoGetInsertPBCatEdtTableDataScript(strName, strEdt, iType, iCntr, iSeqn, iFlag, strWork);
        }

        /// <summary>
        /// Insert into pb_cat_fmt.
        /// </summary>
        /// <param name="strName">The name of display format style or user define style</param>
        /// <param name="strFrmt">The Pattern of Display format.</param>
        /// <param name="iType">The display format type, the range is [1-9].</param>
        /// <param name="iCntr">The type of Display format original source.</param>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult InsertPBCatFmtTableData(string strName, string strFrmt, int iType, int iCntr)
        {
            return DoInsertPBCatFmtTableData(strName, strFrmt, iType, iCntr);
        }

        /// <summary>
        /// Gets the insert statement for pb_cat_fmt.
        /// </summary>
        /// <param name="strName">The name of display format style or user define style.</param>
        /// <param name="strFrmt">The Pattern of Display format.</param>
        /// <param name="iType">The display format type, the range is [1-9].</param>
        /// <param name="iCntr">The type of Display format original source.</param>
        /// <returns>An script that can be used for insert meta data into pb_cat_fmt.</returns>
        public string GetInsertPBCatFmtTableDataScript(string strName, string strFrmt, int iType, int iCntr)
        {
            return DoGetInsertPBCatFmtTableDataScript(strName, strFrmt, iType, iCntr);
        }

        /// <summary>
        /// Insert into pb_cat_vld.
        /// </summary>
        /// <param name="strName">The name of validation style</param>
        /// <param name="strVald">Calling the function that has no parameter return Boolean</param>
        /// <param name="iType">The type of validation rule original source</param>
        /// <param name="iCntr">The counter number that assigned by Power Builder to locate validation rule in modified object.</param>
        /// <param name="strMsg">Obsoleted parameter</param>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult InsertPBCatVldTableData(string strName, string strVald, int iType, int iCntr, string strMsg)
        {
            return DoInsertPBCatVldTableData(strName, strVald, iType, iCntr, strMsg);
        }

        /// <summary>
        /// Gets the insert statement for pb_cat_vld.
        /// </summary>
        /// <param name="strName">The name of validation style.</param>
        /// <param name="strVald">Calling the function that has no parameter return Boolean.</param>
        /// <param name="iType">The type of validation rule original source.</param>
        /// <param name="iCntr">The counter number that assigned by Power Builder to locate validation rule in modified object.</param>
        /// <param name="strMsg">Obsoleted parameter.</param>
        /// <returns>An script that can be used for insert meta data into pb_cat_vld.</returns>
        public string GetInsertPBCatVldTableDataScript(string strName, string strVald, int iType, int iCntr, string strMsg)
        {
            return DoGetInsertPBCatVldTableDataScript(strName, strVald, iType, iCntr, strMsg);
        }

        /// <summary>
        /// Insert into pb_cat_tbl.
        /// </summary>
        /// <param name="strTname">The name of the table,type char(254).</param>
        /// <param name="strOwnr">The owner of the table,type char(128).</param>
        /// <param name="iDFhgt">Default font height,type int(2).</param>
        /// <param name="iDFwgy">Default font weight,type int.</param>
        /// <param name="strDFitl">Default font italic y or n,type char(1).</param>
        /// <param name="strDFunl">Default font underlined y or n,type char(1).</param>
        /// <param name="iDFchr">Default font char set,type int.</param>
        /// <param name="iDFptc">Default font pitch,type int.</param>
        /// <param name="strDFfce">Default font face,type char(32).</param>
        /// <param name="iHFhgt">Header font height,type int.</param>
        /// <param name="iHFwgt">Header font weight,type int.</param>
        /// <param name="strHFitl">Header font italic y or n,type char(1).</param>
        /// <param name="strHFunl">Header font underlined	y or n,type char(1).</param>
        /// <param name="iHFchr">Header font char set,type int.</param>
        /// <param name="iHFptc">Header font pitch,type int.</param>
        /// <param name="strHFfce">Header font face,type char(32).</param>
        /// <param name="iLfhgt">Label font height,type int.</param>
        /// <param name="iLFwgt">Label font weight,type int.</param>
        /// <param name="strLFitl">Label font italic y or n,type char(1).</param>
        /// <param name="strLFunl">Label font underlined y or n,type char(1).</param>
        /// <param name="iLFchr">Label font char set,type int.</param>
        /// <param name="iLFptc">Label font pitch,type int.</param>
        /// <param name="strLFfce">Label font face,type char(32).</param>
        /// <param name="strTCmnt">Table comments,type char(254).</param>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult InsertPBCatTblTableData(string strTname, string strOwnr, int iDFhgt, int iDFwgy, string strDFitl, string strDFunl
            , int iDFchr, int iDFptc, string strDFfce, int iHFhgt, int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc
            , string strHFfce, int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc, string strLFfce, string strTCmnt)
        {
            // The same "0" placement as the pb_cat_tbl update path.
            return DoInsertPBCatTblTableData(strTname, strOwnr, "0", iDFhgt, iDFwgy, strDFitl, strDFunl
            , iDFchr, iDFptc, strDFfce, iHFhgt, iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc
            , strHFfce, iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr, iLFptc, strLFfce, strTCmnt);
        }

        /// <summary>
        /// Gets the insert statement for pb_cat_tbl.
        /// </summary>
        /// <param name="strTname">The name of the table,type char(254).</param>
        /// <param name="strOwnr">The owner of the table,type char(128).</param>
        /// <param name="iDFhgt">Default font height,type int(2).</param>
        /// <param name="iDFwgy">Default font weight,type int.</param>
        /// <param name="strDFitl">Default font italic y or n,type char(1).</param>
        /// <param name="strDFunl">Default font underlined y or n,type char(1).</param>
        /// <param name="iDFchr">Default font char set,type int.</param>
        /// <param name="iDFptc">Default font pitch,type int.</param>
        /// <param name="strDFfce">Default font face,type char(32).</param>
        /// <param name="iHFhgt">Header font height,type int.</param>
        /// <param name="iHFwgt">Header font weight,type int.</param>
        /// <param name="strHFitl">Header font italic y or n,type char(1).</param>
        /// <param name="strHFunl">Header font underlined	y or n,type char(1).</param>
        /// <param name="iHFchr">Header font char set,type int.</param>
        /// <param name="iHFptc">Header font pitch,type int.</param>
        /// <param name="strHFfce">Header font face,type char(32).</param>
        /// <param name="iLfhgt">Label font height,type int.</param>
        /// <param name="iLFwgt">Label font weight,type int.</param>
        /// <param name="strLFitl">Label font italic y or n,type char(1).</param>
        /// <param name="strLFunl">Label font underlined y or n,type char(1).</param>
        /// <param name="iLFchr">Label font char set,type int.</param>
        /// <param name="iLFptc">Label font pitch,type int.</param>
        /// <param name="strLFfce">Label font face,type char(32).</param>
        /// <param name="strTCmnt">Table comments,type char(254).</param>
        /// <returns>An script that can be used for insert meta data into pb_cat_tbl.</returns>
        public string GetInsertPBCatTblTableDataScript(string strTname, string strOwnr, int iDFhgt, int iDFwgy, string strDFitl, string strDFunl
            , int iDFchr, int iDFptc, string strDFfce, int iHFhgt, int iHFwgt, string strHFitl, string strHFunl, int iHFchr, int iHFptc
            , string strHFfce, int iLfhgt, int iLFwgt, string strLFitl, string strLFunl, int iLFchr, int iLFptc, string strLFfce, string strTCmnt)
        {
            return DoGetInsertPBCatTblTableDataScript(strTname, strOwnr, "0", iDFhgt, iDFwgy, strDFitl, strDFunl
            , iDFchr, iDFptc, strDFfce, iHFhgt, iHFwgt, strHFitl, strHFunl, iHFchr, iHFptc
            , strHFfce, iLfhgt, iLFwgt, strLFitl, strLFunl, iLFchr, iLFptc, strLFfce, strTCmnt);
        }

        /// <summary>
        /// Insert into pb_cat_col.
        /// </summary>
        /// <param name="strTname">The name of the table the column belongs to(part of primary key).</param>
        /// <param name="strOwnr">The owner id of the table(part of primary key).</param>
        /// <param name="strCnam">The name of the column (part of primary key).</param>
        /// <param name="iCid">Obsoleted parameter.</param>
        /// <param name="strLabl">The column label text.</param>
        /// <param name="iLpos">0.N/A;1.Left normal;2.Right normal;3.Center normal;4.Left enh;5.Right enh;6.Center enh</param>
        /// <param name="strHdr">The column header text.</param>
        /// <param name="iHpos">(0.N/A;1.Left;2.Right;3.Center).</param>
        /// <param name="iJtfy">0.N/A;1.Left;2.Right;3.Center;4.Justified.</param>
        /// <param name="strMask">The display format.</param>
        /// <param name="iCase">(0.N/A;1.Any;2.Upper;3.Lower).</param>
        /// <param name="iHght">The height of the column.</param>
        /// <param name="iWdth">The width of the column.</param>
        /// <param name="strPtm">The pointer name.</param>
        /// <param name="strBmap">The edit style name or bitmap name.</param>
        /// <param name="strInit">The validation rule expression.</param>
        /// <param name="strCmnt">The column comments.</param>
        /// <param name="strEdit">Pribemex specified parameter.</param>
        /// <param name="strTag">Obsoleted parameter.</param>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult InsertPBCatColTableData(string strTname, string strOwnr, string strCnam, int iCid, string strLabl, int iLpos
            , string strHdr, int iHpos, int iJtfy, string strMask, int iCase, int iHght, int iWdth, string strPtm, string strBmap
            , string strInit, string strCmnt, string strEdit, string strTag)
        {
            // Here the literal "0" sits between the table name and the owner, which differs from
            // the pb_cat_col update calls. The base-class parameter order decides which column
            // each value fills.
            return DoInsertPBCatColTableData(strTname, "0", strOwnr, strCnam, iCid, strLabl, iLpos
            , strHdr, iHpos, iJtfy, strMask, iCase, iHght, iWdth, strPtm, strBmap
            , strInit, strCmnt, strEdit, strTag);
        }

        /// <summary>
        /// Gets the insert statement for pb_cat_col.
        /// </summary>
        /// <param name="strTname">The name of the table the column belongs to(part of primary key).</param>
        /// <param name="strOwnr">The owner id of the table(part of primary key).</param>
        /// <param name="strCnam">The name of the column (part of primary key).</param>
        /// <param name="iCid">Obsoleted parameter.</param>
        /// <param name="strLabl">The column label text.</param>
        /// <param name="iLpos">0.N/A;1.Left normal;2.Right normal;3.Center normal;4.Left enh;5.Right enh;6.Center enh</param>
        /// <param name="strHdr">The column header text.</param>
        /// <param name="iHpos">(0.N/A;1.Left;2.Right;3.Center).</param>
        /// <param name="iJtfy">0.N/A;1.Left;2.Right;3.Center;4.Justified.</param>
        /// <param name="strMask">The display format.</param>
        /// <param name="iCase">(0.N/A;1.Any;2.Upper;3.Lower).</param>
        /// <param name="iHght">The height of the column.</param>
        /// <param name="iWdth">The width of the column.</param>
        /// <param name="strPtm">The pointer name.</param>
        /// <param name="strBmap">The edit style name or bitmap name.</param>
        /// <param name="strInit">The validation rule expression.</param>
        /// <param name="strCmnt">The column comments.</param>
        /// <param name="strEdit">Pribemex specified parameter.</param>
        /// <param name="strTag">Obsoleted parameter.</param>
        /// <returns>Returns an script that can be used for insert meta data into pb_cat_col.</returns>
        public string GetInsertPBCatColTableDataScript(string strTname, string strOwnr, string strCnam, int iCid, string strLabl, int iLpos
            , string strHdr, int iHpos, int iJtfy, string strMask, int iCase, int iHght, int iWdth, string strPtm, string strBmap
            , string strInit, string strCmnt, string strEdit, string strTag)
        {
            // Same argument layout as InsertPBCatColTableData, so the script and the executed
            // insert agree.
            return DoGetInsertPBCatColTableDataScript(strTname, "0", strOwnr, strCnam, iCid, strLabl, iLpos
            , strHdr, iHpos, iJtfy, strMask, iCase, iHght, iWdth, strPtm, strBmap
            , strInit, strCmnt, strEdit, strTag);
        }

        /// <summary>
        /// Check whether a record related to the table exist in pb_cat_tbl.
        /// </summary>
        /// <param name="strOwnr">The owner of the table,type char(128).</param>
        /// <param name="strTnam">The name of the table,type char(254).</param>
        /// <param name="exist">true exist;	false not exist.</param>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult ExistPBCatTblTableData(string strOwnr, string strTnam, out bool exist)
        {
            // exist is set by the base class. Read it only when the returned result reports
            // success.
            return DoExistPBCatTblTableData(strOwnr, strTnam, out exist);
        }

        /// <summary>
        /// Check whether a record related to the table and column exist in pb_cat_col.
        /// </summary>
        /// <param name="strOwnr">The owner id of the table(part of primary key).</param>
        /// <param name="strTnam">The name of the table the column belongs to(part of primary key).</param>
        /// <param name="strCnam">The name of the column (part of primary key).</param>
        /// <param name="exist"></param>
        /// <returns>ISQLResult object.</returns>
        public ISQLResult ExistPBCatColTableData(string strOwnr, string strTnam, string strCnam, out bool exist)
        {
            return DoExistPBCatColTableData(strOwnr, strTnam, strCnam, out exist);
        }

        /// <summary>
        /// Always returns an empty string; the parameters are not used.
        /// </summary>
        public string GetPBCatTblInsertScript(string strPbtOwnr, string strPbtTnam)
        {
            return string.Empty;
        }

        /// <summary>
        /// Always returns an empty string; the parameters are not used.
        /// </summary>
        public string GetPBCatColInsertScript(string strPbtOwnr, string strPbtTnam)
        {
            return string.Empty;
        }


        #endregion

        /// <summary>
        /// The base class uses this name wherever it needs a small-integer column in catalog DDL;
        /// this database gets "int".
        /// </summary>
        protected override string GetSmallIntTypeName()
        {
            return "int";
        }

        protected override string GetCreateIndexSql(string strTable, string indexName, IList<string> columns)
        {
            // The index is created on the fully qualified table name, which the base class builds.
            string tableFullName = GetTableFullName(strTable);
            // Columns are joined with a bare comma. For example, columns ["a","b"] on table T with
            // index name ix give "CREATE UNIQUE INDEX ix ON <full name of T> (a,b)".
            return string.Format(_createIndexFmt, indexName, tableFullName, string.Join(',', columns));
        }

        protected override string FormatInsertScript(IList<string> inserts)
        {
            // Statements are joined with ";" and nothing follows the last one. For example, two
            // inserts become "s1;s2". An empty list gives an empty string.
            return string.Join(';', inserts);
        }

        /// <summary>
        /// Reports success only when a schema query could run. A closed connection or an exception
        /// reports failure with tableExist set to false.
        /// </summary>
        protected override ISQLResult CheckTableExist(string strTableName, out bool tableExist)
        {
            string errorMsg = string.Empty;
            try
            {
                // No attempt is made to open the connection. When it is not open, the method falls
                // through to the failure result with an empty message.
                if (_dbConnection.State == System.Data.ConnectionState.Open)
                {
                    // Microsoft.Data.Sqlite defines no Columns collection, so there the driver's
                    // table schema reads the table's columns instead.
                    if (DBDriverHelper.IsMsSqliteDriver(_dbConnection))
                    {
                        tableExist = _tableSchema.GetColumnCount(null, strTableName) > 0;
                        return new SQLResultBase(DBDriverConstants.SUCCESS, 0, string.Empty, string.Empty);
                    }
                    // Restrictions for the Columns schema collection follow the provider's order.
                    // Here the table name is in the third slot, and a null slot places no
                    // restriction on that position.
                    DataTable columns = _dbConnection.GetSchema("Columns", new string[] { null, null, strTableName, null });
                    // A table counts as existing only when at least one column row comes back for
                    // that name.
                    tableExist = columns.Rows.Count > 0;
                    return new SQLResultBase(DBDriverConstants.SUCCESS, 0, string.Empty, string.Empty);
                }
            }
            catch (System.Exception ex)
            {
                // The exception is not rethrown. Its message travels in the failure result
                // instead.
                errorMsg = ex.Message;
            }

            // Reached when the connection was not open or the query threw; in both cases the out
            // value is false.
            tableExist = false;
            return new SQLResultBase(DBDriverConstants.FAILURE, 0, string.Empty, errorMsg);
        }
    }
}
