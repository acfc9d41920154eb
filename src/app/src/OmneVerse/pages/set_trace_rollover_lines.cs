/*
 * Page that reads an integer parameter from the request and sets the trace log's maximum line
 * count; per its help text, 0 means unlimited.
 */
using System;
using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
	public class set_trace_rollover_lines:OMPage
	{
		public set_trace_rollover_lines()
		{
			OMsetHelp("MNM_GENERIC_PARAMETER 1 <max lines(0 for unlimited)>\n");
		}
		
		public override void  OMrunPage(OMNEVerse oVerse, System.String sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			OMMisc.OMsetTraceMaxLines(OMPage.getParamInt(oReadNM, 24000)); // generic parameter field
		}
	}
}
