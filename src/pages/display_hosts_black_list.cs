/*
 * Page that writes the hosts black list as one reply text.
 */
using System;
using com.prideren.omne.om;
namespace com.prideren.omne.pages
{
	/// <summary> Lists the black-listed hosts with the times they were met.</summary>
    public class display_hosts_black_list : OMPage
    {
        public display_hosts_black_list()
        {
        }

        public override void OMrunPage(OMNEVerse oVerse, System.String sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			System.Text.StringBuilder strBuf = new System.Text.StringBuilder();

			foreach (OMBlackHost oHost in OMMisc.OMgetHostsBlackList())
			{
				// Each host yields one line, "host : encounters".
				strBuf.Append(oHost.OMgetHost() + " : " + oHost.OMgetEncounters() + "\n");
			}

			// An empty list still appends one empty text.
			appendText(oWriteMsg, new OMNM(), strBuf.ToString());
		}
	}
}
