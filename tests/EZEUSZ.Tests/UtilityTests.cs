using System;
using TeleScope;
using Xunit;

namespace EZEUSZ.Tests
{
	public class UtilityTests
	{
		[Fact]
		public void JuliusDateOfJ2000()
		{
			Assert.Equal(2451545.0, Utility.ToJuliusDate(new DateTime(2000, 1, 1, 12, 0, 0, DateTimeKind.Utc)), 6);
		}
	}
}
