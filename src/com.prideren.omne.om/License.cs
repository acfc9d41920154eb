/*
 * Mutable record for a server name, a done flag, a pass counter and two byte arrays.
 */
using System;

namespace com.prideren.omne.om
{
	internal class License
	{
		internal String sSrvr;
		internal bool bDone;
		internal int iPass;
		internal byte[] ayRq;
		internal byte[] ayRp;
		
		internal License()
			{
			sSrvr = null;
			bDone = false;
			iPass = 0;
			}
		};

	
}
