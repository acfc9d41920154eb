using System;

namespace com.prideren.omne.om
{
	/// <summary> OmneVerse exception: a chain of error codes (placeholder, completed by the errors work)</summary>
	public class OMException : Exception
	{
		public OMException() { }
		public OMException(int iError, string sText) : base(sText) { }
	}
}
