/*
 * Turns a Unix time in milliseconds into a UTC DateTime; 0 gives DateTime.UnixEpoch.
 */
using System;

namespace Assets.shared.Script.Graphotools
{
	public static class DateTimeExtensions
	{
		public static DateTime CreateDateTimeFromUnixTimeStampMilliSeconds(long milliSeconds) {
			return DateTime.UnixEpoch.AddMilliseconds(milliSeconds);
		}
	}
}
