using System;
using System.Threading;
using com.prideren.omne.om;
namespace com.prideren.omne.callbacks
{
	/// <summary>  exception forcing callback
	/// 
	/// </summary>
	public class exception_nm_callback:OMStdNmCB
	{
		/// <summary>  Throws an exception when the first data field of a
		/// record holds "kill".
		/// </summary>
		/// <param name="sDeviceName">device originating call
		/// 
		/// </param>
		/// <param name="oNm">Netmessage pass by device
		/// 
		/// </param>
		/// <param name="oContext">unused
		/// 
		/// </param>
		public override void OMcall(System.String sDeviceName, OMNM oNm, System.Object oContext)
		{
			for (bool bOk = oNm.OMfirst(); bOk; bOk = oNm.OMnext())
			{
				// Records with no first field are skipped, so OMgetDataString is only asked for
				// field 0 when that field exists.
				if (oNm.OMgetFieldCount(0) > 0)
				{
					System.String sVal;

					sVal = oNm.OMgetDataString(0, 0);

					// Only an exact match counts. The first record holding kill throws, and later
					// records are never examined.
					if ((sVal != null) && sVal.CompareTo("kill") == 0)
					{
						System.Console.Out.WriteLine(Thread.CurrentThread + "  throwing null pointer exception");
						throw new System.NullReferenceException();
					}
				}
			}
		}
	}
}
