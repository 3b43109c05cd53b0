/*
 * Keeps a list of database type entries plus a bitmap of which type ids are present, packed four
 * ids per int in the low bits. Initialize must run before Add, because it creates both the bitmap
 * and the list. Add rejects a name already present, ignoring case, then checks the id's bit
 * through Get; when the bit is clear it appends the entry and sets the bit.
 */
using System;
using System.Linq;
using System.Collections.Generic;

#pragma warning disable CA1070
namespace Pribemex.DB.Base {
	public class DBTypeEntityCollection {
		const int INT_BitLen = 4;
		const int INT_IntMaskTable = 0x0001;


		private int[] _masks;
		private List<DBTypeEntity> _dbTypeList;
		private int _iMaskCount;

		/// <summary>
		/// Returns the first entry whose name matches ignoring case, so "INT" finds "int"; null if
		/// there is none.
		/// </summary>
		public DBTypeEntity? this[string typeName] => _dbTypeList.FirstOrDefault(m => m.TypeName.Equals(typeName, StringComparison.OrdinalIgnoreCase));
		/// <summary>
		/// Looks up by list position, not by Id; null at or past the count.
		/// </summary>
		public DBTypeEntity? this[int index] => index < _dbTypeList.Count ? _dbTypeList[index] : null;

		#region   对外方法
		/// <summary>
		/// 初始化集合
		/// </summary>
		/// <param name="iMaskCount"></param>
		public void Initialize(int iMaskCount) {
			// Only the first call has effect; later calls keep the existing bitmap, list and
			// count.
			if (_masks == null) {
				// Rounds up: 10 ids need (10 + 3) / 4 = 3 ints.
				int c = (iMaskCount + 3) / 4;
				_masks = new int[c];
				Array.Clear(_masks, 0, c);
				_dbTypeList = new List<DBTypeEntity>(iMaskCount > 0 ? iMaskCount : 0);
				_iMaskCount = iMaskCount;
			}
		}
		/// <summary>
		/// 添加新数据类型
		/// </summary>
		/// <param name="dbTypeEntity"></param>
		/// <returns></returns>
		public bool Add(DBTypeEntity dbTypeEntity) {
			// 如果类型已经存在，不再插入
			if (this[dbTypeEntity.TypeName] is not null)
				return false;

			//获取类型信息对象
			DBTypeEntity? copyEntity = Get(dbTypeEntity.Id);
			// Ids outside 0 to count minus 1 get no bit, so Get returns null for them and they are
			// appended without an id check.
			if (copyEntity is null) {
				_dbTypeList.Add(dbTypeEntity);
				SetMask(dbTypeEntity.Id, 1);
				return true;
			}
			return false;
		}
		#endregion

		#region   掩码表方法
		/// <summary>
		/// 获取掩码表值
		/// </summary>
		/// <param name="iTypeIndex"></param>
		/// <returns></returns>
		private int GetMask(int iTypeIndex) {
			// Returns the whole int holding four ids; callers still have to pick out their own
			// bit.
			if (iTypeIndex >= 0 && iTypeIndex < _iMaskCount) {
				return _masks[iTypeIndex >> 2];
			}
			return 0;
		}
		/// <summary>
		/// 设置掩码表值
		/// </summary>
		/// <param name="iTypeIndex"></param>
		/// <param name="iValue"></param>
		private void SetMask(int iTypeIndex, int iValue) {
			if (0 <= iTypeIndex
				&& iTypeIndex < _iMaskCount) {
				// Example: id 5 gives slot 5 >> 2 = 1 and bit 5 & 3 = 1, so bit 1 of _masks[1] is
				// set.
				int iIndex = iTypeIndex >> 2;
				int value = iValue & INT_IntMaskTable;
				int iIntindex = iTypeIndex & (INT_BitLen - 1);

				int val = _masks[iIndex];
				val &= ~(0x0001 << iIntindex);
				val |= value << iIntindex;

				_masks[iIndex] = val;
			}
		}
		/// <summary>
		/// 获取掩码值移动的位数
		/// </summary>
		/// <param name="iTypeIndex"></param>
		/// <returns></returns>
		private int GetBitLength(int iTypeIndex) {
			int iBitLen = 0;
			int ipart = iTypeIndex >> 2;
			int iModRemain = iTypeIndex & (INT_BitLen - 1);

			iBitLen = INT_BitLen - iModRemain - 1 + INT_BitLen * (_masks.Length - ipart - 1);
			return iBitLen;
		}
		#endregion

		#region   通过数据类型获取
		/// <summary>
		/// 获取数据类型实体
		/// </summary>
		/// <param name="iTypeIndex"></param>
		/// <returns></returns>
		private DBTypeEntity? Get(int iTypeIndex) {
			int iMask = GetMask(iTypeIndex);
			if (iMask > 0 && iTypeIndex < _iMaskCount) {
				// Example: id 6 reads _masks[1], shifts right by 6 & 3 = 2 and keeps the low bit.
				int value = (iMask >> (iTypeIndex & (INT_BitLen - 1))) & INT_IntMaskTable;
				return (value & INT_IntMaskTable) == 0 ? null : _dbTypeList.FirstOrDefault(m => m.Id == iTypeIndex);
			}
			return null;
		}
		#endregion
	}
}
#pragma warning restore CA1070
