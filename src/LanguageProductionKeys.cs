/// <summary>
/// 生产多语言的key
/// </summary>
public enum LanguageProductionKeys
{
	/// <summary>
	/// 解锁
	/// </summary>
	production_lock = 0,
	
	/// <summary>
	/// 购买该建筑解锁
	/// </summary>
	production_unlock_tips = 1,
	
	/// <summary>
	/// 达到6级解锁
	/// </summary>
	production_unlock_level_tips = 2,
	
	/// <summary>
	/// 生产队列已满
	/// </summary>
	production_full_queue = 3,
	
	/// <summary>
	/// 该资源未解锁
	/// </summary>
	production_res_lock = 4,
	
	/// <summary>
	/// 生产物
	/// </summary>
	production_raw_material = 5,
}
