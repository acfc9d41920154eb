/*
 * Writes the serviced and unserviced counters of devices as text. An optional filter is read from
 * the message by trying device name, then aka, then group name, then category. The first field
 * that is present decides which device property is compared. Without any filter every device is
 * listed.
 */
using System.Text;
using com.prideren.omne.om;

namespace com.prideren.omne.pages {

  /// <fdesc>
  /// Sends device meters for all devices.
  /// </fdesc>
  public class display_device_meters : OMPage {

    public display_device_meters(){
      OMsetHelp("[MNM_DEVICE_NAME 1 data] " + 
                "[MNM_DEVICE_AKA 1 data] " +
                "[MNM_GROUP_NAME 1 data] " +
                "[MNM_DEVICE_CATEGORY 1 data]");
    }//end constructor

    public override void OMrunPage(OMNEVerse oVerse,
                                   string sDeviceName,
                                   OMNM oReadNM, 
                                   OMMessage oWriteMsg,
                                   string sLang) {
      StringBuilder oData = new StringBuilder(8192);
      OMNM          oErrorNM = new OMNM();
      string        sVal1 = "";
      string        sVal = null;
      OMDeviceInfo  oDvInfo = null;
      System.Collections.IEnumerator oEnum = null;
      int           iKeyTag = -1;
      int           iSection = 0;
      bool          bHasAccessTag = false;
      bool          bHasMatchedDevice = false;
      bool          bStopAtFirstMatch = false;

      if (sLang.CompareTo("english") != 0) return;

      if (!bHasAccessTag) {
        // A field whose value is empty counts as absent. The tag number only selects a branch of
        // the switch below.
        if((sVal1 = getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME)).Length != 0) {
          iKeyTag = 10000;
          // Only the name filter stops the scan after the first match; the other filters list
          // every matching device.
          bStopAtFirstMatch = true;
          bHasAccessTag = true;
        }
      }
      if (!bHasAccessTag){
        if((sVal1 = getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_AKA)).Length != 0) {
          iKeyTag = 10002;
          bStopAtFirstMatch = false;
          bHasAccessTag = true;
        }
      }
      if (!bHasAccessTag) {
        if((sVal1 = getOptParam(oReadNM, OMFieldIds.MNM_GROUP_NAME)).Length != 0) {
          iKeyTag = 10609;
          bStopAtFirstMatch = false;
          bHasAccessTag = true;
        }
      }
      if (!bHasAccessTag) {
        if((sVal1 = getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_CATEGORY)).Length != 0) {
          iKeyTag = 10122;
          bStopAtFirstMatch = false;
          bHasAccessTag = true;
        }
      }
      oEnum = oVerse.OMgetDeviceList().GetEnumerator();
      // The loop ends early only after a match on a name filter.
      while (!bHasMatchedDevice && oEnum.MoveNext()) {
        oDvInfo = (OMDeviceInfo)oEnum.Current;
        if (bHasAccessTag) {
          switch(iKeyTag){
            case 10000:
              sVal = oDvInfo.OMgetDeviceName();
              break;
            case 10002:
              sVal = oDvInfo.OMgetAka();
              break;
            case 10609:
              sVal = oDvInfo.OMgetGroupName();
              break;
            case 10122:
              sVal = oDvInfo.OMgetCategory();
            break;
            default:
              throw OMErrors.OMcreate(7, this, "display_device_meters");
          }//end switch
          // Matching uses exact, culture-aware CompareTo, and a device whose field is null never
          // matches. For example, group filter "west" selects only devices whose group is exactly
          // "west".
          if (sVal1.CompareTo(sVal) == 0) {
            iSection = 1;
          } else {
            iSection = 0;
          }
        } else {
          iSection = 1;
        }
        if (iSection == 1) {
          dumpSpecifiedDeviceInfo(oDvInfo, oData);
          if (bStopAtFirstMatch)
            bHasMatchedDevice = true;
        }
      }
      appendText(oWriteMsg, oErrorNM, oData.ToString());
    }//end OMrunPage

    protected internal virtual void dumpSpecifiedDeviceInfo(OMDeviceInfo oDvInfo, StringBuilder oData) {
      OMDeviceMeters oMeters = null;
      string         sAka = null;
      int            iServicedCount = 0;
      int            iUnservicedCount = 0;

      // A device without meters is shown with both counters at zero.
      if ((oMeters = oDvInfo.OMgetDeviceMeters()) != null) {
          iServicedCount = (int)oMeters.OMgetSrvcCount();
          iUnservicedCount = (int)oMeters.OMgetUnsrvcCount();
      }

      oData.Append(" Device name : " + oDvInfo.OMgetDeviceName());
      // The aka is added in parentheses only when it is present and not empty, for example "
      // Device name : tick1 (t1)".
      if (((sAka = oDvInfo.OMgetAka()) != null) && (sAka.Length != 0))
        oData.Append(" (" + sAka + ")\n");
      else
        oData.Append("\n");
      oData.Append("                Service Routine : " + iServicedCount + "\n");
      oData.Append("              Unservice Routine : " + iUnservicedCount + "\n");
      oData.Append("\n");
    }
    
  }
}
