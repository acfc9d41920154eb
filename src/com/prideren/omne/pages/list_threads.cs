using System.Collections;
using System.Text;
using System.Threading;
using com.prideren.omne.om;

namespace com.prideren.omne.pages{
  /// <fdesc>
  /// Sends the names of all threads in raw text separated with a new line.
  /// </fdesc>
  public class list_threads : OMPage {

    public list_threads() {
    }

    public override void OMrunPage(OMNEVerse oVerse,
                                   string sDeviceName,
                                   OMNM oReadNM,
                                   OMMessage oWriteMsg,
                                   string sLang) {

// ths page will generate raw data. It will be the client browser's job to
// format this page decently.

      StringBuilder oBuf = new StringBuilder();
      OMNM          oErrorNM = new OMNM();
      IEnumerator   oIterator;

      // Every entry in the process group is cast to Thread, so the group must hold threads only.
      // Dead threads are still listed, marked "(stale)".
      oIterator = OMMisc.OMgetProcGroup().GetEnumerator();

      while (oIterator.MoveNext()) {
        if (((Thread)oIterator.Current).IsAlive) {
          // A thread with no name gives an empty line.
          oBuf.Append(((Thread)oIterator.Current).Name + "\n");
        } else {
          oBuf.Append(((Thread)oIterator.Current).Name + " (stale)\n");
        }
      }
      appendText(oWriteMsg, oErrorNM, oBuf.ToString());
    }

  }

}
