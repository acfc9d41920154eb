using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	/// <summary>  Admin client page for setting environment variables.
	/// </summary>
	public class set_env : OMPage
	{
		public set_env()
		{
			OMsetHelp("MNM_ENVIRONMENT_VARIABLE 1 data MNM_ENVIRONMENT_VALUE 1 data\n");
		}
		
		/// <summary>
		/// Sets one environment variable through OMMisc; non-English requests return without
		/// changing anything, and no text is written back.
		/// </summary>
		public override void  OMrunPage(OMNEVerse oVerse, System.String sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			System.String sEnvVar = "";
			System.String sEnvContent = "";
			
			if (sLang.CompareTo("english") != 0)
			{
					/* this is here to show how to handle language changes */
				return ;
			}
			
			sEnvVar = OMPage.getParam(oReadNM, OMFieldIds.MNM_ENVIRONMENT_VARIABLE);
			sEnvContent = OMPage.getParam(oReadNM, OMFieldIds.MNM_ENVIRONMENT_VALUE);
			
			OMMisc.OMsetEnv(sEnvVar, sEnvContent);
		}
	}
}
