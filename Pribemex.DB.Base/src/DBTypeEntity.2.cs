namespace Pribemex.DB.Base {
	/// <summary>
	/// TypeName must not be null, because the collection lookup calls Equals on it. Id is the
	/// position the collection flags in its mask.
	/// </summary>
	public class DBTypeEntity {
		/// <summary>
		/// 数据类型ID
		/// </summary>
		public int Id { get; set; }
		/// <summary>
		/// 字符数组最大容量
		/// </summary>
		public int MaxLength { get; set; }
		/// <summary>
		/// 类型系统数据类型
		/// </summary>
		public int PBType { get; set; }
		/// <summary>
		/// 类型名称
		/// </summary>
		public string TypeName { get; set; }
		/// <summary>
		/// Ado类型
		/// </summary>
		public int AdoType { get; set; }
		/// <summary>
		/// 格式名称
		/// </summary>
		public string? CreateParams { get; set; }
		/// <summary>
		/// 数据类型名称
		/// </summary>
		public string? MetaType { get; set; }
		/// <summary>
		/// 最小校验值
		/// </summary>
		public int MinimumScale { get; set; }
		/// <summary>
		/// 最大校验值
		/// </summary>
		public int MaximumScale { get; set; }
		/// <summary>
		/// 是否区分大小写
		/// </summary>
		public bool CaseSensitive { get; set; }
		/// <summary>
		/// 是否可为空
		/// </summary>
		public bool Nullable { get; set; }
		/// <summary>
		/// 是否为变量
		/// </summary>
		public bool Varying { get; set; }
		/// <summary>
		/// 最小长度
		/// </summary>
		public int DefaultLength { get; set; }
		/// <summary>
		/// 绑定参数最长长度
		/// </summary>
		public int BindLength { get; set; }
		/// <summary>
		/// 长度校验标识
		/// </summary>
		public int LengthValid { get; set; }
		/// <summary>
		/// 精度校验标识
		/// </summary>
		public int ScaleValid { get; set; }
	}
}
