// Stand-in for the maker's licence check, which is not part of this project and cannot be had.
// It stands for a licence server and always refuses: no start, setting or class passes it.
namespace melneNor
{
	/// <summary>
	/// Licence check that the control runs when it loads. This stand-in always refuses.
	/// </summary>
	internal class LicenseChecker
	{
		/// <summary>
		/// Always returns false: the licence is refused.
		/// </summary>
		public bool Validate(bool designMode, string product)
		{
			return false;
		}
	}
}
