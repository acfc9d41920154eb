using System;
using System.Collections;
using System.Text;

using com.prideren.omne.om;
using com.prideren.omne.callbacks;

using com.prideren.omne.pages;


namespace com.prideren.omne.pages
{
/**
 <summary>
 This class describe the pages:display_enc_info_int page.
 </summary>
*/
public class display_enc_info_int : OMPage
{
  /** constructors **/
  public display_enc_info_int()
  {
  }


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

    StringBuilder       oData   = new StringBuilder(OMTags.DEFAULT_BUFFER_SIZE);
    OMNM		oRetNM		= new OMNM();
    string              sName   = "";
    OMEnc               oEnc    = null;
    IEnumerator         oList   = null;
    bool                bSpecificEnc = false;  // the enc was passed in

    // Languages other than OMTags.DEFAULT_LANGUAGE produce no output, and oWriteMsg is left
    // untouched.
    if (sLang.CompareTo(OMTags.DEFAULT_LANGUAGE) != 0)
    {
      return;
    }

    // The presence of the field decides between one encyclopaedia and the full list. An unknown
    // name throws instead of falling back to the list.
    if (oReadNM.OMgetFieldCount(OMNMTags.MNM_ENC_NAME) > 0)
    {
      sName = getParam(oReadNM, OMNMTags.MNM_ENC_NAME);
      if ((oEnc = oVerse.OMgetEnc(sName)) == null)
      {
        throw OMErrors.OMcreate(7, this, "display_enc_info_int");
      }

      bSpecificEnc = true;
    }

    if (bSpecificEnc)
    {
      dumpSpecifiedEncInfo(oEnc, oData);
    }
    else
    {
      oList = oVerse.OMgetEncList().GetEnumerator();

      while(oList.MoveNext())
      {
 	oEnc = (OMEnc)(oList.Current);

        dumpSpecifiedEncInfo(oEnc, oData);
        // A blank line separates encyclopaedias in the full list; the single-encyclopaedia path
        // does not get one.
        oData.Append("\n");
      }
    }

    appendText(oWriteMsg, oRetNM, oData.ToString());
  }

  /// <summary>
  /// Writes the name, subscriber count, type, cache settings and then one line per package.
  /// </summary>
  protected internal virtual void dumpSpecifiedEncInfo(OMEnc oEnc, StringBuilder oData)
  {
    IEnumerator ilist;

    oData.Append("Encyclopaedia : " + oEnc.OMgetName() + "\n");
    oData.Append("  Subscribers : " + oEnc.OMgetRefCount() + "\n");
   
    // Types other than page and callback produce no Type line.
    if (oEnc.OMgetType() == OMEnc.PAGE_TYPE)
    {
      oData.Append("Type          : page\n");
    }
    else if (oEnc.OMgetType() == OMEnc.CALLBACK_TYPE)
    {
      oData.Append("Type          : callback\n");
    }
    oData.Append("Cacheable     : " + oEnc.OMgetCacheable() + "\n");
    oData.Append("Cache size    : " + oEnc.OMgetCacheSize() + "\n\n");

    ilist = oEnc.OMgetPackageList().GetEnumerator();

    while(ilist.MoveNext())
    {
      // Each package entry is cast to string, so the package list must hold only strings.
      oData.Append((string)ilist.Current+"\n");
    }
  }
}
}
