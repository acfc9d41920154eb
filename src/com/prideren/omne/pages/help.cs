/*
 * Builds a help listing of encyclopaedias and their pages, for English requests only. OMrunPage
 * either looks up the encyclopaedia named in the request or walks every encyclopaedia in the
 * verse. For each page-type encyclopaedia, dumpSpecifiedEncInfo writes its name and subscriber
 * count, then its pages grouped by category. All text collects in one StringBuilder, which is
 * appended to the reply once at the end.
 */
using System;
namespace com.prideren.omne.pages
{
	using OMMessage = om.OMMessage;
	using OMEnc = om.OMEnc;
	using OMFieldIds = om.OMFieldIds;
	using OMNEVerse = om.OMNEVerse;
	using OMNM = om.OMNM;
	using OMPage = om.OMPage;
	
	/// <summary> Handles the OMNM structure for help command</summary>
	public class help:OMPage
	{
		public help()
		{
		}
		
		public override void  OMrunPage(OMNEVerse oVerse, string sDeviceName, com.prideren.omne.om.OMNM oReadNM, com.prideren.omne.om.OMMessage oWriteMsg, string sLang)
		{
			System.Text.StringBuilder sData = new System.Text.StringBuilder(8192);
			OMNM oNMLocal = new OMNM();
			string sEncName = "";
			OMEnc oEnc = null;
			System.Collections.IEnumerator it = null;
			bool bEncNameSpecified = false;
			
			// Any language other than exactly "english" returns at once, and nothing is added to
			// the reply.
			if (sLang.CompareTo("english") != 0)
				return ;
			
			// If the request names an encyclopaedia, it must exist in the verse, otherwise error 7
			// is thrown.
			if (oReadNM.OMgetFieldCount(OMFieldIds.MNM_ENC_NAME) > 0)
			{
				sEncName = getParam(oReadNM, OMFieldIds.MNM_ENC_NAME);
				if ((oEnc = oVerse.OMgetEnc(sEncName)) == null)
				{
					throw com.prideren.omne.om.OMErrors.OMcreate(7, this, "help");
				}
				bEncNameSpecified = true;
			}
			
			// Iterates over the set of all Encyclopaedias when none is specified.
			if (bEncNameSpecified == true)
			{
				this.dumpSpecifiedEncInfo(oEnc, sData);
			}
			else
			{
				// A newline follows every encyclopaedia, including those that are not page type,
				// which add only that newline.
				for (it = oVerse.OMgetEncList().GetEnumerator(); it.MoveNext(); )
				{
					oEnc = (OMEnc) it.Current;
				    this.dumpSpecifiedEncInfo(oEnc, sData);
					sData.Append("\n");
				}
			}

			appendText(oWriteMsg, oNMLocal, sData.ToString());
		}
		
		/// <summary> Dumps the information relevant to a specified Encyclopaedia object. We
		/// don't do proper error checking here - in real life we'd make sure 
		/// that the data param is non-null. But since this is a sample, we're 
		/// a bit lax...
		/// 
		/// </summary>
		protected internal virtual void  dumpSpecifiedEncInfo(OMEnc oEnc, System.Text.StringBuilder oData)
		{
			string sName;
			OMPage oPage;
			string sCategory;
			System.Collections.IList aCategories = new System.Collections.ArrayList();
			
			// Encyclopaedias of any other type add nothing to the listing.
			if (oEnc.OMgetType() != OMEnc.PAGE_TYPE)
				return ;
			
			oData.Append(" Encyclopaedia Name : " + oEnc.OMgetName() + "\n");
			oData.Append("        Subscribers : " + oEnc.OMgetRefCount() + "\n");
			oData.Append("\n");
			
			System.Collections.IEnumerator pagelist = oEnc.OMgetPageList().GetEnumerator();
			if (pagelist != null)
			{
				while (pagelist.MoveNext())
				{
					sName = (string) pagelist.Current;
					oPage = (OMPage) oEnc.OMgetObject(sName);
					sCategory = oPage.OMgetCategory();
					bool bPreviousCategory = false;
					System.Collections.IDictionary oPageSet = null;
					
					// A linear search through the list keeps categories in the order they are
					// first met. For example, pages in categories B, A, B produce a B section
					// followed by an A section.
					for (int i = 0; i < aCategories.Count; i++)
					{
						CategoryEntry oEntry = (CategoryEntry) aCategories[i];
						if (oEntry.PUB_sCategory.CompareTo(sCategory) == 0)
						{
							oPageSet = oEntry.PUB_oPages;
							bPreviousCategory = true;
							break;
						}
					}
					
					if (!bPreviousCategory)
					{
						oPageSet = new System.Collections.SortedList();
						aCategories.Add(new CategoryEntry(oPageSet, sCategory));
					}
					
					// Only the keys are used. Because a SortedList returns its keys in sorted
					// order, page names print sorted within each category.
					oPageSet.Add(sName, null);
				}
				
				for (int j = 0; j < aCategories.Count; j++)
				{
					CategoryEntry oEntry = (CategoryEntry) aCategories[j];
					oData.Append("Page category : " + oEntry.PUB_sCategory);
					oData.Append("\n\n");
					
					System.Collections.IDictionary oPageSet = oEntry.PUB_oPages;
					System.Collections.IEnumerator setit = oPageSet.Keys.GetEnumerator();
					while (setit.MoveNext())
					{
						sName = (string) setit.Current;
						oData.Append("              " + sName + "\n");
					}
					oData.Append("\n");
				}
				
			}
		}
	}

	/// <summary>
	/// Pairs a category name with the sorted collection of page names gathered for it while the
	/// listing is built.
	/// </summary>
	internal class CategoryEntry
	{
		public System.Collections.IDictionary PUB_oPages;
		public  string PUB_sCategory;
		
		/// <summary> No public constructors.</summary>
		/// <param name="oPages">Collection of pages
		/// </param>
		/// <param name="sCategory">Category name
		/// </param>
		
		internal CategoryEntry(System.Collections.IDictionary oPages, string sCategory)
		{
			this.PUB_oPages = oPages;
			this.PUB_sCategory = sCategory;
		}
	}
}
