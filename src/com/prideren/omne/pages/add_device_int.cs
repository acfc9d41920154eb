/*
 * Creates a device from the fields of one OMNM request. It reads the device name and type, plus
 * optional fields: related name, physical name (defaulting to the device name), host, port, open
 * and close routine names, and two encyclopaedia names. It checks the fields each type needs, and
 * for io each stream type, then calls the matching OMNEVerse add method. Validation and creation
 * are two separate if chains over the same strings, so a new type needs a branch in both. A failed
 * check throws an OMErrors exception, and nothing is written to oWriteMsg.
 */
using System;

using System.Xml.XPath;

using com.prideren.omne.om;
using com.prideren.omne.callbacks;

using com.prideren.omne.pages;

namespace com.prideren.omne.pages
{
/**
 <summary>
 This class describe the pages:add_device_int page.
 </summary>
*/
public class add_device_int : OMPage
{
  /** constructors **/
  public add_device_int()
  {
  }


  public override void OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM,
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
    string sDeviceName = "";
    string sPhysicalName = "";
    string sType = "";
    string sStreamType = "";
    string sRelatedName= "";
    string sHostName = "";
    string sPort = "";
    string sTimerSeconds = "";
    string sFinishOpen = "";
    string sStartClose = "";
    string sFullEncName = "";
    string sShortEncName = "";
    // Stays 4000 unless a timer value or an io client connect timeout is supplied; only the timer
    // and client add calls receive it. Parsed values are passed unscaled: a timer field of "5"
    // passes 5.
    long   lTimerMilisec = 4000;

    /* parameter checking */
    sDeviceName = getParam(oReadNM, OMNMTags.MNM_DEVICE_NAME);
    sType       = getParam(oReadNM, OMNMTags.MNM_DEVICE_TYPE);
    sRelatedName = getOptParam(oReadNM, OMNMTags.MNM_DEVICE_RELATED_NAME);
    sPhysicalName = getOptParam(oReadNM, OMFieldIds.MNM_PHYSICAL_DEVICE_NAME);
    // An empty physical name falls back to the device name, e.g. device "q1" with no physical name
    // registers physical name "q1".
    if (sPhysicalName.Length == 0)
    {
      sPhysicalName = sDeviceName;
    }
    sHostName = getOptParam(oReadNM, OMNMTags.MNM_HOST_NAME);
    // The port is the MNM_HOST_NAME field read with the extra argument 1, the same form used for
    // the short encyclopaedia name. It stays a string and is not range-checked here.
    sPort = getOptParam(oReadNM, OMNMTags.MNM_HOST_NAME, 1);
    sFinishOpen = getOptParam(oReadNM, OMNMTags.MNM_FINISH_OPEN_ROUTINE_NAME);
    sStartClose = getOptParam(oReadNM, OMNMTags.MNM_START_CLOSE_ROUTINE_NAME);
    sFullEncName = getOptParam(oReadNM, OMNMTags.MNM_ENC_NAME);
    sShortEncName = getOptParam(oReadNM, OMNMTags.MNM_ENC_NAME, 1);

    if(sType.CompareTo(OMTags.TIMER_STRING) == 0)
    {
      if (sFullEncName.Length == 0)
      {
        throw OMErrors.OMcreate(7, this, "add_device_int");
      }
      sTimerSeconds = getParam(oReadNM, OMNMTags.MNM_TIMER_SECONDS);
      // long.Parse throws FormatException for non-numeric text and OverflowException beyond the
      // long range. A zero or negative value, e.g. "0" or "-3", raises error 6 instead.
      if ((lTimerMilisec = long.Parse(sTimerSeconds)) <= 0)
      {
        throw OMErrors.OMcreate(6, this, "add_device_int");
      }
    }
    else if (sType.CompareTo(OMTags.CONNECTOR_STRING) == 0 ||
             sType.CompareTo(OMTags.BROADCAST_CONNECTOR_STRING) == 0)
    {
      // Both connector kinds need a host, a port and the full encyclopaedia name; a physical name
      // is never required because of the fallback above.
      if ((sHostName == "") || (sPort == "") || (sFullEncName == ""))
      {
        throw OMErrors.OMcreate(7, this, "add_device_int");
      }
    }

    else if (sType.CompareTo(OMTags.IO_STRING) == 0)
    {
      sStreamType = getParam(oReadNM, OMNMTags.MNM_STREAM_TYPE);

      // Broadcast clients pass the same checks as clients.
      if((sStreamType.CompareTo(OMTags.CLIENT_STRING) == 0) ||
        (sStreamType.CompareTo(OMTags.BROADCAST_CLIENT_STRING) == 0))
      {
        if ((sFullEncName == "") || (sHostName == ""))
        {
          throw OMErrors.OMcreate(7, this, "add_device_int");
        }

        // The connect timeout is optional: without that field the client keeps the 4000 default.
        if(oReadNM.OMgetFieldCount(OMNMTags.MNM_CONNECT_TIMEOUT) > 0)
        {
          sTimerSeconds = getParam(oReadNM, OMNMTags.MNM_CONNECT_TIMEOUT);
          if ((lTimerMilisec = long.Parse(sTimerSeconds)) <= 0)
          {
            throw OMErrors.OMcreate(6, this, "add_device_int");
          }
        }
      }
      else if (sStreamType.CompareTo(OMTags.INPUT_FILE_STRING) == 0)
      {
        if ((sHostName == "") || (sFullEncName == ""))
        {
          throw OMErrors.OMcreate(7, this, "add_device_int");
        }
      }
      else if ((sStreamType.CompareTo(OMTags.OUTPUT_FILE_STRING) == 0) ||
               (sStreamType.CompareTo(OMTags.BROADCAST_OUTPUT_FILE_STRING) == 0))
      {
        // An output file may omit the encyclopaedia name only when no open or close routine name
        // is given; e.g. a close routine with no encyclopaedia throws error 7.
        if ((sFullEncName == "") &&
	  ((sFinishOpen != "") ||
	   (sStartClose != "")))
        {
          throw OMErrors.OMcreate(7, this, "add_device_int");
        }
      }
    }
    else
    {
      // Any type other than timer, connector, broadcast_connector or io stops here, before any
      // device is added.
      throw OMErrors.OMcreate(6, this, "add_device_int");
    }

    if (sType.CompareTo(OMTags.TIMER_STRING) == 0)
    {
       oVerse.OMaddTimer(sDeviceName, sRelatedName,
	  lTimerMilisec, sFullEncName, sHostName,
          sFinishOpen, sStartClose, null);
    }
    else if (sType.CompareTo(OMTags.CONNECTOR_STRING) == 0)
    {
      // The connector calls take the full encyclopaedia name before the short one, while the
      // client and input-file calls below take the short name first; keep each order when editing.
      oVerse.OMaddConnector(sDeviceName, sPhysicalName, sRelatedName, sFullEncName, 
        sShortEncName, sHostName, sPort,
	sFinishOpen, sStartClose, null);
    }
    else if (sType.CompareTo(OMTags.BROADCAST_CONNECTOR_STRING) == 0)
    {
      oVerse.OMaddBroadcastConnector(sDeviceName, sPhysicalName, sRelatedName, sFullEncName,
	sShortEncName, sHostName, sPort,
	sFinishOpen, sStartClose, null);
    }
    else if (sType.CompareTo(OMTags.IO_STRING) == 0)
    {
      if(sStreamType.CompareTo(OMTags.CLIENT_STRING) == 0)
      {
        // Clients also pass the salvager obtained from oVerse, the timeout value and a trailing 1.
        oVerse.OMaddClient(sDeviceName, sPhysicalName, sRelatedName, sShortEncName, 
          sFullEncName, sHostName, sFinishOpen, sStartClose,
          oVerse.OMgetSalvager(), lTimerMilisec, null,
          1);
      }
      else if(sStreamType.CompareTo(OMTags.BROADCAST_CLIENT_STRING) == 0)
      {
        oVerse.OMaddBroadcastClient(sDeviceName, sPhysicalName, sRelatedName, 
	  sShortEncName, sFullEncName, sHostName,
	  sFinishOpen, sStartClose,
          oVerse.OMgetSalvager(), lTimerMilisec, null,
  	  1);
      }
      else if (sStreamType.CompareTo(OMTags.INPUT_FILE_STRING) == 0)
      {
        oVerse.OMaddInputFile(sDeviceName, sPhysicalName, sRelatedName,
	  sShortEncName, sFullEncName, sHostName, sFinishOpen,
          sStartClose, null, null);
      }
      else if (sStreamType.CompareTo(OMTags.OUTPUT_FILE_STRING) == 0)
      {
        // Output-file calls take only the full encyclopaedia name and no host name.
        oVerse.OMaddOutputFile(sDeviceName, sPhysicalName, sRelatedName,
          sFullEncName, sFinishOpen, sStartClose);
      }
      else if (sStreamType.CompareTo(OMTags.BROADCAST_OUTPUT_FILE_STRING) == 0)
      {
        oVerse.OMaddBroadcastOutputFile(sDeviceName, sPhysicalName, sRelatedName,
	  sFullEncName, sFinishOpen, sStartClose);
      }
      else
      {
        // Reached for an io stream type that none of the validation branches matched, because that
        // chain has no final else.
        throw OMErrors.OMcreate(6, this, "add_device_int");
      }
    }
    else
    {
      throw OMErrors.OMcreate(6, this, "add_device_int");
    }
  }
}
}
