/*
 * Removes the alias given as the generic parameter.
 */
using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class remove_alias : OMPage
	{
		public remove_alias()
			{
			OMsetHelp("MNM_GENERIC_PARAMETER 1 data\n");
			}
		public override void OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM,
			OMMessage oWriteMsg, string sLang)
			{
			String sAlias = null;
			OMNM oNM = null;
			
			sAlias = getParam(oReadNM, OMTags.MNM_GENERIC_PARAMETER);
			oVerse.OMremoveAlias(sAlias);
			// A confirmation goes into the reply only for the default language. For any other
			// language the alias is still removed, but the reply is left empty.
			if(sLang.CompareTo(OMTags.DEFAULT_LANG) == 0)
				{
				oNM = new OMNM();
				oNM.OMaddData(OMTags.MNM_SIM_ERROR_MESSAGE, "Alias " + sAlias + " has been removeed.\n");
				oWriteMsg.OMappendMsg(oNM.OMwriteMsg());
				return;
				}
			}
		}
}
