/*
 * Page that takes one host off the black list kept by OMMisc, writing no reply.
 */
using System;
using com.prideren.omne.om;
namespace com.prideren.omne.pages
{
	/// <summary> Takes a host off the black list.</summary>
    public class delete_from_hosts_black_list : OMPage
    {
        public delete_from_hosts_black_list()
        {
            this.OMsetHelp("MNM_HOSTNAME 1 data\n");
        }

        public override void OMrunPage(OMNEVerse oVerse, System.String sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			// Removes the host named in MNM_HOSTNAME; the false flag is passed through to OMMisc
			// unchanged.
			OMMisc.OMdeleteFromHostsBlackList(getParam(oReadNM, OMFieldIds.MNM_HOSTNAME), false);
		}
	}
}
