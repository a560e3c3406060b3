using iText.Kernel.Pdf;

namespace DrateZa
{
	public static class Extensions
	{
		/// <summary>
		/// Helper method that changes the given value to the 'nice' value
		/// </summary>
		/// <param name="val">The given value.</param>
		/// <param name="ceil">Indicate if we want to round this value up.</param>
		/// <returns>A 'nice' number</returns>
		public static double NiceNumber(this double val, bool ceil = false)
		{
			if (val == 0.0)
				return val;

			double absVal = val;
			if (val < 0)
				absVal = -val;
			double exponent = 1.0;

			if (absVal > 1)
				while (absVal/exponent > 1)
					exponent *= 10;
			else
				while (absVal/exponent < 1)
					exponent /= 10;

			double grid = exponent / 20.0;
			absVal = absVal - absVal % grid + (ceil ? grid : 0.0);
			
			if (val < 0)
				absVal = -absVal;
			
			return absVal;
		}

		/// <summary>
		/// the well's time to UTC
		/// </summary>
		public static DateTime FromTimeZoneOffsetHours(this DateTime date, double hours)
			=> DateTime.SpecifyKind(date.AddHours(-hours), DateTimeKind.Utc);

		/// <summary>
		/// UTC to the well's time
		/// </summary>
		public static DateTime ToTimeZoneOffsetHours(this DateTime date, double hours)
			=> DateTime.SpecifyKind(date.AddHours(hours), DateTimeKind.Unspecified);
	}
}
