/*
 * Holds one network or logical address as separate name, host, domain, address text, port, IP and
 * type fields, each written through a validating setter and read back through a plain getter. The
 * setters reject null strings and IP objects, ports outside 0 to 65535 and any type other than the
 * five listed codes. OMgetMachine picks the host or the address text by type, and the copy
 * constructor rebuilds an instance through the same setters.
 */
using System;
using System.Net;

namespace com.prideren.omne.om
{

	/// <summary> Stores an address: a name, host, domain, address string, port,
	/// IP address and address type (none, OS, host, MLB or domain).
	/// </summary>
	public class OMAddress : OMPrimal
	{
		public const int NO_ADDR_TYPE = 1;
		public const int OS_ADDR_TYPE = 2;
		public const int HOST_ADDR_TYPE = 3;
		public const int MLB_ADDR_TYPE = 4;
		public const int DMN_ADDR_TYPE = 5;
		/// <summary>
		/// These names are aliases that share the values of the five base type codes, so OMsetType
		/// accepts them and OMgetType cannot tell an alias from its base code.
		/// </summary>
		public const int NETADDR_PHY = OS_ADDR_TYPE;		// a.b.c.d:port
		public const int SREG_PHY = HOST_ADDR_TYPE;		// host:port
		public const int LOC_MML = MLB_ADDR_TYPE;		// logical name
		public const int REM_MML = DMN_ADDR_TYPE;		// name@domain
		public const int OM_LOCAL_IP_PORT = OS_ADDR_TYPE;	// a connector listens on the port given
		public const int OM_LOCAL_TNLPORT = HOST_ADDR_TYPE;
		
		//*** PRO
		
		private System.String PRI_sName;
		private System.String PRI_sHost;
		private System.String PRI_sDomain;
		private System.String PRI_sAddress;
		private int PRI_iPort;
		private int PRI_iType;
		private System.Net.IPAddress PRI_oInetAddr;
		
		
		//*** PUB
		
		public OMAddress()
		{
			// Only the type is set; the string fields and the IP stay null and the port stays 0
			// until a setter is called.
			OMsetType(NO_ADDR_TYPE);
		}
		
		public OMAddress(System.String sHost, int iPort)
		{
			OMsetHost(sHost);
			OMsetPort(iPort);
			OMsetType(NO_ADDR_TYPE);
		}
		
		public OMAddress(System.String sHost, System.String sAddress, int iPort, System.Net.IPAddress oInetAddr)
		{
			OMsetHost(sHost);
			OMsetAddress(sAddress);
			OMsetPort(iPort);
			OMsetType(NO_ADDR_TYPE);
			OMsetInetAddr(oInetAddr);
		}
		
		public OMAddress(OMAddress oAddr)
		{
			if (oAddr == null)
			{
				throw OMErrors.OMcreate(11, this, "OMAddress");
			}
			// Only fields that are non-null in the source are copied, since the setters would
			// throw on null; port and type are copied unconditionally.
			if (oAddr.OMgetName() != null)
			{
				OMsetName(oAddr.OMgetName());
			}
			if (oAddr.OMgetHost() != null)
			{
				OMsetHost(oAddr.OMgetHost());
			}
			if (oAddr.OMgetDomain() != null)
			{
				OMsetDomain(oAddr.OMgetDomain());
			}
			if (oAddr.OMgetAddress() != null)
			{
				OMsetAddress(oAddr.OMgetAddress());
			}
			if (oAddr.OMgetInetAddr() != null)
			{
				OMsetInetAddr(oAddr.OMgetInetAddr());
			}
			OMsetPort(oAddr.OMgetPort());
			OMsetType(oAddr.OMgetType());
		}
		
		public virtual void  OMsetName(System.String sName)
		{
			if (sName == null)
			{
				throw OMErrors.OMcreate(11, this, "OMsetName");
			}
			PRI_sName = sName;
		}
		
		public virtual void  OMsetHost(System.String sHost)
		{
			if (sHost == null)
			{
				throw OMErrors.OMcreate(11, this, "OMsetHost");
			}
			PRI_sHost = sHost;
		}
		
		public virtual void  OMsetDomain(System.String sDomain)
		{
			if (sDomain == null)
			{
				throw OMErrors.OMcreate(11, this, "OMsetDomain");
			}
			PRI_sDomain = sDomain;
		}
		
		public virtual void  OMsetAddress(System.String sAddress)
		{
			if (sAddress == null)
			{
				throw OMErrors.OMcreate(11, this, "OMsetAddress");
			}
			PRI_sAddress = sAddress;
		}
		
		public virtual void  OMsetInetAddr(System.Net.IPAddress oAddr)
		{
			if (oAddr == null)
			{
				throw OMErrors.OMcreate(11, this, "OMsetInetAddr");
			}
			PRI_oInetAddr = oAddr;
		}
		
		public virtual void  OMsetPort(int iPort)
		{
			// Both ends are inclusive: 0 and 65535 are accepted, while -1 and 65536 raise an
			// error.
			if (iPort < 0 || iPort > 65535)
			{
				throw OMErrors.OMcreate(6, this, "OMsetPort");
			}
			PRI_iPort = iPort;
		}
		
		public virtual void  OMsetType(int iType)
		{
			if (iType != NO_ADDR_TYPE && iType != OS_ADDR_TYPE && iType != HOST_ADDR_TYPE && iType != MLB_ADDR_TYPE && iType != DMN_ADDR_TYPE)
			{
				throw OMErrors.OMcreate(6, this, "OMsetType");
			}
			PRI_iType = iType;
		}
		
		public virtual System.String OMgetName()
		{
			return PRI_sName;
		}
		
		public virtual System.String OMgetHost()
		{
			return PRI_sHost;
		}
		
		public virtual System.String OMgetDomain()
		{
			return PRI_sDomain;
		}
		
		public virtual System.String OMgetAddress()
		{
			return PRI_sAddress;
		}
		
		public virtual int OMgetPort()
		{
			return PRI_iPort;
		}
		
		public virtual int OMgetType()
		{
			return PRI_iType;
		}

		public virtual System.Net.IPAddress OMgetInetAddr()
		{
			return PRI_oInetAddr;
		}
		
		public virtual System.String OMgetMachine()
		{
			// OS_ADDR_TYPE yields the address text and HOST_ADDR_TYPE the host name; every other
			// type, including the MLB and domain types, returns null, so callers must handle a
			// missing machine.
			if (OMgetType() == OS_ADDR_TYPE)
			{
				return OMgetAddress();
			}
			else if (OMgetType() == HOST_ADDR_TYPE)
			{
				return OMgetHost();
			}
			else
			{
				return null;
			}
		}

		public override System.String ToString()
		{
			// Null fields print as nothing between the angle brackets, because string
			// concatenation treats null as an empty string.
			return "name=<" + PRI_sName + "> host=<" + PRI_sHost + "> domain=<" + PRI_sDomain + "> address=<" + PRI_sAddress + "> port=<" + PRI_iPort + "> type=<" + PRI_iType + ">";
		}
	}
}
