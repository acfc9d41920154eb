/*
 * Holds the details of an external-type device. It extends the base device info with the type
 * fixed to OM_DEVICE_EXT_TYPE and several base fields passed as null. It stores an external object
 * name and a parameter string. The device object is not set in the constructor; it is attached
 * later through OMsetDevice. OMgetDevice returns that object, and OMclear detaches it before the
 * base clears its own state.
 */
using com.prideren.omne;
using com.prideren.omne.om;

namespace com.prideren.omne.om
{
public class OMExtDeviceInfo : OMDeviceInfo {

  protected internal OMExtDevice PRO_oDevice;
  protected internal string PRO_sExtObject;	
  protected internal string PRO_sExtParam;

protected internal OMExtDeviceInfo(string sDeviceName, string sRelatedDevice, 
	    		OMOpenCloseCallback oFinishOpen, 
			OMOpenCloseCallback oStartClose, 
			string sExtObject, string sExtParam,
			object oContext, OMNotifier oController) :
		base(sDeviceName, null, sRelatedDevice, null, OMAppCodes.OM_DEVICE_EXT_TYPE , null, oFinishOpen, oStartClose, oContext, oController) {

	OMsetExtObject(sExtObject);
	OMsetExtParam(sExtParam);

}

public virtual void OMsetExtObject(string sObject) {
	PRO_sExtObject = sObject;

}

public virtual string OMgetExtObject() {
	return (PRO_sExtObject);

}

public virtual void OMsetExtParam(string sParam) {
	PRO_sExtParam = sParam;

}

public virtual string OMgetExtParam() {
	return (PRO_sExtParam);
}

public virtual void OMsetDevice(OMExtDevice oDevice) {
  PRO_oDevice = oDevice;
}

public override OMDevice OMgetDevice() {
  return(PRO_oDevice);
}

/// <summary>
/// The device is dropped before base.OMclear runs.
/// </summary>
public override void OMclear() {
 OMsetDevice(null);
 base.OMclear(); 
}


} // class OMExtDeviceInfo

} // end package
