/*
 * Answers a request with a text block giving the verse's start date (format code 1), its start
 * time (format code 3), and the elapsed time since then. The text is written into the reply
 * through appendText.
 */
using System;
using com.prideren.omne.om;
namespace com.prideren.omne.pages
{
	/// <summary> This file implements the display_uptime callback.</summary>
    public class display_uptime : OMPage
    {
        public display_uptime()
        {
        }
        /// <summary> CallBack responds to request with application start time and elapsed time</summary>
        public override void OMrunPage(OMNEVerse oVerse, System.String sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			OMNM oNM = new OMNM();
			System.Text.StringBuilder strBuf = new System.Text.StringBuilder();
			
			System.DateTime oCurTime = System.DateTime.Now;
			TimeSpan oUpTimeSpan = oCurTime.Subtract(oVerse.OMgetStartTime());
			// The cast truncates toward zero, so an uptime of 90.9 seconds reaches OMelapsed as
			// 90.
			long lUpSeconds = (long) oUpTimeSpan.TotalSeconds;
			
			strBuf.Append("      Start Date : " + OMMisc.OMgetFmtTime(oVerse.OMgetStartTime(), 1) + "\n");
			strBuf.Append("      Start Time : " + OMMisc.OMgetFmtTime(oVerse.OMgetStartTime(), 3) + "\n");
			strBuf.Append("\n");
			strBuf.Append("         Elapsed : " + OMMisc.OMelapsed(lUpSeconds));
			strBuf.Append("\n");
			
			appendText(oWriteMsg, oNM, strBuf.ToString());
		}
	}
}
