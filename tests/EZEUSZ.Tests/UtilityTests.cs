/*
 * Checks Utility's text formatting, Julian dates, local sidereal time and alt-az conversions
 * against known values and round trips. Latitude and Longitude are static fields set by the tests,
 * so each test sets the values it needs before computing.
 */
using System;
using TeleScope;
using Xunit;

namespace EZEUSZ.Tests
{
	[Collection("Mount")]
	public class UtilityTests
	{
		[Fact]
		public void RAAndDecToTextRoundToTenthsWithCarry()
		{
			Assert.Equal("5h30m0.0s", Utility.ConvertRAToString(5.5));
			// 1h59m59.96s rounds up through seconds and minutes into the hour
			Assert.Equal("2h0m0.0s", Utility.ConvertRAToString(1 + 59 / 60.0 + 59.96 / 3600.0));
			// Rounding 23h59m59.96s reaches 24h, which wraps to 0h rather than printing 24.
			Assert.Equal("0h0m0.0s", Utility.ConvertRAToString(23 + 59 / 60.0 + 59.96 / 3600.0));
			Assert.Equal("-0*30'0.0\"", Utility.ConvertDecToString(-0.5));
			Assert.Equal("+45*0'0.0\"", Utility.ConvertDecToString(44 + 59 / 60.0 + 59.97 / 3600.0));
		}

		[Fact]
		public void JuliusDateCountsDaysAndTheFraction()
		{
			Assert.Equal(2451545.0, Utility.ToJuliusDate(new DateTime(2000, 1, 1, 12, 0, 0, DateTimeKind.Utc)), 6);
			// Julian days begin at noon, so a time at midnight UT ends in .5.
			Assert.Equal(2440000.5, Utility.ToJuliusDate(new DateTime(1968, 5, 24, 0, 0, 0, DateTimeKind.Utc)), 6);
		}

		[Fact]
		public void LocalSiderealTimeFollowsLongitude()
		{
			DateTime j2000 = new DateTime(2000, 1, 1, 12, 0, 0, DateTimeKind.Utc);
			Utility.Longitude = 0;
			// Greenwich sidereal time at J2000.0 is 18h41m50.5s
			Assert.Equal(18.6974, Utility.LocalSiderealTime(j2000), 2);
			// The profile's longitude is negative to the east: -135 is 9 h later
			Utility.Longitude = -135;
			Assert.Equal(18.6974 + 9 - 24, Utility.LocalSiderealTime(j2000), 2);
		}

		[Theory]
		[InlineData(-3.0, 30.0)]
		[InlineData(2.0, 60.0)]
		[InlineData(5.0, -10.0)]
		public void AltAzAndRADecConvertBothWays(double hourAngle, double dec)
		{
			DateTime ut = new DateTime(2026, 12, 14, 12, 0, 0, DateTimeKind.Utc);
			Utility.Latitude = 35.0;
			Utility.Longitude = -139.0;
			// The RA at the given hour angle is local sidereal time minus that angle, wrapped into
			// 0 to 24 hours.
			double ra = Utility.LocalSiderealTime(ut) - hourAngle;
			if (ra < 0) ra += 24;
			if (ra >= 24) ra -= 24;

			double az = Utility.ToAzimuth(ut, ra, dec);
			double alt = Utility.ToAltitude(ut, ra, dec);
			Assert.True(alt > 0);
			// West of the meridian (positive hour angle) is a positive azimuth
			Assert.Equal(hourAngle > 0, az > 0);
			// Converting azimuth and altitude back must recover the starting RA and Dec to six
			// places.
			Assert.Equal(ra, Utility.ToRightAscension(ut, az, alt), 6);
			Assert.Equal(dec, Utility.ToDeclination(ut, az, alt), 6);
		}
	}
}
