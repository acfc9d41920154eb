/*
 * Prints a console report for one device each time OMcall is invoked with its name. The name is
 * looked up through PRO_oVerse, which this class does not declare; an unknown name prints one
 * error line and ends the call. Otherwise the report is the device name, a type line with enabled
 * or disabled flags read from OMStatus objects, an open/close state line, and then blank lines.
 * The context argument is never read, and the class has no fields, so nothing is kept between
 * calls.
 */
using System;

using com.prideren.omne.om;
using com.prideren.omne.callbacks;

namespace com.prideren.omne.callbacks
{
public class status_callback : OMStdOpenCloseCB
{
  public status_callback()
  {
  }


  public override void OMcall(string sDeviceName, object oContext)
  {
    /**
      <summary>
      This method makes use of a call back mechanism.
      When registered, OmneVerse will call this function any time the state
      of the device changes. It prints the type and state of the device.
      </summary>
      <param name="sDeviceName">
      The firs parameter is the device name, this name is given when registering
      the device with Omne. It should uniquely name the device.
      </param>
      <param name="oContext">
      The second parameter is the device context, it was given at the registration time of the device info to
      Omne. 
      </param>
    */

    OMDeviceInfo oDvInfo = null;
    // The status and text variables stay null until a type case assigns them; only the IO case
    // uses the output pair.
    OMStatus oInStatus = null;
    OMStatus oOutStatus = null;
    string sInState = null;
    string sOutState = null;

    int iType;
    int iIOType;

    // A null result is the only failure checked here; it prints the error line and nothing else of
    // the report.
    if ((oDvInfo = PRO_oVerse.OMgetDeviceInState(sDeviceName,
        OMDeviceInfo.ANY, 6, false)) == null)
    {
      System.Console.Out.WriteLine("cannot find device " + sDeviceName);

      return;
    }

    System.Console.Out.WriteLine(" Device name : " + oDvInfo.OMgetDeviceName());

    iType = oDvInfo.OMgetType();

    // Type values outside the four cases match no label, so no type or enabled line is printed and
    // the report goes straight to the state line.
    switch(iType)
    {
      case OMVerse.OMDV_TIMER_TYPE :
            System.Console.Out.WriteLine("        Type : timer");
	          oInStatus = oDvInfo.OMgetStatus();

	          // A missing status object is reported as disabled, the same as a status whose
	          // OMisEnabled is false.
	          if (oInStatus != null)
	          {
	            if (oInStatus.OMisEnabled())
	            {
	              sInState = "enabled";
	            }
	            else
	            {
		            sInState = "disabled";
	            }
          	}
            else
            {
              sInState = "disabled";
            }

            // For these types the report has two State lines: this one for enabled or disabled,
            // and the one written after the switch for open or closed.
            System.Console.Out.WriteLine("       State : " + sInState);
            break;

      case OMVerse.OMDV_QUEUE_TYPE :
            System.Console.Out.WriteLine("        Type : queue");
	          oInStatus = oDvInfo.OMgetStatus();

	          if (oInStatus != null)
	          {
	            if (oInStatus.OMisEnabled())
	            {
	              sInState = "enabled";
	            }
	            else
	            {
		            sInState = "disabled";
	            }
          	}
            else
            {
              sInState = "disabled";
            }

            System.Console.Out.WriteLine("       State : " + sInState);
            break;

      case OMVerse.OMDV_CONNECTOR_TYPE :
            System.Console.Out.WriteLine("        Type : connector");
	          oInStatus = oDvInfo.OMgetStatus();

	          if (oInStatus != null)
	          {
	            if (oInStatus.OMisEnabled())
	            {
	              sInState = "enabled";
	            }
	            else
	            {
		            sInState = "disabled";
	            }
          	}
            else
            {
              sInState = "disabled";
            }

            System.Console.Out.WriteLine("       State : " + sInState);
            break;

     case OMVerse.OMDV_IO_TYPE :
            // Write, not WriteLine: the subtype switch below finishes this line, e.g. "
            // Type : io (server)".
            System.Console.Out.Write("        Type : io");
            // A device of IO type must be an OMIODeviceInfo, or these casts throw
            // InvalidCastException out of the callback.
            iIOType = ((OMIODeviceInfo)oDvInfo).OMgetIOType();
	          oInStatus = ((OMIODeviceInfo)oDvInfo).OMgetInputStatus();
	          oOutStatus = ((OMIODeviceInfo)oDvInfo).OMgetOutputStatus();

            switch(iIOType)
            {
              case OMVerse.OMDV_CLIENT:
                    System.Console.Out.WriteLine(" (client)");
                    break;

              case OMVerse.OMDV_SERVER:
                    System.Console.Out.WriteLine(" (server)");
                    break;

              case OMVerse.OMDV_INPUT_FILE:
                    System.Console.Out.WriteLine(" (input file)");
                    break;

              case OMVerse.OMDV_OUTPUT_FILE:
                    System.Console.Out.WriteLine(" (output file)");
                    break;

              default:
                    System.Console.Out.WriteLine(" (unknown)");
                    break;
            }

	          // Input and output are judged separately, so an IO device can show enabled for one
	          // and disabled for the other.
	          if (oInStatus != null)
	          {
	            if (oInStatus.OMisEnabled())
	            {
	              sInState = "enabled";
	            }
	            else
	            {
		            sInState = "disabled";
	            }
          	}
            else
            {
              sInState = "disabled";
            }

	          if (oOutStatus != null)
	          {
	            if (oOutStatus.OMisEnabled())
	            {
	              sOutState = "enabled";
	            }
	            else
	            {
		            sOutState = "disabled";
	            }
          	}
            else
            {
              sOutState = "disabled";
            }

            System.Console.Out.WriteLine(" Input State : " + sInState);
            System.Console.Out.WriteLine("Output State : " + sOutState);
	          break;
    }

    // Each pair of pending states shares one label. A state outside the six listed values prints
    // no state line. Each label ends in \n and WriteLine adds another line end, so an empty line
    // follows it.
    switch(oDvInfo.OMgetState())
    {
      case OMVerse.OMDV_CLOSED:
        System.Console.Out.WriteLine("       State : closed\n");
        break;


      case OMVerse.OMDV_OPEN_PENDING:
      case OMVerse.OMDV_OPEN_DV_PENDING:
        System.Console.Out.WriteLine("       State : open pending\n");
        break;


      case OMVerse.OMDV_OPEN:
        System.Console.Out.WriteLine("       State : open\n");
        break;


      case OMVerse.OMDV_CLOSE_PENDING:
      case OMVerse.OMDV_CLOSE_DV_PENDING:
        System.Console.Out.WriteLine("       State : close pending\n");
        break;
    }

    // Writes "\n" plus a line terminator, which adds two more line breaks before the next report.
    System.Console.Out.WriteLine("\n");
  }
}
}
