using System;
using System.Text;

using com.prideren.omne.om;
using com.prideren.omne.callbacks;
using com.prideren.omne.pages;


namespace com.prideren.omne.pages
{
/**
 <summary>
 This class describe the pages:display_events page.
 </summary>
*/
public class display_events : OMPage
{
  /** constructors **/
  public display_events()
  {
  }


  /// <summary>
  /// oReadNM and sLang are never read, so this page takes no parameters and only returns text.
  /// </summary>
  public override void OMrunPage(OMNEVerse oVerse, string sDeviceName, OMNM oReadNM,
    OMMessage oWriteMsg, String sLang)
  {
    /**
     <summary>
     This method executes the page. It is identified by its sLexRef.
     </summary>
     <param name="oVerse">
     The first parameter is OmneVerse object .
     </param>
     <param name="oReadNM">
     The second parameter is handle on the OMNM to read from. If applicable,
     the function called extracts information from this object.
     </param>
     <param name="oWriteMsg">
     The third parameter is a handle to the OMMessage object where the function
     writes. This object is reset before the function call.
     </param>
     <param name="sLang">
     The fourth parameter is the language selected. OMPageCallback are language
     dependant.
     </param>
     <exception cref="System.Exception">
     Generic thrown exception.
     Thrown when the operation fails.
     </exception>
    */

    OMNM		oRetNM		= new OMNM();
    StringBuilder       oEventInfo      = new StringBuilder();
    
    // OMdisplayEvents fills the builder. Whatever it appends, even nothing, becomes the reply
    // text.
    oVerse.OMdisplayEvents(oEventInfo);

    // A fresh OMNM is built on every run, so no reply state carries over between calls.
    appendText(oWriteMsg, oRetNM, oEventInfo.ToString());
  }
}
}
