/*
 * Page that gathers every alias the verse reports into newline-separated text and appends it,
 * through a fresh OMNM, to the reply.
 */
using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class list_aliases:OMPage
	{
		public list_aliases()
		{
		}
		
		public override void  OMrunPage(OMNEVerse oVerse, System.String sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			System.Collections.IEnumerator iterator = null;
			System.Text.StringBuilder buffer = new System.Text.StringBuilder();
			OMNM oResultNM = new OMNM();
			iterator = oVerse.OMgetAliases().GetEnumerator();
			while (iterator.MoveNext())
			{
				// Each alias is cast to string, so the collection must hold strings.
				buffer.Append((System.String) iterator.Current + "\n");
			}
			
			OMPage.appendText(oWriteMsg, oResultNM, buffer.ToString());
		}
	}
}
