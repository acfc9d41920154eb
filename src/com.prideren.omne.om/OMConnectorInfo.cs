/*
 * Extends the device information with what a connector needs: the live connector object, a
 * broadcast flag, a protocol code and an input recovery flag. Each constructor passes the base the
 * name, related device, callbacks and context, with CONNECTOR_MASK as the type and null as the
 * physical name. The physical name is then set afterwards through OMsetPhysicalName. Only the
 * first constructor takes a protocol, and the other two set it to PROTOCOL_UDP. The shortest
 * constructor also passes the base no controller.
 */
using System;

namespace com.prideren.omne.om
{
	/// <summary>
	///  Device information structure for <see cref="com.prideren.omne.om.OMConnectorDevice">OMConnectorDevice</see> devices.
	///  <para> 
	///  This is internal to the system. Returned by some OMNE methods.</para>
	/// </summary>
	public class OMConnectorInfo : OMDeviceInfo
	{
		/// <summary>
		/// Set only through OMsetDevice and returned by OMgetDevice. It is null until a device is
		/// attached and again after OMclear.
		/// </summary>
		protected internal OMConnectorDevice PRO_oDevice;
		protected internal bool        PRO_bBroadcast;
		protected internal int           PRO_iProtocol;
		/// <summary>
		/// No constructor sets this, so it starts false until OMsetEnableStateRcvry is called.
		/// </summary>
		protected internal bool          PRO_bEnableStateRcvry;	// input recovery of the connector
		protected internal OMConnectorInfo(String sDeviceName, String sPhysicalDevice,
			String sRelatedDevice, bool bBroadcast, OMConnectorCallback oCallback,
			OMOpenCloseCallback oFinishOpen, OMOpenCloseCallback oStartClose, Object oContext,
			OMNotifier oController, int iProtocol) :
			base(sDeviceName, null, sRelatedDevice, null, OMDevice.CONNECTOR_MASK,
				(OMTaskCallback)oCallback, oFinishOpen, oStartClose, oContext, oController)
			{
			OMsetPhysicalName(sPhysicalDevice);
			PRO_bBroadcast = bBroadcast;
			PRO_iProtocol = iProtocol; 
			}
		protected internal OMConnectorInfo(String sDeviceName, String sPhysicalDevice,
			String sRelatedDevice, bool bBroadcast, OMConnectorCallback oCallback,
			OMOpenCloseCallback oFinishOpen, OMOpenCloseCallback oStartClose, Object oContext,
			OMNotifier oController) :
			base(sDeviceName, null, sRelatedDevice, null, OMDevice.CONNECTOR_MASK,
				(OMTaskCallback)oCallback, oFinishOpen, oStartClose, oContext, oController)
			{
			OMsetPhysicalName(sPhysicalDevice);
			PRO_bBroadcast = bBroadcast;
			PRO_iProtocol = OMDevice.PROTOCOL_UDP; 
			}
		protected internal OMConnectorInfo(String sDeviceName, String sPhysicalDevice,
			String sRelatedDevice, bool bBroadcast, OMConnectorCallback oCallback,
			OMOpenCloseCallback oFinishOpen, OMOpenCloseCallback oStartClose, Object oContext) :
			base(sDeviceName, null, sRelatedDevice, null, OMDevice.CONNECTOR_MASK,
				(OMTaskCallback)oCallback, oFinishOpen, oStartClose, oContext, null)
			{
			OMsetPhysicalName(sPhysicalDevice);
			PRO_bBroadcast = bBroadcast;
			PRO_iProtocol = OMDevice.PROTOCOL_UDP; 
			}
		public virtual void OMsetBroadcastFlag()
			{
			PRO_bBroadcast = true;
			}
		public virtual void OMclearBroadcastFlag()
			{
			PRO_bBroadcast = false;
			}
		public virtual bool OMgetBroadcastFlag()
			{
			return PRO_bBroadcast;
			}
		public virtual void OMsetDevice(OMConnectorDevice oDevice)
			{
			PRO_oDevice = oDevice;
			}
		public override OMDevice OMgetDevice()
			{
			return PRO_oDevice;
			}
		public virtual int OMgetProtocol()
			{
			return PRO_iProtocol;
			}
		public virtual bool OMgetEnableStateRcvry()
			{
			return PRO_bEnableStateRcvry;
			}
		public virtual void OMsetEnableStateRcvry(bool bFlag)
			{
			PRO_bEnableStateRcvry = bFlag;
			}
		/// <summary>
		/// Drops the connector reference first, then lets the base clear the fields it owns.
		/// </summary>
		public override void OMclear()
			{
			OMsetDevice(null);
			base.OMclear();
			}
		}
}
