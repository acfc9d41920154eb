using System;
using System.Collections;
using System.Text;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
  /// <summary>
  /// This class provides the implementation of
  /// the display_object_store page.
  /// It retrieves the contents of all of the objects
  /// in the OmneVerse's object store
  /// and returns them in a human-readable form.\n\
  /// (no parameters)
  /// </summary>
  public class display_object_store : OMPage
  {
    /// <summary>
    ///  constructor
    /// </summary>
    public display_object_store()
    {
    }

    /// <summary>
    /// execute the page
    /// </summary>
    /// 
    /// <param name="oVerse">The OmneVerse that is running this page</param>
    /// <param name="sDeviceName">The device from which the calling agent 
    /// retrieved the current message</param>
    /// <param name="oReadNM">The contents of the current message</param>
    /// <param name="oWriteMsg">The message to be sent on the device
    /// upon completion of this page</param>
    /// <param name="sLang">This parameter is ignored by this page.</param>
    public override void
      OMrunPage(OMNEVerse oVerse,
                String sDeviceName,
                OMNM oReadNM,
                OMMessage oWriteMsg,
                String sLang)
    {
      IDictionaryEnumerator oIter;

      StringBuilder oResult = new StringBuilder();
      OMNM oNM = new OMNM();

      // Output follows the store's enumeration order, which the code does not sort.
      oIter = oVerse.OMgetObjectStore().GetEnumerator();

      while (oIter.MoveNext())
      {
        // Each entry is shown by its ToString. A null value gives a blank line, and an empty store
        // gives empty text.
        oResult.Append(oIter.Value + "\n");
      }

      appendText(oWriteMsg, oNM, oResult.ToString());
    }
  }
}
