/*
 * Builds a plain-text report of the running process: its names, category, host, start date and
 * time, process id, recoverable and logging flags, and the trace file's settings and counters. The
 * report is appended to the reply through OMPage.appendText.
 */
using System;
using System.Text;
using System.Diagnostics;

using com.prideren.omne.om;

namespace com.prideren.omne.pages
{
    public class display_process_info : OMPage 
    {
        public display_process_info() : base() {}

        public override void OMrunPage(OMNEVerse oVerse, string sDeviceName, OMNM oReadNM, OMMessage oWriteMsg, string sLang)
        {
            // A fresh OMNM is passed to appendText; the request message is not read.
            OMNM oAppendNM = new OMNM ();
            StringBuilder oData = new StringBuilder ();

            oData.Append("    Process Name : " + OMMisc.OMgetProcName() + "\n");
            oData.Append("     Unique Name : " + oVerse.OMgetUniqueName() + "\n");
            oData.Append("        Category : " + OMMisc.OMgetProcCategory() + "\n");
            oData.Append("    Machine Name : " + OMMisc.OMgetHostName() + "\n");
            oData.Append("      Start Date : " + OMMisc.OMgetFmtTime(oVerse.OMgetStartTime(), OMMisc.OMDATE) + "\n");
            oData.Append("      Start Time : " + OMMisc.OMgetFmtTime(oVerse.OMgetStartTime(), OMMisc.OMTIME) + "\n");
            oData.Append("      Process ID : " + System.Diagnostics.Process.GetCurrentProcess().Id + "\n");
            // The label says Reaper Enabled but the value shown is OMgetRecoverableFlag.
            oData.Append("  Reaper Enabled : " + oVerse.OMgetRecoverableFlag() + "\n");
            oData.Append(" Logging Enabled : " + oVerse.OMloggingEnabled() + "\n");
            oData.Append("\n");

            oData.Append("            Trace file : " + OMMisc.OMtraceFile() + "\n");
            // A limit of 0 is shown as unlimited and any other value as the number, for both the
            // line and the byte limit.
            oData.Append("       Trace max lines : " + (OMMisc.OMtraceMaxLines() == 0 ? "unlimited" : Convert.ToString(OMMisc.OMtraceMaxLines())) + "\n");
            oData.Append("       Trace max bytes : " + (OMMisc.OMtraceMaxBytes() == 0 ? "unlimited" : Convert.ToString(OMMisc.OMtraceMaxBytes())) + "\n");
            oData.Append("   Trace lines written : " + OMMisc.OMtraceLines() + "\n");
            oData.Append("   Trace bytes written : " + OMMisc.OMtraceBytes() + "\n");
            oData.Append("       Trace rollovers : " + OMMisc.OMtraceRollOvers() + "\n");

            OMPage.appendText(oWriteMsg, oAppendNM, oData.ToString());
        }
    }
}
