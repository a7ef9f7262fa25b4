namespace ralsaLio.License
{
	/// <summary>
	/// Process-wide flags held in memory only, so they reset on every app start.
	/// </summary>
	public static class LicenceCache
	{
		/// <summary>
		/// Indicates whether some protected by security code agendas were unlocked
		/// by passing the valid code only in the current application run.
		/// </summary>
		public static bool AreLicenceProtectedAgendasUnlocked { get; set; }

		/// <summary>
		/// Indicates whether license limit is turned off due to one of the
		/// special identification numbers.
		/// </summary>
		public static bool IsRecordCountLimitCheckTurnedOff { get; set; }
	}
}
