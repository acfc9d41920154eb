/*
 * Attaches a named page encyclopaedia to a named device. Both names must resolve; the device's
 * callback is then updated according to the device type. An "english" request also gets a
 * confirmation line.
 */
using System;
using com.prideren.omne;
using com.prideren.omne.om;
using com.prideren.omne.callbacks;

namespace com.prideren.omne.pages
{
	public class set_device_enc : OMPage
	{
		public set_device_enc()
		{
			OMsetHelp("MNM_DEVICE_NAME 1 data MNM_ENC_NAME 1 data\n");
		}

		public override void OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
		{
			string sEncName = "";
			string sName = "";
			OMPageEnc oPage = null;
			OMDeviceInfo oDvInfo = null;
			OMStdCB oCB = null;
			OMStdCnnctrCB oCnnctrCB = null;
			OMNM oNM;

			sEncName = OMPage.getParam(oReadNM, OMFieldIds.MNM_ENC_NAME);
			sName = OMPage.getParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME);

			// check and make sure that this device exists
			oDvInfo = oVerse.OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, false);
			if (oDvInfo == null)
			{
				throw OMErrors.OMcreate(OMErrorConstants.INVALID_OBJECT, this, "set_device_enc");
			}
			// The page encyclopaedia is looked up only after the device check passes, so an
			// unknown device never reaches OMgetPageEncRef.
			if ((oPage = oVerse.OMgetPageEncRef(sEncName)) == null)
			{
				throw OMErrors.OMcreate(OMErrorConstants.INVALID_OBJECT, this, "set_device_enc");
			}

			// Device type related stuff
			switch (oDvInfo.OMgetType())
			{
				case OMDeviceInfo.TIMER :
				case OMDeviceInfo.IO :
				case OMDeviceInfo.QUEUE :
					// For timer, IO and queue devices the callback is an OMStdCB. Any
					// encyclopaedia it already holds is passed to oVerse.OMputEncRef before the
					// new one replaces it.
					oCB = (OMStdCB) oDvInfo.OMgetCallback();
					if (oCB.OMgetPageEnc() != null)
					{
						oVerse.OMputEncRef(oCB.OMgetPageEnc());
					}
					oCB.OMsetPageEnc(oPage);
					break;

				case OMDeviceInfo.CONNECTOR :
					oCnnctrCB = (OMStdCnnctrCB) oDvInfo.OMgetCallback();
					// Connectors are bound by name. The reference just obtained is passed straight
					// to OMputEncRef, and the stream encyclopaedia is unset and then set from
					// sEncName.
					oVerse.OMputEncRef(oPage);
					oCnnctrCB.OMunsetStreamEnc();
					oCnnctrCB.OMsetStreamEnc(sEncName);
					break;

				default :
					throw OMErrors.OMcreate(6, this, "set_device_enc");
			}

			// display message if necessary...
			if (sLang.CompareTo("english") == 0)
			{
				oNM = new OMNM();
				oNM.OMaddData(OMFieldIds.MNM_TEXT, "Encyclopaedia " + sEncName + " has been referenced by device " + sName + ".\n");
				oWriteMsg.OMappendMsg(oNM.OMwriteMsg());
			}
		} // end public override OMrunPage
	}   // end public class set_device_enc extends OMPage
} // end namespace com.prideren.omne.pages
