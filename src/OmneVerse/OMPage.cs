using System;

namespace com.prideren.omne.om
{
	/// <summary>
	/// Base of every admin page: a page is loaded by name from an OMPageEnc and
	/// run against a request NM, appending its reply NMs to the write message.
	/// </summary>
	public abstract class OMPage : OMPrimal
	{
		/// <summary> The only language pages produce text for.</summary>
		public const string LANG_ENGLISH = "english";
		/// <summary> Device type wildcard used with OMgetDeviceInState (any type).</summary>
		public const int OM_DEVICE_MODE_RW = 6;

		private string PRI_sHelp = "";

		/// <summary> Runs the page on one request NM.</summary>
		public abstract void OMrunPage(OMNEVerse oVerse, string sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, string sLang);

		/// <summary> Sets the page's argument format text.</summary>
		public virtual void OMsetHelp(string sHelp)
		{
			PRI_sHelp = sHelp;
		}

		/// <summary> Returns the text given to OMsetHelp ("" when none).</summary>
		public virtual string OMgetHelp()
		{
			return PRI_sHelp;
		}

		/// <summary> The category help groups the page under: the last part of its namespace.</summary>
		public virtual string OMgetCategory()
		{
			string sNs = GetType().Namespace;
			return sNs.Substring(sNs.LastIndexOf('.') + 1);
		}

		/// <summary>
		/// Runs OMrunPage and counts a success or a failure for sPage in the
		/// encyclopaedia's meters; a failure is rethrown.
		/// </summary>
		public virtual void OMcallPage(OMNEVerse oVerse, OMPageEnc oEnc, string sPage, string sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
		{
			try
			{
				OMrunPage(oVerse, sDeviceName, oReadNM, oWriteMsg, sLang);
			}
			catch (Exception)
			{
				oEnc.OMincFailureMeters(sPage);
				throw;
			}
			oEnc.OMincSuccessMeters(sPage);
		}

		/// <summary> Mandatory parameter: first item of the field, error 11 when absent.</summary>
		public static string getParam(OMNM oNM, int iFieldId)
		{
			return getParam(oNM, iFieldId, 0);
		}

		/// <summary> Mandatory parameter: item iIndex of the field, error 11 when absent.</summary>
		public static string getParam(OMNM oNM, int iFieldId, int iIndex)
		{
			string sValue = oNM.OMgetDataString(iFieldId, iIndex);
			if (sValue == null)
			{
				throw OMErrors.OMcreate(11, null, "getParam");
			}
			return sValue;
		}

		/// <summary> Optional parameter: first item of the field, "" when absent.</summary>
		public static string getOptParam(OMNM oNM, int iFieldId)
		{
			return getOptParam(oNM, iFieldId, 0);
		}

		/// <summary> Optional parameter: item iIndex of the field, "" when absent.</summary>
		public static string getOptParam(OMNM oNM, int iFieldId, int iIndex)
		{
			return oNM.OMgetDataString(iFieldId, iIndex) ?? "";
		}

		/// <summary> Mandatory integer parameter: error 11 when absent, 6 when not a number.</summary>
		public static int getParamInt(OMNM oNM, int iFieldId)
		{
			int iValue;
			if (!int.TryParse(getParam(oNM, iFieldId).Trim(), out iValue))
			{
				throw OMErrors.OMcreate(6, null, "getParamInt");
			}
			return iValue;
		}

		/// <summary> Puts sText into oNM as MNM_TEXT (20008) and appends the NM to oWriteMsg.</summary>
		public static void appendText(OMMessage oWriteMsg, OMNM oNM, string sText)
		{
			oNM.OMaddData(OMFieldIds.MNM_TEXT, sText);
			oWriteMsg.OMappendMsg(oNM.OMwriteMsg());
		}

		/// <summary> Header line placed before a page's text output.</summary>
		public static string addTextHeader(string sRequest, string sAdmin)
		{
			return sAdmin + ": " + sRequest + "\n";
		}
	}
}
