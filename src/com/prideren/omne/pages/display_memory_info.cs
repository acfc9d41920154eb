using System;
using System.Text;
using System.Diagnostics;

using com.prideren.omne.om;
using com.prideren.omne.callbacks;

using com.prideren.omne.pages;


namespace com.prideren.omne.pages
{
/**
 <summary>
 This class describe the pages:display_memory_info page.
 </summary>
*/
public class display_memory_info : OMPage
{
  /** constructors **/
  public display_memory_info()
  {
  }


  /// <summary>
  /// Reports four memory figures in bytes, one per line, each label padded so the values form one
  /// column.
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
    Process             processCurrent  = null;
    StringBuilder       memInfo         = new StringBuilder();

    // Any failure while reading process data becomes error 1009 with the original exception text
    // appended, and then no reply is written.
    try
    {
      processCurrent = Process.GetCurrentProcess();

      // false means no collection is forced first, so the figure can still include garbage that
      // hasn't been reclaimed yet.
      string val = GC.GetTotalMemory(false).ToString();
      memInfo.Append("Total Allocated GC Memory : ");
      // Width 12 keeps every value in the same column under the equally padded labels.
      memInfo.Append(OMMisc.OMrightAdjust(val, 12));
      memInfo.Append("\n");
      
      val = processCurrent.VirtualMemorySize64.ToString();
      memInfo.Append("      Virtual Memory Size : ");
      memInfo.Append(OMMisc.OMrightAdjust(val, 12));
      memInfo.Append("\n");
      
      val = processCurrent.WorkingSet64.ToString();
      memInfo.Append("         Working Set Size : ");
      memInfo.Append(OMMisc.OMrightAdjust(val, 12));
      memInfo.Append("\n");
      
      val = processCurrent.PeakWorkingSet64.ToString();
      memInfo.Append("    Peak Working Set Size : ");
      memInfo.Append(OMMisc.OMrightAdjust(val, 12));
      memInfo.Append("\n");
    }
    catch (Exception e)
    {
      throw OMErrors.OMcreate(1009, this, "display_memory_info : "+e);
    }

    appendText(oWriteMsg, oRetNM, memInfo.ToString());
  }
}
}
