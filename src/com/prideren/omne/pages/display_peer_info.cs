/*
 * Writes network details of connected socket devices as text. Devices are chosen with the same
 * filter order as display_device_meters: name, aka, group, then category. Only devices of IO type
 * that are currently open are shown, and of those only socket clients and socket servers. Each
 * entry shows the local and peer addresses from the stream meters, plus when the connection was
 * created, last read and last written.
 */
using System;
using System.Text;
using com.prideren.omne.om;

namespace com.prideren.omne.pages {

  /// <fdesc>
  /// Sends network settings and statistics for all peers connected.
  /// </fdesc>
  public class display_peer_info : OMPage {

    public display_peer_info() {
      OMsetHelp("[MNM_DEVICE_NAME 1 data] " + 
                "[MNM_DEVICE_AKA 1 data] " +
                "[MNM_GROUP_NAME 1 data] " +
                "[MNM_DEVICE_CATEGORY 1 data]");
    }

    public override void OMrunPage(OMNEVerse oVerse,
                                   string sDeviceName,
                                   OMNM oReadNM,
                                   OMMessage oWriteMsg,
                                   string sLang) {
      StringBuilder oData = new StringBuilder(8192);
      OMNM          oErrorNM = new OMNM();
      OMDeviceInfo  oDvInfo = null;
      System.Collections.IEnumerator oEnum = null;
      string        sVal1 = "";
      string        sVal = null;
      int           iKeyTag = -1;
      int           iSection = 0;
      bool          bHasAccessTag = false;
      bool          bHasMatchedDevice = false;
      bool          bStopAtFirstMatch = false;

      // Only English is served; for any other language the method returns without writing
      // anything.
      if (sLang.CompareTo("english") != 0) return;

      if (!bHasAccessTag) {
        // The first of the four optional fields that is not empty becomes the filter. The tag
        // value only selects a branch of the switch below.
        if ((sVal1 = getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME)).Length != 0) {
          iKeyTag = 10000;
          // A name filter ends the scan after its first match.
          bStopAtFirstMatch = true;
          bHasAccessTag = true;
        }
      }
      if (!bHasAccessTag) {
        if ((sVal1 = getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_AKA)).Length != 0) {
          iKeyTag = 10002;
          bStopAtFirstMatch = false;
          bHasAccessTag = true;
        }
      }
      if (!bHasAccessTag) {
        if ((sVal1 = getOptParam(oReadNM, OMFieldIds.MNM_GROUP_NAME)).Length != 0) {
          iKeyTag = 10609;
          bStopAtFirstMatch = false;
          bHasAccessTag = true;
        }
      }
      if (!bHasAccessTag) {
        if ((sVal1 = getOptParam(oReadNM, OMFieldIds.MNM_DEVICE_CATEGORY)).Length != 0) {
          iKeyTag = 10122;
          bStopAtFirstMatch = false;
          bHasAccessTag = true;
        }
      }
      oEnum = oVerse.OMgetDeviceList().GetEnumerator();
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
              throw OMErrors.OMcreate(7, this, "display_peer_info");
          }//end switch
          // Comparison is exact, and a device whose compared field is null never matches.
          if (sVal1.CompareTo(sVal) == 0) {
            iSection = 1;
          } else {
            iSection = 0;
          }
        } else {
          iSection = 1;
        }
        if (iSection == 1) {
          // The type and state test comes after the match. A name match on a closed or non-IO
          // device therefore still stops the scan, and nothing is printed for it.
          if ((oDvInfo.OMgetType() == OMDeviceInfo.IO) && 
              (oDvInfo.OMgetState() == OMStatus.DEVICE_OPEN)) {
            dumpSpecifiedDeviceInfo(oDvInfo, oData);
          }
          if (bStopAtFirstMatch)
            bHasMatchedDevice = true;
        }
      }
      appendText(oWriteMsg, oErrorNM, oData.ToString());
    }//end OMrunPage

    protected internal virtual void dumpSpecifiedDeviceInfo(OMDeviceInfo oDvInfo, StringBuilder oData){
      OMIODeviceInfo oIODev = null;
      OMAddress      oAddr= null;
      OMStreamMeters oMeters = null;
      string         sAka = null;
      int            iIoType = 0;

      // The cast relies on the IO type check made in OMrunPage.
      oIODev = (OMIODeviceInfo)oDvInfo;
      iIoType = oIODev.OMgetIOType();
      // Only IO types 1 and 2 are printed, labelled socket client and socket server. Any other IO
      // device is skipped with no output.
      if ((iIoType != 1) && (iIoType != 2))
        return;
      oData.Append("Device Name : " + oIODev.OMgetDeviceName());
      if(((sAka = oIODev.OMgetAka())!= null) && (sAka.Length != 0))
        oData.Append(" (" + sAka + ")\n");
      else
        oData.Append("\n");
      switch(iIoType) {
        case 1:
          oData.Append("                   Io Type : socket client\n");
          break;
        case 2:
          oData.Append("                   Io Type : socket server\n");
          break;
      }
      // Each address is printed as host(address):port, read from the stream meters.
      oAddr = oIODev.OMgetStreamMeters().OMgetLocalAddress();
      oData.Append("             Local Address : " + oAddr.OMgetHost() + "(" + 
                    oAddr.OMgetAddress() + "):" + oAddr.OMgetPort() + "\n");
      oAddr = oIODev.OMgetStreamMeters().OMgetPeerAddress();
      oData.Append("              Peer Address : " + oAddr.OMgetHost() + "(" + 
                    oAddr.OMgetAddress() + "):" + oAddr.OMgetPort() + "\n");
      oMeters = oIODev.OMgetStreamMeters();
      // Creation, last read and last write are each shown as time, then date, using the meters'
      // own formatting.
      oData.Append("              Connected at : " + oMeters.OMgetFmtCreationTime() + " on " +
                    oMeters.OMgetFmtCreationDate() + "\n");
      oData.Append("                   Read at : " + oMeters.OMgetFmtLastReadTime() + " on " +
                    oMeters.OMgetFmtLastReadDate() + "\n");
      oData.Append("                  Wrote at : " + oMeters.OMgetFmtLastWriteTime() + " on " +
                    oMeters.OMgetFmtLastWriteDate() + "\n");
      oData.Append("\n");
    }
  }
}
