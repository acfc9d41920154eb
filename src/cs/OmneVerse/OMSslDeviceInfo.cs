/*
 * Extends the I/O device description with a certificate file and a certificate name, and passes
 * every other setting unchanged to OMIODeviceInfo. The constructor stores both values through the
 * public setters, which can replace them later; no check is made on either value.
 */
using System.Threading;

namespace com.prideren.omne.om
{
	public class OMSslDeviceInfo : OMIODeviceInfo
	{
        protected string PRO_sCertFile;
        protected string PRO_sCertName;

        /// <summary>
        /// The last two arguments are the only ones kept here; all the rest go to the base
        /// constructor.
        /// </summary>
        protected internal OMSslDeviceInfo(string sDeviceName, 
        						string sPhysicalName, string sProxyAddr, string sRelatedDevice, bool bBroadcast, 
		                        OMStreamCallback oCallback, OMOpenCloseCallback oFinishOpen, 
		                        OMOpenCloseCallback oStartClose, OMOpenCloseCallback oEndNotifier, string sSalvager, 
		                        object oContext, int iType, long lRecoverFrequency, string sRecoverDevice, OMNotifier oController,
		                        ThreadPriority iPriority, int iProtocol, int iEncoding, string sCertFile, string sCertName) 
		                        : base(	sDeviceName, sPhysicalName, sProxyAddr, sRelatedDevice, bBroadcast, 
		                        		oCallback, oFinishOpen, oStartClose,oEndNotifier, sSalvager, oContext, iType, lRecoverFrequency, sRecoverDevice, 
		                        		oController, iPriority, iProtocol, iEncoding)
		{

            OMsetCertFile(sCertFile);
            OMsetCertName(sCertName);
		}
		
		public void OMsetCertFile(string sCertFile)
		{
		    PRO_sCertFile = sCertFile;
		}

		public string OMgetCertFile()
		{
		    return PRO_sCertFile;
		}
		
		public void OMsetCertName(string sCertName)
		{
		    PRO_sCertName = sCertName;
		}
		
		public string OMgetCertName()
		{
		    return PRO_sCertName;
		}
	}
}
