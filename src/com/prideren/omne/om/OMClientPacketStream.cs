/*
 * Builds a named UDP packet stream aimed at one host and port. The constructor rejects a null host
 * or name and any port outside 0 to 65535. initClientPacketStream then resolves the host, takes
 * its first IPv4 address and connects a UdpClient. It stores the name, socket and stream type
 * through base-class setters. Any failure is rethrown as an OMErrors exception.
 * OMclosePacketStream and the finalizer close the base's PRO_oDatagramSocket when it is set.
 */
using System;
using System.Net;
using System.Net.Sockets;

using com.prideren.omne.om;

namespace com.prideren.omne.om
{
public class OMClientPacketStream : OMPacketStream
{
  public OMClientPacketStream(string sHostName, int iPort, string sName)
  {
    if (sHostName == null || sName == null)
    {
      throw OMErrors.OMcreate(11, this, "OMClientPacketStream");
    }
    
    if (iPort < 0 || iPort > 65535)
    {
      throw OMErrors.OMcreate(6, this, "OMClientPacketStream");
    }

    initClientPacketStream(sHostName, iPort, sName);
  }


  public virtual void OMclosePacketStream()
  {
    if(PRO_oDatagramSocket != null)
    {
      PRO_oDatagramSocket.Close();
    }
  }
  
  protected internal virtual void initClientPacketStream(string sHostName, int iPort, string sName)
  {
    UdpClient           oNewDatagramSocket = null;
    IPAddress[]         IPList = null;
    IPAddress           IPAdd = null;

    try
    {
      IPList = OMMisc.OMresolve(sHostName).AddressList;
    }
    catch (System.Exception)
    {
      throw OMErrors.OMcreate(1001, this, "initClientPacketStream");
    }

    // Only IPv4 counts: a host that resolves only to IPv6 addresses gets error 1001 below, the
    // same as a failed lookup.
    for (int idx = 0; idx < IPList.Length; idx++)
    {
      if (IPList[idx].AddressFamily == AddressFamily.InterNetwork)
      {
	      IPAdd = IPList[idx];
	      break;
      }
    }
    if (IPAdd == null)
    {
      throw OMErrors.OMcreate(1001, this, "initClientPacketStream");
    }
    try
    {
      oNewDatagramSocket = new UdpClient();
      // Connect on a UdpClient only sets the default remote endpoint and sends no packet, so an
      // unreachable host is not detected here.
      oNewDatagramSocket.Connect(IPAdd, iPort);
    }
    catch (System.ObjectDisposedException)
    {
      throw OMErrors.OMcreate(1001, this, "initClientPacketStream");
    }
    catch (ArgumentException)
    {
      throw OMErrors.OMcreate(6, this, "initClientPacketStream");
    }
    catch (SocketException)
    {
      throw OMErrors.OMcreate(1001, this, "initClientPacketStream");
    }

    OMsetName(sName);
    OMsetPacketStream(oNewDatagramSocket);
    OMsetType(3);
  }

  ~OMClientPacketStream()
  {
    OMclosePacketStream();
  }
}
}
