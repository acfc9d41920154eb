/*
 * Lists the names of the verse's encyclopaedias whose type is PAGE_TYPE, one per line, and appends
 * them to the reply as one text block. With none the block is empty, and request fields and
 * language are ignored.
 */
using com.prideren.omne;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class list_enc : OMPage
	{
		public list_enc()
		{
		}

		public override void OMrunPage(OMNEVerse oVerse, string sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
		{
			OMEnc oEnc = null;
			System.Collections.IEnumerator e = null;
			System.Text.StringBuilder sData = new System.Text.StringBuilder();

			OMNM oNM = new OMNM();

			e = oVerse.OMgetEncList().GetEnumerator();
			while (e.MoveNext())
			{
				oEnc = (OMEnc) e.Current;
				if (oEnc.OMgetType() == OMEnc.PAGE_TYPE)
				{
					sData.Append(oEnc.OMgetName() + "\n");
				}
			}

			OMPage.appendText(oWriteMsg, oNM, sData.ToString());
			
		} // end public override OMrunPage
	}   // end public class list_enc extends OMPage
} // end namespace com.prideren.omne.pages
