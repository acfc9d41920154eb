/*
 * Page that empties the hosts black list kept by OMMisc; it reads no parameters and writes no
 * reply.
 */
using System;
using com.prideren.omne.om;
namespace com.prideren.omne.pages
{
	/// <summary> Empties the black list of hosts.</summary>
    public class clear_hosts_black_list : OMPage
    {
        public clear_hosts_black_list()
        {
        }

        public override void OMrunPage(OMNEVerse oVerse, System.String sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			OMMisc.OMclearHostsBlackList();
		}
	}
}
