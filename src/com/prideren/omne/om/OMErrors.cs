using System;

namespace com.prideren.omne.om
{
	/// <summary> error factory (placeholder, completed by the errors work)</summary>
	public class OMErrors
	{
		public static OMException OMcreate(int iError, object oSource, string sMethod) { return new OMException(iError, sMethod); }
		public static OMException OMappend(OMException oPrev, int iError, object oSource, string sMethod) { return new OMException(iError, sMethod); }
		public static string OMgetErrorDesc(int iError) { return ""; }
	}
}
