/*
 * Drives a telescope mount through EZEUS.EZEUSCtrl and keeps a running estimate of where it
 * points. Nearly all state is static, so every DriverLib instance shares one connection, one
 * profile, one timer and one position estimate. Commands such as Sync, Goto, MoveRA and PulseGuide
 * run on the caller's thread. A System.Threading.Timer calls TimerProc every timerPeriod ms, and
 * TimerProc runs GetPosition, which turns motor counter changes into RA/Dec updates, chains the
 * legs of a pole-crossing goto and applies the Metcalf correction. Commands that reset the counter
 * reference stop the timer and hold its monitor so GetPosition cannot run in between. The
 * parameterless constructor must run first to load the profile and create the timer, and Connect
 * then starts the timer.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading;

namespace TeleScope
{
	/// <summary>
	/// Derives from MarshalByRefObject, so callers in another application domain reach this object
	/// by reference; state still lives in the static fields below.
	/// </summary>
	public class DriverLib : MarshalByRefObject
	{
		public delegate void SetupEventHandler(Object sender, EventArgs e);
		public static event SetupEventHandler SetupHandler;
		/// <summary>
		/// Copies the event into a local before the null check, so a handler removed on another
		/// thread between the check and the call cannot cause a null call; each raise_ method below
		/// uses the same pattern.
		/// </summary>
		protected static void raise_SetupHandler(Object sender, EventArgs e)
		{
			SetupEventHandler handler = SetupHandler;
			if (handler != null)
			{
				handler(sender, e);
			}
		}
		public delegate void ConnectEventHandler(Object sender, bool connect, bool com);
		public static event ConnectEventHandler ConnectHandler;
		protected static void raise_ConnectHandler(Object sender, bool connect, bool com)
		{
			ConnectEventHandler handler = ConnectHandler;
			if (handler != null)
			{
				handler(sender, connect, com);
			}
		}

		public delegate void EzeusSetupEventHandler(Object sender, MyProfile Mypro);
		public static event EzeusSetupEventHandler EzeusSetupHandler;
		protected static void raise_EzeusSetupHandler(Object sender, MyProfile mp)
		{
			EzeusSetupEventHandler handler = EzeusSetupHandler;
			if (handler != null)
			{
				handler(sender, mp);
			}
		}

		public delegate DialogResult MessageDialogEventHandler(Object sender, string msg, bool side);
		public static event MessageDialogEventHandler MessageDialogHandler;
		/// <summary>
		/// Returns the subscriber's answer, or DialogResult.None when no handler is attached; with
		/// several handlers the multicast call returns the last handler's result.
		/// </summary>
		protected static DialogResult raise_MessageDialogHandler(Object sender, string msg, bool side)
		{
			MessageDialogEventHandler handler = MessageDialogHandler;
			DialogResult s;
			if (handler != null)
			{
				s = handler(sender, msg, side);
			}
			else
			{
				s = DialogResult.None;
			}
			return s;
		}
		/// <summary>
		/// Pointing-correction coefficients loaded by GetProfile. CorrectPointRA and
		/// CorrectPointDec pick the E or W pair from the mount side, and use them only while
		/// CP_Enable is true.
		/// </summary>
		public static bool CP_Enable = false;
		public static double CP_RA_E = 0.0;
		public static double CP_RA_W = 0.0;
		public static double CP_Dec_E = 0.0;
		public static double CP_Dec_W = 0.0;
		private static bool m_Connected = false;
		private static bool m_Slewing = false;
		private static TelescopeSide m_Side = TelescopeSide.TeleEast;
		private static bool m_Park = false;
		private static bool m_Guide = false;
		private static bool m_COM = false;
		private static double m_RA = 0.0;
		private static double m_Dec = 0.0;
		private static double m_Altitude = 0.0;
		private static double m_Azimuth = 0.0;
		/// <summary>
		/// Set from the sign of m_Azimuth (&gt;= 0 gives true). Together with m_Noninverted it
		/// decides the reported side and the sign of every Dec move: the East property returns
		/// m_East XOR m_Noninverted.
		/// </summary>
		private static bool m_East = false;
		private static bool m_EastEnable = false;
		private static bool m_CameraAngleEnable = false;
		/// <summary>
		/// GetPosition toggles this whenever the azimuth sign changes without a pole fold, so
		/// m_East XOR m_Noninverted stays the same while the mount tracks across the meridian. Sync
		/// sets it from the side the user confirms.
		/// </summary>
		private static bool m_Noninverted = false;
		private static double TimeRange = 0.0;
		private static bool m_ReSyncEnable = false;
		private static double m_ReSyncRA = 0.0;
		private static double m_ReSyncDec = 0.0;
		/// <summary>
		/// Bit flags. Value 1 makes Sync choose the pier side from one remembered answer held in
		/// m_ForceSide. Value 2 makes Goto skip the meridian dialog and use the quadrant path rules
		/// instead.
		/// </summary>
		private static int m_ForceSOP = 0;
		// Not Force = 0, Force East = 1, Force West = 2
		private static int m_ForceSide = 0;
		private static double m_TargetRA = 0.0;
		private static double m_TargetDec = 0.0;
		private static bool IsGuiding = false;
		private static double GuideRateRA = 0.0;
		private static double GuideRateDec = 0.0;
		private static double GuidePPSRA = 0.0;
		private static double GuidePPSDec = 0.0;
		/// <summary>
		/// Start tick (masked non-negative) and length in ms of the last East/West guide pulse;
		/// IsPulseGuiding uses them to abort an RA pulse that outlasts its time. Dec pulses do not
		/// set them.
		/// </summary>
		private static int PulseTick = 0;
		private static int PulseTime = 0;
		/// <summary>
		/// True from a successful GotoRA/GotoDec call until GetPosition sees that axis stop. Moving
		/// reports them, and InSiderealDrive and DecNotDrive apply stricter stop tests while they
		/// are set.
		/// </summary>
		private static bool IsGotoRA = false;
		private static bool IsGotoDec = false;
		private static double GotoRA = 0.0;
		private static double GotoDec = 0.0;
		/// <summary>
		/// State of the two-leg pole-crossing goto. PreRA/PreDec mark the first leg, the Finish
		/// flags record which axis has stopped, and NextRA/NextDec hold the relative second-leg
		/// move that GetPosition starts.
		/// </summary>
		private static bool PreRA = false;
		private static bool PreDec = false;
		private static bool PreRAFinish = false;
		private static bool PreDecFinish = false;
		private static double NextRA = 0.0;
		private static double NextDec = 0.0;
		/// <summary>
		/// Set only by Goto, not MoveTo. Whichever axis stops last, with both flags cleared, snaps
		/// m_RA/m_Dec to GotoRA/GotoDec.
		/// </summary>
		private static bool onGotoRA = false;
		private static bool onGotoDec = false;
		private static bool OverPole = false;
		/// <summary>
		/// OverDD is the extra Dec travel past the pole on a two-leg goto. OverDDFinish true means
		/// that travel is already part of the first Dec leg, so GetPosition goes straight to the
		/// second leg.
		/// </summary>
		private static bool OverDDFinish = false;
		private static double OverDD = 0.0;
		/// <summary>
		/// Profile offsets that move the pole-side waypoint of a two-leg goto: hours added to the
		/// LST ± 6 point, and degrees added to the 89° Dec.
		/// </summary>
		private static double RAOffset = 0.0;
		private static double DecOffset = 0.0;
		private static bool m_ForkMount = false;
		private static double m_Aperturearea = 0.0;
		private static double m_Aperturediameter = 0.0;
		private static double m_Focallength = 0.0;
		private static double m_SiteLatitude = 0.0;
		private static double m_SiteLongitude = 0.0;
		private static double m_SiteElevation = 0.0;
		private static string[] direction;
		private static bool inhibitMsg = false;
		private static bool MsgOpt = false;
		/// <summary>
		/// Half-width in hours of the overdrive window around an RA goto target; the constructor
		/// sets it to the profile OverTime / 60, so 15 gives 0.25 h.
		/// </summary>
		private static double m_Over = 0.0;
		/// <summary>
		/// Set to 1 while an RA goto runs with RADirection false (a positive RATmp). Only then does
		/// GetPosition watch the ov_ window and abort a goto that leaves the window after entering
		/// it.
		/// </summary>
		private static int m_RaDirection = 0;
		/// <summary>
		/// ov_MinRA..ov_MaxRA is the window around the target. ov_Overlap means the window wraps
		/// past 0/24 h, so membership is tested with OR instead of AND. ov_InArea latches once the
		/// estimate has entered the window.
		/// </summary>
		private static bool ov_Overlap = false;
		private static bool ov_InArea = false;
		private static double ov_MinRA = 0.0;
		private static double ov_MaxRA = 0.0;
		/// <summary>
		/// Profile choice for a meridian flip: true moves both axes at once through the pole, false
		/// uses the two-leg waypoint route.
		/// </summary>
		private static bool OneTurn = false;
		private static MyProfile Mypro = null;
		/// <summary>
		/// Filled by QuadrantSet. LLST holds the boundaries LST, LST+6, +12 and +18 h wrapped into
		/// 0..24, and LL lists their indices in ascending boundary order.
		/// </summary>
		private static double[] LLST = new double[4];
		private static int[] LL = new int[4];
		/// <summary>
		/// Shared by all instances. Its delegate is bound to the instance whose parameterless
		/// constructor ran last, and the timer object also serves as the monitor that keeps
		/// commands and GetPosition apart.
		/// </summary>
		private static System.Threading.TimerCallback timerDelegate;
		private static System.Threading.Timer timer;
		private static int timerPeriod = 0;
		/// <summary>
		/// Counter pulses per full turn of each axis, plus the preannounce counts. The
		/// constructor's 1296000 stays only until SetInitialPosition reads or writes the real
		/// values.
		/// </summary>
		private static int RDPulseRA = 0;
		private static int RDPulseDec = 0;
		private static int PAPulseRA = 0;
		private static int PAPulseDec = 0;
		/// <summary>
		/// Derived scales: PPH is pulses per RA hour (RDPulseRA / 24), PPD is pulses per Dec degree
		/// (RDPulseDec / 360), and PPSH is the tracking pulses per hour that AdjustRAPos predicts
		/// with.
		/// </summary>
		private static double PPH = 0.0;
		private static double PPD = 0.0;
		private static double PPSH = 0.0;
		/// <summary>
		/// Counter readings at the last position update; GetPosition compares new readings with
		/// them. TickTime is the masked TickCount taken with that reading.
		/// </summary>
		private static int RAPosition = 0;
		private static int DecPosition = 0;
		private static int TickTime = 0;
		/// <summary>
		/// Per-ms tolerances derived from the profile pulse rates. InSiderealDrive and DecNotDrive
		/// multiply them by the elapsed ms to decide whether an axis moved by more than tracking.
		/// </summary>
		private static double ACErrorRA = 0.0;
		private static double ACErrorDec = 0.0;
		/// <summary>
		/// Half the timer period. It is added before elapsed ms are divided by the period, so the
		/// whole number of periods is rounded to nearest.
		/// </summary>
		private static int Rcvt = 0;
		private static double AcceptableErrorRA = 0.0;
		private static double AcceptableErrorDec = 0.0;
		/// <summary>
		/// Set to PPH, one RA hour of pulses. SetInitialPosition adds the counter offset to RA only
		/// while the counter is below it.
		/// </summary>
		private static int AvailableTime = 0;
		/// <summary>
		/// Controller version from GetVersion; tracking-rate changes are sent only when it equals
		/// 1.
		/// </summary>
		private static int _Ver = 0;
		/// <summary>
		/// Mode 0 uses rate 1 and modes 1–4 use the moon, sun, kings and landscape factors. The
		/// factor scales RDPulseRA before ChangeTrackingRate is called.
		/// </summary>
		private static int _TrackingMode = 0;
		private static double _MoonRate = 0.0;
		private static double _SunRate = 0.0;
		private static double _KingsRate = 0.0;
		private static double _LandscapeRate = 0.0;
		private static int testmode = 0;
		/// <summary>
		/// Incremented when IsPulseGuiding aborts an overlong pulse, and stored in the profile by
		/// SetProfile.
		/// </summary>
		private static int m_errcount = 0;
		// エラー通信回数

		// メトカーフ
		private double MetcRA_p = 0.0;
		/// <summary>
		/// Unlike the rest, the Metcalf settings are instance fields, so they reach GetPosition
		/// only on the instance whose TimerProc the timer calls. MetcRA_p and MetcRA_m are 1 ± the
		/// allowed margin, *_VS is the requested value, *Rate is its share of the margin, and *PPS
		/// is pulses per second at the full margin.
		/// </summary>
		private double MetcRA_m = 0.0;
		private double MetcDec = 0.0;
		private double MetcRA_VS = 0.0;
		private double MetcDec_VS = 0.0;
		private bool IsMetcalf = false;
		private bool MetcEnRA = false;
		private bool MetcEnDec = false;
		private bool MetcWest = false;
		private bool MetcNorth = false;
		private double MetcRARate = 0.0;
		private double MetcDecRate = 0.0;
		private double MetcRAPPS = 0.0;
		private double MetcDecPPS = 0.0;
		/// <summary>
		/// Milliseconds accumulated but not yet turned into correction pulses; the remainder
		/// carries over to the next tick.
		/// </summary>
		private double MetcTimeRA = 0.0;
		private double MetcTimeDec = 0.0;
		private bool MetcMoveRA = false;
		private bool MetcMoveDec = false;
		//---------EZEUSコンストラクタ---
		public DriverLib(bool com)
		{
			// Sets only m_COM. With true, a later parameterless construction returns at once and
			// keeps the existing connection, profile, timer and position.
			m_COM = com;
		}

		//---------ドライバコンストラクタ---
		public DriverLib()
		{

			// Skipping here keeps all shared state as it is for instances created after
			// DriverLib(true).
			if (m_COM == true)
			{
				return;
			}
			m_Connected = false;
			m_Slewing = false;
			m_Park = false;
			m_Guide = false;
			m_COM = false;
			m_EastEnable = false;
			m_CameraAngleEnable = false;
			m_ForceSide = 0;
			m_errcount = 0;
			inhibitMsg = false;
			MsgOpt = false;
			// This default is replaced a few lines below, when GetProfile copies the profile
			// TimeRange.
			TimeRange = 0.6;
			Mypro = new MyProfile();
			// GetProfile reads the stored profile and copies site, park position, side and
			// correction settings into the static fields. It must run before the EZEUS setup calls
			// below, which read Mypro.
			Mypro = GetProfile();
			EZEUS.EZEUSCtrl.EZEUSCtrlInit(Mypro.emulator); // Test Emulation 1:on, 0:off
			EZEUS.EZEUSCtrl.SetRAmotor(Mypro.RAmotor);
			EZEUS.EZEUSCtrl.SetDecmotor(Mypro.Decmotor);
			timerDelegate = new System.Threading.TimerCallback(TimerProc);
			// The timer of an earlier construction is disposed, so it does not go on firing
			// beside the new one.
			if (timer != null)
			{
				timer.Dispose();
			}
			// A Timer built from the callback alone does not fire until Change is called; Connect
			// starts it with a 500 ms first delay.
			timer = new System.Threading.Timer(timerDelegate);
			timerPeriod = Mypro.timerPeriod;
			RAPosition = 0;
			DecPosition = 0;
			m_ReSyncEnable = false;
			IsGotoRA = false;
			IsGotoDec = false;
			PreRA = false;
			PreDec = false;
			onGotoRA = false;
			onGotoDec = false;
			m_Over = Mypro.OverTime / 60.0; // hour
			// Placeholder counts until SetInitialPosition runs. With 1296000 pulses, PPH is 54000
			// and PPD is 3600.
			RDPulseRA = 1296000; //
			PAPulseRA = 0;
			RDPulseDec = 1296000; //
			PAPulseDec = 0;
			PPH = RDPulseRA / 24.0;
			PPD = RDPulseDec / 360.0;
			PPSH = RDPulseRA / 23.934469444444446; // Pulse / Hour
			PulseTime = 0;
			// The acceptable-error inputs are the profile pulse rates themselves; the same rates
			// also give the guide rates below.
			ACErrorRA = Mypro.PulseRateRA;
			ACErrorDec = Mypro.PulseRateDec;
			AcceptableErrorRA = RDPulseRA * ACErrorRA / 23.934469444444446 / 3600.0 / 1000.0;
			AcceptableErrorDec = RDPulseDec * ACErrorDec / 24.0 / 3600.0 / 1000.0;
			Rcvt = timerPeriod / 2;
			AvailableTime = (int)PPH;
			// The guide rate is the profile rate divided by 239.34469444444446. GuidePPS converts
			// it into pulses per second for a 360° turn of RDPulse pulses, and the GuideRate
			// setters recompute it the same way.
			GuideRateRA = Mypro.PulseRateRA / 239.34469444444446;
			GuideRateDec = Mypro.PulseRateDec / 239.34469444444446;
			GuidePPSRA = GuideRateRA * RDPulseRA / 360.0;
			GuidePPSDec = GuideRateDec * RDPulseDec / 360.0;
			m_TargetRA = 999.0;
			// 999: Not Registered
			m_TargetDec = 999.0;
			// 999: Not Registered
			direction = new string[12];
			int i = 0;
			while (i < direction.Length)
			{
				direction[i] = "";
				i++;
			}
			direction[0] = "N";
			direction[3] = "E";
			direction[6] = "S";
			direction[9] = "W";
			_TrackingMode = 0;
			// Default rate factors, replaced from the profile by SetInitialPosition.
			_MoonRate = 0.96349885;
			_SunRate = 0.99726971;
			_KingsRate = 0.9995834222737819;
			_LandscapeRate = 0.5;
		}
		public virtual bool Connected
		{
			get
			{
				return m_Connected;
			}
		}

		public virtual bool Moving
		{
			get
			{
				bool result;
				// Reports motion if the controller reports it, or if a goto axis has not yet been
				// seen to stop by GetPosition.
				if (EZEUS.EZEUSCtrl.IsMoving() == true)
				{
					result = true;
				}
				else if (IsGotoRA == true || IsGotoDec == true)
				{
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}
		}
		public virtual bool Park
		{
			get
			{
				return m_Park;
			}
		}
		public virtual double Declination
		{
			get
			{
				return m_Dec;
			}
		}
		public virtual double RightAscension
		{
			get
			{
				return m_RA;
			}
		}

		public virtual double Azimuth
		{
			get
			{
				return m_Azimuth;
			}
		}

		public virtual double Altitude
		{
			get
			{
				return m_Altitude;
			}
		}
		public virtual bool IsPulseGuiding
		{
			get
			{
				int time;
				// Only the low two bits of IsMovingX are used. Bit value 1 is checked against
				// PulseTime, which only East/West pulses set.
				int PulsingRaDec = EZEUS.EZEUSCtrl.IsMovingX();
				if ((PulseTime != 0) && ((PulsingRaDec & 1) != 0))
				{
					// TickCount is masked to 31 bits so it stays non-negative. A negative
					// difference means the count wrapped, so 2^31 is added: PulseTick 2147483000
					// and a current count of 500 give 1148 ms.
					int TickCount = (System.Environment.TickCount) & System.Int32.MaxValue;
					time = TickCount - PulseTick;
					if (time < 0)
					{
						time = time + int.MaxValue;
						time = time + 1;
					}
					// Once the elapsed time reaches the requested pulse length, the pulse is
					// aborted, counted as an error and reported as finished.
					if (PulseTime <= time)
					{
						// abnormal result. reset
						EZEUS.EZEUSCtrl.AbortGoto();
						PulseTime = 0;
						m_errcount = m_errcount + 1;
						PulsingRaDec = 0;
					}
				}
				bool result;
				// Either low bit counts as guiding.
				if ((PulsingRaDec & (2 | 1)) != 0)
				{
					result = true;
					// パルスガイド中となる。
				}
				else
				{
					result = false;
					// パルスガイド中ではない。
				}
				return result;
			}
		}
		public virtual double GuideRateRightAscension
		{
			get
			{
				return GuideRateRA;
			}
			set
			{
				GuideRateRA = value;
				// Keeps GuidePPSRA in step, because PulseGuide converts ms to pulses with it.
				GuidePPSRA = GuideRateRA * RDPulseRA / 360.0;
			}
		}
		public virtual double GuideRateDeclination
		{
			get
			{
				return GuideRateDec;
			}
			set
			{
				GuideRateDec = value;
				GuidePPSDec = GuideRateDec * RDPulseDec / 360.0;
			}
		}
		public virtual bool East
		{
			get
			{
				bool result;
				// The raw side flag is inverted while m_Noninverted is set, so the reported side
				// stays fixed when GetPosition toggles both flags at a meridian crossing.
				if (m_Noninverted == false)
				{
					result = m_East;
				}
				else
				{
					result = !m_East;
				}
				return result;
			}
		}
		public virtual bool EastEnable
		{
			get
			{
				return m_EastEnable;
			}
			set
			{
				m_EastEnable = value;
			}
		}
		public virtual bool ReSyncEnable
		{
			get
			{
				bool result;
				// Resync is never offered while a goto or a controller move is in progress.
				if (Moving)
				{
					result = false;
				}
				else
				{
					result = m_ReSyncEnable;
				}
				return result;
			}
		}
		public virtual double ReSyncRA
		{
			get
			{
				return m_ReSyncRA;
			}
		}
		public virtual double ReSyncDec
		{
			get
			{
				return m_ReSyncDec;
			}
		}
		public virtual int ForceSOP
		{
			get
			{
				return m_ForceSOP;
			}
			set
			{
				m_ForceSOP = value;
				// Clearing the remembered side makes the next forced Sync ask the side question
				// again.
				m_ForceSide = 0;
			}
		}
		public virtual int CameraAngle
		{
			get
			{
				return Mypro.main_ST2K;
			}
			set
			{
				// The main_ values always change; the plain copies follow only while main_sub is
				// false. Setting the angle also raises the flag that CameraAngleEnable reports.
				Mypro.main_ST2K = value;
				if (Mypro.main_sub == false)
				{
					Mypro.ST2K = value;
				}
				m_CameraAngleEnable = true;
			}
		}
		public virtual bool TeleType
		{
			get
			{
				return Mypro.main_TeleType;
			}
			set
			{
				Mypro.main_TeleType = value;
				if (Mypro.main_sub == false)
				{
					Mypro.TeleType = value;
				}
			}
		}
		public virtual int CameraPosition
		{
			get
			{
				return Mypro.main_CameraVH;
			}
			set
			{
				Mypro.main_CameraVH = value;
				if (Mypro.main_sub == false)
				{
					Mypro.CameraVH = value;
				}
			}
		}
		public virtual bool CameraAngleEnable
		{
			get
			{
				// Reading returns the flag and clears it, so each change is reported once to the
				// first reader.
				bool value = m_CameraAngleEnable;
				m_CameraAngleEnable = false;
				return value;
			}
			set
			{
				m_CameraAngleEnable = value;
			}
		}
		public virtual int Version
		{
			get
			{
				return _Ver;
			}
		}
		public virtual int RoundpulseRA
		{
			get
			{
				return RDPulseRA;
			}
		}
		public virtual int RoundpulseDec
		{
			get
			{
				return RDPulseDec;
			}
		}
		public virtual int TrackingMode
		{
			get
			{
				return _TrackingMode;
			}
			set
			{
				double rate = 1;
				int r;
				// Ignored unless the controller version is 1.
				if (_Ver != 1)
				{
					return;
				}
				try
				{
					r = RDPulseRA;
					switch (value)
					{
						case 0:
							_TrackingMode = 0;
							rate = 1;
							break;
						case 1:
							_TrackingMode = 1;
							rate = _MoonRate;
							break;
						case 2:
							_TrackingMode = 2;
							rate = _SunRate;
							break;
						case 3:
							_TrackingMode = 3;
							rate = _KingsRate;
							break;
						case 4:
							_TrackingMode = 4;
							rate = _LandscapeRate;
							break;
					}
					// The controller receives the full-turn count scaled by the factor: 1296000 ×
					// 0.96349885 gives 1248694 after truncation.
					r = (int)(RDPulseRA * rate);
					PPSH = RDPulseRA / 23.934469444444446;
					// Pulse / Hour
					if (_TrackingMode == 3)
					{
						// In kings mode PPSH is scaled by the same factor, so the tracking drift
						// that AdjustRAPos predicts follows the new rate.
						PPSH = RDPulseRA / (23.934469444444446 / rate);
						// Pulse / Hour
					}
					// Stopping the timer under its monitor keeps GetPosition from measuring across
					// the rate change. RAPosition and TickTime are then reset from a fresh
					// reading, so the next drift prediction starts from this point.
					System.Threading.Monitor.Enter(timer);
					timer.Change(-1, -1);
					//一時停止
					EZEUS.EZEUSCtrl.ChangeTrackingRate(r);
					TickTime = (System.Environment.TickCount) & System.Int32.MaxValue;
					RAPosition = 0;
					int ra = 0;
					int dec = 0;
					if (EZEUS.EZEUSCtrl.GetCurrentPos(ref ra, ref dec) == true)
					{
						RAPosition = ra;
					}
					timer.Change(500, timerPeriod);
					System.Threading.Monitor.Exit(timer);
				}
				catch (System.Exception)
				{
					// A failure after the timer was stopped still restarts it and releases the lock.
					if (System.Threading.Monitor.IsEntered(timer))
					{
						timer.Change(500, timerPeriod);
						System.Threading.Monitor.Exit(timer);
					}
				}
			}
		}
		public virtual double MoonRate
		{
			set
			{
				_MoonRate = value;
			}
		}
		public virtual double SunRate
		{
			set
			{
				_SunRate = value;
			}
		}
		public virtual double KingsRate
		{
			set
			{
				_KingsRate = value;
			}
		}
		public virtual double LandscapeRate
		{
			set
			{
				_LandscapeRate = value;
			}
		}
		//----OpenEZEUSが成功したらタイマーを起動する
		public bool Connect()
		{
			// Returns false after a warning if the port cannot be opened or initialisation throws.
			// The timer starts only after a full initialisation, and ConnectHandler is raised even
			// when already connected.
			bool result;
			// Stop tracking when connecting via ASCOM
			if (EZEUS.EZEUSCtrl.IsMoving() == true)
			{
				SiderealDrive();
			}
			m_ReSyncEnable = false;
			// When already connected, the port is not reopened and only the event is raised again.
			if (m_Connected == false)
			{
				if (EZEUS.EZEUSCtrl.OpenEZEUS(Mypro.PortName) == false)
				{
					//接続できませんでした。
					MessageWarning("ポートをオープンできません。");
					result = false;
					return result;
				}
				try
				{
					// The site setters only store fields. SetInitialPosition then reads or writes
					// pulse settings and the counters, and may throw ArgumentException; the catch
					// reports its message.
					SetSiteLongitude(m_SiteLongitude);
					SetSiteLatitude(m_SiteLatitude);
					System.DateTime dth = DateTime.Now;
					SetTime(dth);
					SetInitialPosition();
				}
				catch (System.Exception error)
				{
					// The port opened above is closed again, so the next connect opens it afresh.
					EZEUS.EZEUSCtrl.CloseEZEUS();
					MessageWarning(error.Message);
					result = false;
					return result;
				}
				// The first tick comes after 500 ms, then one every timerPeriod.
				timer.Change(500, timerPeriod);
				m_Connected = true;
			}
			raise_ConnectHandler(this, true, m_COM);
			result = true;
			return result;
		}
		public void DisconnectEnd()
		{
			// Unlike Disconnect, this also clears m_COM and raises ConnectHandler with connect
			// false.
			if (EZEUS.EZEUSCtrl.IsMoving() == true)
			{
				SiderealDrive();
			}
			if (m_Connected == true)
			{
				EZEUS.EZEUSCtrl.CloseEZEUS();
				m_Connected = false;
			}
			timer.Change(-1, -1);
			// stop timer
			m_COM = false;
			raise_ConnectHandler(this, false, true);
		}
		public void Disconnect()
		{
			if (EZEUS.EZEUSCtrl.IsMoving() == true)
			{
				SiderealDrive();
			}
			if (m_Connected == true)
			{
				EZEUS.EZEUSCtrl.CloseEZEUS();
				m_Connected = false;
			}
			// Stops polling without clearing m_COM or raising any event.
			timer.Change(-1, -1);
		}
		public void AbortMove()
		{
			if (m_Connected == false)
			{
				MessageWarning("接続していません");
			}
			else
			{
				// Clearing resync here means ReSyncEnable reports false until the next Sync or
				// successful Goto.
				m_ReSyncEnable = false;
				SiderealDrive();
			}
		}
		//----t_Sync
		public void Sync(double RA, double Dec)
		{
			// Takes RA/Dec as the mount's true position: it decides the pier side, then makes the
			// current counter readings the reference for that position. Refusals only show a
			// warning. If the counters cannot be read, nothing changes and no message is shown.
			bool GetEast = false;
			if (m_Connected == false)
			{
				MessageWarning("接続していません。");
			}
			else if (m_Park == true)
			{
				MessageWarning("パーキング中です。");
			}
			else if (EZEUS.EZEUSCtrl.IsMoving() == true)
			{
				MessageWarning("導入中です。");
			}
			else if (CheckTarget(RA, Dec) == TargetPos.BelowHorizon)
			{
				// 地平線下
				MessageWarning("地平線下です。");
			}
			else
			{
				DialogResult dr;
				// -1 means RA lies within TimeRange hours after LST, 1 means within TimeRange
				// before it, and 0 means neither.
				int i = TransitCheck(RA);
				if ((m_ForceSOP & 1) != 0)
				{
					//「南中しました」以降は、空だけみて判定
					if (m_ForceSide == 0)
					{
						// Asked only once while m_ForceSide is 0. Yes stores 1 and No stores 2,
						// and later syncs reuse the answer until ForceSOP is set or the profile is
						// read again.
						if (SideOfSky(RA, Dec))
						{
							dr = MessageChecking("東空ですが、望遠鏡は東側ですか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2);
						}
						else
						{
							dr = MessageChecking("西空です、望遠鏡は東側ですか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
						}
						if (dr == DialogResult.Yes)
						{
							m_ForceSide = 1;
						}
						else
						{
							m_ForceSide = 2;
						}
					}
					// With side 1 the sky side is used as is; with side 2 it is inverted.
					bool East = SideOfSky(RA, Dec);
					if (m_ForceSide == 1)
					{
						GetEast = East;
					}
					else
					{
						if (East)
						{
							GetEast = false;
						}
						else
						{
							GetEast = true;
						}
					}
				}
				else
				{
					// Without forcing, the side is asked only near transit. Outside the TimeRange
					// window (i == 0), GetEast stays false with no dialog.
					if (i == -1)
					{
						// 南中前
						DialogResult act = MessageChecking("南中前ですが、望遠鏡は東側ですか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2);
						if (act == DialogResult.Yes)
						{
							// Rechecked after the dialog because time passes while it is open; if
							// RA has left the pre-transit window, GetEast stays false.
							if (TransitCheck(RA) == -1)
							{
								GetEast = true;
								//選択しました
							}
						}
					}
					else if (i != 0) //南中後 i==1
					{
						DialogResult dr2 = MessageChecking("南中後ですが、望遠鏡は西側ですか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2);
						if (dr2 == DialogResult.Yes)
						{
							GetEast = true;
							//選択しました
						}
					}
				}
				System.Threading.Monitor.Enter(timer);
				timer.Change(-1, -1);
				int ra = 0;
				int dec = 0;
				if (EZEUS.EZEUSCtrl.GetCurrentPos(ref ra, ref dec) == false)
				{
					timer.Change(500, timerPeriod);
					System.Threading.Monitor.Exit(timer);
				}
				else
				{
					// The counters read now become the reference, so later counter changes are
					// measured from the synced coordinates.
					TickTime = (System.Environment.TickCount) & System.Int32.MaxValue;
					RAPosition = ra;
					DecPosition = dec;
					m_RA = RA;
					m_Dec = Dec;
					m_ReSyncRA = RA;
					m_ReSyncDec = Dec;
					m_ReSyncEnable = true;
					//いつでも再調整可能
					System.ValueType dt = DateTime.UtcNow;
					m_Azimuth = Utility.ToAzimuth(dt, m_RA, m_Dec);
					m_Altitude = Utility.ToAltitude(dt, m_RA, m_Dec);
					// The chosen side is stored as m_Noninverted, while m_East comes from the
					// azimuth sign; their XOR is the side that the East property reports.
					if (GetEast == true)
					{
						m_Noninverted = true;
					}
					else
					{
						m_Noninverted = false;
					}
					if (m_Azimuth >= 0.0)
					{
						m_East = true;
					}
					else
					{
						m_East = false;
					}
					m_EastEnable = true;
					timer.Change(500, timerPeriod);
					System.Threading.Monitor.Exit(timer);
				}
			}
		}
		//-----t_Sync
		public void SyncTarget()
		{
			//ターゲットリストで手動入力した導入
			Sync(m_TargetRA, m_TargetDec);
		}
		public void Goto(double RA, double Dec)
		{
			// Always true, so the test further down reduces to "m_ForkMount is true".
			bool reverce = true;
			double RATmp, DecTmp, RL;
			bool donedir;
			double rcorg;
			double drcorg;
			int destQuadrant, curQuadrant;
			TargetPos go;
			if (m_Connected == false)
			{
				if (inhibitMsg == false)
				{
					MessageWarning("接続していません。");
				}
			}
			else if (m_Park == true)
			{
				if (inhibitMsg == false)
				{
					MessageWarning("パーキング中です。");
				}
			}
			else if (EZEUS.EZEUSCtrl.IsMoving() == true)
			{
				if (inhibitMsg == false)
				{
					MessageWarning("導入中です。");
				}
			}
			else
			{
				// Clears any unfinished goto state so GetPosition does not chain or snap to an
				// older target.
				IsGotoRA = false;
				IsGotoDec = false;
				PreRA = false;
				PreDec = false;
				m_RaDirection = 0;
				onGotoRA = false;
				onGotoDec = false;
				go = CheckTarget(RA, Dec);
				// With inhibitMsg set, a target below the horizon is taken without asking.
				if ((go == TargetPos.BelowHorizon) && (inhibitMsg == false))
				{
					DialogResult dres = MessageChecking("地平線下です。続けますか？", "警告", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
					if (dres == DialogResult.Cancel)
					{
						return;
					}
				}
				// The meridian dialog applies only when ForceSOP bit 2 is clear, the mount is not
				// a fork mount and the target is on the other side. With inhibitMsg set, OK is
				// assumed, which takes the flip route.
				if (((m_ForceSOP & 2) == 0) && (!(m_ForkMount)) && (go == TargetPos.MeridianOver))
				{
					DialogResult dr;
					int i = TransitCheck(RA);
					if (inhibitMsg)
					{
						dr = DialogResult.OK;
					}
					else if (i == 0)
					{
						dr = MessageChecking("子午線を越えます。続けますか？", "警告", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
					}
					else
					{
						dr = MessageChecking("子午線を越えます。反転しないで導入しますか？", "警告", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3);
					}
					// Yes means go without flipping: a direct move along the shortest RA path.
					if (dr == DialogResult.Yes)
					{
						System.Threading.Monitor.Enter(timer);
						timer.Change(-1, -1);
						// RA difference wrapped into -12..12 h: target 1 h from 23 h gives -22,
						// which becomes +2.
						RATmp = RA - m_RA;
						if (RATmp > 12.0)
						{
							RATmp = RATmp - 24.0;
						}
						if (RATmp < -12.0)
						{
							RATmp = RATmp + 24.0;
						}
						DecTmp = Dec - m_Dec;
						GotoRA = RA;
						GotoDec = Dec;
						ov_InArea = false;
						ov_Overlap = false;
						//オーバードライブ開始位置
						ov_MinRA = RA - m_Over;
						if (ov_MinRA < 0.0)
						{
							ov_Overlap = true;
							//セパレート警戒
							ov_MinRA = ov_MinRA + 24.0;
						}
						ov_MaxRA = RA + m_Over;
						if (ov_MaxRA >= 24.0)
						{
							ov_Overlap = true;
							ov_MaxRA = ov_MaxRA - 24.0;
						}
					}
					else if ((dr == DialogResult.OK) || (dr == DialogResult.No))
					{
						// OK or No means flip. OneTurn moves both axes at once through the pole.
						if (OneTurn == true)
						{
							System.Threading.Monitor.Enter(timer);
							timer.Change(-1, -1);
							// The RA move becomes RL + 12 for negative RL and RL − 12 otherwise:
							// target 3 h from 5 h gives RL = -2 and RATmp = 10.
							RL = RA - m_RA;
							if (m_East == true)
							{
								if (RL < 0.0)
								{
									if (-12.0 < RL)
									{
										RATmp = 12.0 + RL;
									}
									else
									{
										RATmp = -12.0 - RL;
										RATmp = 0.0 - RATmp;
									}
								}
								else
								{
									if (12.0 > RL)
									{
										RATmp = 12.0 - RL;
										RATmp = 0.0 - RATmp;
									}
									else
									{
										RATmp = -12.0 + RL;
									}
								}
							}
							else
							{
								if (RL < 0.0)
								{
									if (-12.0 < RL)
									{
										RATmp = 12.0 + RL;
									}
									else
									{
										RATmp = -12.0 - RL;
										RATmp = 0.0 - RATmp;
									}
								}
								else
								{
									if (12.0 > RL)
									{
										RATmp = 12.0 - RL;
										RATmp = 0.0 - RATmp;
									}
									else
									{
										RATmp = -12.0 + RL;
									}
								}
							}
							// The Dec move runs over the pole: target 40° from 30° gives (180 −
							// 40) − 30 = 110°.
							DecTmp = (180.0 - Dec) - m_Dec;
							GotoRA = RA;
							GotoDec = Dec;
							ov_InArea = false;
							ov_Overlap = false;
							//オーバードライブ開始位置
							ov_MinRA = RA - m_Over;
							if (ov_MinRA < 0.0)
							{
								ov_Overlap = true;
								//セパレート警戒
								ov_MinRA = ov_MinRA + 24.0;
							}
							ov_MaxRA = RA + m_Over;
							if (ov_MaxRA >= 24.0)
							{
								ov_Overlap = true;
								ov_MaxRA = ov_MaxRA - 24.0;
							}
						}
						else
						{
							// The two-leg route goes first to a waypoint near the pole, then
							// crosses it and moves to the target.
							System.Threading.Monitor.Enter(timer);
							timer.Change(-1, -1);
							System.ValueType dt0 = DateTime.UtcNow;
							double lst = Utility.LocalSiderealTime(dt0);
							// The waypoint RA is LST + 6 + RAOffset when m_East equals
							// m_Noninverted, otherwise LST − 6 − RAOffset, wrapped into 0..24.
							if (m_Noninverted == false)
							{
								if (m_East == false)
								{
									rcorg = lst + 6.0 + RAOffset;
									if (rcorg >= 24.0)
									{
										rcorg = rcorg - 24.0;
									}
								}
								else
								{
									rcorg = lst - 6.0 - RAOffset;
									if (rcorg < 0.0)
									{
										rcorg = rcorg + 24.0;
									}
								}
							}
							else if (m_East == true)
							{
								rcorg = lst + 6.0 + RAOffset;
								if (rcorg >= 24.0)
								{
									rcorg = rcorg - 24.0;
								}
							}
							else
							{
								rcorg = lst - 6.0 - RAOffset;
								if (rcorg < 0.0)
								{
									rcorg = rcorg + 24.0;
								}
							}
							drcorg = 89.0 + DecOffset;
							RATmp = rcorg - m_RA;
							if (RATmp > 12.0)
							{
								RATmp = RATmp - 24.0;
							}
							if (RATmp < -12.0)
							{
								RATmp = RATmp + 24.0;
							}
							DecTmp = drcorg - m_Dec;
							// If the mount is already above the waypoint Dec, it stays at its own
							// Dec and the first leg adds only the pole crossing.
							if (DecTmp < 0.0)
							{
								drcorg = m_Dec;
								DecTmp = 0.0;
							}
							OverDDFinish = true;
							// Travel over the pole and back down to the same Dec on the other
							// side: with DecOffset 0 and m_Dec 30, DecTmp = 59 + 2 = 61.
							OverDD = (90.0 - drcorg) * 2.0;
							DecTmp = DecTmp + OverDD;
							// After the crossing, the waypoint reads 12 h further round, and the
							// second leg starts from that RA.
							rcorg = rcorg + 12.0;
							if (rcorg >= 24.0)
							{
								rcorg = rcorg - 24.0;
							}
							// Second-leg RA move, wrapped into -12..12 h. The second-leg Dec move
							// is measured from the waypoint Dec.
							NextRA = RA - rcorg;
							if (NextRA > 12.0)
							{
								NextRA = NextRA - 24.0;
							}
							if (NextRA < -12.0)
							{
								NextRA = NextRA + 24.0;
							}
							NextDec = Dec - drcorg;
							GotoRA = RA;
							GotoDec = Dec;
							PreRA = true;
							PreDec = true;
							PreRAFinish = false;
							PreDecFinish = false;
							ov_InArea = false;
							ov_Overlap = false;
							//オーバードライブ開始位置
							ov_MinRA = rcorg - m_Over;
							if (ov_MinRA < 0.0)
							{
								ov_Overlap = true;
								//セパレート警戒
								ov_MinRA = ov_MinRA + 24.0;
							}
							ov_MaxRA = rcorg + m_Over;
							if (ov_MaxRA >= 24.0)
							{
								ov_Overlap = true;
								ov_MaxRA = ov_MaxRA - 24.0;
							}
						}
					}
					else
					{
						// Cancel returns before the timer lock is taken.
						return;
					}
				}
				else
				{
					// This branch takes targets on the same side, forced-side gotos and fork
					// mounts.
					System.Threading.Monitor.Enter(timer);
					timer.Change(-1, -1);
					if (((m_ForceSOP & 2) != 0) || (m_ForkMount == reverce))
					{
						QuadrantSet();
						// Quadrants: 0 covers [LST, LST+6), 1 covers [LST+6, +12), 3 covers
						// [LST+12, +18) and 2 covers [LST+18, +24).
						curQuadrant = QuadrantCheck(m_RA);
						destQuadrant = QuadrantCheck(RA);
						RATmp = RA - m_RA;
						// Same half (both in 0/1 or both in 2/3), or both even: shortest path. One
						// odd and one even across halves: the sign is forced by dest − cur, with
						// negative making RATmp positive and otherwise negative. Quadrants 1 and
						// 3: the long way round, so 3 becomes -21.
						if (((curQuadrant ^ destQuadrant) & 2) == 0)
						{
							if (RATmp > 12.0)
							{
								RATmp = RATmp - 24.0;
							}
							if (RATmp < -12.0)
							{
								RATmp = RATmp + 24.0;
							}
						}
						else if (((curQuadrant | destQuadrant) & 1) == 0)
						{
							if (RATmp > 12.0)
							{
								RATmp = RATmp - 24.0;
							}
							if (RATmp < -12.0)
							{
								RATmp = RATmp + 24.0;
							}
						}
						else if (((curQuadrant & destQuadrant) & 1) == 0)
						{
							if ((destQuadrant - curQuadrant) < 0)
							{
								if (RATmp < 0.0)
								{
									RATmp = RATmp + 24.0;
								}
							}
							else
							{
								if (RATmp >= 0.0)
								{
									RATmp = RATmp - 24.0;
								}
							}
						}
						else if ((RATmp <= 12.0) && (RATmp >= -12.0))
						{
							if (RATmp >= 0.0)
							{
								RATmp = RATmp - 24.0;
							}
							else
							{
								RATmp = RATmp + 24.0;
							}
						}
					}
					else
					{
						//最短時間導入の計算
						RATmp = RA - m_RA;
						if (RATmp > 12.0)
						{
							RATmp = RATmp - 24.0;
						}
						if (RATmp < -12.0)
						{
							RATmp = RATmp + 24.0;
						}
					}
					DecTmp = Dec - m_Dec;
					GotoRA = RA;
					GotoDec = Dec;
					ov_InArea = false;
					ov_Overlap = false;
					//オーバードライブ開始位置
					ov_MinRA = RA - m_Over;
					if (ov_MinRA < 0.0)
					{
						ov_Overlap = true;
						//セパレート警戒
						ov_MinRA = ov_MinRA + 24.0;
					}
					ov_MaxRA = RA + m_Over;
					if (ov_MaxRA >= 24.0)
					{
						ov_Overlap = true;
						ov_MaxRA = ov_MaxRA - 24.0;
					}
				}
				// A positive RA difference gives direction false. The pulse count comes from the
				// pointing-corrected difference times PPH, ignoring its sign.
				donedir = RADirection(RATmp);
				// If the RA or Dec command fails, both axes are aborted, a warning is shown and
				// the timer resumes.
				if (!(EZEUS.EZEUSCtrl.GotoRA(donedir, RAToPulse(CorrectPointRA(RATmp, DecTmp)))))
				{
					//恒星日駆動にもどる
					SiderealDrive();
					MessageWarning("移動できません。");
					timer.Change(500, timerPeriod);
					System.Threading.Monitor.Exit(timer);
				}
				else
				{
					IsGotoRA = true;
					onGotoRA = true;
					// Turns on overdrive watching for this move.
					if (donedir == false)
					{
						m_RaDirection = 1;
					}
					if (!(EZEUS.EZEUSCtrl.GotoDec(DecDirection(DecTmp), DecToPulse(CorrectPointDec(RATmp, DecTmp)))))
					{
						//恒星日駆動にもどる
						SiderealDrive();
						MessageWarning("移動できません。");
						timer.Change(500, timerPeriod);
						System.Threading.Monitor.Exit(timer);
					}
					else
					{
						IsGotoDec = true;
						onGotoDec = true;
						// Resync targets the requested coordinates as soon as both commands are
						// accepted.
						m_ReSyncRA = RA;
						m_ReSyncDec = Dec;
						m_ReSyncEnable = true;
						//いつでも調整できるにしておく
						timer.Change(500, timerPeriod);
						System.Threading.Monitor.Exit(timer);
					}
				}
			}
		}
		//-----t_Goto
		public void GotoTarget()
		{
			//ターゲットリストで手動入力した導入
			Goto(m_TargetRA, m_TargetDec);
		}
		public void MoveRA(TelescopeDirection dir, TelescopeSpeed speed)
		{
			int lspeed;
			bool dir_e;
			if (m_Connected == false)
			{
				MessageWarning("接続していません。");
			}
			else if (m_Park == true)
			{
				MessageWarning("パーキング中です。");
			}
			else
			{
				// East maps to controller direction false and every other direction to true.
				if (dir == TelescopeDirection.East)
				{
					dir_e = false;
				}
				else
				{
					dir_e = true;
				}
				lspeed = 0;
				// The switch matches speed − 1, so each caller speed selects the case one enum
				// step below it. The Fast case halts the axis, and a value matching no case moves
				// at lspeed 0.
				TelescopeSpeed work = speed - 1;
				switch (work)
				{
					case TelescopeSpeed.Guide:
						lspeed = 0;
						break;
					case TelescopeSpeed.Low:
						lspeed = 1;
						break;
					case TelescopeSpeed.Middle:
						lspeed = 2;
						break;
					case TelescopeSpeed.Fast:
						EZEUS.EZEUSCtrl.HaltRA();
						return;
				}
				EZEUS.EZEUSCtrl.MoveRA(dir_e, lspeed);
			}
		}
		public void MoveDec(TelescopeDirection dir, TelescopeSpeed speed)
		{
			int lspeed;
			bool dir_n;
			if (m_Connected == false)
			{
				MessageWarning("接続していません。");
			}
			else if (m_Park == true)
			{
				MessageWarning("パーキング中です。");
			}
			else
			{
				// North maps to true when m_East XOR m_Noninverted is true, and South to the
				// opposite, matching DecDirection.
				if (m_Noninverted == false)
				{
					if (m_East == true)
					{
						if (dir == TelescopeDirection.North)
						{
							dir_n = true;
						}
						else
						{
							dir_n = false;
						}
					}
					else
					{
						if (dir == TelescopeDirection.North)
						{
							dir_n = false;
						}
						else
						{
							dir_n = true;
						}
					}
				}
				else if (m_East == false)
				{
					if (dir == TelescopeDirection.North)
					{
						dir_n = true;
					}
					else
					{
						dir_n = false;
					}
				}
				else
				{
					if (dir == TelescopeDirection.North)
					{
						dir_n = false;
					}
					else
					{
						dir_n = true;
					}
				}
				lspeed = 0;
				TelescopeSpeed work = speed - 1;
				switch (work)
				{
					case TelescopeSpeed.Guide:
						lspeed = 0;
						break;
					case TelescopeSpeed.Low:
						lspeed = 1;
						break;
					case TelescopeSpeed.Middle:
						lspeed = 2;
						break;
					case TelescopeSpeed.Fast:
						EZEUS.EZEUSCtrl.HaltDec();
						return;
				}
				EZEUS.EZEUSCtrl.MoveDec(dir_n, lspeed);
			}
		}

		//---Setupダイアログを表示
		public void Setup()
		{
			// Raises the setup event with null arguments, then clears m_COM.
			raise_SetupHandler(this, null);
			m_COM = false;
		}
		public void Parking(bool mode)
		{
			if (m_Connected == false)
			{
				MessageWarning("接続していません。");
			}
			else
			{
				if (mode == false)
				{
					m_Park = false;
					SiderealDrive();
				}
				else
				{
					// The controller is shut down. While parked, GetPosition recomputes RA/Dec
					// from the fixed azimuth and altitude instead of reading counters.
					m_Park = true;
					EZEUS.EZEUSCtrl.Shutdown();
				}
			}
		}
		public void SetParkPos()
		{
			// Changes only the in-memory profile; SetProfile writes it out.
			Mypro.HomeAlt = m_Altitude;
			Mypro.HomeAzi = m_Azimuth;
		}

		public void GoToPark()
		{
			System.ValueType dt0;
			double h, d;
			dt0 = DateTime.UtcNow;
			// Home altitude/azimuth converted to RA/Dec at the current time. Unlike GotoHome,
			// Goto's warnings and dialogs stay enabled.
			h = Utility.ToRightAscension(dt0, Mypro.HomeAzi, Mypro.HomeAlt);
			d = Utility.ToDeclination(dt0, Mypro.HomeAzi, Mypro.HomeAlt);
			Goto(h, d);
		}

		// Goto中の目標天体の東西を判定して返す
		public TelescopeSide SideOfDestinationStar(double RA, double Dec)
		{
			TelescopeSide GetSide;
			System.ValueType dt0 = DateTime.UtcNow;
			double AzimuthDest = Utility.ToAzimuth(dt0, RA, Dec);

			// Zero or positive azimuth counts as east, the same rule that sets m_East.
			if (AzimuthDest >= 0.0)
			{
				GetSide = TelescopeSide.TeleEast;
			}
			else
			{
				GetSide = TelescopeSide.TeleWest;
			}
			return GetSide;
		}
		public void PulseGuide(TelescopeDirection dir, int time)
		{
			if (m_Connected == false)
			{
				MessageWarning("接続していません。");
			}
			else if (m_Park == true)
			{
				MessageWarning("パーキング中です。");
			}
			else
			{
				bool dir_e, dir_w, dir_n, dir_s;
				switch (dir)
				{
					case TelescopeDirection.North:
						// North uses controller direction m_East XOR m_Noninverted and South the
						// opposite. The pulse count is GuidePPSDec × ms / 1000, rounded to
						// nearest.
						if (m_Noninverted == false)
						{
							if (m_East == true)
							{
								dir_n = true;
							}
							else
							{
								dir_n = false;
							}
							// Example: GuidePPS 100 and 1234 ms give (123400 + 500) / 1000 = 123
							// pulses.
							EZEUS.EZEUSCtrl.GuideDec(dir_n, (int)((GuidePPSDec * time + 500.0) / 1000.0));
						}
						else
						{
							if (m_East == true)
							{
								dir_s = false;
							}
							else
							{
								dir_s = true;
							}
							EZEUS.EZEUSCtrl.GuideDec(dir_s, (int)((GuidePPSDec * time + 500.0) / 1000.0));
						}
						break;
					case TelescopeDirection.South:
						if (m_Noninverted == false)
						{
							if (m_East == true)
							{
								dir_s = false;
							}
							else
							{
								dir_s = true;
							}
							EZEUS.EZEUSCtrl.GuideDec(dir_s, (int)((GuidePPSDec * time + 500.0) / 1000.0));
						}
						else
						{
							if (m_East == true)
							{
								dir_n = true;
							}
							else
							{
								dir_n = false;
							}
							EZEUS.EZEUSCtrl.GuideDec(dir_n, (int)((GuidePPSDec * time + 500.0) / 1000.0));
						}
						break;
					case TelescopeDirection.East:
						dir_e = false;
						EZEUS.EZEUSCtrl.GuideRA(dir_e, (int)((GuidePPSRA * time + 500.0) / 1000.0));
						// Only RA pulses record their length and start, for the timeout check in
						// IsPulseGuiding.
						PulseTime = time;
						PulseTick = (System.Environment.TickCount) & System.Int32.MaxValue;
						break;
					case TelescopeDirection.West:
						PulseTick = 0;
						dir_w = true;
						EZEUS.EZEUSCtrl.GuideRA(dir_w, (int)((GuidePPSRA * time + 500.0) / 1000.0));
						PulseTime = time;
						PulseTick = (System.Environment.TickCount) & System.Int32.MaxValue;
						break;
				}
			}

		}
		//-------------------------------------t_GetCurrentRA
		public double GetCurrentRA()
		{
			return m_RA;
		}
		//------------------------------------t_GetCurrentDec
		public double GetCurrentDec()
		{
			return m_Dec;
		}

		//----------------------t_Azim
		public double GetAzimuth()
		{
			return m_Azimuth;
		}

		public double GetAltitude()
		{
			return m_Altitude;
		}
		public void SetTargetRA(double RA)
		{
			m_TargetRA = RA;
		}

		public double GetTargetRA()
		{
			return m_TargetRA;
		}

		public void SetTargetDec(double Dec)
		{
			m_TargetDec = Dec;
		}

		public double GetTargetDec()
		{
			return m_TargetDec;
		}

		public double LocalSiderealTime()
		{
			System.ValueType dt = DateTime.UtcNow;
			return Utility.LocalSiderealTime(dt);
		}


		//---------------------------EZEUS::TelescopeConfigForm
		//----t_SiteLon
		public void SetSiteLongitude(double Lo)
		{
			m_SiteLongitude = Lo;
		}

		//----t_SiteLon
		public double GetSiteLongitude()
		{
			return m_SiteLongitude;
		}

		//----t_SiteLat
		public void SetSiteLatitude(double La)
		{
			m_SiteLatitude = La;
		}

		//------t_SiteLat
		public double GetSiteLatitude()
		{
			return m_SiteLatitude;
		}

		public void SetSiteElevation(double El)
		{
			m_SiteElevation = El;
		}

		//--------------------t_SiteEleLat
		public double GetSiteElevation()
		{
			return m_SiteElevation;
		}

		public double GetApertureArea()
		{
			return m_Aperturearea;
		}

		public double GetApertureDiameter()
		{
			return m_Aperturediameter;
		}

		public double GetFocalLength()
		{
			return m_Focallength;
		}

		public void SetApertureArea(double e)
		{
			m_Aperturearea = e;
		}
		public void SetApertureDiameter(double e)
		{
			m_Aperturediameter = e;
		}
		public void SetFocalLength(double e)
		{
			m_Focallength = e;
		}

		public void SetSideOfPier(TelescopeSide e)
		{
			m_Side = e;
		}

		//----SideOfPier
		public TelescopeSide GetSideOfPier()
		{
			// Recomputes m_Side from m_East and m_Noninverted on every call, so a value stored by
			// SetSideOfPier is replaced here.
			if (m_Noninverted == false)
			{
				if (m_East == true)
				{
					m_Side = TelescopeSide.TeleEast;
				}
				else
				{
					m_Side = TelescopeSide.TeleWest;
				}
			}
			else
			{
				if (m_East == false)
				{
					m_Side = TelescopeSide.TeleEast;
				}
				else
				{
					m_Side = TelescopeSide.TeleWest;
				}
			}
			return m_Side;
		}
		public MyProfile GetProfile()
		{
			MyProfile mp = Mypro;
			// ReadProfile's result becomes the shared profile; everything below copies from it
			// into the static fields.
			Mypro = mp.ReadProfile(mp);
			m_SiteLatitude = Mypro.SiteLatitude;
			m_SiteLongitude = Mypro.SiteLongitude;
			m_SiteElevation = 1;
			m_ForkMount = Mypro.ForkMount;
			// Both lengths are divided by 1000, and the area is π r² of the result: 200 gives 0.2
			// and about 0.0314.
			m_Focallength = Mypro.FocusLength / 1000.0;
			m_Aperturediameter = Mypro.ApertureDiameter / 1000.0;
			m_Aperturearea = (m_Aperturediameter / 2) * (m_Aperturediameter / 2) * Math.PI;
			if (Mypro.TeleScope == 0)
			{
				m_Side = TelescopeSide.TeleEast;
			}
			else
			{
				m_Side = TelescopeSide.TeleWest;
			}
			Utility.Latitude = m_SiteLatitude;
			Utility.Longitude = m_SiteLongitude;
			m_Park = Mypro.IsPark;
			m_Azimuth = Mypro.ParkAzi;
			m_Altitude = Mypro.ParkAlt;
			if (m_Azimuth >= 0.0)
			{
				m_East = true;
			}
			else
			{
				m_East = false;
			}
			m_RA = Mypro.ParkRA;
			m_Dec = Mypro.ParkDec;
			RAOffset = Mypro.RAOffset;
			DecOffset = Mypro.DecOffset;
			TimeRange = Mypro.TimeRange;
			CP_Enable = Mypro.EnableCP;
			CP_RA_E = Mypro.CPRAFinE;
			CP_RA_W = Mypro.CPRAFinW;
			CP_Dec_E = Mypro.CPDecFinE;
			CP_Dec_W = Mypro.CPDecFinW;
			m_ForceSOP = Mypro.ForceSOP;
			// A fresh profile forgets the side chosen in a forced Sync.
			m_ForceSide = 0;
			m_Noninverted = Mypro.Noninverted;
			// The sign-derived m_East set above is replaced by the stored flag, so the side saved
			// by SetProfile comes back together with m_Noninverted.
			m_East = Mypro.East;
			MsgOpt = Mypro.MsgOption;
			OneTurn = Mypro.OneTurn;
			return Mypro;
		}
		public void SetProfile(MyProfile mp)
		{
			// The live park, side and error-count state is written into mp before it is saved.
			// Site, mount and optics fields are then reloaded from it.
			Mypro = mp;
			Mypro.IsPark = m_Park;
			Mypro.ParkAzi = m_Azimuth;
			Mypro.ParkAlt = m_Altitude;
			Mypro.ParkRA = m_RA;
			Mypro.ParkDec = m_Dec;
			Mypro.ForceSOP = m_ForceSOP;
			Mypro.Noninverted = m_Noninverted;
			Mypro.East = m_East;
			Mypro.errcount = m_errcount;
			mp.WriteProfile(mp);
			OneTurn = mp.OneTurn;
			m_SiteLatitude = mp.SiteLatitude;
			m_SiteLongitude = mp.SiteLongitude;
			m_ForkMount = mp.ForkMount;
			m_Focallength = mp.FocusLength / 1000.0;
			m_Aperturediameter = mp.ApertureDiameter / 1000.0;
			m_Aperturearea = (m_Aperturediameter / 2) * (m_Aperturediameter / 2) * Math.PI;
			if (Mypro.TeleScope == 0)
			{
				m_Side = TelescopeSide.TeleEast;
			}
			else
			{
				m_Side = TelescopeSide.TeleWest;
			}
			Utility.Latitude = m_SiteLatitude;
			Utility.Longitude = m_SiteLongitude;
			if (m_Connected == true)
			{
				SetSiteLongitude(m_SiteLongitude);
				SetSiteLatitude(m_SiteLatitude);
			}
		}
		//
		public bool SetRoundPulse(int RAPulse, int DecPulse)
		{
			// When not connected, the port is opened just for this call and closed afterwards;
			// when connected, the existing connection is used and left open.
			bool result;
			if ((m_Connected == false) && (EZEUS.EZEUSCtrl.OpenEZEUS(Mypro.PortName) == false))
			{
				//接続できませんでした。
				MessageWarning("ポートをオープンできません。");
				result = false;
			}
			else
			{
				// Any motion is stopped before the count is changed.
				if (EZEUS.EZEUSCtrl.IsMoving() == true)
				{
					SiderealDrive();
				}
				bool brt = EZEUS.EZEUSCtrl.ChangeRoundStep(RAPulse, DecPulse);
				if (m_Connected == false)
				{
					EZEUS.EZEUSCtrl.CloseEZEUS();
				}
				result = brt;
			}
			return result;
		}
		public bool GetRoundPulse(ref int RAPulse, ref int DecPulse)
		{
			// Stops motion before checking the connection, so the abort is sent even when the port
			// is not open.
			if (EZEUS.EZEUSCtrl.IsMoving() == true)
			{
				SiderealDrive();
			}
			bool result;
			if ((m_Connected == false) && (EZEUS.EZEUSCtrl.OpenEZEUS(Mypro.PortName) == false))
			{
				//接続できませんでした。
				MessageWarning("ポートをオープンできません。");
				result = false;
			}
			else
			{
				bool brt = EZEUS.EZEUSCtrl.GetRoundStep(ref RAPulse, ref DecPulse);
				if (m_Connected == false)
				{
					EZEUS.EZEUSCtrl.CloseEZEUS();
				}
				result = brt;
			}
			return result;
		}
		public bool SetPreAnnouncePulse(int RAPulse, int DecPulse)
		{
			bool result;
			if ((m_Connected == false) && (EZEUS.EZEUSCtrl.OpenEZEUS(Mypro.PortName) == false))
			{
				MessageWarning("ポートをオープンできません。");
				result = false;
			}
			else
			{
				if (EZEUS.EZEUSCtrl.IsMoving() == true)
				{
					SiderealDrive();
				}
				bool brt = EZEUS.EZEUSCtrl.ChangePreannounceStep(RAPulse, DecPulse);
				if (m_Connected == false)
				{
					EZEUS.EZEUSCtrl.CloseEZEUS();
				}
				result = brt;
			}
			return result;
		}
		public bool GetPreAnnouncePulse(ref int RAPulse, ref int DecPulse)
		{
			bool result;
			if ((m_Connected == false) && (EZEUS.EZEUSCtrl.OpenEZEUS(Mypro.PortName) == false))
			{
				MessageWarning("ポートをオープンできません。");
				result = false;
			}
			else
			{
				if (EZEUS.EZEUSCtrl.IsMoving() == true)
				{
					SiderealDrive();
				}
				bool brt = EZEUS.EZEUSCtrl.GetPreannounceStep(ref RAPulse, ref DecPulse);
				if (m_Connected == false)
				{
					EZEUS.EZEUSCtrl.CloseEZEUS();
				}
				result = brt;
			}
			return result;
		}

		//dirctions
		public virtual string ButtonUp
		{
			// Writing another label into slot 0, 3, 6 or 9 changes what NorthDirection and
			// EastDirection find.
			get
			{
				return direction[0];
			}
			set
			{
				direction[0] = value;
			}
		}
		public virtual string ButtonLeft
		{
			get
			{
				return direction[9];
			}
			set
			{
				direction[9] = value;
			}
		}

		public virtual string ButtonDown
		{
			get
			{
				return direction[6];
			}
			set
			{
				direction[6] = value;
			}
		}

		public virtual string ButtonRight
		{
			get
			{
				return direction[3];
			}
			set
			{
				direction[3] = value;
			}
		}
		public void MoveTo(double RA, double Dec)
		{
			double hd, dd;
			// Relative offsets, not absolute coordinates. RA is divided by 15 and 3600 to give
			// hours (54000 gives 1 h), and Dec by 3600 to give degrees.
			hd = RA / 15.0 / 3600.0;
			dd = Dec / 3600.0;
			if (m_Connected == false)
			{
				MessageWarning("接続していません。");
			}
			else if (m_Park == true)
			{
				MessageWarning("パーキング中です。");
			}
			else if (EZEUS.EZEUSCtrl.IsMoving() == true)
			{
				MessageWarning("導入中です。");
			}
			else
			{
				// onGotoRA/onGotoDec stay false, so when this move ends GetPosition keeps the
				// counted position instead of snapping to a target.
				IsGotoRA = false;
				IsGotoDec = false;
				PreRA = false;
				PreDec = false;
				onGotoRA = false;
				onGotoDec = false;
				System.Threading.Monitor.Enter(timer);
				timer.Change(-1, -1);
				if (!EZEUS.EZEUSCtrl.GotoRA(RADirection(hd), RAToPulse(hd)))
				{
					SiderealDrive();

					MessageWarning("移動できません。");
					timer.Change(500, timerPeriod);
					System.Threading.Monitor.Exit(timer);
				}
				else
				{
					IsGotoRA = true;
					if (!EZEUS.EZEUSCtrl.GotoDec(DecDirection(dd), DecToPulse(dd)))
					{
						SiderealDrive();

						MessageWarning("移動できません。");
						timer.Change(500, timerPeriod);
						System.Threading.Monitor.Exit(timer);
					}
					else
					{
						IsGotoDec = true;
						timer.Change(500, timerPeriod);
						System.Threading.Monitor.Exit(timer);
					}
				}
			}
		}
		public int NorthDirection()
		{
			// Returns the first slot holding exactly "N", or -1 if none does.
			for (int i = 0; i < direction.Length; ++i)
			{
				if (string.Compare(direction[i], "N") == 0)
				{
					return i;
				}
			}
			return -1;
		}
		public int EastDirection()
		{
			for (int i = 0; i < direction.Length; ++i)
			{
				if (string.Compare(direction[i], "E") == 0)
				{
					return i;
				}
			}
			return -1;
		}
		public virtual double HomeAlt
		{
			get
			{
				return Mypro.HomeAlt;
			}
			set
			{
				Mypro.HomeAlt = value;
			}
		}
		public virtual double HomeAzm
		{
			get
			{
				return Mypro.HomeAzi;
			}
			set
			{
				Mypro.HomeAzi = value;
			}
		}
		public void GotoHome()
		{
			System.ValueType dt0;
			double h, d;
			if (m_Connected != false)
			{
				// With inhibitMsg set, Goto shows no warnings, accepts a target below the horizon
				// and takes the flip route at the meridian; the flag is cleared again afterwards.
				inhibitMsg = true;
				dt0 = DateTime.UtcNow;
				h = Utility.ToRightAscension(dt0, Mypro.HomeAzi, Mypro.HomeAlt);
				d = Utility.ToDeclination(dt0, Mypro.HomeAzi, Mypro.HomeAlt);
				Goto(h, d);
				inhibitMsg = false;
			}
		}
		public void GotoHomeA(double az, double al)
		{
			System.ValueType dt0;
			double h, d;
			if (m_Connected != false)
			{
				inhibitMsg = true;
				dt0 = DateTime.UtcNow;
				h = Utility.ToRightAscension(dt0, az, al);
				d = Utility.ToDeclination(dt0, az, al);
				Goto(h, d);
				inhibitMsg = false;
			}
		}
		public bool GetSlowDown(ref int RAStep, ref int DecStep)
		{
			bool result;
			if (m_Connected == false)
			{
				//接続できませんでした。
				MessageWarning("接続していません。");
				result = false;
			}
			else
			{
				result = EZEUS.EZEUSCtrl.GetSlowdownStep(ref RAStep, ref DecStep);
			}
			return result;
		}
		public bool SetSlowDown(int RAStep, int DecStep)
		{
			bool result;
			if (m_Connected == false)
			{
				//接続できませんでした。
				MessageWarning("接続していません。");
				result = false;
			}
			else
			{
				result = EZEUS.EZEUSCtrl.ChangeSlowdownStep(RAStep, DecStep);
			}
			return result;
		}

		public int GetBacklash(ref int RAStep, ref int DecStep)
		{
			int result;
			// Returns -1 when not connected, otherwise the controller's result.
			if (m_Connected == false)
			{
				//接続できませんでした。
				MessageWarning("接続していません。");
				result = -1;
			}
			else
			{
				result = EZEUS.EZEUSCtrl.GetBacklashStep(ref RAStep, ref DecStep);
			}
			return result;
		}

		public bool SetBacklash(int RAStep, int DecStep)
		{
			bool result;
			if (m_Connected == false)
			{
				//接続できませんでした。
				MessageWarning("接続していません。");
				result = false;
			}
			else
			{
				result = EZEUS.EZEUSCtrl.ChangeBacklashStep(RAStep, DecStep);
			}
			return result;
		}
		public void MessageWarning(string str)
		{
			// Always shown with DefaultDesktopOnly.
			MessageBox.Show(str, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
		}
		public DialogResult MessageChecking(string str, string title, MessageBoxButtons BoxButtons, MessageBoxIcon BoxIcon, MessageBoxDefaultButton DefaultButton)
		{
			DialogResult Dresult;
			// The MsgOpt profile option drops DefaultDesktopOnly for these yes/no questions.
			if (MsgOpt == true)
			{
				Dresult = MessageBox.Show(str, title, BoxButtons, BoxIcon, DefaultButton);
			}
			else
			{
				Dresult = MessageBox.Show(str, title, BoxButtons, BoxIcon, DefaultButton, MessageBoxOptions.DefaultDesktopOnly);
			}
			return Dresult;
		}

		public bool MetcafSetRA(double setV, double plusV, double minusV)
		{
			// Cleared first, so a call with invalid values turns RA correction off.
			MetcEnRA = false;
			double mp = 1.0 + plusV;
			double mm = 1.0 - minusV;
			// Values above 1 must stay below 1 + plusV. They correct in the west direction with
			// rate (setV − 1) / plusV: 1.02 with plusV 0.05 gives 0.4. Exactly 1 is rejected.
			if ((setV > 1.0) && (mp > setV) == true)
			{
				MetcRA_VS = setV;
				MetcRA_p = mp;
				MetcRA_m = mm;
				MetcRARate = (MetcRA_VS - 1.0) / (MetcRA_p - 1.0);
				MetcRAPPS = ((MetcRA_p - 1.0) / 239.34469444444446) * RDPulseRA / 360.0;
				MetcWest = true;

				MetcEnRA = true;
			}
			// Values between 0 and 1 must stay above 1 − minusV and correct in the other
			// direction, scaled by the minus margin.
			if ((setV > 0.0 && setV < 1.0) && (mm < setV) == true)
			{
				MetcRA_VS = setV;
				MetcRA_p = mp;
				MetcRA_m = mm;
				MetcRARate = (MetcRA_VS - 1.0) / (MetcRA_m - 1.0);
				MetcRAPPS = ((1.0 - MetcRA_m) / 239.34469444444446) * RDPulseRA / 360.0;
				MetcWest = false;
				MetcEnRA = true;
			}
			return MetcEnRA;
		}
		public bool MetcafSetDec(double setV, double decV)
		{
			MetcEnDec = false;
			bool Nor = true;
			// The sign of setV selects north; its magnitude must be above 0 and below decV, and
			// the rate is their ratio.
			if (setV < 0.0)
			{
				Nor = false;
			}
			double SV = Math.Abs(setV);
			if ((SV > 0.0) && (decV > SV))
			{
				MetcDec_VS = SV;
				MetcDec = decV;
				MetcDecRate = MetcDec_VS / MetcDec;
				MetcDecPPS = (MetcDec / 239.34469444444446) * RDPulseDec / 360.0;
				MetcNorth = Nor;
				MetcEnDec = true;
			}
			return MetcEnDec;
		}
		public bool MetcafEnable(bool en)
		{
			// Clearing the accumulators means a re-enabled correction starts with no leftover
			// time.
			MetcTimeRA = 0.0;
			MetcTimeDec = 0.0;
			MetcMoveRA = false;
			MetcMoveDec = false;
			IsMetcalf = en;
			return IsMetcalf;
		}
		private void SiderealDrive()
		{
			// Aborts any move and clears the goto flags; the controller is left to resume its
			// normal drive.
			EZEUS.EZEUSCtrl.AbortGoto();
			// resume Normal Siderealdrive
			IsGotoRA = false;
			IsGotoDec = false;
			onGotoRA = false;
			onGotoDec = false;
		}
		private TargetPos CheckTarget(double RA, double Dec)
		{
			TargetPos result;
			System.ValueType dt0 = DateTime.UtcNow;
			double AzDest = Utility.ToAzimuth(dt0, RA, Dec);
			double AlDest = Utility.ToAltitude(dt0, RA, Dec);
			// An altitude of 0 or below is BelowHorizon.
			if (AlDest <= 0.0)
			{
				result = TargetPos.BelowHorizon;
			}
			else if (m_Noninverted == false)
			{
				// Opposite azimuth signs, with a negative product, mean a meridian crossing:
				// current 30 and target -20 give -600. With m_Noninverted set, the test is
				// reversed.
				if (m_Azimuth * AzDest < 0.0)
				{
					result = TargetPos.MeridianOver;
				}
				else
				{
					result = TargetPos.CanMove;
				}
			}
			else if (m_Azimuth * AzDest >= 0.0)
			{
				result = TargetPos.MeridianOver;
			}
			else
			{
				result = TargetPos.CanMove;
			}
			return result;
		}
		private int TransitCheck(double RA)
		{
			double LST, LstP, LstM;
			System.ValueType dt0 = DateTime.UtcNow;
			LST = Utility.LocalSiderealTime(dt0);
			// Window ends wrap past 24 h: with LST 23.8 and TimeRange 0.6, RA 0.2 gives -1, 23.5
			// gives 1 and 12 gives 0. RA equal to LST gives -1, because that test runs first.
			LstP = LST + TimeRange;
			if (LstP >= 24)
			{
				LstP = LstP - 24;
				if ((RA >= LST) || (RA <= LstP))
				{
					//"南中前です"
					return -1;
				}
			}
			else if ((RA >= LST) && (RA <= LstP))
			{
				//"南中前です"
				return -1;
			}
			LstM = LST - TimeRange;
			if (LstM < 0)
			{
				LstM = LstM + 24;
				if ((RA <= LST) || (RA >= LstM))
				{
					//"南中後です"
					return 1;
				}
			}
			else if ((RA <= LST) && (RA >= LstM))
			{
				//"南中後です"
				return 1;
			}
			return 0;
		}
		private bool SideOfSky(double RA, double Dec)
		{
			bool result;
			System.ValueType dt0 = DateTime.UtcNow;
			double AZDst = Utility.ToAzimuth(dt0, RA, Dec);
			// Returns true only for a negative azimuth.
			if (AZDst >= 0.0)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}
		private void SetTime(System.ValueType dt)
		{
		}
		/// <summary>
		/// Any read or write failure throws ArgumentException, which Connect reports before closing
		/// the port.
		/// </summary>
		private void SetInitialPosition()
		{
			bool res = false;
			int i;
			m_Slewing = false;
			m_Guide = false;
			IsGotoRA = false;
			// Flag by GoToRA or GoToRADec
			IsGotoDec = false;
			// Flag by GoToRA or GoToRADec
			onGotoRA = false;
			onGotoDec = false;
			IsMetcalf = false;
			_Ver = EZEUS.EZEUSCtrl.GetVersion();
			Mypro.Version = _Ver;
			_TrackingMode = 0;
			_MoonRate = Mypro.MoonRate;
			_SunRate = Mypro.SunRate;
			_KingsRate = Mypro.KingsRate;
			_LandscapeRate = Mypro.LandscapeRate;
			// Manual mode takes the counts from the profile and writes them to the controller only
			// when InitialSet is on. Otherwise the counts are read, with up to five retries one
			// second apart.
			if (Mypro.ManualPulse)
			{
				RDPulseRA = Mypro.RoundPulseRA;
				RDPulseDec = Mypro.RoundPulseDec;
				PAPulseRA = Mypro.PreannouncePulseRA;
				PAPulseDec = Mypro.PreannounsePulseDec;
				if (Mypro.InitialSet)
				{
					if (!EZEUS.EZEUSCtrl.ChangeRoundStep(RDPulseRA, RDPulseDec))
					{
						//再試行は行わず例外
						throw (new ArgumentException("周回パルス書込エラー！"));
					}
					if (!EZEUS.EZEUSCtrl.ChangePreannounceStep(PAPulseRA, PAPulseDec))
					{
						//再試行は行わず例外
						throw (new ArgumentException("予告パルス読込エラー！"));
					}
				}
			}
			else
			{
				if (!EZEUS.EZEUSCtrl.GetRoundStep(ref RDPulseRA, ref RDPulseDec))
				{
					for (i = 0; i < 5; i++)
					{
						Thread.Sleep(1000);
						res = EZEUS.EZEUSCtrl.GetRoundStep(ref RDPulseRA, ref RDPulseDec);
						if (res)
						{
							break;
						}
					} //for
					if (!res)
					{
						throw (new ArgumentException("周回パルス読込エラー"));
					}
				}
			}
			PPH = RDPulseRA / 24.0;
			PPD = RDPulseDec / 360.0;
			PPSH = RDPulseRA / 23.934469444444446; // Pulse / Hour
			Mypro.RoundPulseRA = RDPulseRA;
			Mypro.RoundPulseDec = RDPulseDec;
			// Version 1 controllers get the stored tracking mode back, or rate 1 when StoreTraking
			// is off.
			if (_Ver == 1)
			{
				double rate = 1;
				int r;
				if (Mypro.StoreTraking == false)
				{
					_TrackingMode = 0;
					rate = 1;
				}
				else
				{
					switch (Mypro.Tracking_Mode)
					{
						case 0:
							_TrackingMode = 0;
							rate = 1;
							break;
						case 1:
							_TrackingMode = 1;
							rate = _MoonRate;
							break;
						case 2:
							_TrackingMode = 2;
							rate = _SunRate;
							break;
						case 3:
							_TrackingMode = 3;
							rate = _KingsRate;
							break;
						case 4:
							_TrackingMode = 4;
							rate = _LandscapeRate;
							break;
					}
				}
				Mypro.Tracking_Mode = _TrackingMode;
				if (_TrackingMode == 3)
				{
					PPSH = RDPulseRA / (23.934469444444446 / rate); // Pulse / Hour
				}
				r = (int)(RDPulseRA * rate);
				EZEUS.EZEUSCtrl.ChangeTrackingRate(r);
			}
			// Every count-derived value is recomputed from the counts just obtained.
			AcceptableErrorRA = RDPulseRA * ACErrorRA / 23.934469444444446 / 3600 / 1000;
			AcceptableErrorDec = RDPulseDec * ACErrorDec / 24.0 / 3600 / 1000;
			Rcvt = timerPeriod / 2;
			AvailableTime = (int)PPH;
			GuideRateRA = Mypro.PulseRateRA / 239.34469444444446;
			GuideRateDec = Mypro.PulseRateDec / 239.34469444444446;
			GuidePPSRA = GuideRateRA * RDPulseRA / 360.0;
			GuidePPSDec = GuideRateDec * RDPulseDec / 360.0;
			//プリアナウンスパルス
			if (Mypro.ManualPulse)
			{
			}
			else
			{
				if (!EZEUS.EZEUSCtrl.GetPreannounceStep(ref PAPulseRA, ref PAPulseDec))
				{
					for (i = 0; i < 5; i++)
					{
						Thread.Sleep(1000);
						res = EZEUS.EZEUSCtrl.GetPreannounceStep(ref PAPulseRA, ref PAPulseDec);
						if (res)
						{
							break;
						}
					} //for
					if (!res)
					{
						throw (new ArgumentException("予告パルス読込エラー！"));
					}
				}
			}
			Mypro.PreannouncePulseRA = PAPulseRA;
			Mypro.PreannounsePulseDec = PAPulseDec;
			int ra = 0;
			int dec = 0;
			// The counters read now become the first reference for GetPosition.
			if (EZEUS.EZEUSCtrl.GetCurrentPos(ref ra, ref dec) != true)
			{
				throw (new ArgumentException("現在位置読込エラー！"));
			}
			TickTime = (System.Environment.TickCount) & System.Int32.MaxValue;
			RAPosition = ra;
			DecPosition = dec;
			System.ValueType dt0 = DateTime.UtcNow;
			// Position starts from the stored park azimuth/altitude converted at the current time.
			if (m_Park)
			{
				EZEUS.EZEUSCtrl.Shutdown();
				m_RA = Utility.ToRightAscension(dt0, m_Azimuth, m_Altitude);
				m_Dec = Utility.ToDeclination(dt0, m_Azimuth, m_Altitude);
			}
			else
			{
				m_RA = Utility.ToRightAscension(dt0, m_Azimuth, m_Altitude);
				m_Dec = Utility.ToDeclination(dt0, m_Azimuth, m_Altitude);
				// A counter below one RA hour of pulses is added as an RA offset: 27000 with PPH
				// 54000 adds 0.5 h.
				if (RAPosition < AvailableTime)
				{
					m_RA = m_RA + PulseToRA(RAPosition);
				}
				m_Azimuth = Utility.ToAzimuth(dt0, m_RA, m_Dec);
				m_Altitude = Utility.ToAltitude(dt0, m_RA, m_Dec);
				SiderealDrive();
			}
		}
		/// <summary>
		/// Runs on each timer tick. It reads both counters and updates the RA/Dec estimate from the
		/// movement beyond the predicted tracking, then chains or ends goto legs. It also aborts an
		/// RA goto that leaves its overdrive window, sends Metcalf pulses and refreshes azimuth,
		/// altitude and side.
		/// </summary>
		private void GetPosition()
		{
			int d0 = 0, r0 = 0;
			int CurTickTime;
			int TakenTick;
			System.ValueType dt0 = DateTime.UtcNow;
			// A failed read skips the whole update, including TickTime, so the next tick measures
			// over the longer span.
			if (!EZEUS.EZEUSCtrl.GetCurrentPos(ref r0, ref d0))
			{
				//エラーは無視して通常更新
			}
			else
			{
				// Get TakenTick
				CurTickTime = (System.Environment.TickCount) & System.Int32.MaxValue;
				TakenTick = CurTickTime - TickTime;
				if (TakenTick < 0)
				{
					TakenTick = TakenTick + int.MaxValue;
				}
				// Calculate the data
				if (InSiderealDrive(r0, RAPosition, TakenTick))
				{
					// InSiderealDrive true means the RA counter moved no more than tracking
					// predicts, so an RA goto has ended.
					if (IsGotoRA == true)
					{
						// First leg done. The second RA leg starts only once the Dec side has
						// started its second leg (PreDecFinish); until then PreRAFinish stays set
						// on each tick.
						if (PreRA == true)
						{
							PreRAFinish = true;
							if (PreDecFinish == true)
							{
								PreRA = false;
								bool rDir = RADirection(NextRA);
								EZEUS.EZEUSCtrl.GotoRA(rDir, RAToPulse(CorrectPointRA(NextRA, NextDec)));
								if (rDir == false)
								{
									m_RaDirection = 1;
									ov_InArea = false;
									ov_Overlap = false;
									//オーバードライブ開始位置
									ov_MinRA = GotoRA - m_Over;
									if (ov_MinRA < 0.0)
									{
										ov_Overlap = true;
										//セパレート警戒
										ov_MinRA = ov_MinRA + 24.0;
									}
									ov_MaxRA = GotoRA + m_Over;
									if (ov_MaxRA >= 24.0)
									{
										ov_Overlap = true;
										ov_MaxRA = ov_MaxRA - 24.0;
									}
								}
								else
								{
									m_RaDirection = 0;
								}
								m_EastEnable = true;
							}
						}
						else
						{
							// When both goto axes have stopped, the estimate snaps to the goto
							// target, discarding accumulated counting error.
							IsGotoRA = false;
							if (onGotoRA == true)
							{
								onGotoRA = false;
								if (onGotoDec == false)
								{
									m_RA = GotoRA;
									m_Dec = GotoDec;
									m_EastEnable = true;
								}
							}
						}
					}
					else if (_TrackingMode == 0 || _TrackingMode == 3)
					{
					}
					else
					{
						// In modes other than 0 and 3, the gap between the counter and the
						// tracking prediction is applied to RA even while standing.
						int AdjRAPosition = AdjustRAPos(RAPosition, TakenTick);
						double rdRA = PulseToRA(SubRA(r0, AdjRAPosition));
						m_RA = m_RA - rdRA; // Is Arrived Distance
					}
				}
				else
				{
					if (IsGotoRA == true)
					{
						// A moving RA axis moves the estimate by the counter change beyond
						// predicted tracking; a rising counter lowers RA.
						int AdjRAPosition = AdjustRAPos(RAPosition, TakenTick);
						double rdRA = PulseToRA(SubRA(r0, AdjRAPosition));
						m_RA = m_RA - rdRA; // Is Arrived Distance
					}
					else
					{
						// While Metcalf RA correction runs, the Metcalf block below updates RA, so
						// the counter change is not counted twice.
						if ((IsMetcalf == true) && (MetcEnRA == true))
						{
						}
						else
						{
							int AdjRAPosition = AdjustRAPos(RAPosition, TakenTick);
							double rdRA = PulseToRA(SubRA(r0, AdjRAPosition));
							m_RA = m_RA - rdRA; // Is Arrived Distance
						}
					}
				}
				// Keeps RA inside 0..24 h.
				if (m_RA <= 0.0)
				{
					m_RA = m_RA + 24.0;
				}
				if (m_RA >= 24.0)
				{
					m_RA = m_RA - 24.0;
				}
				if (DecNotDrive(d0, DecPosition, TakenTick))
				{
					if (IsGotoDec == true)
					{
						if (PreDec == true)
						{
							// The second Dec leg waits until the RA first leg has stopped.
							if (PreRAFinish == true)
							{
								if (OverDDFinish == false)
								{
									EZEUS.EZEUSCtrl.GotoDec(DecDirection(OverDD), DecToPulse(OverDD));
									OverDDFinish = true;
								}
								else
								{
									PreDecFinish = true;
									PreDec = false;
									EZEUS.EZEUSCtrl.GotoDec(DecDirection(NextDec), DecToPulse(CorrectPointDec(NextRA, NextDec)));
								}
							}
						}
						else
						{
							IsGotoDec = false;
							OverPole = false;
							if (onGotoDec == true)
							{
								onGotoDec = false;
								if (onGotoRA == false)
								{
									m_RA = GotoRA;
									m_Dec = GotoDec;
									m_EastEnable = true;
								}
							}
						}
					}
					else
					{
						OverPole = false;
					}
				}
				else
				{
					if ((IsMetcalf == true) && (MetcEnDec == true))
					{
					}
					else
					{
						// Dec rises with the counter when m_East XOR m_Noninverted is true, and
						// falls otherwise.
						if (!m_Noninverted)
						{
							if (m_East == false)
							{
								m_Dec = m_Dec - PulseToDec(SubDec(d0, DecPosition));
							}
							else
							{
								m_Dec = m_Dec + PulseToDec(SubDec(d0, DecPosition));
							}
						}
						else if (m_East == true)
						{
							m_Dec = m_Dec - PulseToDec(SubDec(d0, DecPosition));
						}
						else
						{
							m_Dec = m_Dec + PulseToDec(SubDec(d0, DecPosition));
						}
					}
				}
				// A Dec past a pole is folded back and RA moved 12 h: 95° at 20 h becomes 85° at 8
				// h. turnOver stops this tick from also toggling m_Noninverted.
				bool turnOver = false;
				if (m_Dec > 90.0)
				{
					m_Dec = 180.0 - m_Dec;
					m_RA = m_RA + 12.0;
					if (m_RA >= 24.0)
					{
						m_RA = m_RA - 24.0;
					}
					turnOver = true;
				}
				if (m_Dec < -90.0)
				{
					m_Dec = (-180.0) - m_Dec;
					m_RA = m_RA + 12.0;
					if (m_RA >= 24.0)
					{
						m_RA = m_RA - 24.0;
					}
					turnOver = true;
				}
				// Updated only after a successful read, so TakenTick on the next tick spans back
				// to this reading.
				TickTime = CurTickTime;
				if (m_RaDirection == 1)
				{
					// RA_GoTo
					if (ov_Overlap == true)
					{
						// Wrapped window: with target 23.9 h and half-width 0.25 h, the window is
						// 23.65..0.15, and RA counts as inside if above 23.65 or below 0.15.
						if ((m_RA > ov_MinRA) || (m_RA < ov_MaxRA))
						{
							ov_InArea = true;
						}
						else if (ov_InArea == true)
						{
							//RAを止める
							EZEUS.EZEUSCtrl.AbortGoto();
							// Leaving the window after entering it aborts the whole goto and
							// records the count and window in the profile.
							IsGotoRA = false;
							IsGotoDec = false;
							PreRA = false;
							PreDec = false;
							onGotoRA = false;
							onGotoDec = false;
							m_RaDirection = 0;
							Mypro.OverCont += 1;
							Mypro.ov_inarea = ov_InArea;
							Mypro.ov_minra = ov_MinRA;
							Mypro.ov_maxra = ov_MaxRA;
						}
					}
					else if ((m_RA > ov_MinRA) && (m_RA < ov_MaxRA))
					{
						ov_InArea = true;
					}
					else if (ov_InArea == true)
					{
						//RAを止める
						EZEUS.EZEUSCtrl.AbortGoto();
						IsGotoRA = false;
						IsGotoDec = false;
						PreRA = false;
						PreDec = false;
						onGotoRA = false;
						onGotoDec = false;
						m_RaDirection = 0;
						Mypro.OverCont += 1;
						Mypro.ov_inarea = ov_InArea;
						Mypro.ov_minra = ov_MinRA;
						Mypro.ov_maxra = ov_MaxRA;
					}
				}
				if (IsMetcalf == true)
				{
					if (MetcEnRA == true)
					{
						MetcTimeRA = MetcTimeRA + TakenTick;
						// Elapsed ms accumulate until they round to at least one pulse. The
						// correction is then sent, the RA estimate moved by the same amount, and
						// the time those pulses stand for taken off, so the rest carries over.
						int reRA = (int)(((MetcRAPPS * MetcRARate * MetcTimeRA) + 500) / 1000);
						// Example: PPS × rate of 2 and 300 ms give (600 + 500) / 1000 = 1 pulse;
						// taking off 500 ms leaves -200, and the next 300 ms give 100 and no
						// pulse.
						if (reRA > 0)
						{
							EZEUS.EZEUSCtrl.GuideRA(MetcWest, reRA);
							if (MetcWest == true)
							{
								m_RA = m_RA - PulseToRA(reRA);
							}
							else
							{
								m_RA = m_RA + PulseToRA(reRA);
							}
							MetcTimeRA = MetcTimeRA - reRA * 1000.0 / (MetcRAPPS * MetcRARate);
						}
					} //MetcEnRA
					if (MetcEnDec == true)
					{
						MetcTimeDec = MetcTimeDec + TakenTick;
						int reDec = (int)(((MetcDecPPS * MetcDecRate * MetcTimeDec) + 500) / 1000);
						if (reDec > 0)
						{
							bool Dir, reverse;
							// The controller direction is flipped by the mount side, just as
							// DecDirection flips it for gotos.
							reverse = m_East ^ m_Noninverted;
							Dir = !(MetcNorth ^ reverse);
							EZEUS.EZEUSCtrl.GuideDec(Dir, reDec);
							if (MetcNorth == true)
							{
								m_Dec = m_Dec + PulseToDec(reDec);
							}
							else
							{
								m_Dec = m_Dec - PulseToDec(reDec);
							}
							MetcTimeDec = MetcTimeDec - reDec * 1000.0 / (MetcDecPPS * MetcDecRate);
						}
					} //MetcEnDec
				}
				// While not parked, the readings become the new reference and azimuth, altitude
				// and side are recomputed.
				if (!m_Park)
				{
					RAPosition = r0;
					DecPosition = d0;
					bool befEast = m_East;
					bool befWest = true;
					// befWest records whether the previous azimuth was non-negative, so a sign
					// change can be detected after the update below.
					if (m_Azimuth < 0.0)
					{
						befWest = false;
					}
					m_Azimuth = Utility.ToAzimuth(dt0, m_RA, m_Dec);
					m_Altitude = Utility.ToAltitude(dt0, m_RA, m_Dec);
					if (m_Azimuth >= 0.0)
					{
						m_East = true;
					}
					else
					{
						m_East = false;
					}
					if (turnOver)
					{
					}
					else
					{
						// An azimuth sign change without a pole fold toggles m_Noninverted, which
						// keeps the reported side steady through the meridian.
						if (((befWest == true) && (m_East == false))
						|| ((befWest == false) && (m_East == true)))
						{
							m_Noninverted = !m_Noninverted;
						}
					}
				}
				else
				{
					// While parked, RA/Dec follow the fixed park azimuth/altitude as time passes.
					m_RA = Utility.ToRightAscension(dt0, m_Azimuth, m_Altitude);
					m_Dec = Utility.ToDeclination(dt0, m_Azimuth, m_Altitude);
				}
			}
		}
		// Timer
		private void TimerProc(System.Object state)
		{
			// A tick that finds the monitor held, by a command or by an earlier tick still
			// running, is skipped rather than queued.
			if (System.Threading.Monitor.TryEnter(timer) == false)
			{
				return;
			}
			try
			{
				GetPosition();
			}
			catch (System.Exception)
			{
				// Exceptions from GetPosition are swallowed after releasing the monitor; the next
				// tick simply tries again.
				System.Threading.Monitor.Exit(timer);
				return;
			}
			System.Threading.Monitor.Exit(timer);
		}
		//----td_CorrectPoint
		private double CorrectPointRA(double RR, double DD)
		{
			double result;
			double PointCor;
			// The E coefficients are used when m_East XOR m_Noninverted is true and the W
			// coefficients otherwise. RA is corrected by a coefficient times the Dec move.
			if (CP_Enable == false)
			{
				result = RR;
			}
			else
			{
				if (m_Noninverted == true)
				{
					if (m_East == false)
					{
						PointCor = CP_RA_E;
					}
					else
					{
						PointCor = CP_RA_W;
					}
				}
				else if (m_East == true)
				{
					PointCor = CP_RA_E;
				}
				else
				{
					PointCor = CP_RA_W;
				}
				// Example: RR 2 h, DD 20 and coefficient 0.01 give 2 − 0.2 = 1.8.
				result = RR - PointCor * DD;
			}
			return result;
		}
		private double CorrectPointDec(double RR, double DD)
		{
			double result;
			double PointCor;
			if (CP_Enable == false)
			{
				result = DD;
			}
			else
			{
				if (m_Noninverted == true)
				{
					if (m_East == false)
					{
						PointCor = CP_Dec_E;
					}
					else
					{
						PointCor = CP_Dec_W;
					}
				}
				else if (m_East == true)
				{
					PointCor = CP_Dec_E;
				}
				else
				{
					PointCor = CP_Dec_W;
				}
				// Dec is scaled by one minus the coefficient: 20 with 0.01 gives 19.8.
				result = DD - PointCor * DD;
			}
			return result;
		}
		//------md_RADirection
		private bool RADirection(double RR)
		{
			bool result;
			// A positive RA difference gives false, and zero or negative gives true.
			if (RR > 0.0)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}
		//-------md_DecDirection
		private bool DecDirection(double DD)
		{
			bool result;
			// True when (DD > 0) equals m_East XOR m_Noninverted; Goto passes it to GotoDec.
			if (m_Noninverted == false)
			{
				if (m_East == true) //East
				{
					if (DD > 0.0) //North
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
				else if (DD > 0.0) //West
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			else if (m_East == false)
			{
				if (DD > 0.0) //North
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else if (DD > 0.0)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}
		//----md_RAToPulse
		private int RAToPulse(double RR)
		{
			// Sign is dropped and the result truncated: 2.5 h at PPH 54000 gives 135000.
			RR = Math.Abs(RR);
			return (int)(RR * PPH);
		}
		//----md_DecToPulse
		private int DecToPulse(double DD)
		{
			DD = Math.Abs(DD);
			return (int)(DD * PPD);
		}
		//----md_PulseToRA
		private double PulseToRA(int pulse)
		{
			return pulse / PPH;
		}
		private double PulseToDec(int pulse)
		{
			return pulse / PPD;
		}
		private int SubRA(int CurPos, int PrevPos)
		{
			// Shortest signed difference on a ring of RDPulseRA: current 10 and previous 1295990
			// give -1295980, which becomes +20.
			int r0 = CurPos - PrevPos;
			if (r0 > (RDPulseRA / 2))
			{
				r0 = r0 - RDPulseRA;
			}
			else if (r0 < -(RDPulseRA / 2))
			{
				r0 = r0 + RDPulseRA;
			}
			return r0;
		}
		private int SubDec(int CurPos, int PrevPos)
		{
			int r0 = CurPos - PrevPos;
			if (r0 > (RDPulseDec / 2))
			{
				r0 = r0 - RDPulseDec;
			}
			else if (r0 < -(RDPulseDec / 2))
			{
				r0 = r0 + RDPulseDec;
			}
			return r0;
		}

		private int AdjustRAPos(int RP, int Tick)
		{
			// Predicts the counter after Tick ms of tracking: with PPSH about 54147.8, 1000 ms
			// adds 15.04, which rounds to 15, wrapping at RDPulseRA.
			int r0 = RP + (int)((Tick * PPSH) / (3600.0 * 1000) + 0.5);
			if (r0 >= RDPulseRA)
			{
				r0 = r0 - RDPulseRA;
			}
			return r0;
		}

		private bool InSiderealDrive(int CurPos, int PrevPos, int Tick)
		{
			bool result;
			// The measured RA is compared with where tracking alone would have put it.
			int RAPosDiff = SubRA(CurPos, AdjustRAPos(PrevPos, Tick));
			if (!(IsGotoRA))
			{
				//~IsGotoRA
				int lRcvt = (Tick + Rcvt) / timerPeriod;
				if (lRcvt > 4) // Receivable Time
				{
					result = true;
					// RA is keeping over receivable time
				}
				else if (System.Math.Abs(RAPosDiff) < (int)(AcceptableErrorRA * Tick + 0.5))
				{
					// While Metcalf RA correction runs, small differences count as movement, so
					// GetPosition takes the Metcalf path.
					if ((IsMetcalf == true) && (MetcEnRA == true))
					{
						result = false;
						// RA is movuing
					}
					else
					{
						result = true;
						// RA is keeping
					}
				}
				else
				{
					result = false;
					// RA is movuing
				}
			}
			else if (System.Math.Abs(RAPosDiff) < (int)(AcceptableErrorRA * Tick))
			{
				// During a goto the tolerance is not rounded up, and the controller must also
				// report the RA slew as over.
				if (EZEUS.EZEUSCtrl.IsSlewingRA())
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}
		//----md_DecNotDrive
		private bool DecNotDrive(int CurPos, int PrevPos, int Tick)
		{
			bool result;
			// Dec does not track, so the plain counter change is tested, with no prediction.
			int DecPosDiff = SubDec(CurPos, PrevPos);
			if (!(IsGotoDec))
			{
				//~IsGotoDec
				if (DecPosDiff == 0)
				{
					// An unchanged counter always counts as standing still outside a goto.
					result = true;
				}
				else
				{
					int lRcvt = (Tick + Rcvt) / timerPeriod;
					if (lRcvt > 4) // Receivable Time
					{
						result = true;
						// Dec is keeping over receivable time
					}
					else if (System.Math.Abs(DecPosDiff) < (int)(AcceptableErrorDec * Tick))
					{
						if ((IsMetcalf == true) && (MetcEnDec == true))
						{
							result = false;
							// Dec is movuing
						}
						else
						{
							result = true;
							// Dec is keeping
						}
					}
					else
					{
						result = false;
						// Dec is movuing
					}
				}
			}
			else if (DecPosDiff != 0)
			{
				result = false;
				// Dec is still movuing
			}
			else if (EZEUS.EZEUSCtrl.IsSlewingDec())
			{
				result = false;
			}
			else
			{
				// During a goto, Dec has stopped only when the counter is unchanged and the
				// controller no longer reports a slew.
				result = true;
			}
			return result;
		}
		private void QuadrantSet()
		{
			int j, k;
			int temp;
			System.ValueType dt0 = DateTime.UtcNow;
			double dlst = Utility.LocalSiderealTime(dt0);
			for (j = 0; j < 4; j++)
			{
				// Boundaries 6 h apart from LST, wrapped only above 24: LST 20 gives 20, 2, 8, 14.
				LLST[j] = dlst + j * 6.0;
				if (LLST[j] > 24.0)
				{
					LLST[j] = LLST[j] - 24.0;
				}
			}
			for (k = 0; k < 4; k++)
			{
				temp = k + 1;
				if (temp >= 4)
				{
					temp = 0;
				}
				// The first descent marks the wrap, and LL starts after it: with 20, 2, 8, 14, LL
				// becomes 1, 2, 3, 0. The k loop compares LLST[0] with LLST[3] last, so a descent
				// is found for any LST in 0..24.
				if (LLST[temp] < LLST[k])
				{
					for (j = 0; j < 4; j++)
					{
						LL[j] = temp;
						temp = temp + 1;
						if (temp >= 4)
						{
							temp = 0;
						}
					}
					break;
				}
			}
		}
		private int QuadrantCheck(double RA)
		{
			int TmpL, TmpLWork;
			for (TmpL = 0; TmpL < 4; TmpL++)
			{
				TmpLWork = LL[TmpL];
				int TmpLPlus = TmpLWork + 1;
				if (TmpLPlus >= 4)
				{
					TmpLPlus = 0;
				}
				// The wrapping quarter never passes this test, because its end is below its start.
				if ((RA >= LLST[TmpLWork]) && (RA < LLST[TmpLPlus]))
				{
					// Indices 2 and 3 are swapped, so quadrant 2 is the last six hours before LST
					// and quadrant 3 the six hours after LST+12.
					if (TmpLWork == 3)
					{
						TmpLWork = 2;
					}
					else if (TmpLWork == 2)
					{
						TmpLWork = 3;
					}
					return TmpLWork;
				}
			}
			// RA that matched no quarter lies in the wrapping one, which is LL[3]; the same swap
			// applies. With LST 20, RA 21 gives 0.
			int WPlus = LL[3];
			if (WPlus == 3)
			{
				WPlus = 2;
			}
			else if (WPlus == 2)
			{
				WPlus = 3;
			}
			return WPlus;
		}

	}
}
