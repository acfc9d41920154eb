/*
 * Opens a device on demand. It reads the device name from the message and looks that device up
 * among closed read-write devices. It then calls the OmneVerse open method that matches the device
 * type, and IO devices are split again by their IO subtype. Nothing is written to oWriteMsg, so
 * success sends no reply.
 */
using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
  /** This class provides the implementation of the open_device page.
   * Use this page to explicitly open a device. 
   * Normally it is not necessary to
   * use this page, as devices are opened as needed.
   * <p>\n\
   * MNM_DEVICE_NAME 1 data - Omne device name.
   */ 
  public class open_device : OMPage
  {
    /** constructor
     */ 
    public open_device()
    {
      OMsetHelp("MNM_DEVICE_NAME 1 data\n");
    }

    /** execute the page
     */ 
    public override void
      OMrunPage(OMNEVerse oVerse,
                String sCurDevice,
                OMNM oReadNM,
                OMMessage oWriteMsg,
                String sLang)
    {
      String sDevice = "";
      OMDeviceInfo oDevice = null;
      OMIODeviceInfo oIODev = null;

      sDevice = getParam(oReadNM, FID.MNM_DEVICE_NAME);
      // The lookup asks for a device in the CLOSED state, and a null result is reported as
      // OME_OMNE_OBJECT_NOT_FOUND.
      oDevice = oVerse.OMgetDeviceInState(sDevice,
                                          OMDeviceInfo.CLOSED,
                                          OM_DEVICE_MODE_RW, 
                                          false);
      if(oDevice==null)
      {
        throw OMErrors.OMcreate(OMErrors.OME_OMNE_OBJECT_NOT_FOUND,
                                this, 
                                "open_device");
      }
      
      // A device type not listed here gets no open call and raises no error.
      switch (oDevice.OMgetType())
      {
        case OMDeviceInfo.OM_TIMER_DEVICE:
          oVerse.OMopenTimer(sDevice);
          break;
        
        case OMDeviceInfo.OM_QUEUE_DEVICE:
          oVerse.OMopenQueue(sDevice);
          break;
        
        case OMDeviceInfo.OM_EXT_DEVICE:          
          oVerse.OMopenExt(sDevice);
	  break;
        
        case OMDeviceInfo.OM_IO_DEVICE:
          // The cast assumes an OM_IO_DEVICE entry is an OMIODeviceInfo. An SSL client is told
          // apart from a plain client by its subclass, not by its IO type.
          oIODev = (OMIODeviceInfo)oDevice;          
          switch (oIODev.OMgetIOType())
          {
            case OMIODeviceInfo.OM_CLIENT_IO:
              if (oIODev is OMSslDeviceInfo)
              {
                oVerse.OMopenSslClient(sDevice);
              }
              else
              {
                oVerse.OMopenClient(sDevice);
              }
              break;
            
            // Connect-type IO devices get no open call here, and the page returns normally.
            case OMIODeviceInfo.OM_CONNECT_IO:
              /*do nothing*/
              break;
            
            case OMIODeviceInfo.OM_INPUT_FILE_IO:
              oVerse.OMopenInputFile(sDevice);
              break;
            
            case OMIODeviceInfo.OM_OUTPUT_FILE_IO:
              oVerse.OMopenOutputFile(sDevice);
              break;
            
          }
          break;
        
        case OMDeviceInfo.OM_CONNECTOR_DEVICE:
          oVerse.OMopenConnector(sDevice);
          break;
      }
    }
  }
}
