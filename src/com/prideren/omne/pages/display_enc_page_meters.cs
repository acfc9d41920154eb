/*
 * Lists per-page success and failure counters of encyclopaedias. OMrunPage dumps the single
 * encyclopaedia named by MNM_ENC_NAME, or, when that field is absent, every encyclopaedia in the
 * verse with a blank line after each. For each one, dumpSpecifiedEncMeters writes a header with
 * the unknown-page count and one aligned row per page name found in either counter table. Output
 * is produced only for "english" requests.
 */
using com.prideren.omne;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class display_enc_page_meters : OMPage
	{
		public display_enc_page_meters()
		{
			OMsetHelp("[MNM_ENC_NAME 1 data]\n");
		}

		public override void OMrunPage(OMNEVerse oVerse, string sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
		{
			System.Text.StringBuilder sData = new System.Text.StringBuilder(8192);

			OMNM oNM = new OMNM();

			string name = "";
			OMEnc oEnc = null;

			System.Collections.IEnumerator e = null;
			bool bFound = false;

			if (sLang.CompareTo("english") == 0)
			{
				if (oReadNM.OMgetFieldCount(OMFieldIds.MNM_ENC_NAME) > 0)
				{
					name = OMPage.getParam(oReadNM, OMFieldIds.MNM_ENC_NAME);
					// An encyclopaedia name the verse does not know ends the page with
					// INVALID_OBJECT before any text is written.
					if ((oEnc = oVerse.OMgetEnc(name)) == null)
					{
						throw OMErrors.OMcreate(OMErrorConstants.INVALID_OBJECT, this, "display_enc_page_meters");
					}
					bFound = true;
				}

				if (bFound)
				{
					dumpSpecifiedEncMeters(oEnc, sData);
				}
				else
				{
					e = oVerse.OMgetEncList().GetEnumerator();
					while (e.MoveNext())
					{
						oEnc = (OMEnc) e.Current;
						dumpSpecifiedEncMeters(oEnc, sData);
						sData.Append("\n");
					}
				}
				OMPage.appendText(oWriteMsg, oNM, sData.ToString());
			}
		}

		protected internal virtual void dumpSpecifiedEncMeters(OMEnc oEnc, System.Text.StringBuilder oData)
		{
			System.Collections.IDictionary htSuccessMeters, htFailureMeters, htb;
			System.Collections.IEnumerator e = null;
			string name, tmpstr;
			int iSuccess = 0, iFailure = 0;
			int iNoObj;

			htSuccessMeters = oEnc.OMgetSuccessMeters();
			htFailureMeters = oEnc.OMgetFailureMeters();

			// An encyclopaedia without a success table contributes nothing, not even its header
			// line.
			if (htSuccessMeters == null)
			{
				return;
			}

			// The "no_known_object" failure entry becomes the header's Unknown Pages count, or 0
			// when absent, and the second loop skips it as a row.
			if (htFailureMeters.Contains("no_known_object"))
			{
				iNoObj = ((int)htFailureMeters["no_known_object"]);
			}
			else
			{
				iNoObj = 0;
			}

			oData.Append(" Encyclopaedia : " + oEnc.OMgetName() + "          Unknown Pages : ");
			oData.Append(iNoObj + "\n");
			oData.Append("\n         Success       Fail            Page\n");

			// get table of unused names
			htb = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());

			// Success
			//   case a, match in success + match in fail
			//   case b, match in success + no match in fail
			e = htSuccessMeters.Keys.GetEnumerator();
			// Each success key is printed with its failure count, or 0, and recorded in htb. This
			// lets the second loop print only names that appear solely among the failures.
			while (e.MoveNext())
			{
				name = (string)e.Current;
				iSuccess = ((int)htSuccessMeters[name]);
				if (htFailureMeters.Contains(name))
				{
					iFailure = (int)htFailureMeters[name];
				}
				else
				{
					iFailure = 0;
				}
				tmpstr = System.Convert.ToString(iSuccess);
				// Success counts are right-aligned in 16 characters and failures in 11. Success 42
				// and failure 3 produce 14 spaces, "42", 10 spaces, "3", six spaces and the name.
				for (int i = 16; i > tmpstr.Length; i--)
				{
					oData.Append(" ");
				}
				oData.Append(tmpstr);
				tmpstr = System.Convert.ToString(iFailure);
				for (int i = 11; i > tmpstr.Length; i--)
				{
					oData.Append(" ");
				}
				oData.Append(tmpstr);
				oData.Append("      " + name + "\n");
				htb[name] = name;
			}
			// Success
			//   case c, no match in success + match in fail
			e = htFailureMeters.Keys.GetEnumerator();
			while (e.MoveNext())
			{
				name = (string)e.Current;
				if (name.CompareTo("no_known_object") != 0 && !htb.Contains(name))
				{
					iFailure = (int)htFailureMeters[name];
					if (htSuccessMeters.Contains(name))
					{
						iSuccess = ((int)htSuccessMeters[name]);
					}
					else
					{
						iSuccess = 0;
					}
					tmpstr = System.Convert.ToString(iSuccess);
					for (int i = 16; i > tmpstr.Length; i--)
					{
						oData.Append(" ");
					}
					oData.Append(tmpstr);
					tmpstr = System.Convert.ToString(iFailure);
					for (int i = 11; i > tmpstr.Length; i--)
					{
						oData.Append(" ");
					}
					oData.Append(tmpstr);
					oData.Append("      " + name + "\n");
				}
			}
		} // end protected void dumpSpecifiedEncMeters()
	}   // end public class display_enc_page_meters extends OMPage
} // end namespace com.prideren.omne.pages
