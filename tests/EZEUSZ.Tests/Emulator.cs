using TeleScope;

namespace EZEUSZ.Tests
{
	/// <summary>
	/// The one driver of this test process, on the EM200 emulator. DriverLib's constructor runs
	/// EZEUSCtrlInit, which opens a new EM200 window each time, so the process makes it once, as
	/// the program does.
	/// </summary>
	public static class Emulator
	{
		private static DriverLib driver;

		public static DriverLib Driver
		{
			get
			{
				if (driver == null)
				{
					TestMount.WriteProfile(true, "COM1");
					driver = new DriverLib();
				}
				return driver;
			}
		}
	}
}
