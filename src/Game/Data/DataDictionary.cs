/*
 * A Dictionary that returns a caller-chosen fallback value instead of throwing when a key is
 * missing.
 */
using System.Collections.Generic;

namespace Game.Data
{
	// 資料表 : 以編號存放紀錄
	public class DataDictionary<TKey, TValue> : Dictionary<TKey, TValue>
	{
		// 取一筆紀錄, 找不到時回傳 tNotFound
		public TValue FindOne(TKey tKey, TValue tNotFound)
		{
			TValue tOne;
			return TryGetValue(tKey, out tOne) ? tOne : tNotFound;
		}
	}
}
