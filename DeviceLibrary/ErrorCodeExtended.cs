namespace Microsoft.PointOfService.POSIFLEX_WEPOS_SO
{
	/// <summary>
	/// Extended error codes the Posiflex service objects report in PosControlException.ErrorCodeExtended.
	/// </summary>
	public class ErrorCodeExtended
	{
		/// <summary>
		/// As a public const, its value is copied into calling assemblies at build time. A change
		/// reaches them only when they are rebuilt.
		/// </summary>
		public const int WEPOS_E_FAILURE = 280;
	}
}
