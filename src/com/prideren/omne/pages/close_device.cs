/*
 * Closes a named device. It dispatches on the device type, and for IO devices on the IO subtype,
 * to the matching close call on the verse. It writes nothing to the reply message.
 */
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class close_device : OMPage
	{
		public close_device()
		{
			OMsetHelp("MNM_DEVICE_NAME 1 data\n");
		}

		public override void OMrunPage(OMNEVerse oVerse, string sCurDevice, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
		{
			string name = "";
			OMDeviceInfo oDvInfo = null;
			OMIODeviceInfo oIODvInfo;

			name = OMPage.getParam(oReadNM, OMFieldIds.MNM_DEVICE_NAME);

			// check and make sure that this device exists and is runnig
			oDvInfo = oVerse.OMgetDeviceInState(name, OMDeviceInfo.ANY, 6, false);
			// A name that no device carries ends the page with an INVALID_OBJECT error before any
			// close is attempted.
			if (oDvInfo == null)
			{
				throw OMErrors.OMcreate(OMErrorConstants.INVALID_OBJECT, this, "close_device");
			}

			// Device type related stuff
			switch (oDvInfo.OMgetType())
			{
				case OMDeviceInfo.TIMER :
					oVerse.OMcloseTimer(name);
					break;

				case OMDeviceInfo.QUEUE :
					oVerse.OMcloseQueue(name);
					break;

				case OMDeviceInfo.EXTERNAL :
					oVerse.OMcloseExt(name);
					break;

				case OMDeviceInfo.IO :
					// IO devices are cast to OMIODeviceInfo so their subtype can choose between
					// client, server, input-file and output-file closing.
					oIODvInfo = (OMIODeviceInfo) oDvInfo;
					switch (oIODvInfo.OMgetIOType())
					{
						case OMIODevice.CLIENT :
							oVerse.OMcloseClient(name);
							break;

						case OMIODevice.SERVER :
							oVerse.OMcloseServer(name);
							break;

						case OMIODevice.INPUT_FILE :
							oVerse.OMcloseInputFile(name);
							break;

						case OMIODevice.OUTPUT_FILE :
							oVerse.OMcloseOutputFile(name);
							break;

						default :
							break;
					}
					break;

				case OMDeviceInfo.CONNECTOR :
					oVerse.OMcloseConnector(name);
					break;

				// Any device type or IO subtype not listed falls through, and the page returns
				// without closing or reporting anything.
				default :
					break;
			}
		} // end public override OMrunPage
	}   // end public class close_device extends OMPage
} // end namespace com.prideren.omne.pages
