/*
 * Opens an SSL client device: resolves the physical name and any proxy, marks the device info as
 * opening, builds an OMSslClientStream with that info's certificate file and name, then hands the
 * stream to openStreamIO.
 */
namespace com.prideren.omne.om
{
	/// <summary> IO device over an SSL client stream (OMSslClientStream) to sPhysicalName,
	/// the certificate name/file coming from the OMSslDeviceInfo</summary>
	public class OMSslClientDevice : OMIODevice
	{
		/// <summary>
		/// Device type 3 is the value OMAppCodes calls OM_DEVICE_INOUT_TYPE.
		/// </summary>
		public OMSslClientDevice(string sName, string sPhysicalName, string sProxyAddr, OMStreamCallback oCallback, OMOpenCloseCallback oFinishOpen, object oContext, OMNotifier oController, OMSslDeviceInfo oDeviceInfo, int iEncoding) : base(3, sName, sPhysicalName, oCallback, oController, oContext)
		{
			OMSslClientStream oStream;
			OMResolver oResolver = new OMResolver();
			OMAddress oAddr, oProxyAddr = null;

			try
			{
				/* resolve name (and proxy) and connect, as OMIOClientDevice does */
				if ((oAddr = oResolver.OMresolveAddr(sPhysicalName)) == null)
				{
					throw OMErrors.OMcreate(7, this, "OMSslClientDevice");
				}
				if (sProxyAddr != null && (oProxyAddr = oResolver.OMresolveAddr(sProxyAddr)) == null)
				{
					throw OMErrors.OMcreate(7, this, "OMSslClientDevice");
				}
				oDeviceInfo.OMsetState(OMStatus.DEVICE_OPEN_IN_PROGRESS);
				// The numeric address is used when present, else the host name; with no proxy,
				// null and port 0 are passed.
				oStream = new OMSslClientStream(oAddr.OMgetAddress() ?? oAddr.OMgetHost(), oAddr.OMgetPort(),
					oProxyAddr == null ? null : oProxyAddr.OMgetAddress() ?? oProxyAddr.OMgetHost(),
					oProxyAddr == null ? 0 : oProxyAddr.OMgetPort(),
					sName, oAddr.OMgetName(), OMTags.MSG_AUTH_COOKIE, iEncoding,
					oDeviceInfo.OMgetCertFile(), oDeviceInfo.OMgetCertName());
			}
			catch (OMException oe)
			{
				// Also runs when resolution fails before the opening state was set, so the info
				// ends closed after any error here.
				oDeviceInfo.OMsetState(OMStatus.DEVICE_CLOSED);
				throw OMErrors.OMappend(oe, 1004, this, "OMSslClientDevice");
			}
			// Called outside the try, so its failures do not reset the state here.
			openStreamIO(oStream, oCallback, oFinishOpen, oContext, oDeviceInfo, OMTags.DEFAULT_PRIORITY);
		}
	}
}
