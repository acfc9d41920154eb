using System;

namespace com.prideren.omne.om
{
	/// <summary> OmneVerse exception: a chain of error links (code, source class, method).
	/// OMErrors.OMcreate starts a chain, OMErrors.OMappend puts a new last link on it;
	/// the previous link is the InnerException.</summary>
	public class OMException : Exception
	{
		/// <summary> error codes used by OMResolver</summary>
		public const int E_PARAM = 11;		// null argument / nothing left to try
		public const int E_ADDR  = 6;		// bad address kind, port out of range
		public const int E_ENV   = 24;		// MML_* environment value missing or invalid
		public const int E_CONN  = 1004;	// connect failed
		public const int E_READ  = 1001;	// read of a reply failed
		public const int E_RESV  = 7;		// name could not be resolved

		private int PRI_iError;

		public OMException() : base("unspecified OmneVerse error") { }

		public OMException(int iError, string sText) : base(linkText(iError, null, null) + ": " + sText)
		{
			PRI_iError = iError;
		}

		/// <summary> a link raised by sSource in sMethod, put after oPrev (null: first link)</summary>
		internal OMException(OMException oPrev, int iError, string sSource, string sMethod)
			: base(linkText(iError, sSource, sMethod), oPrev)
		{
			PRI_iError = iError;
		}

		/// <summary> code of the first (innermost) link of the chain</summary>
		public virtual int OMgetFirstError()
		{
			OMException oExc = this;
			while (oExc.InnerException is OMException oPrev)
				oExc = oPrev;
			return oExc.PRI_iError;
		}

		/// <summary> code of the last (outermost) link of the chain</summary>
		public virtual int OMgetLastError()
		{
			return PRI_iError;
		}

		/// <summary> text of the whole chain, first link first, one line a link</summary>
		public virtual string OMgetErrorText()
		{
			string sText = "";
			for (Exception oExc = this; oExc != null; oExc = oExc.InnerException)
				sText = "\n  " + oExc.Message + sText;
			return "OMException:" + sText;
		}

		private static string linkText(int iError, string sSource, string sMethod)
		{
			string sText = "error " + iError + " (" + OMErrors.OMgetErrorDesc(iError) + ")";
			return sSource == null ? sText : sText + " in " + sSource + "." + sMethod;
		}
	}
}
