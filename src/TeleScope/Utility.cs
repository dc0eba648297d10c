using	System;

namespace TeleScope
{
	/// <summary>
	///  ユーテリティークラス（ユリウス日）
	/// </summary>
	public partial class Utility
	{
		/// <summary>
		/// 世界時からユリウス日を求める（日の端数を含む）
		/// Example: 2000-01-01 12:00 UT gives 2451545.0.
		/// </summary>
		/// <param name="utc">UT（世界時）の DateTime</param>
		/// <returns></returns>
		static public double ToJuliusDate(System.ValueType utc)
		{
			DateTime dt = (DateTime)utc;

			// DateTime.Ticks counts 100 ns from 0001-01-01 00:00, which is Julian date 1721425.5.
			return 1721425.5 + dt.Ticks / (double)TimeSpan.TicksPerDay;
		}
	}
}
