namespace ralsaLio.Api
{
	/// <summary>
	/// Values are taken from order, starting at 0 for Unknown.
	/// </summary>
	public enum TwoFactorType
	{
		/// <summary>
		/// 0
		/// </summary>
		Unknown,

		/// <summary>
		/// 1
		/// </summary>
		EmailCode,

		/// <summary>
		/// 2
		/// </summary>
		PhoneCode,

		/// <summary>
		/// 3
		/// </summary>
		GoogleAuthenticator
	}
}
