/*
 * Holds the connection settings passed in together: a proxy address, a cycle count, a delay
 * between cycles and a read timeout.
 */
using System;

namespace com.prideren.omne.om
{
	internal class CnnctParams
	{
		internal String sProxyAddr;
		internal int iCnnctCycles;
		internal double fCycleDelay;
		internal double fReadTimeOut;
		
		internal CnnctParams(String sProxyAddr, int iCnnctCycles, double fCycleDelay,
			double fReadTimeOut)
			{
			this.sProxyAddr = sProxyAddr;
			this.iCnnctCycles = iCnnctCycles;
			this.fCycleDelay = fCycleDelay;
			this.fReadTimeOut = fReadTimeOut;
			}
		}
}
