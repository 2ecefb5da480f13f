using UnityEngine;

/// <summary>
/// 升级或取消升级.
/// level up type.
/// </summary>
public enum LevelUpType
{
		/// <summary>
		/// The level up.
		/// </summary>
		LevelUp=1,
		
		/// <summary>
		/// The cancel.
		/// </summary>
		Cancel=2,
		
		/// <summary>
		/// The completed.
		/// </summary>
		Completed=3,
		
		/// <summary>
		/// The immediate.
		/// </summary>
		Immediate=4
}
