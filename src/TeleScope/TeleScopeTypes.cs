namespace TeleScope
{
	/// <summary>
	/// 望遠鏡のピア側（東側・西側）
	/// </summary>
	public enum TelescopeSide
	{
		TeleEast,								// 東側
		TeleWest								// 西側
	}

	/// <summary>
	/// 導入先の判定結果
	/// </summary>
	public enum TargetPos
	{
		CanMove,								// 導入可能
		MeridianOver,							// 子午線を越える
		BelowHorizon							// 地平線下
	}

	/// <summary>
	/// 移動方向
	/// </summary>
	public enum TelescopeDirection
	{
		North,									// 北
		South,									// 南
		East,									// 東
		West									// 西
	}

	/// <summary>
	/// 移動速度。MoveRA/MoveDec は値を一つ下げて判定するので、呼び出し側は希望の速度＋１を渡す。
	/// Fast＋１はその軸を停止する。
	/// </summary>
	public enum TelescopeSpeed
	{
		Guide,									// ガイド速度
		Low,									// 低速
		Middle,									// 中速
		Fast									// 高速
	}
}
