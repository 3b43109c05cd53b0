/*
 * Base class for view schema readers that caches a driver's view list and the columns of one view
 * at a time. Subclasses supply GetViews; the Do methods serve counts, names, owners, comments, ids
 * and system flags from that cache and read column details through the driver's table schema.
 * DoGetCount fills the view list, so it must run before the index-based getters. DoGetColumnInfo
 * returns whatever the last DoGetColumnCount loaded, whichever view it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pribemex.DB.Base {
	public abstract class ViewSchemaBase {
		protected readonly IDBDriver _dbDriver;
		protected readonly ISQLHelper _sqlHelper;
		protected readonly IMetadataTypeSchema _metadataTypeSchema;
		/// <summary>
		/// Filled once by InternalGetViews and read by index by every Do getter; nothing in this
		/// class clears it.
		/// </summary>
		private readonly List<DBObject> _views;
		private readonly ITableSchema _tableSchema;
		/// <summary>
		/// Column cache shared by all views; it holds only the columns of the view last loaded with
		/// reacquireColumn set to true.
		/// </summary>
		private readonly List<IColumnSchema> _columns;

		#region   抽象方法
		/// <summary>
		/// 获取所有视图基础数据
		/// </summary>
		/// <returns></returns>
		protected abstract IList<DBObject> GetViews();
		/// <summary>
		/// 获取指定视图的列集
		/// </summary>
		/// <param name="strOwner"></param>
		/// <param name="strView"></param>
		/// <returns></returns>
		protected abstract IList<IColumnSchema> GetViewColumns(string strOwner, string strView);
		#endregion

		public ViewSchemaBase(IDBDriver dbDriver) {
			_dbDriver = dbDriver;
			// The driver fills these fields through out parameters; a readonly field can be passed
			// as out only inside a constructor.
			_dbDriver.GetSQLHelper(out _sqlHelper);
			_dbDriver.GetTableSchema(out _tableSchema);
			_dbDriver.GetMetadataTypeSchema(out _metadataTypeSchema);
			_views = new List<DBObject>();
			_columns = new List<IColumnSchema>();
		}

		#region  继承的方法
		/// <summary>
		/// 获取视图总数
		/// </summary>
		/// <returns></returns>
		public int DoGetCount() {
			// Loads the list on first use; the index-based getters below see no views until this
			// call has run.
			IList<DBObject> v = InternalGetViews();
			return v.Count;
		}
		/// <summary>
		/// 获取视图名称
		/// </summary>
		/// <param name="iViewIndex"></param>
		/// <returns></returns>
		public string DoGetName(int iViewIndex) {
			// Reads the cache only, so an index outside 0 to count minus 1, or any index before
			// DoGetCount has run, gives an empty string.
			DBObject v = InternalGetView(iViewIndex);
			if (v != null) {
				return v.Name;
			}
			return string.Empty;
		}
		/// <summary>
		/// 获取所属者
		/// </summary>
		/// <param name="iViewIndex"></param>
		/// <returns></returns>
		public string DoGetOwner(int iViewIndex) {
			DBObject v = InternalGetView(iViewIndex);
			if (v != null) {
				return v.Owner;
			}
			return string.Empty;
		}
		/// <summary>
		/// 获取描述
		/// </summary>
		/// <param name="iViewIndex"></param>
		/// <returns></returns>
		public string DoGetComments(int iViewIndex) {
			DBObject v = InternalGetView(iViewIndex);
			if (v != null) {
				return v.Comments;
			}
			return string.Empty;
		}
		/// <summary>
		/// 获取视图ID
		/// </summary>
		/// <param name="iViewIndex"></param>
		/// <returns></returns>
		public int DoGetObjectId(int iViewIndex) {
			// Returns 0 under the same conditions that give an empty name.
			DBObject v = InternalGetView(iViewIndex);
			if (v != null) {
				return v.ObjectId;
			}
			return 0;
		}

		/// <summary>
		/// 获取视图ID
		/// </summary>
		/// <param name="sqlText"></param>
		/// <returns></returns>
		public int DoGetObjectId(string sqlText) {
			// Stays 0 when the query fails or returns no rows.
			int value = 0;
			// The local function captures value, so the first column of each row, read as an int,
			// overwrites it; rows 12 then 15 leave 15.
			void readAction(IDataReader reader) => reader.GetInt(0, out value);
			ExecuteSql(sqlText, readAction);
			return value;
		}
		/// <summary>
		/// 视图是否是系统视图
		/// </summary>
		/// <param name="iViewIndex"></param>
		/// <returns></returns>
		public bool DoGetIsSystem(int iViewIndex) {
			DBObject v = InternalGetView(iViewIndex);
			return v != null && v.IsSystem;
		}
		/// <summary>
		/// 视图是否是是系统视图
		/// </summary>
		/// <param name="strOwner"></param>
		/// <param name="strView"></param>
		/// <returns></returns>
		public bool DoGetIsSystem(string strOwner, string strView) {
			#region  注意  无法通过传入的strOwner和strView直接确定视图是否为系统视图，因此对所有者进行判断
			return _sqlHelper.IsSystemOwner(strOwner);
			#endregion
		}
		/// <summary>
		/// 获取视图列总数
		/// </summary>
		/// <param name="iViewIndex"></param>
		/// <returns></returns>
		public int DoGetColumnCount(int iViewIndex) {
			// Passes true, so the shared column cache is cleared and refilled for this view; this
			// step prepares DoGetColumnInfo.
			IList<IColumnSchema> lstColumns = InternalGetViewColumns(iViewIndex, true);
			return lstColumns.Count;
		}
		/// <summary>
		/// 获取视图图列总数
		/// </summary>
		/// <param name="strOwner"></param>
		/// <param name="strView"></param>
		/// <returns></returns>
		public int DoGetColumnCount(string strOwner, string strView) {
			IList<IColumnSchema> lstColumns = InternalGetViewColumns(strOwner, strView, true);
			return lstColumns.Count;
		}
		/// <summary>
		/// 获取指定视图的列信息
		/// </summary>
		/// <param name="iViewIndex"></param>
		/// <param name="iColumnIndex"></param>
		/// <returns></returns>
		public IColumnSchema DoGetColumnInfo(int iViewIndex, int iColumnIndex) {
			// Passes false, so the view given by iViewIndex is not consulted and the columns come
			// from the last DoGetColumnCount; call that first for the same view.
			IList<IColumnSchema> lstColumns = InternalGetViewColumns(iViewIndex, false);
			if (iColumnIndex >= 0
				&& lstColumns.Count > iColumnIndex) {
				return lstColumns[iColumnIndex];
			}
			return null;
		}
		/// <summary>
		/// 获取指定视图的列信息
		/// </summary>
		/// <param name="strOwner"></param>
		/// <param name="strView"></param>
		/// <param name="iColumnIndex"></param>
		/// <returns></returns>
		public IColumnSchema DoGetColumnInfo(string strOwner, string strView, int iColumnIndex) {
			// Same as the index form: owner and view name are ignored here, and the columns are
			// those of the last reload.
			IList<IColumnSchema> lstColumns = InternalGetViewColumns(strOwner, strView, false);
			if (iColumnIndex >= 0
				&& lstColumns.Count > iColumnIndex) {
				return lstColumns[iColumnIndex];
			}
			return null;
		}
		#endregion

		#region  辅助方法
		/// <summary>
		/// 通过SQL返回符合要想的视图记录
		/// </summary>
		/// <param name="sqlText"></param>
		/// <param name="readData">读取数据的动作</param>
		/// <returns></returns>
		protected bool ExecuteSql(string sqlText, Action<IDataReader> readData) {
			// Runs with no argument list and the default behaviour; the reader is used only when
			// the DB code is SUCCESS.
			ISQLResult sqlResult = _dbDriver.ExecuteQuery(sqlText, DBDriverCommandBehavior.DEFAULT, null, out IDataReader reader);
			if (sqlResult.GetDBCode() == DBDriverConstants.SUCCESS) {
				try {
					// Stops at the first non-success status or when canRead turns false, so a read
					// error ends the loop without throwing.
					while (reader.Read(out bool canRead) == DBDriverConstants.SUCCESS && canRead) {
						readData(reader);
					}
				} finally {
					// Closes the reader even if readData throws.
					reader.Close();
				}
			}
			// Reports only the query's status; a read failure inside the loop does not change the
			// result.
			return sqlResult.GetDBCode() == DBDriverConstants.SUCCESS;
		}

		/// <summary>
		/// 获取视图集
		/// </summary>
		/// <returns></returns>
		private IList<DBObject> InternalGetViews() {
			// A count below 1 means not yet loaded; an empty result from GetViews keeps it below
			// 1, so GetViews runs again on every later call.
			if (_views.Count < 1) {
				IList<DBObject> views = GetViews();
				_views.AddRange(views);
			}
			return _views;
		}
		/// <summary>
		/// 获取视图对象
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		private DBObject InternalGetView(int index) {
			// Does no loading; it reads the cache as it stands.
			if (0 <= index
				&& _views.Count > index) {
				return _views[index];
			}
			return null;
		}
		/// <summary>
		/// 获取视图对象
		/// </summary>
		/// <param name="strOwner"></param>
		/// <param name="strView"></param>
		/// <returns></returns>
		private DBObject InternalGetView(string strOwner, string strView) {
			return _views.FirstOrDefault(m => m.Owner.Equals(strOwner) && m.Name.Equals(strView));
		}
		/// <summary>
		/// 获取指定视图的列
		/// </summary>
		/// <param name="iViewIndex"></param>
		/// <param name="reacquireColumn">是否重新获取列信息</param>
		/// <returns></returns>
		private IList<IColumnSchema> InternalGetViewColumns(int iViewIndex, bool reacquireColumn) {
			// An out-of-range index yields an empty owner and name, which the next method turns
			// into an empty column list.
			string strOwner = DoGetOwner(iViewIndex);
			string strView = DoGetName(iViewIndex);
			return InternalGetViewColumns(strOwner, strView, reacquireColumn);
		}
		/// <summary>
		/// 获取指定视图的列
		/// </summary>
		/// <param name="strOwner"></param>
		/// <param name="strView"></param>
		/// <param name="reacquireColumn">是否重新获取列信息</param>
		private IList<IColumnSchema> InternalGetViewColumns(string strOwner, string strView, bool reacquireColumn) {
			if (reacquireColumn) {
				// Clears before the name check, so a blank view name leaves the cache empty rather
				// than holding the previous view's columns.
				_columns.Clear();
				if (!string.IsNullOrWhiteSpace(strView)) {
					IList<IColumnSchema> columns = new List<IColumnSchema>();
					// Without a table schema the list stays empty and the count is 0.
					if (_tableSchema != null) {
						// Columns come from the table schema by owner and view name, for index 0
						// to count minus 1.
						int count = _tableSchema.GetColumnCount(strOwner, strView);
						for (int i = 0; i < count; ++i) {
							IColumnSchema column = _tableSchema.GetColumnInfo(strOwner, strView, i);
							columns.Add(column);
						}
					}
					_columns.AddRange(columns);
				}
			}
			// Returns the shared list itself, not a copy, so a later reload changes what an
			// earlier caller holds.
			return _columns;
		}
		#endregion
	}
}
