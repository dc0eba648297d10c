using	System;
using	System.Windows.Forms;

namespace TeleScope
{
	/// <summary>
	/// ユーザープロファイル格納エリア
	/// </summary>
	public class MyProfile
	{
		/// <summary>
		/// XmlSerializer writes every public field under its own name. Renaming a field leaves its
		/// saved value unread, so it comes back as 0, false or null.
		/// </summary>
		public string	PortName ;				// シリアルポート、プロファイル名
		public bool		EZEUS ;					// E-ZEUS モード
		public bool		DriveOff ;				// 駆動モーターOffフラグ

		public bool		NoCamera ;				// ＣＣＤｶﾒﾗなし

		// CCDカメラ
		public string	ImageName ;				// ＣＣＤｶﾒﾗ画像名
		public int		ST2K;					// ＣＣＤカメラ ST-2000XMｲﾝﾀｰﾌｪｲｽ 使用フラグ
		public bool		FlipHorizontal ;		// ＣＣＤｶﾒﾗ 反転 水平
		public bool		FilpVertical ;			// ＣＣＤｶﾒﾗ 反転 垂直
		public bool		main_sub ;				// ＣＣＤｶﾒﾗ 副鏡筒 Off/On true=副鏡筒 on
		public	bool	TeleType;				// ＣＣＤカメラ　" ¥"の文字バッファー仕様
		public int		CameraVH ;				// ＣＣＤｶﾒﾗ　1=水平・反射  0=垂直
		public int		main_ST2K;				// ＣＣＤカメラ ST-2000XMｲﾝﾀｰﾌｪｲｽ 使用フラグ
		public bool		main_TeleType;			// ＣＣＤカメラ　" ¥"の文字バッファー仕様
		public int		main_CameraVH ;			// ＣＣＤｶﾒﾗ　1=水平・反射  0=垂直
		public int		sub_ST2K;				// ＣＣＤカメラ ST-2000XMｲﾝﾀｰﾌｪｲｽ 使用フラグ
		public bool		sub_TeleType;			// ＣＣＤカメラ　" ¥"の文字バッファー仕様
		public int		sub_CameraVH ;			// ＣＣＤｶﾒﾗ　1=水平・反射  0=垂直
		public double	CameraAngle ;			// ＣＣＤｶﾒﾗ 角度

		// 観測地情報
		public double	SiteLatitude ;			// 観測地点　緯度
		public double	SiteLongitude ;			// 観測地点　経度
		public double	SiteElevation ;			// 観測地点　標高

		// ＡＧＳ情報
		public int		TeleScope ;				// ＡＧＳ 機種
		public int		FocusLength;			// ＡＧＳ 焦点距離
		public int		ApertureDiameter;		// ＡＧＳ 口径
		public bool		ForkMount ;				// ＡＧＳ フォーク式架台

		// 消灯モード
		public bool		StarChart ;				// 消灯モード

		// Park & Home座標
		public bool		IsPark ;				// 初期ポジションは、特定位置に固定
		public double	ParkAzi ;				// 	ユーザー指定　固定方位
		public double	ParkAlt ;				// 　　　　　　　固定高度
		public double	ParkRA ;				// 　　　　　　　赤経
		public double	ParkDec ;				// 　　　　　　　赤緯
		public double	HomeAzi ;				//			   ホーム方位
		public double	HomeAlt ;				//　　　　　　　ホーム高度

		// アラーム関係
		public bool		AlarmOn ;				// アラームＯＮ／ＯＦＦフラグ
		public int		AlarmPeriod ;			// アラーム周期

		// 追尾速度関係
		public int		RoundPulseRA ;			// 追尾速度パルス数　赤経
		public int		RoundPulseDec ;			// 　　　　　　　　　赤緯
		public int		PreannouncePulseRA ;	// 予告パルス数　赤経
		public int		PreannounsePulseDec ;	// 　　　　　　　赤緯

		// モーター駆動コントロール
		public bool		RAmotor ;				// 赤経方向のコントロールメモ
		public bool		Decmotor ;				// 赤緯方向のコントロールメモ

		// 追尾精度の設定
		public int		timerPeriod ;			// タイマー周期 mSec
		public double	TimeRange ;				// 追尾補正基準時間
		public bool		ManualPulse ;			// 追尾レート手動調整モード
		public bool		InitialSet ;			// 初期設定済フラグ (初めてｱﾌﾟﾘを実行した時は赤経・赤緯原点が
												//	45deg近くに移動する。「はい」で指示されたポジションに保管する)

		// 赤経・赤緯の原点座標
		public double	RAOffset ;				// 赤経原点座標	 -180<x=180.0
		public double	DecOffset ;				// 赤緯原点座標	 -90<x<=+90

		// パルス追尾スピード
		public double	PulseRateRA ;			// 赤経パルス追尾スピード
		public double	PulseRateDec ;			// 赤緯パルス追尾スピード

		// フォーカスPC-GAGEの自動スタート
		public string	FocusPName ;			// フォーカサー用ポート名
		public int		GageNo ;					// プロファイルIDｰとフォーカスソフトも同じ

		// ＧＯＴＯ座標モニタ
		public bool		DisplayGoto ;			// GOTO座標モニタ

		// ｷｬﾌﾞﾚｰﾀﾎﾟｲﾝﾀおよびﾊﾟｰｷﾝｸﾞｵｰﾃｨﾝｸﾞ機能
		public bool		EnableCP ;				// CPおよびPA機能をするかどうか

		public double	CPRAFinE;				// CPの赤経の最終結果(EAST)					
		public double	CPRAFinW;				// CPの赤経の最終結果(WEST)					
		public double	CPDecFinE;				// CPの赤緯の最終結果(EAST)					
		public double	CPDecFinW;				// CPの赤緯の最終結果(WEST)	
					
		// 極軸を立てる方法					
		public bool OneTurn;					// 首の振る回数が複数でもOneTurnだけにしたい場合					
		public int ForceSOP;					// ForceSOPによって自分が設置したい場所へ持っていくことを強制させる機能					

		// 鏡像
		public bool Noninverted;				// 北南方向検査結果

		// E-ZEUSⅡ用					
		public bool East;						// テーブルの傾きがWESTかEASTを判断するフラグ、true=	EAST

		public int Version;						// E-ZEUSⅡのファームウェアバージョン、3はE-ZEUSⅡ V3の意味
	
		// ファームバージョン3用
		public int SlowDownRA;					// 赤経減速スピードパルス数
		public int SlowDownDec;					// 赤緯減速スピードパルス数

		public int BacklashRa;					// 赤経バックラッシュ補正数
		public int BacklashDec;					// 赤緯バックラッシュ補正数

		public int Tracking_Mode;				// 追尾モードを記録するための変数					

		public double MoonRate;					// 月の追尾レート
		public double SunRate;					// 太陽の追尾レート
		public double KingsRate;				// キングレートの追尾レート
		public double LandscapeRate;			// 追尾速度可変モードの調整場所

		public bool StoreTraking;

		public bool _RA;						// 赤経赤緯のモーター回転方向
		public int _Step;						// Dec移動後、RA移動

		public int _m_RA;						// 赤経最後の方向
		public int _m_Dec;						// 赤緯最後の方向

		// E-ZEUS
		public bool ChangePulse;				// E-ZEUS専用パルス追尾制御
		public double BkRA_MOA;					// 赤経バックラッシュ補正　分秒
		public int PreRA_MOA;					// 赤経予告パルス 赤緯予告パルス 分秒
		public int PreDec_MOA;
		public int HandRA_MOA;					// 赤経ハンドパルス 赤緯ハンドパルス 分秒
		public int HandDec_MOA;

		public bool Profile210;					// このプロファイル210以上のモード

		// Metcalf
		public int Metcalf_Drive;				// 11：1、20：1、22：1、33：1、44：1
		public double Metcalf_Rate_RA;			// Metcalf駆動レート補正値、RA
		public double Metcalf_Rate_Dec;			// Metcalf駆動レート補正値、Dec
		public double MoonTime_Rate;			// 月時間レート補正値
		public double SolarTime_Rate;			// 太陽時間レート補正値

		// メトカーフ 片面 110％の移動
		public double Metcalf_RA_p;
		public double Metcalf_RA_m;
		public bool Metcalf_RA_equal;			// true=equal

		public double Metcalf_Dec;				// Dec 片面110％の移動

		// Metcalf　オーバーゴー（安全运転）
		public double OverTime;					// 秒単位
		public int OverCont;					// インターバルカウンター
		public bool ov_inarea;					// true＝エリア範囲内
		public double ov_minra;					// エリア赤経minum
		public double ov_maxra;					// エリア赤経maxim

		// Other
		public bool emulator;					// エミュレータ実行モード
		public int testmode;					// テストモード	0=OFF		1=TEST
		public int errcount;					// テストエラー数

		public bool		MsgOption;				//メッセージ出力設定：2015.10.26 追加  (true=まだ表示していない、false=もう表示しない)

		/// <summary>
		/// プロファイルの読み出し
		/// </summary>
		/// <param name="mp"></param>
		/// <returns></returns>
		public MyProfile ReadProfile(MyProfile mp)
		{
			string fpath = null;
			System.Xml.Serialization.XmlSerializer serializer;
			System.IO.FileStream fs = null;

			try
			{
				string dirname = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
				fpath = System.IO.Path.Combine(dirname, "Aries");

				// 設定ファイルを決定
				System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
				string profileName = System.IO.Path.GetFileNameWithoutExtension(assembly.Location);
				// The file holds XML despite the .ini extension. Its name follows the assembly
				// file name, so renaming the assembly starts from a fresh profile.
				fpath = System.IO.Path.Combine(fpath, profileName + ".ini");

				// シリアライザ
				serializer = new System.Xml.Serialization.XmlSerializer(mp.GetType());

				// ファイルを開く
				fs = new System.IO.FileStream(fpath, System.IO.FileMode.Open);

				// デシリアライズ
				mp = serializer.Deserialize(fs) as MyProfile;

				// 開いたファイルを閉じる
				fs.Close();
			}
			catch (Exception)
			{
				// Any failure ends here, including a missing file on first run or an unreadable
				// one. Only the fields below are set; all others keep what the passed object
				// already held.

				// 開いたファイルを閉じる
				if (fs != null)
					fs.Close();

				mp.PortName = "COM1";
				mp.EZEUS = false;
				mp.DriveOff = false;

				mp.TeleScope = 1;	// ED90mm
				mp.ST2K = 0;		// CCD電源なし
		
				mp.SiteLatitude = 33.92166666666667;	// 緯度
				mp.SiteLongitude = -134.65944444444446;	// 経度
				mp.SiteElevation = 1.0;					// 標高

				mp.FocusPName = "COM2";
				mp.GageNo = 0;
	
				mp.ForkMount = false;					// ＡＧＳ フォーク式架台

				mp.FocusLength = 1800;					// ＡＧＳ 焦　点　距　離
				mp.ApertureDiameter = 200;				// ＡＧＳ D値

				// AGSを使う場合
				mp.RAmotor = false;
				mp.Decmotor = false;

				// テストモード
				mp.testmode = 0;

				// 仰角・調整値
				mp.RAOffset = 0;						// 赤経原点座標	 -180<x=180.0
				mp.DecOffset = 0;						// 赤緯原点座標	 -90<x<=+90

				// パルスレート
				mp.PulseRateRA = 0.6;					// 赤経パルス追尾スピード
				mp.PulseRateDec = 0.8;					// 赤緯パルス追尾スピード

				// 周期
				mp.timerPeriod = 500;

				// E-ZEUS専用
				mp.ChangePulse = false;
				mp.BkRA_MOA = -1.0;						// 赤経バックラッシュ補正
				mp.PreRA_MOA = -1;						// 赤経予告パルス
				mp.PreDec_MOA = -1;						// 赤緯予告パルス
				mp.HandRA_MOA = -1;						// 赤経ハンドパルス 
				mp.HandDec_MOA = -1;					// 赤緯ハンドパルス 
				mp.Profile210 = false;					// V2.10以降はtrue
			}

			// プロファイルに記録がない場合は0.0がセットされているので、デフォルトをセットする
			if (mp.PulseRateRA == 0.0)					// 赤経パルス追尾スピード
				mp.PulseRateRA = 0.6;
			// These checks run after both paths. A user value of exactly zero can never survive a
			// reload, because it is always replaced by the default.
			if (mp.PulseRateDec == 0.0)					// 赤緯パルス追尾スピード
				mp.PulseRateDec = 0.8;
			if (mp.timerPeriod == 0)					// タイマー設定
				mp.timerPeriod = 500;
			if (mp.ImageName == null)					// CCD画像名
				mp.ImageName = "EZEUSZ.bmp";
			if (mp.TimeRange == 0)						// 追尾タイミング範囲
				mp.TimeRange = 0.6;
			if (mp.OverTime == 0)						// Over-Go秒速
				mp.OverTime =2;
			if (mp.MoonTime_Rate == 0)					// US Moon Time
				mp.MoonTime_Rate = 0.963462133;
			if (mp.SolarTime_Rate == 0)					// US Solar Time
				mp.SolarTime_Rate = 0.997269572;
			if (mp.MoonRate == 0)						// Moon Rate
				mp.MoonRate = 0.963498850;
			if (mp.SunRate == 0)						// Sun Rate
				mp.SunRate = 0.997269710;
			if (mp.KingsRate == 0)						// King Rate
				mp.KingsRate = 0.9995834222737819;
			if (mp.LandscapeRate == 0)					// Landscape
				mp.LandscapeRate = 0.5;

			// This runs once for a profile saved without Profile210. The E-ZEUS values are reset
			// to -1 and the flag is set, so the next WriteProfile stops the reset from repeating.
			if (mp.Profile210 == false)					// V2.10以前
			{
				mp.ChangePulse = false;					// EASY PULSE
				mp.BkRA_MOA = -1.0;						// 赤経バックラッシュ補正
				mp.PreRA_MOA = -1;						// 赤経予告パルス
				mp.PreDec_MOA = -1;						// 赤緯予告パルス
				mp.HandRA_MOA = -1;						// 赤経ハンドパルス 
				mp.HandDec_MOA = -1;					// 赤緯ハンドパルス 
				mp.Profile210 = true;					// V2.10以降はtrue
			}

			// This is a new object when the file was read, otherwise the same object that was
			// passed in.
			return mp;
		}

		/// <summary>
		/// プロファイルの書き込み
		/// </summary>
		/// <param name="mp"></param>
		public void WriteProfile(MyProfile mp)
		{
			string fpath = null ;
			System.Xml.Serialization.XmlSerializer serializer;
			System.IO.FileStream fs = null ;

			try
			{
				// 保存フォルダ
				string dirname = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
				fpath = System.IO.Path.Combine(dirname, "Aries");
				// Only writing creates the folder. Reading never does, so reads fall back to
				// defaults until the first save.
				System.IO.Directory.CreateDirectory(fpath);

				// 設定ファイルを決定
				System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
				string profileName = System.IO.Path.GetFileNameWithoutExtension(assembly.Location);
				fpath = System.IO.Path.Combine(fpath, profileName + ".ini");

				// シリアライザ
				serializer = new System.Xml.Serialization.XmlSerializer(mp.GetType());

				//ファイルの新規作成
				fs = new System.IO.FileStream(fpath, System.IO.FileMode.Create);

				// シリアライズ
				serializer.Serialize(fs, mp);

				// 開いたファイルを閉じる
				fs.Close();
			}
			catch (Exception)
			{
				// Every error is caught and not passed on, so callers cannot tell whether the file
				// was written. A file opened before the error is closed.
				if (fs != null)
				{
					fs.Close();
				}
			}
		}
	}        

	/// <summary>
	///  ユーテリティークラス
	/// </summary>
	public partial class Utility
	{
		/// <summary>
		/// Both are in degrees and start at 0. Every conversion below reads them, so they must be
		/// set first.
		/// </summary>
		static public double Latitude;
		static public double Longitude;

		/// <summary>
		/// 赤道座標系から地平座標系への変換メソッド群
		/// </summary>
		/// <param name="utc"></param>
		/// <param name="RA"></param>
		/// <param name="Dec"></param>
		/// <returns></returns>
		static public double ToAzimuth(System.ValueType utc, double RA, double Dec)
		{
			double Az;
			double local_sidereal_time;
			double numerator, denominator;

			// ローカル恒星時を求める
			local_sidereal_time = Utility.ToLocalSiderealTime(utc, Longitude);

			// 時角[hrs]
			local_sidereal_time -= RA;

			// 時角[deg]
			local_sidereal_time *= 15;

			// 方位角を計算
			numerator = -Math.Cos(Math.PI * Dec / 180) * Math.Sin(Math.PI * local_sidereal_time / 180);
			// An object on the meridian can make this zero. A nonzero numerator then divides to
			// infinity, and Atan returns ±90 without throwing.
			denominator = Math.Cos(Math.PI * Latitude / 180) * Math.Sin(Math.PI * Dec / 180);
			denominator -= Math.Sin(Math.PI * Latitude / 180) * Math.Cos(Math.PI * Dec / 180) * Math.Cos(Math.PI * local_sidereal_time / 180);

			numerator = numerator / denominator;
			Az = Math.Atan(numerator);

			// Atan gives -90..+90. The shift below moves results with a positive denominator out
			// by 180, so the result lies in -180..+180.
			Az = Az * 180 / Math.PI;

			// 象限２，３ならば
			if (denominator > 0)
			{
				if (numerator < 0)
					Az = Az + 180;
				else
					Az = Az - 180;
			}

			return Az;
		}

		/// <summary>
		/// 赤道座標系から地平座標系への変換メソッド群
		/// </summary>
		/// <param name="utc"></param>
		/// <param name="RA"></param>
		/// <param name="Dec"></param>
		/// <returns></returns>
		static public double ToAltitude(System.ValueType utc, double RA, double Dec)
		{
			double Al;
			double local_sidereal_time;

			// ローカル恒星時を求める
			local_sidereal_time = Utility.ToLocalSiderealTime(utc, Longitude);

			// 時角
			local_sidereal_time -= RA;

			// 時角[deg]
			local_sidereal_time *= 15;
			// Only values above 360 are reduced. Negative hour angles pass through unchanged,
			// which Cos accepts. Example: LST 10 h, RA 8 h gives 2 h, which is 30°.
			if (local_sidereal_time > 360)
				local_sidereal_time -= (int)(local_sidereal_time / 360.0d) * 360;

			// 高度を計算
			// ラジアン角計算
			double r = Math.Sin(Math.PI * Latitude / 180) * Math.Sin(Math.PI * Dec / 180);
			r += Math.Cos(Math.PI * Latitude / 180) * Math.Cos(Math.PI * Dec / 180) * Math.Cos(Math.PI * local_sidereal_time / 180);
			Al = Math.Asin(r);

			Al = Al * 180 / Math.PI;

			return Al;
		}

		/// <summary>
		/// 方位、高度より赤経を求める
		/// </summary>
		/// <param name="ut"></param>
		/// <param name="Az"></param>
		/// <param name="Al"></param>
		/// <returns></returns>
		static public double ToRightAscension(System.ValueType ut, double Az, double Al)
		{
			double RA, LocalSiderealTime;
			double numeratorRA, denominatorRA, Ans;

			// The sign tests below replace Atan2. The angle ends in 0..2π and becomes 0..24 h
			// after the ×12/π step. Example: π/2 gives 6 h.
			numeratorRA = Math.Cos(Math.PI * Latitude / 180) * Math.Sin(Math.PI * Al / 180) + Math.Sin(Math.PI * Latitude / 180) * Math.Cos(Math.PI * Al / 180) * Math.Cos(Math.PI * Az / 180);
			denominatorRA = Math.Cos(Math.PI * Al / 180) * Math.Sin(Math.PI * Az / 180);

			Ans = denominatorRA / numeratorRA;

			// 赤経座標を求める y / x
			RA = Math.Atan(Ans);

			// 求まった赤経がマイナスなら３６０度を加える
			if (numeratorRA < 0)
				RA = RA + Math.PI;
			else if ((numeratorRA > 0) && (denominatorRA < 0))
				RA = RA + (Math.PI + Math.PI);

			// ラジアン角計算　⇒　時間角
			RA = RA * 12 / Math.PI;

			// ローカル恒星時を求める
			LocalSiderealTime = Utility.ToLocalSiderealTime(ut, Longitude);

			// 時角
			LocalSiderealTime = LocalSiderealTime - RA;

			// 時角がマイナスなら２４時間を加える
			if (LocalSiderealTime < 0)
				LocalSiderealTime += 24;

			return LocalSiderealTime;
		}

		/// <summary>
		/// 方位、高度より赤緯を求める
		/// ASINの演算結果はラジアン角で返る
		/// </summary>
		/// <param name="ut">UT（世界時）</param>
		/// <param name="Az">方位</param>
		/// <param name="Al">高度</param>
		/// <returns></returns>
		static public double ToDeclination(System.ValueType ut, double Az, double Al)
		{
			double Deg, Rad;
			double Ans;

			// The ut argument does not enter this result; only Al, Az and Latitude do.
			Ans = Math.Sin(Math.PI * Al / 180) * Math.Sin(Math.PI * Latitude / 180);
			Ans -= Math.Cos(Math.PI * Al / 180) * Math.Cos(Math.PI * Latitude / 180) * Math.Cos(Math.PI * Az / 180);
			Rad = Math.Asin(Ans);

			// 度に変換
			Deg = Rad * 180 / Math.PI;

			return Deg;
		}

		/// <summary>
		/// ローカル恒星時を求める
		/// </summary>
		/// <param name="ut">UT（世界時）</param>
		/// <returns></returns>
		static public double LocalSiderealTime(System.ValueType ut)
		{
			return Utility.ToLocalSiderealTime(ut, Longitude);
		}

		/// <summary>
		/// 恒星の日周運動を求める
		/// </summary>
		/// <param name="ut"></param>
		/// <param name="Dec"></param>
		/// <returns></returns>
		static public double SettingStarTime(System.ValueType ut, double Dec)
		{
			double z, h;
			double temp, LocalTime;

			LocalTime = Utility.ToLocalSiderealTime(ut, Longitude);

			// 一日運動量を求める
			z = 90.0-Dec;
			// With z at 0 or 180 the tangent would divide by zero or by a value near zero, so the
			// limits are set directly.
			if(z == 0)
				h = 1;
			else if(z == 180.0)
				h = -1;
			else
				h = Math.Tan(Latitude * Math.PI / 180)/Math.Tan(z * Math.PI / 180);

			// Asin needs -1..1, so the value is held at ±0.99. Asin(0.99) is about 81.9°, which is
			// 5.46 h.
			if(h >= 1.0)
				h = 0.99;
			else if(h <= -1.0)
				h = -0.99;

			// The lowest possible value is about 0 - 6 - 5.46, so one +24 always brings the result
			// into 0..24. Example: with h = 0, the result is LST - 6.
			temp = LocalTime - 6 - Math.Asin(h)*180/Math.PI/15;
			
			// 負数の場合は加算
			if(temp < 0)
				temp = temp + 24.0;

			return temp;
		}

		/// <summary>
		/// 赤経(RA)から表示タイプ「○h○m○.○s」のstring型に変換する
		/// </summary>
		/// <param name="RA"></param>
		/// <returns></returns>
		static public string ConvertRAToString(double RA)
		{
			string sdata = null;
			int h, m, s, ms;

			h = (int)RA;								// 時
			m = (int)((RA - h) * 60);					// 分
			// Each part uses the whole units already taken, so the remainders stay within 0..59.
			s = (int)((RA - h - m / 60.0d) * 3600);		// 秒
			ms = (int)((RA - h - m / 60.0d - s / 3600.0d) * 3600 * 1000);	// ミリ秒
			// This rounds milliseconds to tenths of a second. 949 ms becomes 999/100 = 9. 960 ms
			// becomes 1010/100 = 10, which carries into the seconds below.
			ms = ms + 50;
			ms = ms / 100;

			if (ms >= 10)
			{
				ms = ms - 10;
				s = s + 1;
				if (s >= 60)
				{
					s = s - 60;
					m = m + 1;
					if (m >= 60)
					{
						m = m - 60;
						h = h + 1;
						if (h >= 24)
							h = h - 24;
					}
				}
			}

			// Fields have no zero padding. Example: "5h3m7.2s".
			sdata = "";
			sdata += h.ToString();
			sdata += "h";

			sdata += m.ToString();
			sdata += "m";

			sdata += s.ToString();
			sdata += ".";

			sdata += ms.ToString();
			sdata += "s";

			return sdata;
		}

		/// <summary>
		/// 赤緯(Dec)から表示タイプ「+○*○'○.○"」のstring型に変換する
		/// </summary>
		/// <param name="Dec"></param>
		/// <returns></returns>
		static public string ConvertDecToString(double Dec)
		{
			string sdata = null;
			int d, m, s, ms;
			bool BO = true;

			// The sign is split off first so every part is formatted from a non-negative value.
			// Example: -0.5 gives "-0*30'0.0\"".
			if (Dec < 0)
			{
				BO = false;
				Dec = Math.Abs(Dec);
			}

			d = (int)Dec;							// °
			m = (int)((Dec - d) * 60);				// '
			s = (int)((Dec - d - m / 60.0d) * 3600);// "
			ms = (int)((Dec - d - m / 60.0d - s / 3600.0d) * 3600 * 1000);	// ms
			ms = ms + 50;
			ms = ms / 100;

			if (ms >= 10)
			{
				ms = ms - 10;
				s = s + 1;
				if (s >= 60)
				{
					s = s - 60;
					m = m + 1;
					if (m >= 60)
					{
						m = m - 60;
						d = d + 1;
						if (d >= 90)
						{
							d = 180 - d;
						}
					}
				}
			}
			if (BO == true) sdata = "+";
			else sdata = "-";

			sdata += d.ToString();
			sdata += "*";

			sdata += m.ToString();
			sdata += "'";

			sdata += s.ToString();
			sdata += ".";

			sdata += ms.ToString();
			sdata += "\"";

			return sdata;
		}

		/// <summary>
		/// 恒星時の計算
		/// </summary>
		/// <param name="utc"></param>
		/// <returns></returns>
		static private double ToSiderealTime(System.ValueType utc)
		{
			double st;
			double Julius;

			Julius = Utility.ToJuliusDate(utc);							// 2006.7.8 編集

			// 2440000.5 = 1968年５月２４日０時を基準とする
			Julius = Julius - 2440000.5;

			// The result is in hours. Julius is counted in days from the base set above.
			st = 24 * (0.67239 + 1.00273781 * Julius);

			// 演算結果が24(最大を越えたら)
			while (st >= 24)
			{
				st = st - (int)(st / 24.0d) * 24;
			}

			return st;
		}

		/// <summary>
		/// ローカル恒星時を求める
		/// </summary>
		/// <param name="utc"></param>
		/// <param name="longitude"></param>
		/// <returns></returns>
		static private double ToLocalSiderealTime(System.ValueType utc, double longitude)
		{
			double Locals_st;

			// Longitude is subtracted, so a negative value moves local time later. Example: -135°
			// adds 9 h. A single ±24 correction assumes the sum is within one day either side.
			Locals_st = Utility.ToSiderealTime(utc) - longitude / 15;

			// 演算結果がマイナスなら２４時間を加える
			if (Locals_st < 0)
				Locals_st += 24;

			// 行き過ぎたら２４時間減らす
			if (Locals_st > 24)
				Locals_st -= 24;

			return Locals_st;
		}

	}
}
