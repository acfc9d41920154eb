using System;
using com.prideren.omne.om;
namespace com.prideren.omne.callbacks
{
	/*! \file exception_timer_callback.cs
		\ingroup stdDevCBs
		@brief Throws a null pointer exception.
		
	<HR>
	\par Protocol Role:				<b>none</b>
	<HR>
	\par org.prideren.omne.callbacks.exception_timer_callback()
	
	This callback throws a null pointer exception.
	This causes the Xvserver to be re-initialized.  Note that the Xvserver has
	a limited number of retries.
	
	<HR>
	\par See Also:
	OMVERSE, \ref OMDevice "OMDEVICE", \ref OMmsgs "Messages"
	*/
	
	// <summary> This file sends out an exception every fourth timer access,
	// starting at the fourth timer event.
	//
	// </summary>
	public class exception_timer_callback:OMStdTimerCB
	{
		// number of ticks since the last exception
		private int PRI_iCount;
		
		/// <summary> Constructs a exception_timer_callback. 
		/// 
		/// </summary>
		public exception_timer_callback():base()
		{
			PRI_iCount = 0;
		}
		
		/// <summary> @brief Throws an exception every fourth timer event.
		/// 
		/// Upon every fourth timer event, 
		/// this callback throws null pointer exception.  If the events are at 1-second
		/// intervals, this callback throws a null pointer exception every four seconds.
		/// It is possible that this callback could cause the Xvserver to be 
		/// re-initialized or to exit the verse.
		/// 
		/// </summary>
		/// <param name="sDeviceName">The device name.
		/// </param>
		/// <param name="oContext">User-specified context.
		/// </param>
		public override void  OMcall(string sDeviceName, System.Object oContext)
		{
			// Calls with the count at 0, 1 and 2 only print a tick, so the throw falls on the 4th,
			// 8th, 12th call and so on.
			if (PRI_iCount < 3)
			{
				System.Console.Out.WriteLine("Device " + sDeviceName + " ticking...");
				PRI_iCount++;
			}
			else
			{
				// The count is reset before throwing, because this call never returns normally and
				// the next cycle must start from zero.
				PRI_iCount = 0;
				System.Console.Out.WriteLine("Device " + sDeviceName + " throwing null pointer exception...");
				throw new System.NullReferenceException();
			}
		}
	}
}
