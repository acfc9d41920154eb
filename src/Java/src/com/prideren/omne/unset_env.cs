using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	/// <summary> Admin client page for unsetting environment variables.</summary>
	public class unset_env : OMPage
	{
		public unset_env()
		{
			OMsetHelp("MNM_ENVIRONMENT_VARIABLE 1 data\n");
		}

		/// <summary>
		/// Removes one environment variable; as in set_env, only English requests act and nothing
		/// is written to the response.
		/// </summary>
		public override void OMrunPage(com.prideren.omne.om.OMNEVerse oVerse, System.String sCurDevice, com.prideren.omne.om.OMNM oReadNM, com.prideren.omne.om.OMMessage oWriteMsg, System.String sLang)
		{
			System.String sEnvVar = "";
			
			if (sLang.CompareTo("english") != 0)
			{ /* this is here to show how to handle language changes */
				return ;
			}
					
			sEnvVar = OMPage.getParam(oReadNM, OMFieldIds.MNM_ENVIRONMENT_VARIABLE);
			
			OMMisc.OMunsetEnv(sEnvVar);

		}
	}
}
