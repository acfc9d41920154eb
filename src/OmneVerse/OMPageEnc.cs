using System;
using System.Net.Sockets;
using System.Collections;

namespace com.prideren.omne.om
{
	/// <summary>
	/// Page encyclopaedia: runs page objects looked up by logical name, and answers help requests
	/// for them.
	/// </summary>
	public class OMPageEnc : OMEnc
	{
		protected internal OMNEVerse PRO_oController;
		
		/// <summary>
		/// Constructor for an OMPageEnc object. Note that these objects are created
		/// exclusively by the OMNEVerse object.
		/// </summary>
		/// <param name="sName">The logical name of this object.</param>
		/// <param name="oController">The OMController controlling this encyclopaedia.</param>
		public OMPageEnc(OMNEVerse oController, string sName) : base(sName, OMEnc.PAGE_TYPE)
		{
			PRO_oController = oController;
		}

		/// <summary>
		/// Loads a page object by logical name and causes it to process the given
		/// input NM with the supplied default language and device.
		/// </summary>
		public virtual void OMrunPage(string sDeviceName, string sPage, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
		{
			OMPage oPage = null;
			OMLexRefEntry oEntry = null;
			OMNM oHelpNM = null;

			if(oReadNM == null || sPage == null)
			{
				throw OMErrors.OMcreate(11, this, "OMrunPage");
			}
										
			// A help request is answered from the page's help text and the page itself is not run.
			if(oReadNM.OMgetFieldCount(OMFieldIds.MNM_HELP) > 0)
			{
				// This is simply a request for help on the page itself.
				
				oEntry = OMgetPageRef(sPage);
				
				oHelpNM = new OMNM();
				
				// Only "english" produces output; for any other language nothing is appended to
				// oWriteMsg.
				if(sLang.CompareTo("english") == 0)
				{
					oHelpNM.OMaddData(OMFieldIds.MNM_TEXT, 
						oEntry.OMgetHelp());		
					
					oWriteMsg.OMappendMsg(oHelpNM.OMwriteMsg());					
				}
				
			}
			else
			{
				// An unknown page is counted on the failure meter and reported to the caller as
				// error 14.
				try
				{
					oPage = 
						(OMPage)OMgetObject(sPage);
				}
				catch (OMException oEx)
				{
				 	OMincFailureMeters("no_known_object");
					throw OMErrors.OMcreate(14, this, 
						"OMRunPage");
				}
			
				oPage.OMcallPage(PRO_oController, this, sPage, 
					sDeviceName, oReadNM, oWriteMsg, sLang);							
			}
		}
		
		/// <summary>
		/// Runs a page and gives it all input NMs, regardless
		/// of language, if this is a simple user thig that is fronting
		/// this page, the fronting device's user will be passed in.
		/// </summary>	
		
	
		public virtual void OMrunHelpLessPage(string sDeviceName, string sPage, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
		{
			// Unlike OMrunPage there is no help check, so a help field reaches the page as
			// ordinary input.
			OMPage oPage = null;

			if(oReadNM == null || sPage == null)
			{
				throw OMErrors.OMcreate(11, this, "OMrunPage");
			}
										
			
			// An unknown page is metered and the call returns with nothing written; no error
			// reaches the caller.
			try
			{
			oPage = 
				(OMPage)OMgetObject(sPage);
			}
			catch (OMException oEx)
			{
			 	OMincFailureMeters("no_known_object");
				return;
					
			}
			oPage.OMcallPage(PRO_oController, this, sPage, 
				sDeviceName, oReadNM, oWriteMsg, sLang);							
		}

		/// <summary>
		/// Loads a pages help attributes and returns a OMLexRefEntry with the
		/// source code reference, dependency and tagging information present.
		/// </summary>
		public virtual OMLexRefEntry OMgetPageRef(string sLexRef)
		{
			OMLexRefEntry oEntry = null;
			OMPage oPage = null;
			
			oPage = (OMPage)OMgetObject(sLexRef);
			
			// The page's full type name serves as the source reference; the last two arguments are
			// always 0 and false.
			oEntry = new OMLexRefEntry(sLexRef, oPage.GetType().FullName, 
				oPage.OMgetHelp(), 0, false);

			return oEntry;
		}
	}
}
