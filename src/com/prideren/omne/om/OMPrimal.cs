using System;

namespace com.prideren.omne.om
{
	/// <summary> base of the OmneVerse classes: licensing state and open types</summary>
	public class OMPrimal
	{
		/// <summary> OMStore open types</summary>
		public const int RD = 1;
		public const int RW = 2;
		public const int RC = 3;

		protected internal static bool PRO_bLicensed = false;
	}
}
