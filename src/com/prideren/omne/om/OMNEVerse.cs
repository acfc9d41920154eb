namespace com.prideren.omne.om
{
  using System;
  using System.Collections;
  using System.Reflection;
  using System.Text;
  using System.Threading;
  using com.prideren.omne.om;
  using com.prideren.omne;
  using com.prideren.omne.callbacks;

  /// <summary>
  /// Besides the device registry, this class supplies the OMNotifier entry points OMpreNotify and
  /// OMpostNotify defined below.
  /// </summary>
  public class OMNEVerse : OMPrimal, OMNotifier
  {
    /// <summary>
    /// Default lFrequency for the three-argument OMaddClient; initAddClient rejects any frequency
    /// of zero or less, so this value must stay positive.
    /// </summary>
    public const long RECOVER_FREQUENCY = 4000;
    /// <summary>
    /// Frequency handed to OMaddTimer by addLogTimer for the log timer created during init;
    /// OMaddTimer throws code 6 for values of zero or less.
    /// </summary>
    public const long LOG_TIMER_FREQUENCY = 1800000;
    /// <summary>
    /// Frequency for the process timer that addProcTimer creates during init, under the same
    /// positive-value rule as the log timer.
    /// </summary>
    public const long PROC_TIMER_FREQUENCY = 60000;
    /// <summary>
    /// OMEXACT equals 6, the literal that OMgetDeviceInState treats as "no type filter"; the
    /// methods below pass the literal 6 directly rather than this name.
    /// </summary>
    public const int OMINIT = OMStatus.DEVICE_STATE_ANY, OMEXACT = 6;   // any state, any type
    public const int DV_CLOSED = OMStatus.DEVICE_CLOSED, DV_CLOSD = 6;  // closed, any type
    public const int OM_TARGET_TAG = OMFieldIds.MNM_PEER_UNIQUE_NAME;

    /// <summary>
    /// Registry key of the page encyclopedia that initOMNEVerse builds; aliases, the default client
    /// and input-file overloads, and the admin client and connector all refer to it by this name.
    /// </summary>
    public const String PAGES_ENC_NAME = "pages_encyclopaedia";
    /// <summary>
    /// Registry key of the callback encyclopedia; createCB resolves every callback name against the
    /// encyclopedia named by its sEnc argument, and the short add overloads pass this one.
    /// </summary>
    public const String CALLBACKS_ENC_NAME = "callbacks_encyclopaedia";
    /// <summary>
    /// Callback name given as the salvager for the admin client and returned by OMgetSalvager;
    /// setCallBackList registers it in the callback encyclopedia so createCB can find it.
    /// </summary>
    public const String SALVAGER_CALLBACK = "salvager_callback";
    /// <summary>
    /// Stream callback of the admin client, also passed as the admin callback of the admin
    /// connector.
    /// </summary>
    public const String ADMIN_CALLBACK = "standard_admin_callback";
    /// <summary>
    /// Admin callback name that addOutputCnnctr gives to the broadcast connector it creates.
    /// </summary>
    public const String BROADCAST_CALLBACK = "silent_stream_callback";
    /// <summary>
    /// Connector callback name used by both connector helpers and by the two-argument
    /// OMaddConnector; initAddConnector requires it to resolve to a callback whose type is 1.
    /// </summary>
    public const String CONNECTOR_CALLBACK = "connector_callback";
    /// <summary>
    /// Callback names for the two timers built in init; each must resolve to a callback of type 2,
    /// or OMaddTimer fails inside createCB and init aborts.
    /// </summary>
    public const String LOG_TIMER_CALLBACK = "log_timer_callback";
    public const String PROC_TIMER_CALLBACK = "process_timer_callback";
    /// <summary>
    /// Fixed device name of the admin client: addAdminClnt registers it, and OMaddAlias and
    /// OMremoveAlias send register and unregister messages to it when it is open.
    /// </summary>
    public const String ADMIN_CLNT_NAME = "admin_connection";
    /// <summary>
    /// Finish-open callback given to the admin client and registered by setCallBackList; createCB
    /// requires it to be of type 5.
    /// </summary>
    public const String ADMIN_FINISH_OPEN_CALLBACK =
        "admin_client_finish_open_callback";

    /// <summary>
    /// Values of PRO_iLogAction, set by OMsetLogAction from the strings log_and_trace, trace_only
    /// and log_only; logAction writes to the log for 1 and 3 and to the trace for 1 and 2.
    /// </summary>
    public const int LOG_ACTION_TRACE_AND_LOG = 1;
    public const int LOG_ACTION_TRACE_ONLY = 2;
    public const int LOG_ACTION_LOG_ONLY = 3;

    /// <summary>
    /// Takes every address and log setting from the MML_ values read through OMMisc.OMgetEnv,
    /// starts the reaper and the admin connector, opens no admin client and uses a plain page
    /// encyclopedia with device logging off. Because no admin client is opened, the null client and
    /// certificate arguments pass initOMNEVerse's checks; a null domain server, broker, logger or
    /// domain-name value does not, and fails with code 11.
    /// </summary>
    public OMNEVerse(String sAdminName)
    {
      // Any exception thrown during init, not only OMException, reaches uninit, which removes
      // whatever devices and encyclopedias were already registered before rethrowing it.
      try
      {
        /* admin naming service addr */

        initOMNEVerse(sAdminName,
            OMMisc.OMgetEnv("MML_DMN_SRVR_ADDR"),

        /*  admin local broker addr   */

            OMMisc.OMgetEnv("MML_LOC_BROK_ADDR"),

            /* admin logger addr */

            OMMisc.OMgetEnv("MML_LOGGER_ADDR"),

            /* admin domain name */

            OMMisc.OMgetEnv("MML_DOMAIN_NAME"),

            /* log type */

            OMMisc.OMgetEnv("MML_LOG_TYPE"),

            /* logfile name */

            OMMisc.OMgetEnv("MML_LOG_FILE"),

            /* logfile directory */

            OMMisc.OMgetEnv("MML_LOG_FILE_DIR"),

            /* admin client device name */

            null,

            /* admin cert file */

            null,

            /* admin cert name */

            null,

            /* caller */

            null,

            /* start reaper */

            (true),

            /* open connectors */

            (true),

            /* open admin client */

            (false),

            /* encrypted admin client */

            (false),

            /* use lexed page encyclopedia */

            (false),

            /* app devices are logged */

            (false));
      }
      catch (Exception oExc)
      {
        // uninit rethrows oExc after its teardown, or at once if the collections were never
        // created, so a failed init always ends construction with that exception.
        uninit(oExc);
      }

    }

    /// <summary>
    /// Public form of the full constructor: every setting is forwarded and only device logging is
    /// fixed to false. bStartReaper arrives in initOMNEVerse as bRecoverable, which decides both
    /// whether the reaper exists and what OMgetRecoverableFlag reports.
    /// </summary>
    public OMNEVerse(String sAdminName,
                     String sDmnSrvrAddr,
                     String sLocBrokAddr,
                     String sLoggerAddr,
                     String sDomainName,
                     String sLogType,
                     String sLogFile,
                     String sLogDir,
                     String sAdminClnt,
                     String sAdminCertFile,
                     String sAdminCertName,
                     Object oCaller,
                     bool bStartReaper,
                     bool bOpenCnnctrs,
                     bool bOpenAdminClnt,
                     bool bEncryptedAdminClnt,
                     bool bUseLexedEnc)
    {
      try
      {
        // The trailing false is bDeviceLogging, so logAction writes nothing until OMenableLogging
        // is called; the caller chooses reaper, connectors, admin client, encryption and
        // encyclopedia kind.
        initOMNEVerse(sAdminName,
                      sDmnSrvrAddr,

             /* admin name server addr */

                      sLocBrokAddr,

             /* admin local broker */

                      sLoggerAddr,

             /* admin logger addr */

                      sDomainName,

             /* admin domain name */

                      sLogType,

             /* logging destination */

                      sLogFile,

             /* logfile */

                      sLogDir,

             /* logfile directory */

                      sAdminClnt,

             /*  admin client */

                      sAdminCertFile,

             /* admin cert file */

                      sAdminCertName,

             /* admin cert name */

                      oCaller,

             /* caller */

                      bStartReaper,

             /* start the reaper */

                      bOpenCnnctrs,

             /* open the connectors */

                      bOpenAdminClnt,

             /* open the admin client */

                      bEncryptedAdminClnt,

             /* ssl encrypted */

                      bUseLexedEnc,

             /* use lexed or standard page enc */

                      false /* dvc logging */);
      }
      catch (Exception oExc)
      {
        uninit(oExc);
      }
    }

    /* notification methods */

    public virtual void OMpreNotify(String sDeviceName)
    {
      // Looks the device up without its state lock and acts only for an IO device whose IO type is
      // CLIENT_TYPE, handing it to notifyClient, which sets the device's close flag and records
      // which directions were enabled as recovery flags. Unknown names and every other device kind
      // are ignored.
      try
      {
        // OMDeviceInfo.ANY for the state and 6 for the type; with bLock false nothing needs
        // unlocking afterwards.
        OMDeviceInfo oDvInfo = OMgetDeviceInState(sDeviceName, OMDeviceInfo.ANY, 6, false);

        if ((oDvInfo != null) && oDvInfo.OMgetType() == OMDeviceInfo.IO)
        {
          /* IO Device */

          OMIODeviceInfo oIODvInfo = (OMIODeviceInfo)oDvInfo;
          int iIOType = oIODvInfo.OMgetIOType();

          if (iIOType == OMIODeviceInfo.CLIENT_TYPE)
          {
            /* Client Device */

            notifyClient((OMIODeviceInfo)oDvInfo);
          }
        }
      }
      catch (OMException oExc)
      {
        // An OMException from the lookup or from notifyClient is only logged, so the notifying
        // device never receives it; other exception types are not caught here.
        OMMisc.OMlog(this + " : " + oExc);
      }
    }

    public virtual void OMpostNotify(String sDeviceName)
    {
      // Handles a device's report that it has ended or failed: logs it, clears the device info,
      // runs the device's end-notifier callback if one is set, and wakes the reaper. The end
      // notifier therefore runs after OMclear has been applied to the info.
      try
      {
        int iIOType;

        // Unlocked lookup; a device removed from the registry before its notification arrives
        // produces no log line, no end-notifier call and no reaper trigger.
        OMDeviceInfo oDvInfo = OMgetDeviceInState(sDeviceName, OMDeviceInfo.ANY, 6, false);

        /* device not registered w/ OM domain, but notify calls */

        if (oDvInfo == null)
        {
          return;
        }

        // IO devices log only when they are clients or output files, so a report from a server or
        // input file is silent; every non-IO device logs through the else branch.
        if ((oDvInfo != null) && oDvInfo.OMgetType() == OMDeviceInfo.IO)
        {
          /* IO Device */

          OMIODeviceInfo oIODvInfo = (OMIODeviceInfo)oDvInfo;
          iIOType = oIODvInfo.OMgetIOType();

          if (iIOType == OMIODeviceInfo.CLIENT_TYPE || iIOType == OMIODeviceInfo.OUTPUT_FILE_TYPE)
          {
            /* Client OR Output Device */

            OMMisc.OMlog("Device " + sDeviceName + " has notified an error.");
          }
        }
        else
        {
          OMMisc.OMlog("Device " + sDeviceName + " has notified an error.");
        }

        // OMclear runs before the end notifier and before the reaper is triggered, for every
        // registered device kind.
        oDvInfo.OMclear();

        // The end notifier is read and invoked while this thread holds the info object's monitor.
        lock (oDvInfo)
        {
          if (oDvInfo.OMgetEndNotifier() != null)
          {
            try
            {
              // Called with the device name and the context stored at add time; any exception it
              // throws is discarded so that the reaper trigger below still happens.
              oDvInfo.OMgetEndNotifier().OMcall(
                  oDvInfo.OMgetDeviceName(), oDvInfo.OMgetContext());
            }
            catch (Exception)
            {
            }
          }
        }

        // PRO_oReaper exists only when init ran with bRecoverable true; otherwise no trigger is
        // sent.
        if (PRO_oReaper != null)
        {
          PRO_oReaper.OMtrigger();
        }
      } /* try */
      catch (OMException oExc)
      {
        // Failures are logged with this controller's string form and do not reach the notifying
        // device.
        OMMisc.OMlog(this + " : " + oExc);
      }
    }

    /// <summary>
    /// Adds an already registered IO device or connector to the broadcast set that
    /// OMsendBroadcastMessage walks. The state lock is held from the lookup until the finally
    /// block; a null return means nothing was locked, so the code-11 throw comes before the try.
    /// Other device kinds fail with 6 and a device already flagged fails with 8.
    /// </summary>
    public virtual void OMinsertIntoBroadcastList(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(11, this, "OMinsertIntoBroadcastList");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.IO && oDvInfo.OMgetType() != OMDeviceInfo.CONNECTOR)
        {
          throw OMErrors.OMcreate(6, this, "OMinsertIntoBroadcastList");
        }

        // Both branches set the device's own broadcast flag and then enter it in
        // PRO_oBroadcastDvMap and PRO_oBroadcastDvList; the flag is what this method,
        // OMremoveFromBroadcastList and the remove methods test.
        if (oDvInfo.OMgetType() == OMDeviceInfo.IO)
        {
          /* IODeviceInfo */

          OMIODeviceInfo oIODvInfo = (OMIODeviceInfo)oDvInfo;

          // The flag, not the map, is the duplicate test: inserting the same client twice fails
          // here with code 8.
          if (oIODvInfo.OMgetBroadcastFlag())
          {
            throw OMErrors.OMcreate(8, this, "OMinsertIntoBroadcastList");
          }

          oIODvInfo.OMsetBroadcastFlag();
          // The map value is the name itself; only the presence of the key matters.
          PRO_oBroadcastDvMap[sName] = sName;
          PRO_oBroadcastDvList.Add(oDvInfo);
        } /* if (oDvInfo.OMgetType() == OMDeviceInfo.IO) */
        else if (oDvInfo.OMgetType() == OMDeviceInfo.CONNECTOR)
        {
          /* ConnectorInfo */

          OMConnectorInfo oCnnctrInfo = (OMConnectorInfo)oDvInfo;

          if (oCnnctrInfo.OMgetBroadcastFlag())
          {
            throw OMErrors.OMcreate(8, this, "OMinsertIntoBroadcastList");
          }

          oCnnctrInfo.OMsetBroadcastFlag();
          PRO_oBroadcastDvMap[sName] = sName;
          PRO_oBroadcastDvList.Add(oDvInfo);
        } /* else if (oDvInfo.OMgetType() == OMDeviceInfo.CONNECTOR) */
      }
      catch (OMException e)
      {
        // Rethrown unchanged; the catch sits beside the finally that releases the state lock.
        throw e;
      }
      finally
      {
        // Released on every path after a successful locked lookup, including the type and
        // duplicate failures above.
        oDvInfo.OMunlockState();
      }
    }

    /// <summary>
    /// Reverses OMinsertIntoBroadcastList for an IO device or connector under the device's state
    /// lock: clears the broadcast flag and drops the entry from both broadcast collections.
    /// Removing a device whose flag is clear fails with 8, the same code insertion uses for a
    /// duplicate.
    /// </summary>
    public virtual void OMremoveFromBroadcastList(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(11, this, "OMremoveFromBroadcastList");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.IO && oDvInfo.OMgetType() != OMDeviceInfo.CONNECTOR)
        {
          throw OMErrors.OMcreate(6, this, "OMremoveFromBroadcastList");
        }

        if (oDvInfo.OMgetType() == OMDeviceInfo.IO)
        {
          /* IODeviceInfo */

          OMIODeviceInfo oIODvInfo = (OMIODeviceInfo)oDvInfo;

          if (!oIODvInfo.OMgetBroadcastFlag())
          {
            throw OMErrors.OMcreate(8, this, "OMremoveFromBroadcastList");
          }

          // Flag, map entry and list entry are removed together so the three stay consistent;
          // ArrayList.Remove finds the info by equality and changes nothing if it is absent.
          oIODvInfo.OMclearBroadcastFlag();
          PRO_oBroadcastDvMap.Remove(sName);
          PRO_oBroadcastDvList.Remove(oDvInfo);
        } /* if (oDvInfo.OMgetType() == OMDeviceInfo.IO) */
        else if (oDvInfo.OMgetType() == OMDeviceInfo.CONNECTOR)
        {
          /* ConnectorInfo */

          OMConnectorInfo oCnnctrInfo = (OMConnectorInfo)oDvInfo;

          if (!oCnnctrInfo.OMgetBroadcastFlag())
          {
            throw OMErrors.OMcreate(8, this, "OMremoveFromBroadcastList");
          }

          oCnnctrInfo.OMclearBroadcastFlag();
          PRO_oBroadcastDvMap.Remove(sName);
          PRO_oBroadcastDvList.Remove(oDvInfo);
        } /* else if (oDvInfo.OMgetType() == OMDeviceInfo.CONNECTOR) */
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }
    }

    /* i/o calls begin */

    public virtual void OMsendMessage(String sName, OMMessage oMsg)
    {
      // Sends one message through a running IO client, server or output file. A null name or
      // message fails with 11; an unknown name fails with 7 while PRO_bOkToRun is true and is
      // otherwise dropped silently; a non-IO device or input file fails with 6 and an unaccepted
      // state with 11.
      if (sName == null || oMsg == null)
      {
        throw OMErrors.OMcreate(11, this, "OMsendMessage");
      }

      // Unlocked lookup, so there is no finally block releasing a state lock in this method.
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, false);

      if (oDvInfo == null)
      {
        if (PRO_bOkToRun)
        {
          throw OMErrors.OMcreate(7, this, "OMsendMessage");
        }
        return;
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(6, this, "OMsendMessage");
        }

        OMIODeviceInfo oIODvInfo = (OMIODeviceInfo)oDvInfo;
        OMIODevice oIODevice = oIODvInfo.OMgetIODevice();

        int iIOType = oIODvInfo.OMgetIOType();
        int iState = oIODvInfo.OMgetState();

        // Input files are not in this list, so sending to one fails with code 6.
        if (iIOType != OMIODeviceInfo.CLIENT_TYPE && iIOType != OMIODeviceInfo.SERVER_TYPE && iIOType != OMIODeviceInfo.OUTPUT_FILE_TYPE)
        {
          throw OMErrors.OMcreate(6, this, "OMsendMessage");
        }

        // Only state values 3, 4, 5, 6 and 7 allow a send; any other value fails with 11 before
        // the device object is used.
        if (iState != 3 && iState != 4 &&
            iState != 6 && iState != 7 &&
            iState != 5)
        {
          throw OMErrors.OMcreate(11, this, "OMsendMessage");
        }

        // The device object comes from the info; if the info holds none, oIODevice is null, this
        // call raises NullReferenceException, and the catch below turns it into code 11.
        oIODevice.OMsendMessage(oMsg);
      }
      catch (NullReferenceException)
      {
        throw OMErrors.OMcreate(11, this, "OMsendMessage");
      }
      catch (OMException e)
      {
        throw e;
      }
    }

    public void OMsetCaller(Object oCaller)
    {
      // Replaces the caller object given at init; OMgetCaller returns whatever was set last,
      // including null.
      PRO_oCaller = oCaller;
    }

    /* event table calls begin */

    public virtual void OMinsertEvent(Object oObj,
                                      Object oContext,
                                      bool bHandleAsync,
                                      long lDelta)
    {
      // Delegates to the default event table PRO_oCallOut, which initOMNEVerse creates only after
      // the log and process timers are running; before that the field is null. bHandleAsync and
      // lDelta are passed through unchanged.
      PRO_oCallOut.OMinsert(oObj, oContext, bHandleAsync, lDelta);
    }

    public virtual void OMdeleteEvent(Object oObj)
    {
      // Removes the entry for oObj from the same default event table; tables handed out by
      // OMgetCallOut are not touched.
      PRO_oCallOut.OMdelete(oObj);
    }

    public virtual void OMdisplayEvents(StringBuilder oBuf)
    {
      // Appends the default event table's contents to oBuf through the table's own dump.
      PRO_oCallOut.OMdump(oBuf);
    }

    /* i/o calls end */

    public virtual void OMsendRequest(String sDevice, OMRequest oRq)
    {
      // Forwards with a timeout of 0; OMsetTimeOut receives that 0 and its meaning is left to
      // OMRequest.
      OMsendRequest(sDevice, 0, oRq);
    }

    public virtual void OMsendRequest(String sDevice,
                                      long lTimeOut,
                                      OMRequest oRq)
    {
      // Pairs a request with the request-handler callback of an IO device and sends the request's
      // message to that device. The handler is found through OMgetCallback, so an unknown device
      // fails with 7 before anything is sent.
      if (sDevice == null || oRq == null)
      {
        throw OMErrors.OMcreate(11, this, "OMsendRequest");
      }

      request_handler_callback oRqHandlerCB;

      try
      {
        // The device's callback must be a request_handler_callback; any other callback class fails
        // the cast and becomes code 6.
        oRqHandlerCB = (request_handler_callback)OMgetCallback(sDevice);
      }
      catch (InvalidCastException)
      {
        throw OMErrors.OMcreate(6, this, "OMsendRequest");
      }

      // A device whose info holds no callback returns null here and fails with 11.
      if (oRqHandlerCB == null)
      {
        throw OMErrors.OMcreate(11, this, "OMsendRequest");
      }

      // The clock starts and the timeout is set before the request is handed to the handler, so
      // the measured time includes the send below.
      oRq.OMstartClock();
      oRq.OMsetTimeOut(lTimeOut);

      // The request is added to the handler before the message goes out; if OMsendMessage then
      // throws, this method does not take it back out of the handler.
      oRqHandlerCB.OMaddRequest(oRq);
      OMsendMessage(sDevice, oRq.OMgetRqMsg());
    }

    /// <summary>
    /// Registers an extra name for this process: records it in PRO_oAliases, adds a page reference
    /// for it in the pages encyclopedia and, if the admin client is open, sends a register message
    /// carrying the alias. A null alias or an init without an admin client name fails with 11, and
    /// a duplicate alias with 8.
    /// </summary>
    public virtual void OMaddAlias(String sAlias)
    {
      // lock(this) serialises alias changes with the add and remove methods that use the same
      // monitor.
      lock (this)
      {
        if (PRO_sAdminClnt == null || sAlias == null)
        {
          throw OMErrors.OMcreate(11, this, "OMaddAlias");
        }

        if (PRO_oAliases.Contains(sAlias))
        {
          throw OMErrors.OMcreate(8, this, "OMaddAlias");
        }

        PRO_oAliases.Add(sAlias);

        // A page reference under the alias name is added to the pages encyclopedia paired with
        // run_page, the same pairing addAdminClnt uses for the unique name.
        OMgetEnc(PAGES_ENC_NAME).OMaddPageRef(sAlias, "run_page");

        // Finds the admin client only when it is both in state DEVICE_OPEN and of type IO; a
        // closed or unregistered admin client yields null, no message is sent and the alias stays
        // purely local.
        OMDeviceInfo oDvInfo = OMgetDeviceInState(ADMIN_CLNT_NAME,
                                                  OMStatus.DEVICE_OPEN,
                                                  OMDeviceInfo.IO, false);

        if (oDvInfo != null)
        {
          // Builds an OMNM with two data entries under index 0, the word register followed by the
          // alias, and serialises it with OMwriteMsg for the send.
          OMNM oMsg = new OMNM();
          oMsg.OMaddData(0, "register");
          oMsg.OMaddData(0, sAlias);
          // A send failure propagates after the alias has already been stored and given its page
          // reference.
          OMsendMessage(ADMIN_CLNT_NAME, oMsg.OMwriteMsg());
        }
      }
    }

    /// <summary>
    /// Mirror of OMaddAlias: an unknown alias fails with 7; otherwise it is dropped from the list
    /// and from the pages encyclopedia and, if the admin client is open, an unregister message is
    /// sent.
    /// </summary>
    public virtual void OMremoveAlias(String sAlias)
    {
      lock (this)
      {
        if (PRO_sAdminClnt == null || sAlias == null)
        {
          throw OMErrors.OMcreate(
              11, this, "OMremoveAlias");
        }

        if (!PRO_oAliases.Contains(sAlias))
        {
          throw OMErrors.OMcreate(
              7, this, "OMremoveAlias");
        }

        PRO_oAliases.Remove(sAlias);

        // Removes the page reference that OMaddAlias added for this alias.
        OMgetEnc(PAGES_ENC_NAME).OMremovePageRef(sAlias);

        OMDeviceInfo oDvInfo = OMgetDeviceInState(ADMIN_CLNT_NAME,
                                                  OMStatus.DEVICE_OPEN,
                                                  OMDeviceInfo.IO, false);

        if (oDvInfo != null)
        {
          OMNM oMsg = new OMNM();
          oMsg.OMaddData(0, "unregister");
          oMsg.OMaddData(0, sAlias);
          OMsendMessage(ADMIN_CLNT_NAME, oMsg.OMwriteMsg());
        }
      }
    }

    /// <summary>
    /// Places a message on a running queue device. Same null, unknown-name and state rules as
    /// OMsendMessage, but the device must be of type QUEUE and the work is done by its
    /// OMQueueDevice.
    /// </summary>
    public virtual void OMaddToQueue(String sName, OMMessage oMsg)
    {
      if (sName == null || oMsg == null)
      {
        throw OMErrors.OMcreate(11, this, "OMaddToQueue");
      }

      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, false);

      if (oDvInfo == null)
      {
        if (PRO_bOkToRun)
        {
          throw OMErrors.OMcreate(7, this, "OMaddToQueue");
        }
        return;
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.QUEUE)
        {
          throw OMErrors.OMcreate(
              6, this, "OMaddToQueue");
        }

        OMQueueDeviceInfo oQInfo = (OMQueueDeviceInfo)oDvInfo;

        // If the info holds no device object, the call below raises NullReferenceException, which
        // the catch turns into code 11.
        OMQueueDevice oQueue = (OMQueueDevice)oQInfo.OMgetDevice();

        int iState = oQInfo.OMgetState();

        // Same accepted state values as OMsendMessage: 3, 4, 5, 6 or 7.
        if (iState != 3 && iState != 4 &&
            iState != 6 && iState != 7 &&
            iState != 5)
        {
          throw OMErrors.OMcreate(11, this, "OMaddToQueue");
        }

        oQueue.OMaddToQueue(oMsg);
      }
      catch (NullReferenceException)
      {
        throw OMErrors.OMcreate(11, this, "OMaddToQueue");
      }
      catch (OMException e)
      {
        throw e;
      }
    }

    /// <summary>
    /// Identical checks to OMsendMessage; only the final call differs, OMqueueMessage on the IO
    /// device instead of OMsendMessage.
    /// </summary>
    public virtual void OMqueueMessage(String sName, OMMessage oMsg)
    {
      if (sName == null || oMsg == null)
      {
        throw OMErrors.OMcreate(11, this, "OMqueueMessage");
      }

      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, false);

      if (oDvInfo == null)
      {
        if (PRO_bOkToRun)
        {
          throw OMErrors.OMcreate(7, this, "OMqueueMessage");
        }
        return;
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(6, this, "OMqueueMessage");
        }

        OMIODeviceInfo oIODvInfo = (OMIODeviceInfo)oDvInfo;
        OMIODevice oIODevice = oIODvInfo.OMgetIODevice();

        int iIOType = oIODvInfo.OMgetIOType();
        int iState = oIODvInfo.OMgetState();

        if (iIOType != OMIODeviceInfo.CLIENT_TYPE && iIOType != OMIODeviceInfo.SERVER_TYPE && iIOType != OMIODeviceInfo.OUTPUT_FILE_TYPE)
        {
          throw OMErrors.OMcreate(6, this, "OMqueueMessage");
        }

        if (iState != 3 && iState != 4 &&
            iState != 6 && iState != 7 &&
            iState != 5)
        {
          throw OMErrors.OMcreate(11, this, "OMqueueMessage");
        }

        oIODevice.OMqueueMessage(oMsg);
      }
      catch (NullReferenceException)
      {
        throw OMErrors.OMcreate(11, this, "OMqueueMessage");
      }
      catch (OMException e)
      {
        throw e;
      }
    }

    /// <summary>
    /// Sends one message to every device in the broadcast list by calling OMsendMessage with each
    /// device's name, so each target gets the same type and state checks as a direct send.
    /// </summary>
    public virtual void OMsendBroadcastMessage(OMMessage oMsg)
    {
      if (oMsg == null)
      {
        throw OMErrors.OMcreate(11, this, "OMsendBroadcastMessage");
      }

      IEnumerator iter;
      // Enumerates a copy, so inserts and removals on the live broadcast list during the loop
      // neither break the enumerator nor change which devices this call visits.
      ArrayList cloneList = new ArrayList(PRO_oBroadcastDvList);

      for (iter = cloneList.GetEnumerator(); iter.MoveNext(); )
      {
        OMDeviceInfo oDvInfo = (OMDeviceInfo)iter.Current;

        try
        {
          // Example: with devices A, B and C listed, an error on B whose last code is 12 is
          // skipped and C still receives the message; any other error on B is appended with 1011
          // and thrown, and C is not reached.
          OMsendMessage(oDvInfo.OMgetDeviceName(), oMsg);
        } catch (OMException e) {
          /* if dev got removed whilst we were accessing the list */

          if (e.OMgetLastError() != 12)
          {
            throw OMErrors.OMappend(e, 1011,
                this, "OMsendBroadcastMessage");
          }
        }
      }
    }

    /// <summary>
    /// Registers an external device whose implementation is a class named by sExtObject, loaded
    /// only when OMopenExt runs. Name, callback encyclopedia and class name are required; related
    /// device, open and close callbacks, parameter and context may be null.
    /// </summary>
    public virtual void OMaddExt(String sName,
                                 String sRelatedDevice,
                                 String sCBEnc,
                                 String sFinishOpen,
                                 String sStartClose,
                                 String sExtObject,
                                 String sExtParam,
                                 Object oContext)
    {
      lock (this)
      {
        OMExtDeviceInfo oExtInfo;
        OMStdOpenCloseCB oFinishOpenCB = null;
        OMStdOpenCloseCB oStartCloseCB = null;

        if (sName == null || sCBEnc == null || sExtObject == null)
        {
          throw OMErrors.OMcreate(11, this, "OMaddExt");
        }

        // A name already in the device map, of any device kind, fails with 8.
        if (PRO_oDeviceMap.Contains(sName))
        {
          throw OMErrors.OMcreate(8, this, "OMaddExt");
        }

        try
        {
          // Null or empty callback names skip creation; a named one must resolve to a callback of
          // type 5, otherwise createCB throws and the error is appended with 1004.
          if (sFinishOpen != null && sFinishOpen.Length != 0)
          {
            oFinishOpenCB = (OMStdOpenCloseCB)createCB(sCBEnc,
                sFinishOpen, 5);
          }

          if (sStartClose != null && sStartClose.Length != 0)
          {
            oStartCloseCB = (OMStdOpenCloseCB)createCB(sCBEnc,
                sStartClose, 5);
          }

          // The class name and parameter are only stored here; no type is loaded until OMopenExt.
          oExtInfo = new OMExtDeviceInfo(sName,
              sRelatedDevice,
              oFinishOpenCB,
              oStartCloseCB,
              sExtObject, sExtParam,
              oContext, this);
        } catch (OMException e) {
          throw OMErrors.OMappend(e, 1004, this, "OMaddExt");
        }

        try
        {
          // Map and list are updated together inside lock(this), which keeps the name lookup and
          // the ordered device list matching; any failure becomes 1011.
          PRO_oDeviceMap[sName] = oExtInfo;
          PRO_oDeviceList.Add(oExtInfo);
        } catch (Exception) {
          throw OMErrors.OMcreate(1011, this, "OMaddExt");
        }

        logAction("added ext " + sName);
      }
    }

    /// <summary>
    /// Opens an external device by loading the class stored at add time, creating an instance with
    /// its parameterless constructor and letting it initialise against a rendezvous. The state lock
    /// is held throughout; only a CLOSED device can be opened, an OPEN one fails with 8 and any
    /// other state with 10.
    /// </summary>
    public virtual void OMopenExt(String sName)
    {
      OMDeviceInfo oDvInfo = null;
      OMExtDeviceInfo oExtInfo = null;
      OMExtDevice oExtDvc = null;
      OMRendezvous oRendezvous = null;
      Type oClientType = null;
      Assembly oClientAssembly = null;
      bool bUpdate = false;

      oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMopenExt");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.EXTERNAL)
        {
          throw OMErrors.OMcreate(6, this, "OMopenExt");
        }

        if (oDvInfo.OMgetState() == OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(8, this, "OMopenExt");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(
              10, this, "OMopenExt");
        }

        // Set only after the state checks pass, so a rejected call never forces the state to
        // CLOSED in the catch below.
        bUpdate = true;

        oRendezvous = new OMRendezvous();

        oExtInfo = (OMExtDeviceInfo)oDvInfo;

        // GetCallingAssembly returns the assembly of the method that called OMopenExt, so the
        // class is first looked for where the caller lives.
        oClientAssembly = Assembly.GetCallingAssembly();

        try
        {
          // throwOnError true and ignoreCase false: an exact, case-sensitive name is required and
          // a miss throws TypeLoadException instead of returning null.
          oClientType = oClientAssembly.GetType(
              oExtInfo.OMgetExtObject(), true, false);
        } catch (TypeLoadException) {
          // Fallback: tries every assembly loaded in the current application domain in order; the
          // first one that knows the type also becomes oClientAssembly for CreateInstance.
          AppDomain currentDomain = AppDomain.CurrentDomain;
          Assembly[] asms = currentDomain.GetAssemblies();
          int i = 0;

          while (asms.Length > i)
          {
            try
            {
              oClientType = asms[i].GetType(oExtInfo.OMgetExtObject(), true, false);
              oClientAssembly = asms[i];
              break;
            } catch (TypeLoadException) {
              // Only TypeLoadException moves on to the next assembly; any other exception from
              // GetType leaves this method.
              ++i;
            }
          }

          // No loaded assembly has the type: fails with 1004, which the outer catch appends with a
          // second 1004.
          if (oClientType == null)
          {
            throw OMErrors.OMcreate(1004, this, "OMopenExt");
          }
        }

        try
        {
          // CreateInstance needs a public parameterless constructor; a class that is not an
          // OMExtDevice fails the cast and becomes code 6.
          oExtDvc = (OMExtDevice)oClientAssembly.CreateInstance(
              oExtInfo.OMgetExtObject());
        } catch (InvalidCastException) {
          throw OMErrors.OMcreate(6, this, "OMopenExt");
        } catch (ArgumentException) {
          throw OMErrors.OMcreate(1004, this, "OMopenExt");
        }

        // CreateInstance returns null when the assembly cannot find the name, which is mapped here
        // to 1004.
        if (oExtDvc == null)
        {
          throw OMErrors.OMcreate(1004, this, "OMopenExt");
        }

        // Name, info, controller and context are set on the instance before initExtDevice, so they
        // are in place during the device's own initialisation.
        oExtDvc.setDeviceName(sName);
        oExtDvc.setDeviceInfo(oExtInfo);

        /* set context */

        oExtDvc.setController(oExtInfo.OMgetController());
        oExtDvc.setContext(oExtInfo.OMgetContext());

        // Initialised with OMTags.SERVER_PRIORITY and the rendezvous created above.
        oExtDvc.initExtDevice(
            sName, oRendezvous, OMTags.SERVER_PRIORITY);

        // Signals the rendezvous shared with the device; the state test that follows is made after
        // this call returns.
        oRendezvous.OMsignal(1, 0, false);

        // If the device did not reach OPEN and recorded an exception in PRO_oEx, that exception is
        // thrown into the catch below; a device that is not OPEN but recorded nothing returns
        // normally.
        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          if (oExtDvc.PRO_oEx != null)
          {
            throw oExtDvc.PRO_oEx;
          }
        }
      }
      catch (OMException e)
      {
        // Any OMException after the checks passed returns the state to CLOSED, so the device can
        // be opened again; exceptions of other types skip this reset.
        if (bUpdate)
          oDvInfo.OMsetState(OMStatus.DEVICE_CLOSED);
        throw OMErrors.OMappend(e, 1004, this, "OMopenExt");
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      // Reached only on success, after the state lock has been released.
      logAction("opened external " + sName);
    }

    /// <summary>
    /// Enables an open external device under its state lock: another device kind fails with 6, a
    /// non-OPEN state with 11 and an already enabled device with 8.
    /// </summary>
    public virtual void OMenableExt(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMenableExt");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.EXTERNAL)
        {
          throw OMErrors.OMcreate(6, this, "OMenableExt");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(11, this, "OMenableExt");
        }

        if (oDvInfo.OMisDeviceEnabled())
        {
          throw OMErrors.OMcreate(8, this, "OMenableExt");
        }

        oDvInfo.OMenableDevice();
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("enabled external " + sName);
    }

    /// <summary>
    /// Counterpart of OMenableExt; disabling a device that is not enabled fails with 8.
    /// </summary>
    public virtual void OMdisableExt(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMdisableExt");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.EXTERNAL)
        {
          throw OMErrors.OMcreate(6, this, "OMdisableExt");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(11, this, "OMdisableExt");
        }

        if (!oDvInfo.OMisDeviceEnabled())
        {
          throw OMErrors.OMcreate(8, this, "OMdisableExt");
        }

        oDvInfo.OMdisableDevice();
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("disabled external " + sName);
    }

    /// <summary>
    /// Closes an external device that is OPEN and already disabled. CLOSED fails with 8, any other
    /// non-OPEN state with 10 and an enabled device with 9, so the device is disabled before
    /// closing, as extinguishExt does.
    /// </summary>
    public virtual void OMcloseExt(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMcloseExt");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.EXTERNAL)
        {
          throw OMErrors.OMcreate(6, this, "OMcloseExt");
        }

        if (oDvInfo.OMgetState() == OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(8, this, "OMcloseExt");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(10, this, "OMcloseExt");
        }

        if (((OMExtDeviceInfo)oDvInfo).OMisDeviceEnabled())
        {
          throw OMErrors.OMcreate(
              9, this, "OMcloseExt");
        }

        ((OMExtDeviceInfo)oDvInfo).OMcloseDevice();
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("closed external " + sName);
    }

    /// <summary>
    /// Unregisters a closed external device. The lookup is unlocked and lock(this) is held instead,
    /// the monitor shared with the add methods, so an add of the same name cannot interleave with
    /// the removal. A device not in state CLOSED fails with 9.
    /// </summary>
    public virtual void OMremoveExt(String sName)
    {
      OMDeviceInfo oDvInfo;
      OMExtDeviceInfo oExtInfo;

      lock (this)
      {
        oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, false);

        if (oDvInfo == null)
        {
          throw OMErrors.OMcreate(7, this, "OMremoveExt");
        }

        if (oDvInfo.OMgetType() != OMDeviceInfo.EXTERNAL)
        {
          throw OMErrors.OMcreate(6, this, "OMremoveExt");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(9, this,
              "OMremoveExt");
        }

        oExtInfo = (OMExtDeviceInfo)oDvInfo;

        try
        {
          // External devices carry no broadcast entry or encyclopedia reference, so only the map
          // and list entries are dropped.
          PRO_oDeviceMap.Remove(sName);
          PRO_oDeviceList.Remove(oDvInfo);
        }
        catch (Exception) {
          throw OMErrors.OMcreate(1011, this, "OMremoveExt");
        }

        logAction("removed external " + sName);
      }
    }

    /// <summary>
    /// Short form: callback from the default callback encyclopedia, no related device, no open or
    /// close callbacks and no context.
    /// </summary>
    public virtual void OMaddQueue(String sName,
                                   String sCallback)
    {
      OMaddQueue(sName, null,
                 CALLBACKS_ENC_NAME, sCallback,
                 null, null, null);
    }

    /// <summary>
    /// Registers a queue device whose stream callback, named by sCallback, must resolve to a
    /// callback of type 3; open and close callbacks are optional and must be of type 5.
    /// </summary>
    public virtual void OMaddQueue(String sName,
                                   String sRelatedDevice,
                                   String sCBEnc,
                                   String sCallback,
                                   String sFinishOpen,
                                   String sStartClose,
                                   Object oContext)
    {
      lock (this)
      {
        OMQueueDeviceInfo oQInfo;
        OMStdStreamCB oStreamCB = null;
        OMStdOpenCloseCB oFinishOpenCB = null;
        OMStdOpenCloseCB oStartCloseCB = null;

        if (sName == null || sCBEnc == null || sCallback == null)
        {
          throw OMErrors.OMcreate(11, this, "OMaddQueue");
        }

        if (PRO_oDeviceMap.Contains(sName))
        {
          throw OMErrors.OMcreate(8, this, "OMaddQueue");
        }

        try
        {
          // createCB fails with 6 if the named callback is of another type, and with the
          // encyclopedia's own error if the name is unknown; either is appended with 1004 below.
          oStreamCB = (OMStdStreamCB)createCB(sCBEnc,
                                              sCallback, 3);

          if (sFinishOpen != null && sFinishOpen.Length != 0)
          {
            oFinishOpenCB = (OMStdOpenCloseCB)createCB(sCBEnc,
                                                       sFinishOpen,
                5);
          }

          if (sStartClose != null && sStartClose.Length != 0)
          {
            oStartCloseCB = (OMStdOpenCloseCB)createCB(sCBEnc,
                                                       sStartClose,
                5);
          }

          // Unlike client and input-file registration, no page encyclopedia reference is attached
          // to the queue's stream callback here.
          oQInfo = new OMQueueDeviceInfo(sName, sRelatedDevice,
                                         oStreamCB,
                                         oFinishOpenCB,
                                         oStartCloseCB,
                                         oContext, this);
        }
        catch (OMException e)
        {
          throw OMErrors.OMappend(e, 1004, this, "OMaddQueue");
        }

        try
        {
          PRO_oDeviceMap[sName] = oQInfo;
          PRO_oDeviceList.Add(oQInfo);
        }
        catch (Exception)
        {
          throw OMErrors.OMcreate(1011, this, "OMaddQueue");
        }

        logAction("added queue " + sName);
      }
    } /* OMaddQueue() */

    /// <summary>
    /// Opens a queue by constructing its OMQueueDevice against a fresh rendezvous, under the
    /// queue's state lock; the state rules and the reset to CLOSED on an OMException match
    /// OMopenExt.
    /// </summary>
    public virtual void OMopenQueue(String sName)
    {
      OMDeviceInfo oDvInfo = null;
      OMQueueDeviceInfo oQInfo = null;
      OMQueueDevice oQueue = null;
      OMRendezvous oRendezvous = null;
      bool bStatUpdate = false;

      oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMopenQueue");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.QUEUE)
        {
          throw OMErrors.OMcreate(
              6, this, "OMopenQueue");
        }

        if (oDvInfo.OMgetState() == OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(8, this, "OMopenQueue");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(
              10, this, "OMopenQueue");
        }

        // As in OMopenExt, set only once the type and state checks have passed.
        bStatUpdate = true;

        oRendezvous = new OMRendezvous();

        oQInfo = (OMQueueDeviceInfo)oDvInfo;

        // Constructed from the name, stream callback, controller, info, rendezvous and context
        // held by the queue's info.
        oQueue = new OMQueueDevice(oQInfo.OMgetDeviceName(),
                                   (OMStreamCallback)oQInfo.OMgetCallback(),
                                   oQInfo.OMgetController(), oQInfo,
                                   oRendezvous, oQInfo.OMgetContext());

        // Signalled after construction; the OPEN test below then decides whether the queue's
        // recorded PRO_oEx is thrown.
        oRendezvous.OMsignal(1, 0, false);

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          if (oQueue.PRO_oEx != null)
          {
            throw oQueue.PRO_oEx;
          }
        }
      }
      catch (OMException e)
      {
        if (bStatUpdate)
          oDvInfo.OMsetState(OMStatus.DEVICE_CLOSED);

        throw OMErrors.OMappend(e, 1004, this, "OMopenQueue");
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("opened queue " + sName);
    } /* OMopenQueue() */

    /// <summary>
    /// Enables an open queue under its state lock; same 6, 11 and 8 codes as OMenableExt.
    /// </summary>
    public virtual void OMenableQueue(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMenableQueue");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.QUEUE)
        {
          throw OMErrors.OMcreate(6, this, "OMenableQueue");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(11, this, "OMenableQueue");
        }

        if (oDvInfo.OMisDeviceEnabled())
        {
          throw OMErrors.OMcreate(8, this, "OMenableQueue");
        }

        oDvInfo.OMenableDevice();
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("enabled queue " + sName);
    } /* OMenableQueue() */

    /// <summary>
    /// Disables an open, enabled queue; the reverse of OMenableQueue.
    /// </summary>
    public virtual void OMdisableQueue(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMdisableQueue");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.QUEUE)
        {
          throw OMErrors.OMcreate(6, this, "OMdisableQueue");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(11, this, "OMdisableQueue");
        }

        if (!oDvInfo.OMisDeviceEnabled())
        {
          throw OMErrors.OMcreate(8, this, "OMdisableQueue");
        }

        oDvInfo.OMdisableDevice();
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("disabled queue " + sName);
    } /* OMdisableQueue() */

    /// <summary>
    /// Empties a queue through OMQueueDevice.OMdropQueue. Unlike OMaddToQueue it holds the queue's
    /// state lock for the whole operation, with the same accepted states 3 to 7 and the same
    /// NullReferenceException-to-11 mapping.
    /// </summary>
    public void OMdropQueue(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMdropQueue");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.QUEUE)
        {
          throw OMErrors.OMcreate(
              6, this, "OMdropQueue");
        }

        OMQueueDeviceInfo oQInfo = (OMQueueDeviceInfo)oDvInfo;

        OMQueueDevice oQueue = (OMQueueDevice)oQInfo.OMgetDevice();

        int iState = oQInfo.OMgetState();

        if (iState != 3 && iState != 4 &&
            iState != 6 && iState != 7 &&
            iState != 5)
        {
          throw OMErrors.OMcreate(11, this, "OMdropQueue");
        }

        oQueue.OMdropQueue();
      }
      catch (NullReferenceException)
      {
        throw OMErrors.OMcreate(11, this, "OMdropQueue");
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("dropped queue " + sName);
    }

    /// <summary>
    /// Closes an open, disabled queue: 8 when already CLOSED, 10 for other non-OPEN states, 9 while
    /// still enabled.
    /// </summary>
    public virtual void OMcloseQueue(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMcloseQueue");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.QUEUE)
        {
          throw OMErrors.OMcreate(6, this, "OMcloseQueue");
        }

        if (oDvInfo.OMgetState() == OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(8, this, "OMcloseQueue");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(10, this, "OMcloseQueue");
        }

        if (((OMQueueDeviceInfo)oDvInfo).OMisDeviceEnabled())
        {
          throw OMErrors.OMcreate(
              9, this, "OMcloseQueue");
        }

        ((OMQueueDeviceInfo)oDvInfo).OMcloseDevice();
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("closed queue " + sName);
    } /* OMcloseQueue() */

    /// <summary>
    /// Unregisters a closed queue under lock(this): 7 for an unknown name, 6 for another kind, 9
    /// when not CLOSED.
    /// </summary>
    public virtual void OMremoveQueue(String sName)
    {
      OMDeviceInfo oDvInfo;
      OMQueueDeviceInfo oQInfo;
      OMCallback oCB;

      lock (this)
      {
        oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, false);

        if (oDvInfo == null)
        {
          throw OMErrors.OMcreate(7, this, "OMremoveQueue");
        }

        if (oDvInfo.OMgetType() != OMDeviceInfo.QUEUE)
        {
          throw OMErrors.OMcreate(6, this, "OMremoveQueue");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(9, this,
              "OMremoveQueue");
        }

        oQInfo = (OMQueueDeviceInfo)oDvInfo;

        // Returns a reference to the page encyclopedia held by the queue's callback; OMputEncRef
        // ignores null and encyclopedias no longer registered, so a callback without one causes no
        // change.
        if ((oCB = oQInfo.OMgetCallback()) != null)
        {
          OMputEncRef(((OMStdCB)oCB).OMgetPageEnc());
        }

        try
        {
          PRO_oDeviceMap.Remove(sName);
          PRO_oDeviceList.Remove(oDvInfo);
        }
        catch (Exception) {
          throw OMErrors.OMcreate(1011, this, "OMremoveQueue");
        }

        logAction("removed queue " + sName);
      }
    } /* OMremoveQueue() */

    /// <summary>
    /// Short form using the default callback encyclopedia and no related device, open or close
    /// callbacks, or context.
    /// </summary>
    public virtual void OMaddTimer(String sName,
                                   String sCallback,
                                   long lFrequency)
    {
      OMaddTimer(sName, null, lFrequency,
                 CALLBACKS_ENC_NAME, sCallback, null, null, null);
    }

    /// <summary>
    /// Registers a timer device. lFrequency must be above zero (code 6) and the timer callback must
    /// resolve to type 2; the frequency is stored in the info and read again by OMopenTimer.
    /// </summary>
    public virtual void OMaddTimer(String sName,
                                   String sRelatedDevice,
                                   long lFrequency,
                                   String sCBEnc,
                                   String sCallback,
                                   String sFinishOpen,
                                   String sStartClose,
                                   Object oContext)
    {
      lock (this)
      {
        OMTimerDeviceInfo oTimerInfo;
        OMStdTimerCB oTimerCB = null;
        OMStdOpenCloseCB oFinishOpenCB = null;
        OMStdOpenCloseCB oStartCloseCB = null;

        if (sName == null || sCBEnc == null || sCallback == null)
        {
          throw OMErrors.OMcreate(11, this, "OMaddTimer");
        }

        // Checked before the duplicate test, so a bad frequency on an existing name reports 6, not
        // 8.
        if (lFrequency <= 0)
        {
          throw OMErrors.OMcreate(6, this, "OMaddTimer");
        }

        if (PRO_oDeviceMap.Contains(sName))
        {
          throw OMErrors.OMcreate(8, this, "OMaddTimer");
        }

        try
        {
          oTimerCB = (OMStdTimerCB)createCB(sCBEnc,
                                            sCallback, 2);

          if (sFinishOpen != null && sFinishOpen.Length != 0)
          {
            oFinishOpenCB = (OMStdOpenCloseCB)createCB(sCBEnc,
                sFinishOpen, 5);
          }

          if (sStartClose != null && sStartClose.Length != 0)
          {
            oStartCloseCB = (OMStdOpenCloseCB)createCB(sCBEnc,
                sStartClose, 5);
          }

          oTimerInfo = new OMTimerDeviceInfo(sName, sRelatedDevice,
              lFrequency, oTimerCB,
              oFinishOpenCB,
              oStartCloseCB, oContext, this);
        } catch (OMException e) {
          throw OMErrors.OMappend(e, 1004, this, "OMaddTimer");
        }

        try
        {
          PRO_oDeviceMap[sName] = oTimerInfo;
          PRO_oDeviceList.Add(oTimerInfo);
        }
        catch (Exception)
        {
          throw OMErrors.OMcreate(1011, this, "OMaddTimer");
        }

        logAction("added timer " + sName);
      }
    } /* OMaddTimer() */

    /// <summary>
    /// Short form: the physical file name is the device name, the pages encyclopedia is attached to
    /// the callback, and no related device, open, close or end-notify callbacks or context are
    /// given.
    /// </summary>
    public virtual void OMaddInputFile(String sName, String sCallback)
    {
      OMaddInputFile(sName, sName,
                     null, PAGES_ENC_NAME,
                     CALLBACKS_ENC_NAME, sCallback, null,
                     null, null, null);
    }

    /// <summary>
    /// Registers an input-file device whose stream callback, of type 3, serves the file named by
    /// sPhysicalName. Input files are not entered in the broadcast set here.
    /// </summary>
    public virtual void OMaddInputFile(String sName,
                                       String sPhysicalName,
                                       String sRelatedDevice,
                                       String sPageEnc,
                                       String sCBEnc,
                                       String sCallback,
                                       String sFinishOpen,
                                       String sStartClose,
                                       String sEndNotify,
                                       Object oContext)
    {
      lock (this)
      {
        OMIODeviceInfo oIODevInfo;
        OMStdStreamCB oStreamCB = null;
        OMStdOpenCloseCB oFinishOpenCB = null;
        OMStdOpenCloseCB oStartCloseCB = null;
        OMStdOpenCloseCB oEndNotifyCB = null;

        if (sName == null || sCBEnc == null || sCallback == null)
        {
          throw OMErrors.OMcreate(11, this, "OMaddInputFile");
        }

        if (PRO_oDeviceMap.Contains(sName))
        {
          throw OMErrors.OMcreate(8, this, "OMaddInputFile");
        }

        try
        {
          oStreamCB = (OMStdStreamCB)createCB(sCBEnc,
                                              sCallback, 3);

          if (sPageEnc != null)
          {
            // OMgetPageEncRef raises the page encyclopedia's reference count; OMremoveInputFile
            // returns that reference through OMputEncRef when the device is removed.
            oStreamCB.OMsetPageEnc(OMgetPageEncRef(sPageEnc));
          }

          if (sFinishOpen != null && sFinishOpen.Length != 0)
          {
            oFinishOpenCB = (OMStdOpenCloseCB)createCB(sCBEnc,
                                                       sFinishOpen,
                5);
          }

          if (sStartClose != null && sStartClose.Length != 0)
          {
            oStartCloseCB = (OMStdOpenCloseCB)createCB(sCBEnc,
                                                       sStartClose,
                5);
          }

          // The end-notify callback, of type 5, is the one OMpostNotify invokes after the device
          // reports that it ended.
          if (sEndNotify != null && sEndNotify.Length != 0)
          {
            oEndNotifyCB = (OMStdOpenCloseCB)createCB(sCBEnc,
                                                      sEndNotify,
                5);
          }

          /* physical name is the file name in this case and there is
             no proxy; the standard protocol is used for input files */

          oIODevInfo = new OMIODeviceInfo(sName, sPhysicalName, null,
              sRelatedDevice, false, /* not a broadcast device */
              oStreamCB,
              oFinishOpenCB,
              oStartCloseCB,
              oEndNotifyCB,
              null, oContext, 3,
              (long)0, sName, this, OMTags.DEFAULT_PRIORITY,
              17, 1);
        }
        catch (OMException e)
        {
          throw OMErrors.OMappend(e, 1004,
              this, "OMaddInputFile");
        }

        try
        {
          PRO_oDeviceMap[sName] = oIODevInfo;
          PRO_oDeviceList.Add(oIODevInfo);
        }
        catch (Exception)
        {
          throw OMErrors.OMcreate(1011, this, "OMaddInputFile");
        }

        logAction("added input file " + sName);
      }
    } /* OMaddInputFile() */

    /* These methods are used by mid-tier apps which ship strings and
       not OMObjects extensively */

    public virtual void OMaddClient(String sName,
                                    String sCallback,
                                    int iEncoding)
    {
      // Three-argument client: physical name equal to the device name, pages encyclopedia, default
      // callback encyclopedia, RECOVER_FREQUENCY as frequency, and no proxy, related device, open
      // or close callbacks, end notifier, salvager or context.
      OMaddClient(sName, sName,
                  null, PAGES_ENC_NAME,
                  CALLBACKS_ENC_NAME, sCallback, null,
                  null, null, RECOVER_FREQUENCY, null, iEncoding);
    }

    public virtual void OMaddClient(String sName,
                                    String sPhysicalName,
                                    String sProxyAddr,
                                    String sRelatedDevice,
                                    String sPageEnc,
                                    String sCallbackEnc,
                                    String sCallback,
                                    String sFinishOpen,
                                    String sStartClose,
                                    String sEndNotify,
                                    String sSalvager,
                                    long lFrequency,
                                    Object oContext,
                                    int iEncoding)
    {
      // Full non-broadcast client with a proxy address and end notifier, using protocol 17.
      initAddClient(sName, sPhysicalName,
                    sProxyAddr, sRelatedDevice,
                    sPageEnc, sCallbackEnc, sCallback,
                    sFinishOpen, sStartClose, sEndNotify, sSalvager, lFrequency,
                    oContext, false, 17, iEncoding);
    }

    public virtual void OMaddClient(String sName,
                                    String sPhysicalName,
                                    String sRelatedDevice,
                                    String sPageEnc,
                                    String sCallbackEnc,
                                    String sCallback,
                                    String sFinishOpen,
                                    String sStartClose,
                                    String sSalvager,
                                    long lFrequency,
                                    Object oContext,
                                    int iEncoding)
    {
      // Same as the overload above without a proxy or end notifier.
      initAddClient(sName, sPhysicalName,
                    null, sRelatedDevice,
                    sPageEnc, sCallbackEnc, sCallback,
                    sFinishOpen, sStartClose, null, sSalvager, lFrequency,
                    oContext, false, 17, iEncoding);
    }

    /// <summary>
    /// Registers a client that OMopenSslClient later opens, keeping certificate file and name in an
    /// OMSslDeviceInfo. Validation matches initAddClient: callback encyclopedia and name and a
    /// positive frequency are required, a duplicate name fails with 8, and the client is not placed
    /// in the broadcast set.
    /// </summary>
    public virtual void OMaddSslClient(String sName,
                                       String sPhysicalName,
                                       String sProxyAddr,
                                       String sRelatedDevice,
                                       String sCertFile,
                                       String sCertName,
                                       String sPageEnc,
                                       String sCallbackEnc,
                                       String sCallback,
                                       String sFinishOpen,
                                       String sStartClose,
                                       String sEndNotify,
                                       String sSalvager,
                                       long lFrequency,
                                       Object oContext,
                                       int iEncoding)
    {
      lock (this)
      {
        OMSslDeviceInfo oSslInfo;
        OMStdStreamCB oStreamCB = null;
        OMStdOpenCloseCB oFinishOpenCB = null;
        OMStdOpenCloseCB oStartCloseCB = null;
        OMStdOpenCloseCB oEndNotifyCB = null;

        if (sName == null || sCallbackEnc == null || sCallback == null)
        {
          throw OMErrors.OMcreate(11, this, "OMaddSslClient");
        }

        if (lFrequency <= 0)
        {
          throw OMErrors.OMcreate(
              6, this, "OMaddSslClient");
        }

        if (PRO_oDeviceMap.Contains(sName))
        {
          throw OMErrors.OMcreate(
              8, this, "OMaddSslClient");
        }

        try
        {
          oStreamCB = (OMStdStreamCB)createCB(sCallbackEnc, sCallback,
              3);

          // As in initAddClient, the page encyclopedia reference taken here is returned by
          // OMremoveClient.
          if (sPageEnc != null)
          {
            oStreamCB.OMsetPageEnc(OMgetPageEncRef(sPageEnc));
          }

          if (sFinishOpen != null && sFinishOpen.Length != 0)
          {
            oFinishOpenCB = (OMStdOpenCloseCB)createCB(sCallbackEnc,
                sFinishOpen, 5);
          }

          if (sStartClose != null && sStartClose.Length != 0)
          {
            oStartCloseCB = (OMStdOpenCloseCB)createCB(sCallbackEnc,
                sStartClose, 5);
          }

          if (sEndNotify != null && sEndNotify.Length != 0)
          {
            oEndNotifyCB = (OMStdOpenCloseCB)createCB(sCallbackEnc,
                sEndNotify, 5);
          }

          // Receives the same literal IO type, priority and protocol 17 as a plain client from
          // initAddClient, plus the certificate file and name.
          oSslInfo = new OMSslDeviceInfo(sName, sPhysicalName, sProxyAddr,
                                         sRelatedDevice,
                                         false, /* not a broadcast client */
                                         oStreamCB,
                                         oFinishOpenCB,
                                         oStartCloseCB,
                                         oEndNotifyCB,
                                         sSalvager, oContext,
                                         1, lFrequency,
                                         sName, this,
                                         OMTags.DEFAULT_PRIORITY,
                                         17, iEncoding,
                                         sCertFile, sCertName);
        }
        catch (OMException e)
        {
          throw OMErrors.OMappend(e, 1004,
              this, "OMaddSslClient");
        }

        try
        {
          PRO_oDeviceMap[sName] = oSslInfo;
          PRO_oDeviceList.Add(oSslInfo);
        }
        catch (Exception)
        {
          throw OMErrors.OMcreate(1011, this, "OMaddSslClient");
        }

        logAction("added ssl client " + sName);
      }
    } /* OMaddSslClient() */

    public virtual void OMaddTnlClient(String sName,
                                       String sPhysicalName,
                                       String sRelatedDevice,
                                       String sPageEnc,
                                       String sCallbackEnc,
                                       String sCallback,
                                       String sFinishOpen,
                                       String sStartClose,
                                       String sSalvager,
                                       long lFrequency,
                                       Object oContext)
    {
      // The Tnl form fixes protocol 18 and encoding 1 and passes no proxy or end notifier.
      initAddClient(sName, sPhysicalName,
          null, sRelatedDevice, sPageEnc,
          sCallbackEnc, sCallback, sFinishOpen,
          sStartClose, null, sSalvager, lFrequency, oContext,
          false, 18, 1);
    }

    public virtual void OMaddBroadcastClient(String sName,
                                             String sPhysicalName,
                                             String sRelatedDevice,
                                             String sPageEnc,
                                             String sCallbackEnc,
                                             String sCallback,
                                             String sFinishOpen,
                                             String sStartClose,
                                             String sEndNotify,
                                             String sSalvager,
                                             long lFrequency,
                                             Object oContext,
                                             int iEncoding)
    {
      // bBroadcast true makes initAddClient also enter the client in PRO_oBroadcastDvMap and
      // PRO_oBroadcastDvList, so OMsendBroadcastMessage reaches it without a call to
      // OMinsertIntoBroadcastList.
      initAddClient(sName, sPhysicalName,
                    null, sRelatedDevice,
                    sPageEnc, sCallbackEnc, sCallback,
                    sFinishOpen, sStartClose, sEndNotify, sSalvager, lFrequency,
                    oContext, true, 17, iEncoding);
    }

    public virtual void OMaddBroadcastClient(String sName,
                                             String sPhysicalName,
                                             String sRelatedDevice,
                                             String sPageEnc,
                                             String sCallbackEnc,
                                             String sCallback,
                                             String sFinishOpen,
                                             String sStartClose,
                                             String sSalvager,
                                             long lFrequency,
                                             Object oContext,
                                             int iEncoding)
    {
      // Broadcast client without an end notifier.
      initAddClient(sName, sPhysicalName,
                    null, sRelatedDevice,
                    sPageEnc, sCallbackEnc, sCallback,
                    sFinishOpen, sStartClose, null, sSalvager, lFrequency,
                    oContext, true, 17, iEncoding);
    }

    public virtual void OMaddBroadcastTnlClient(String sName,
                                                String sPhysicalName,
                                                String sRelatedDevice,
                                                String sPageEnc,
                                                String sCallbackEnc,
                                                String sCallback,
                                                String sFinishOpen,
                                                String sStartClose,
                                                String sSalvager,
                                                long lFrequency,
                                                Object oContext)
    {
      // Broadcast variant of OMaddTnlClient, with the same fixed protocol 18 and encoding 1.
      initAddClient(sName, sPhysicalName,
          null, sRelatedDevice, sPageEnc,
          sCallbackEnc, sCallback, sFinishOpen,
          sStartClose, null, sSalvager, lFrequency, oContext,
          true, 18, 1);
    }

    /// <summary>
    /// Returns the callback stored in the device's info, possibly null; an unknown name fails with
    /// 7. OMsendRequest uses this to find its request handler.
    /// </summary>
    public virtual OMCallback OMgetCallback(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, false);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMgetCallback");
      }

      return oDvInfo.OMgetCallback();
    }

    /// <summary>
    /// Same lookup returning the finish-open callback; null when none was named at add time.
    /// </summary>
    public virtual OMCallback OMgetFinishOpen(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, false);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMgetFinishOpen");
      }

      return oDvInfo.OMgetFinishOpen();
    }

    /// <summary>
    /// Returns the start-close callback in the same way.
    /// </summary>
    public virtual OMCallback OMgetStartClose(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, false);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMgetStartClose");
      }

      return oDvInfo.OMgetStartClose();
    }

    /// <summary>
    /// Returns the end-notify callback that OMpostNotify invokes.
    /// </summary>
    public virtual OMCallback OMgetEndNotifier(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, false);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMgetEndNotifier");
      }

      return oDvInfo.OMgetEndNotifier();
    }

    /// <summary>
    /// The server overloads all funnel into initAddServer; this one supplies every option,
    /// including the thread priority stored for the server device.
    /// </summary>
    public virtual void OMaddServer(String sName,
                                    String sRelatedDevice,
                                    String sPageEnc,
                                    String sCallbackEnc,
                                    String sCallback,
                                    String sFinishOpen,
                                    String sStartClose,
                                    String sEndNotify,
                                    Object oContext,
                                    ThreadPriority iPriority)
    {
      initAddServer(sName, sRelatedDevice,
                    sPageEnc, sCallbackEnc, sCallback,
                    sFinishOpen, sStartClose, sEndNotify, oContext,
                    iPriority, false);
    }

    /// <summary>
    /// Same as above without an end notifier.
    /// </summary>
    public virtual void OMaddServer(String sName,
                                    String sRelatedDevice,
                                    String sPageEnc,
                                    String sCallbackEnc,
                                    String sCallback,
                                    String sFinishOpen,
                                    String sStartClose,
                                    Object oContext,
                                    ThreadPriority iPriority)
    {
      initAddServer(sName, sRelatedDevice,
                    sPageEnc, sCallbackEnc, sCallback,
                    sFinishOpen, sStartClose, null, oContext,
                    iPriority, false);
    }

    /// <summary>
    /// No open, close or end-notify callbacks; priority still chosen by the caller.
    /// </summary>
    public virtual void OMaddServer(String sName,
                                    String sRelatedDevice,
                                    String sPageEnc,
                                    String sCallbackEnc,
                                    String sCallback,
                                    Object oContext,
                                    ThreadPriority iPriority)
    {
      initAddServer(sName, sRelatedDevice,
                    sPageEnc, sCallbackEnc, sCallback,
                    null, null, null, oContext,
                    iPriority, false);
    }

    /// <summary>
    /// Uses OMTags.DEFAULT_PRIORITY when no priority is given.
    /// </summary>
    public virtual void OMaddServer(String sName,
                                    String sRelatedDevice,
                                    String sPageEnc,
                                    String sCallbackEnc,
                                    String sCallback,
                                    Object oContext)
    {
      initAddServer(sName, sRelatedDevice,
                    sPageEnc, sCallbackEnc, sCallback,
                    null, null, null, oContext,
                    OMTags.DEFAULT_PRIORITY, false);
    }

    /// <summary>
    /// The broadcast server overloads mirror the plain ones with bBroadcast true, so initAddServer
    /// also adds the server to the broadcast map and list.
    /// </summary>
    public virtual void OMaddBroadcastServer(String sName,
                                             String sRelatedDevice,
                                             String sPageEnc,
                                             String sCallbackEnc,
                                             String sCallback,
                                             String sFinishOpen,
                                             String sStartClose,
                                             String sEndNotify,
                                             Object oContext,
                                             ThreadPriority iPriority)
    {
      initAddServer(sName, sRelatedDevice,
          sPageEnc, sCallbackEnc, sCallback,
          sFinishOpen, sStartClose, sEndNotify,
          oContext, iPriority, true);
    }

    public virtual void OMaddBroadcastServer(String sName,
                                             String sRelatedDevice,
                                             String sPageEnc,
                                             String sCallbackEnc,
                                             String sCallback,
                                             String sFinishOpen,
                                             String sStartClose,
                                             Object oContext,
                                             ThreadPriority iPriority)
    {
      initAddServer(sName, sRelatedDevice,
                    sPageEnc, sCallbackEnc, sCallback,
                    sFinishOpen, sStartClose, null, oContext,
                    iPriority, true);
    }

    public virtual void OMaddBroadcastServer(String sName,
                                             String sRelatedDevice,
                                             String sPageEnc,
                                             String sCallbackEnc,
                                             String sCallback,
                                             Object oContext,
                                             ThreadPriority iPriority)
    {
      initAddServer(sName, sRelatedDevice,
                    sPageEnc, sCallbackEnc, sCallback,
                    null, null, null, oContext,
                    iPriority, true);
    }

    public virtual void OMaddBroadcastServer(String sName,
                                             String sRelatedDevice,
                                             String sPageEnc,
                                             String sCallbackEnc,
                                             String sCallback,
                                             Object oContext)
    {
      initAddServer(sName, sRelatedDevice,
                    sPageEnc, sCallbackEnc, sCallback,
                    null, null, null, oContext,
                    OMTags.DEFAULT_PRIORITY, true);
    }

    /// <summary>
    /// Short connector form: physical device equals the name, default callback and page
    /// encyclopedias, CONNECTOR_CALLBACK as connector callback and sCallback as admin callback; the
    /// empty strings skip the open and close callbacks.
    /// </summary>
    public virtual void OMaddConnector(String sName, String sCallback)
    {
      OMaddConnector(sName, sName, null,
                     CALLBACKS_ENC_NAME, PAGES_ENC_NAME,
                     CONNECTOR_CALLBACK, sCallback, "",
                     "", null);
    }

    public virtual void OMaddConnector(String sName,
                                       String sPhysicalDevice,
                                       String sRelatedDevice,
                                       String sCallbackEnc,
                                       String sPageEnc,
                                       String sCnnctrCallback,
                                       String sAdminCallback,
                                       String sFinishOpen,
                                       String sStartClose,
                                       Object oContext)
    {
      // Plain connector: not broadcast, protocol 17.
      initAddConnector(sName, sPhysicalDevice, sRelatedDevice, sCallbackEnc,
                       sPageEnc, sCnnctrCallback, sAdminCallback, sFinishOpen,
                       sStartClose, oContext, false,
                       17);
    }

    public virtual void OMaddTnlConnector(String sName,
                                          String sPhysicalDevice,
                                          String sRelatedDevice,
                                          String sCallbackEnc,
                                          String sPageEnc,
                                          String sCnnctrCallback,
                                          String sAdminCallback,
                                          String sFinishOpen,
                                          String sStartClose,
                                          Object oContext)
    {
      // Tnl connector: protocol 18.
      initAddConnector(sName, sPhysicalDevice, sRelatedDevice, sCallbackEnc,
                       sPageEnc, sCnnctrCallback, sAdminCallback, sFinishOpen,
                       sStartClose, oContext, false,
                       18);
    }

    public virtual void OMaddBroadcastConnector(String sName,
                                                String sPhysicalDevice,
                                                String sRelatedDevice,
                                                String sCallbackEnc,
                                                String sPageEnc,
                                                String sCnnctrCallback,
                                                String sAdminCallback,
                                                String sFinishOpen,
                                                String sStartClose,
                                                Object oContext)
    {
      // bBroadcast reaches only the OMConnectorInfo constructor; initAddConnector does not itself
      // add the connector to the broadcast map or list.
      initAddConnector(sName, sPhysicalDevice, sRelatedDevice, sCallbackEnc,
                       sPageEnc, sCnnctrCallback, sAdminCallback, sFinishOpen,
                       sStartClose, oContext, true,
                       17);
    }

    public virtual void OMaddBroadcastTnlConnector(String sName,
                                                   String sPhysicalDevice,
                                                   String sRelatedDevice,
                                                   String sCallbackEnc,
                                                   String sPageEnc,
                                                   String sCnnctrCallback,
                                                   String sAdminCallback,
                                                   String sFinishOpen,
                                                   String sStartClose,
                                                   Object oContext)
    {
      initAddConnector(sName, sPhysicalDevice, sRelatedDevice, sCallbackEnc,
                       sPageEnc, sCnnctrCallback, sAdminCallback, sFinishOpen,
                       sStartClose, oContext, true,
                       18);
    }

    public virtual void OMaddOutputFile(String sName)
    {
      // Short form: the physical file is the device name, callbacks would come from the default
      // encyclopedia, and no related device or open and close callbacks are given.
      OMaddOutputFile(sName, sName, null, CALLBACKS_ENC_NAME,
                      null, null);
    }

    public virtual void OMaddOutputFile(String sName,
                                        String sPhysicalName,
                                        String sRelatedDevice,
                                        String sCallbackEnc,
                                        String sFinishOpen,
                                        String sStartClose)
    {
      // Output file outside the broadcast set.
      initAddOutputFile(sName, sPhysicalName,
                        sRelatedDevice, sCallbackEnc,
                        sFinishOpen, sStartClose, false);
    }

    public virtual void OMaddBroadcastOutputFile(String sName,
                                                 String sPhysicalName,
                                                 String sRelatedDevice,
                                                 String sCallbackEnc,
                                                 String sFinishOpen,
                                                 String sStartClose)
    {
      // Output file that initAddOutputFile also enters in the broadcast set.
      initAddOutputFile(sName, sPhysicalName,
                        sRelatedDevice, sCallbackEnc,
                        sFinishOpen, sStartClose, true);
    }

    /// <summary>
    /// Opens a timer by constructing an OMTimerDevice from the frequency, callback, context and
    /// controller stored in its info, against a fresh rendezvous. Follows the OMopenQueue pattern:
    /// CLOSED required, OPEN gives 8, other states 10, and the state returns to CLOSED on an
    /// OMException.
    /// </summary>
    public virtual void OMopenTimer(String sName)
    {
      OMDeviceInfo oDvInfo = null;
      OMTimerDeviceInfo oTimerInfo = null;
      OMTimerDevice oTimerDvc;
      OMRendezvous oRendezvous;
      bool bStatUpdate = false;

      oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMopenTimer");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.TIMER)
        {
          throw OMErrors.OMcreate(
              6, this, "OMopenTimer");
        }

        if (oDvInfo.OMgetState() == OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(8, this, "OMopenTimer");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(
              10, this, "OMopenTimer");
        }

        bStatUpdate = true;

        oRendezvous = new OMRendezvous();

        oTimerInfo = (OMTimerDeviceInfo)oDvInfo;

        // The frequency is read from the info at open time, so a value set through OMsetTimerFreq
        // carries over when the timer is closed and opened again.
        oTimerDvc = new OMTimerDevice(oTimerInfo.OMgetDeviceName(),
                                      oTimerInfo.OMgetFrequency(),
                                      (OMTimerCallback)oTimerInfo.OMgetCallback(),
                                      oTimerInfo.OMgetContext(),
                                      oTimerInfo.OMgetController(),
                                      oTimerInfo, oRendezvous);

        oRendezvous.OMsignal(1, 0, false);

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          if (oTimerDvc.PRO_oEx != null)
          {
            throw oTimerDvc.PRO_oEx;
          }
        }

      }
      catch (OMException e)
      {
        if (bStatUpdate)
          oDvInfo.OMsetState(OMStatus.DEVICE_CLOSED);
        throw OMErrors.OMappend(e, 1004, this, "OMopenTimer");
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("opened timer " + sName);

    } /* OMopenTimer() */

    /// <summary>
    /// Unregisters a closed timer under lock(this) and returns its callback's page encyclopedia
    /// reference, if any.
    /// </summary>
    public virtual void OMremoveTimer(String sName)
    {
      OMDeviceInfo oDvInfo;
      OMTimerDeviceInfo oTimerInfo;
      OMCallback oCB;

      lock (this)
      {
        oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, false);

        if (oDvInfo == null)
        {
          throw OMErrors.OMcreate(7, this, "OMremoveTimer");
        }

        if (oDvInfo.OMgetType() != OMDeviceInfo.TIMER)
        {
          throw OMErrors.OMcreate(
              6, this, "OMremoveTimer");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(9, this,
              "OMremoveTimer");
        }

        oTimerInfo = (OMTimerDeviceInfo)oDvInfo;

        if ((oCB = oTimerInfo.OMgetCallback()) != null)
        {
          OMputEncRef(((OMStdCB)oCB).OMgetPageEnc());
        }

        try
        {
          PRO_oDeviceMap.Remove(sName);
          PRO_oDeviceList.Remove(oDvInfo);
        }
        catch (Exception) {
          throw OMErrors.OMcreate(1011, this, "OMremoveTimer");
        }

        logAction("removed timer " + sName);
      }

    } /* OMremoveTimer() */

    /// <summary>
    /// Unregisters a closed connector and undoes what initAddConnector attached to its callback.
    /// </summary>
    public virtual void OMremoveConnector(String sName)
    {
      OMDeviceInfo oDvInfo;
      OMConnectorInfo oCnnctrInfo;
      com.prideren.omne.callbacks.OMStdCnnctrCB oCB;

      lock (this)
      {
        oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, false);

        if (oDvInfo == null)
        {
          throw OMErrors.OMcreate(
              7, this, "OMremoveConnector");
        }

        if (oDvInfo.OMgetType() != OMDeviceInfo.CONNECTOR)
        {
          throw OMErrors.OMcreate(
              6, this, "OMremoveConnector");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(9, this,
              "OMremoveConnector");
        }

        oCnnctrInfo = (OMConnectorInfo)oDvInfo;

        // The connector callback is cast to OMStdCnnctrCB; its callback encyclopedia reference,
        // taken in initAddConnector through OMgetCallbackEncRef, is returned here and its stream
        // encyclopedia is unset.
        if ((oCB = (com.prideren.omne.callbacks.OMStdCnnctrCB)
            oCnnctrInfo.OMgetCallback()) != null)
        {
          OMputEncRef(oCB.OMgetCallbackEnc());
          oCB.OMunsetStreamEnc();
        }

        try
        {
          PRO_oDeviceMap.Remove(sName);
          PRO_oDeviceList.Remove(oDvInfo);

          // The info's broadcast flag decides whether the broadcast entries are removed as well;
          // removing an absent key or item from these collections changes nothing.
          if (oCnnctrInfo.OMgetBroadcastFlag())
          {
            PRO_oBroadcastDvMap.Remove(sName);
            PRO_oBroadcastDvList.Remove(oDvInfo);
          }
        }
        catch (Exception) {
          throw OMErrors.OMcreate(1011, this, "OMremoveConnector");
        }

        logAction("removed connector " + sName);
      }
    } /* OMremoveConnector() */

    /// <summary>
    /// Unregisters a closed client. Only IO devices of CLIENT_TYPE pass; the page encyclopedia
    /// reference is returned, broadcast entries are removed when flagged, and the info's recovery
    /// settings are cleared.
    /// </summary>
    public virtual void OMremoveClient(String sName)
    {
      OMDeviceInfo oDvInfo;
      OMIODeviceInfo oIODevInfo;
      OMCallback oCB;

      lock (this)
      {
        oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, false);

        if (oDvInfo == null)
        {
          throw OMErrors.OMcreate(7, this, "OMremoveClient");
        }

        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(6, this, "OMremoveClient");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(9, this, "OMremoveClient");
        }

        oIODevInfo = (OMIODeviceInfo)oDvInfo;

        if (oIODevInfo.OMgetIOType() != OMIODeviceInfo.CLIENT_TYPE)
        {
          throw OMErrors.OMcreate(6, this, "OMremoveClient");
        }

        if ((oCB = oIODevInfo.OMgetCallback()) != null)
        {
          OMputEncRef(((OMStdCB)oCB).OMgetPageEnc());
        }

        try
        {
          PRO_oDeviceMap.Remove(sName);
          PRO_oDeviceList.Remove(oDvInfo);

          if (oIODevInfo.OMgetBroadcastFlag())
          {
            PRO_oBroadcastDvMap.Remove(sName);
            PRO_oBroadcastDvList.Remove(oDvInfo);
          }

          // Both recovery settings are cleared on the info after it has left the map and list.
          oDvInfo.OMclearEnableRecovery();
          oDvInfo.OMclearRecoveryFlag();
        }
        catch (Exception) {
          throw OMErrors.OMcreate(1011, this, "OMremoveClient");
        }

        logAction("removed client " + sName);
      }
    }

    /// <summary>
    /// Input-file counterpart of OMremoveClient, without the recovery reset.
    /// </summary>
    public virtual void OMremoveInputFile(String sName)
    {
      OMDeviceInfo oDvInfo;
      OMIODeviceInfo oIODevInfo;
      OMCallback oCB;

      lock (this)
      {
        oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, false);

        if (oDvInfo == null)
        {
          throw OMErrors.OMcreate(7, this,
              "OMremoveInputFile");
        }

        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(6, this,
              "OMremoveInputFile");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(9, this,
              "OMremoveInputFile");
        }

        oIODevInfo = (OMIODeviceInfo)oDvInfo;

        if (oIODevInfo.OMgetIOType() != OMIODeviceInfo.INPUT_FILE_TYPE)
        {
          throw OMErrors.OMcreate(6, this,
              "OMremoveInputFile");
        }

        if ((oCB = oIODevInfo.OMgetCallback()) != null)
        {
          OMputEncRef(((OMStdCB)oCB).OMgetPageEnc());
        }

        try
        {
          PRO_oDeviceMap.Remove(sName);
          PRO_oDeviceList.Remove(oDvInfo);

          if (oIODevInfo.OMgetBroadcastFlag())
          {
            PRO_oBroadcastDvMap.Remove(sName);
            PRO_oBroadcastDvList.Remove(oDvInfo);
          }
        }
        catch (Exception) {
          throw OMErrors.OMcreate(1011, this, "OMremoveInputFile");
        }

        logAction("removed input file " + sName);
      }
    }

    /// <summary>
    /// Output files have no stream callback, so no encyclopedia reference is returned; only the
    /// map, list and broadcast entries are removed.
    /// </summary>
    public virtual void OMremoveOutputFile(String sName)
    {
      OMDeviceInfo oDvInfo;
      OMIODeviceInfo oIODevInfo;

      lock (this)
      {
        oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, false);

        if (oDvInfo == null)
        {
          throw OMErrors.OMcreate(7, this,
              "OMremoveOutputFile");
        }

        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(6, this,
              "OMremoveOutputFile");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(9, this,
              "OMremoveOutputFile");
        }

        oIODevInfo = (OMIODeviceInfo)oDvInfo;

        if (oIODevInfo.OMgetIOType() != OMIODeviceInfo.OUTPUT_FILE_TYPE)
        {
          throw OMErrors.OMcreate(6, this,
              "OMremoveOutputFile");
        }

        try
        {
          PRO_oDeviceMap.Remove(sName);
          PRO_oDeviceList.Remove(oDvInfo);

          if (oIODevInfo.OMgetBroadcastFlag())
          {
            PRO_oBroadcastDvMap.Remove(sName);
            PRO_oBroadcastDvList.Remove(oDvInfo);
          }
        }
        catch (Exception) {
          throw OMErrors.OMcreate(1011, this, "OMremoveOutputFile");
        }

        logAction("removed output file " + sName);
      }
    }

    /// <summary>
    /// Server counterpart of OMremoveClient, including the recovery reset.
    /// </summary>
    public virtual void OMremoveServer(String sName)
    {
      OMDeviceInfo oDvInfo;
      OMIODeviceInfo oIODevInfo;
      OMCallback oCB;

      lock (this)
      {
        oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, false);

        if (oDvInfo == null)
        {
          throw OMErrors.OMcreate(7, this, "OMremoveServer");
        }

        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(6, this, "OMremoveServer");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(9, this, "OMremoveServer");
        }

        oIODevInfo = (OMIODeviceInfo)oDvInfo;

        if (oIODevInfo.OMgetIOType() != OMIODeviceInfo.SERVER_TYPE)
        {
          throw OMErrors.OMcreate(6, this, "OMremoveServer");
        }

        if ((oCB = oIODevInfo.OMgetCallback()) != null)
        {
          OMputEncRef(((OMStdCB)oCB).OMgetPageEnc());
        }

        try
        {
          PRO_oDeviceMap.Remove(sName);
          PRO_oDeviceList.Remove(oDvInfo);

          if (oIODevInfo.OMgetBroadcastFlag())
          {
            PRO_oBroadcastDvMap.Remove(sName);
            PRO_oBroadcastDvList.Remove(oDvInfo);
          }

          oDvInfo.OMclearEnableRecovery();
          oDvInfo.OMclearRecoveryFlag();
        }
        catch (Exception) {
          throw OMErrors.OMcreate(1011, this, "OMremoveServer");
        }

        logAction("removed server " + sName);
      }
    }

    /// <summary>
    /// Enables an open timer: 6 for another kind, 11 when not OPEN, 8 when already enabled.
    /// </summary>
    public virtual void OMenableTimer(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMenableTimer");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.TIMER)
        {
          throw OMErrors.OMcreate(
              6, this, "OMenableTimer");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(11, this, "OMenableTimer");
        }

        if (oDvInfo.OMisDeviceEnabled())
        {
          throw OMErrors.OMcreate(8, this, "OMenableTimer");
        }

        oDvInfo.OMenableDevice();
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("enabled timer " + sName);
    }

    /// <summary>
    /// Changes a timer's frequency on the running timer device and in its info, under the timer's
    /// state lock. A timer whose info holds no device object fails with 11.
    /// </summary>
    public virtual void OMsetTimerFreq(String sName, long lFreq)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMsetTimerFreq");
      }

      OMTimerDevice oTimerDvc;

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.TIMER)
        {
          throw OMErrors.OMcreate(
              6, this, "OMsetTimerFreq");
        }

        if ((oTimerDvc = (OMTimerDevice)oDvInfo.OMgetDevice()) == null)
        {
          throw OMErrors.OMcreate(11, this, "OMsetTimerFreq");
        }

        // The running device is updated first and the info copy second, so OMopenTimer uses the
        // new value after a close and reopen; if the device throws an OMException, the info keeps
        // the old value.
        oTimerDvc.OMsetTimerFreq(lFreq);
        ((OMTimerDeviceInfo)oDvInfo).OMsetFrequency(lFreq);

      } catch (OMException e) {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("set timer freq of " + sName + " to " + lFreq);
    }

    /// <summary>
    /// Enables input on an open client, server or input file; output files fail with 6, non-OPEN
    /// devices with 11 and already enabled input with 8.
    /// </summary>
    public virtual void OMenableInput(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMenableInput");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(6, this, "OMenableInput");
        }

        OMIODeviceInfo oIODvInfo = (OMIODeviceInfo)oDvInfo;

        if (oIODvInfo.OMgetIOType() != OMIODeviceInfo.CLIENT_TYPE &&
            oIODvInfo.OMgetIOType() != OMIODeviceInfo.SERVER_TYPE &&
            oIODvInfo.OMgetIOType() != OMIODeviceInfo.INPUT_FILE_TYPE)
        {
          throw OMErrors.OMcreate(6, this, "OMenableInput");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(11, this, "OMenableInput");
        }

        if (oIODvInfo.OMisInputEnabled())
        {
          throw OMErrors.OMcreate(8, this, "OMenableInput");
        }

        oIODvInfo.OMenableInput();
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("enabled input for " + sName);
    }

    /// <summary>
    /// Marks a device for input recovery. Connectors use their enable-state recovery flag and IO
    /// clients, servers and input files their input recovery flag; other kinds fail with 6 and an
    /// already set flag with 8. There is no state requirement and nothing is logged.
    /// </summary>
    public virtual void OMenableInputRecovery(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(
            7, this, "OMenableInputRecovery");
      }

      try
      {
        if (oDvInfo.OMgetType() == OMDeviceInfo.CONNECTOR)
        {
          OMConnectorInfo oCInfo = (OMConnectorInfo)oDvInfo;

          if (oCInfo.OMgetEnableStateRcvry())
          {
            throw OMErrors.OMcreate(8, this, "OMenableInputRecovery");
          }

          oCInfo.OMsetEnableStateRcvry(true);
        }
        else if (oDvInfo.OMgetType() == OMDeviceInfo.IO)
        {
          OMIODeviceInfo oIODvInfo = (OMIODeviceInfo)oDvInfo;

          int iIOType = oIODvInfo.OMgetIOType();

          if (iIOType != OMIODeviceInfo.CLIENT_TYPE && iIOType != OMIODeviceInfo.SERVER_TYPE &&
              iIOType != OMIODeviceInfo.INPUT_FILE_TYPE)
          {
            throw OMErrors.OMcreate(6, this, "OMenableInputRecovery");
          }

          if (oIODvInfo.OMgetInputRcvry())
          {
            throw OMErrors.OMcreate(8, this, "OMenableInputRecovery");
          }

          oIODvInfo.OMsetInputRcvry(true);
        }
        else
        {
          throw OMErrors.OMcreate(6, this, "OMenableInputRecovery");
        }
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }
    }

    /// <summary>
    /// Sets output recovery on an IO client, server or output file; input files are rejected with
    /// 6.
    /// </summary>
    public virtual void OMenableOutputRecovery(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this,
            "OMenableOutputRecovery");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(
              6, this, "OMenableOutputRecovery");
        }

        OMIODeviceInfo oIODvInfo = (OMIODeviceInfo)oDvInfo;

        int iIOType = oIODvInfo.OMgetIOType();

        if (iIOType != OMIODeviceInfo.CLIENT_TYPE && iIOType != OMIODeviceInfo.SERVER_TYPE &&
            iIOType != OMIODeviceInfo.OUTPUT_FILE_TYPE)
        {
          throw OMErrors.OMcreate(
              6, this, "OMenableOutputRecovery");
        }

        if (oIODvInfo.OMgetOutputRcvry())
        {
          throw OMErrors.OMcreate(8, this, "OMenableOutputRecovery");
        }

        oIODvInfo.OMsetOutputRcvry(true);
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }
    }

    /// <summary>
    /// Clears what OMenableInputRecovery set; a flag that is already clear fails with 8.
    /// </summary>
    public virtual void OMdisableInputRecovery(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(
            7, this, "OMdisableInputRecovery");
      }

      try
      {
        if (oDvInfo.OMgetType() == OMDeviceInfo.IO)
        {
          OMIODeviceInfo oIODvInfo = (OMIODeviceInfo)oDvInfo;

          int iIOType = oIODvInfo.OMgetIOType();

          if (iIOType != OMIODeviceInfo.CLIENT_TYPE && iIOType != OMIODeviceInfo.SERVER_TYPE &&
              iIOType != OMIODeviceInfo.INPUT_FILE_TYPE)
          {
            throw OMErrors.OMcreate(6, this, "OMdisableInputRecovery");
          }

          if (!oIODvInfo.OMgetInputRcvry())
          {
            throw OMErrors.OMcreate(8, this, "OMdisableInputRecovery");
          }

          oIODvInfo.OMsetInputRcvry(false);
        }
        else if (oDvInfo.OMgetType() == OMDeviceInfo.CONNECTOR)
        {
          OMConnectorInfo oCInfo = (OMConnectorInfo)oDvInfo;

          if (!oCInfo.OMgetEnableStateRcvry())
          {
            throw OMErrors.OMcreate(8, this, "OMdisableInputRecovery");
          }

          oCInfo.OMsetEnableStateRcvry(false);
        }
        else
        {
          throw OMErrors.OMcreate(6, this, "OMdisableInputRecovery");
        }
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }
    }

    /// <summary>
    /// Clears output recovery with the same type rules as OMenableOutputRecovery.
    /// </summary>
    public virtual void OMdisableOutputRecovery(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this,
            "OMdisableOutputRecovery");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(6, this,
              "OMdisableOutputRecovery");
        }

        OMIODeviceInfo oIODvInfo = (OMIODeviceInfo)oDvInfo;

        int iIOType = oIODvInfo.OMgetIOType();

        if (iIOType != OMIODeviceInfo.CLIENT_TYPE && iIOType != OMIODeviceInfo.SERVER_TYPE &&
            iIOType != OMIODeviceInfo.OUTPUT_FILE_TYPE)
        {
          throw OMErrors.OMcreate(6, this,
              "OMdisableOutputRecovery");
        }

        if (!oIODvInfo.OMgetOutputRcvry())
        {
          throw OMErrors.OMcreate(8, this, "OMdisableOutputRecovery");
        }

        oIODvInfo.OMsetOutputRcvry(false);
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }
    }

    /// <summary>
    /// Enables output on an open client, server or output file; input files fail with 6.
    /// </summary>
    public virtual void OMenableOutput(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMenableOutput");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(6, this, "OMenableOutput");
        }

        OMIODeviceInfo oIODvInfo = (OMIODeviceInfo)oDvInfo;

        int iIOType = oIODvInfo.OMgetIOType();

        if (iIOType != OMIODeviceInfo.CLIENT_TYPE && iIOType != OMIODeviceInfo.SERVER_TYPE &&
            iIOType != OMIODeviceInfo.OUTPUT_FILE_TYPE)
        {
          throw OMErrors.OMcreate(6, this, "OMenableOutput");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(11, this, "OMenableOutput");
        }

        if (oIODvInfo.OMisOutputEnabled())
        {
          throw OMErrors.OMcreate(8, this, "OMenableOutput");
        }

        oIODvInfo.OMenableOutput();
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("enabled output for " + sName);
    }

    /// <summary>
    /// Disables output; the device must be OPEN with output currently enabled.
    /// </summary>
    public virtual void OMdisableOutput(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMdisableOutput");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(6, this, "OMdisableOutput");
        }

        OMIODeviceInfo oIODvInfo = (OMIODeviceInfo)oDvInfo;

        int iIOType = oIODvInfo.OMgetIOType();

        if (iIOType != OMIODeviceInfo.CLIENT_TYPE && iIOType != OMIODeviceInfo.SERVER_TYPE &&
            iIOType != OMIODeviceInfo.OUTPUT_FILE_TYPE)
        {
          throw OMErrors.OMcreate(6, this, "OMdisableOutput");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(11, this, "OMdisableOutput");
        }

        if (!oIODvInfo.OMisOutputEnabled())
        {
          throw OMErrors.OMcreate(8, this, "OMdisableOutput");
        }

        oIODvInfo.OMdisableOutput();
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("disabled output for " + sName);
    }

    /// <summary>
    /// Enables an open connector through OMenableDevice.
    /// </summary>
    public virtual void OMenableConnector(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(
            7, this, "OMenableConnector");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.CONNECTOR)
        {
          throw OMErrors.OMcreate(6, this, "OMenableConnector");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(11, this, "OMenableConnector");
        }

        if (oDvInfo.OMisDeviceEnabled())
        {
          throw OMErrors.OMcreate(8, this, "OMenableConnector");
        }

        oDvInfo.OMenableDevice();
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("enabled connector " + sName);
    }

    /// <summary>
    /// Disables an open, enabled connector.
    /// </summary>
    public virtual void OMdisableConnector(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(
            7, this, "OMdisableConnector");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.CONNECTOR)
        {
          throw OMErrors.OMcreate(6, this, "OMdisableConnector");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(11, this, "OMdisableConnector");
        }

        if (!oDvInfo.OMisDeviceEnabled())
        {
          throw OMErrors.OMcreate(8, this, "OMdisableConnector");
        }

        oDvInfo.OMdisableDevice();
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("disabled connector " + sName);
    }

    /// <summary>
    /// Disables input on an open client, server or input file.
    /// </summary>
    public virtual void OMdisableInput(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMdisableInput");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(6, this, "OMdisableInput");
        }

        OMIODeviceInfo oIODvInfo = (OMIODeviceInfo)oDvInfo;

        if (oIODvInfo.OMgetIOType() != OMIODeviceInfo.CLIENT_TYPE &&
            oIODvInfo.OMgetIOType() != OMIODeviceInfo.SERVER_TYPE &&
            oIODvInfo.OMgetIOType() != OMIODeviceInfo.INPUT_FILE_TYPE)
        {
          throw OMErrors.OMcreate(6, this, "OMdisableInput");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(11, this, "OMdisableInput");
        }

        if (!oIODvInfo.OMisInputEnabled())
        {
          throw OMErrors.OMcreate(8, this, "OMdisableInput");
        }

        oIODvInfo.OMdisableInput();
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("disabled input for " + sName);
    }

    /// <summary>
    /// Disables an open, enabled timer.
    /// </summary>
    public virtual void OMdisableTimer(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMdisableTimer");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.TIMER)
        {
          throw OMErrors.OMcreate(
              6, this, "OMdisableTimer");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(
              11, this, "OMdisableTimer");
        }

        if (!oDvInfo.OMisDeviceEnabled())
        {
          throw OMErrors.OMcreate(
              8, this, "OMdisableTimer");
        }

        oDvInfo.OMdisableDevice();
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("disabled timer " + sName);
    } /* OMdisableTimer() */

    /// <summary>
    /// Closes an open, disabled timer; extinguishTimer follows the same disable, close, remove
    /// order.
    /// </summary>
    public virtual void OMcloseTimer(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMcloseTimer");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.TIMER)
        {
          throw OMErrors.OMcreate(6, this, "OMcloseTimer");
        }

        if (oDvInfo.OMgetState() == OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(8, this, "OMcloseTimer");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(10, this, "OMcloseTimer");
        }

        if (((OMTimerDeviceInfo)oDvInfo).OMisDeviceEnabled())
        {
          throw OMErrors.OMcreate(
              9, this, "OMcloseTimer");
        }

        ((OMTimerDeviceInfo)oDvInfo).OMcloseDevice();
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("closed timer " + sName);
    }

    /// <summary>
    /// Closes an open connector; enablement is read through OMgetStatus().OMisEnabled, and an
    /// enabled connector fails with 9.
    /// </summary>
    public virtual void OMcloseConnector(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMcloseConnector");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.CONNECTOR)
        {
          throw OMErrors.OMcreate(6, this, "OMcloseConnector");
        }

        if (oDvInfo.OMgetState() == OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(8, this, "OMcloseConnector");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(10, this, "OMcloseConnector");
        }

        if (((OMConnectorInfo)oDvInfo).OMgetStatus().OMisEnabled())
        {
          throw OMErrors.OMcreate(
              9, this, "OMcloseConnector");
        }

        ((OMConnectorInfo)oDvInfo).OMcloseDevice();
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("closed connector " + sName);
    }

    /// <summary>
    /// Closes any open IO device; neither its IO subtype nor its input or output enablement is
    /// tested here, and extinguishClient disables both directions before calling it.
    /// </summary>
    public virtual void OMcloseClient(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMcloseClient");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(6, this, "OMcloseClient");
        }

        if (oDvInfo.OMgetState() == OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(8, this, "OMcloseClient");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(10, this, "OMcloseClient");
        }

        ((OMIODeviceInfo)oDvInfo).OMcloseDevice();
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("closed client " + sName);
    }

    /// <summary>
    /// Same checks as OMcloseClient; only the log text differs.
    /// </summary>
    public virtual void OMcloseInputFile(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMcloseInputFile");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(6, this, "OMcloseInputFile");
        }

        if (oDvInfo.OMgetState() == OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(8, this, "OMcloseInputFile");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(10, this, "OMcloseInputFile");
        }

        ((OMIODeviceInfo)oDvInfo).OMcloseDevice();
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("closed input file " + sName);
    }

    /// <summary>
    /// Same checks as OMcloseClient, logged as an output file.
    /// </summary>
    public virtual void OMcloseOutputFile(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMcloseOutputFile");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(6, this, "OMcloseOutputFile");
        }

        if (oDvInfo.OMgetState() == OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(8, this, "OMcloseOutputFile");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(10, this, "OMcloseOutputFile");
        }

        ((OMIODeviceInfo)oDvInfo).OMcloseDevice();
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("closed output file " + sName);
    }

    /// <summary>
    /// Same checks as OMcloseClient, logged as a server.
    /// </summary>
    public virtual void OMcloseServer(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMcloseServer");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(6, this, "OMcloseServer");
        }

        if (oDvInfo.OMgetState() == OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(8, this, "OMcloseServer");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(10, this, "OMcloseServer");
        }

        ((OMIODeviceInfo)oDvInfo).OMcloseDevice();
      }
      catch (OMException e)
      {
        throw e;
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("closed server " + sName);
    }

    public virtual void OMopenClient(String sName)
    {
      // Blocking open; OMopenClientAsync differs only in the blocking-mode literal passed to
      // initOpenClient, 10 here and 11 there.
      initOpenClient(sName, 10);
    }

    public virtual void OMopenClientAsync(String sName)
    {
      initOpenClient(sName, 11);
    }

    /// <summary>
    /// Opens a client registered through OMaddSslClient by constructing an OMSslClientDevice from
    /// its info, under the state lock. Unlike the rendezvous-based opens, a failure is appended
    /// with 1004 without resetting the state.
    /// </summary>
    public virtual void OMopenSslClient(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMopenSslClient");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(6, this, "OMopenSslClient");
        }

        if (oDvInfo.OMgetState() == OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(
              8, this, "OMopenSslClient");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(10, this, "OMopenSslClient");
        }

        // The info must be an OMSslDeviceInfo; a plain client registered with OMaddClient fails
        // this cast with InvalidCastException rather than an OMException.
        OMSslDeviceInfo oSslDvInfo = (OMSslDeviceInfo)oDvInfo;

        if (oSslDvInfo.OMgetIOType() != OMIODeviceInfo.CLIENT_TYPE)
        {
          throw OMErrors.OMcreate(6, this, "OMopenSslClient");
        }

        // Built from the physical name, proxy, callback, finish-open callback, context,
        // controller, info and encoding; this method keeps no reference to it.
        new OMSslClientDevice(oSslDvInfo.OMgetDeviceName(),
            oSslDvInfo.OMgetPhysicalName(), oSslDvInfo.OMgetProxy(),
            (OMStreamCallback)oSslDvInfo.OMgetCallback(),
            oSslDvInfo.OMgetFinishOpen(), oSslDvInfo.OMgetContext(),
            oSslDvInfo.OMgetController(), oSslDvInfo, oSslDvInfo.OMgetEncoding());
      }
      catch (OMException e)
      {
        throw OMErrors.OMappend(e, 1004,
                                this, "OMopenSslClient");
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("opened ssl client " + sName);
    }

    /// <summary>
    /// Opens an input file by constructing an OMIOFileDevice with mode literal 1 from the stored
    /// physical name and callbacks.
    /// </summary>
    public virtual void OMopenInputFile(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMopenInputFile");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(6, this, "OMopenInputFile");
        }

        if (oDvInfo.OMgetState() == OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(
              8, this, "OMopenInputFile");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(
              10, this, "OMopenInputFile");
        }

        OMIODeviceInfo oIODevInfo = (OMIODeviceInfo)oDvInfo;

        if (oIODevInfo.OMgetIOType() != OMIODeviceInfo.INPUT_FILE_TYPE)
        {
          throw OMErrors.OMcreate(6, this, "OMopenInputFile");
        }

        new OMIOFileDevice(1,
            oIODevInfo.OMgetDeviceName(),
            oIODevInfo.OMgetPhysicalName(),
            (OMStreamCallback)oIODevInfo.OMgetCallback(),
            oIODevInfo.OMgetFinishOpen(),
            oIODevInfo.OMgetStartClose(),
            oIODevInfo.OMgetContext(),
            oIODevInfo.OMgetController(),
            oIODevInfo);
      }
      catch (OMException e)
      {
        throw OMErrors.OMappend(e, 1004,
                                this, "OMopenInputFile");
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("opened input file " + sName);
    }

    /// <summary>
    /// Output files are constructed with mode literal 2, no stream callback and no context.
    /// </summary>
    public virtual void OMopenOutputFile(String sName)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMopenOutputFile");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(6, this, "OMopenOutputFile");
        }

        if (oDvInfo.OMgetState() == OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(
              8, this, "OMopenOutputFile");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(10, this,
              "OMopenOutputFile");
        }

        OMIODeviceInfo oIODevInfo = (OMIODeviceInfo)oDvInfo;

        if (oIODevInfo.OMgetIOType() != OMIODeviceInfo.OUTPUT_FILE_TYPE)
        {
          throw OMErrors.OMcreate(6, this, "OMopenOutputFile");
        }

        new OMIOFileDevice(2,
            oIODevInfo.OMgetDeviceName(),
            oIODevInfo.OMgetPhysicalName(), null,
            oIODevInfo.OMgetFinishOpen(),
            oIODevInfo.OMgetStartClose(), null,
            oIODevInfo.OMgetController(), oIODevInfo);
      }
      catch (OMException e)
      {
        throw OMErrors.OMappend(e, 1004,
                                this, "OMopenOutputFile");
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("opened output file " + sName);
    }

    /// <summary>
    /// Opens a server on a stream supplied by the caller, together with the stored callbacks and
    /// the priority chosen at add time.
    /// </summary>
    public virtual void OMopenServer(String sName, OMServerStream oSrvrStream)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMopenServer");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(6, this, "OMopenServer");
        }

        if (oDvInfo.OMgetState() == OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(8, this, "OMopenServer");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(10, this, "OMopenServer");
        }

        OMIODeviceInfo oIODevInfo = (OMIODeviceInfo)oDvInfo;

        if (oIODevInfo.OMgetIOType() != OMIODeviceInfo.SERVER_TYPE)
        {
          throw OMErrors.OMcreate(6, this, "OMopenServer");
        }

        new OMIOServerDevice(oIODevInfo.OMgetDeviceName(),
            oSrvrStream, (OMStreamCallback)oIODevInfo.OMgetCallback(),
            oIODevInfo.OMgetFinishOpen(), oIODevInfo.OMgetContext(),
            oIODevInfo.OMgetController(), oIODevInfo, oIODevInfo.OMgetPriority());
      }
      catch (OMException e)
      {
        throw OMErrors.OMappend(e, 1004,
                                this, "OMopenServer");
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("opened server " + sName);
    }

    /// <summary>
    /// Opens a connector with OMConnectorDevice against a rendezvous, using the physical name,
    /// connector callback and protocol stored at add time; error handling follows OMopenQueue.
    /// </summary>
    public virtual void OMopenConnector(String sName)
    {
      OMDeviceInfo oDvInfo = null;
      OMConnectorInfo oCInfo = null;
      OMConnectorDevice oDevice;
      OMRendezvous oRendezvous;
      bool bStatUpdate = false;

      oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMopenConnector");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.CONNECTOR)
        {
          throw OMErrors.OMcreate(6, this, "OMopenConnector");
        }

        if (oDvInfo.OMgetState() == OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(
              8, this, "OMopenConnector");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(10, this, "OMopenConnector");
        }

        bStatUpdate = true;

        oRendezvous = new OMRendezvous();

        oCInfo = (OMConnectorInfo)oDvInfo;

        oDevice = new OMConnectorDevice(oCInfo.OMgetDeviceName(),
            oCInfo.OMgetPhysicalName(),
            (OMConnectorCallback)oCInfo.OMgetCallback(),
            oCInfo.OMgetContext(), oCInfo.OMgetController(), oCInfo,
            oRendezvous, oCInfo.OMgetProtocol());

        /* signal the controller that we succesfully inited the device */

        oRendezvous.OMsignal(1, 0, false);

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_OPEN)
        {
          if (oDevice.PRO_oEx != null)
          {
            throw oDevice.PRO_oEx;
          }
        }
      }
      catch (OMException e)
      {
        if (bStatUpdate)
          oDvInfo.OMsetState(OMStatus.DEVICE_CLOSED);
        throw OMErrors.OMappend(e, 1004,
                                this, "OMopenConnector");
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("opened connector " + sName);
    }

    /* queries */

    public virtual bool OMgetRecoverableFlag()
    {
      // Reflects bRecoverable from init; uninit consults it before stopping the reaper.
      return PRO_bRecoverable;
    }

    /// <summary>
    /// Returns a snapshot copied under lock(this), so callers can iterate while devices are added
    /// or removed.
    /// </summary>
    public virtual IList OMgetDeviceList()
    {
      IList oLst;

      lock (this)
      {
        oLst = new ArrayList(PRO_oDeviceList);
      }

      return oLst;
    }

    /// <summary>
    /// Copy of the alias list, made without taking lock(this).
    /// </summary>
    public virtual IList OMgetAliases()
    {
      return new ArrayList(PRO_oAliases);
    }

    public virtual IList OMgetEncList()
    {
      return new ArrayList(PRO_oEncList);
    }

    /// <summary>
    /// Returns the live synchronized broadcast list itself, not a copy as the other list getters
    /// do.
    /// </summary>
    public virtual IList OMgetBroadcastDvList()
    {
      return PRO_oBroadcastDvList;
    }

    /// <summary>
    /// Always the constant SALVAGER_CALLBACK.
    /// </summary>
    public virtual String OMgetSalvager()
    {
      return SALVAGER_CALLBACK;
    }

    /// <summary>
    /// Looks up any encyclopedia by name without touching its reference count; null fails with 11
    /// and an unknown name with 7.
    /// </summary>
    public virtual OMEnc OMgetEnc(String sEnc)
    {
      OMEnc oEnc = null;

      if (sEnc == null)
      {
        throw OMErrors.OMcreate(11, this, "OMgetEnc");
      }

      if (!PRO_oEncMap.Contains(sEnc))
      {
        throw OMErrors.OMcreate(7, this, "OMgetEnc");
      }

      oEnc = (OMEnc)PRO_oEncMap[sEnc];

      return oEnc;
    }

    /// <summary>
    /// Like OMgetEnc but raises the reference count; the remove methods give such references back
    /// through OMputEncRef.
    /// </summary>
    public virtual OMEnc OMgetEncRef(String sEnc)
    {
      OMEnc oEnc;
      oEnc = OMgetEnc(sEnc);
      oEnc.OMincRefCount();

      return oEnc;
    }

    /// <summary>
    /// Returns one reference. Null or an encyclopedia that is no longer a map value is ignored;
    /// ContainsValue scans every entry. Example: a count of 1 drops to 0 quietly, while a count of
    /// 0 drops to -1 and then fails with 1010, leaving the count at -1.
    /// </summary>
    public virtual void OMputEncRef(OMEnc oEnc)
    {
      if (oEnc == null)
        return;

      if (!((Hashtable)PRO_oEncMap).ContainsValue(oEnc))
        return;

      oEnc.OMdecRefCount();

      if (oEnc.OMgetRefCount() < 0)
      {
        throw OMErrors.OMcreate(1010, this, "OMputEncRef");
      }
    }

    /// <summary>
    /// Same as the object form, looked up by name.
    /// </summary>
    public virtual void OMputEncRef(String sEnc)
    {
      if (sEnc == null)
        return;

      if (!PRO_oEncMap.Contains(sEnc))
        return;

      OMEnc oEnc = (OMEnc)PRO_oEncMap[sEnc];

      oEnc.OMdecRefCount();

      if (oEnc.OMgetRefCount() < 0)
      {
        throw OMErrors.OMcreate(1010, this, "OMputEncRef");
      }
    }

    /// <summary>
    /// Requires the encyclopedia to be of PAGE_TYPE; a callback encyclopedia under the requested
    /// name fails with 7.
    /// </summary>
    public virtual OMPageEnc OMgetPageEnc(String sEnc)
    {
      OMEnc oEnc = OMgetEnc(sEnc);

      if (oEnc.OMgetType() != OMEnc.PAGE_TYPE)
      {
        throw OMErrors.OMcreate(7, this, "OMgetPageEnc");
      }

      return (OMPageEnc)oEnc;
    }

    public virtual OMPageEnc OMgetPageEncRef(String sEnc)
    {
      OMPageEnc oEnc;
      oEnc = OMgetPageEnc(sEnc);
      oEnc.OMincRefCount();

      return oEnc;
    }

    /// <summary>
    /// Two-step check: PAGE_TYPE first (7), then the cast to OMLexedEnc (6); a plain OMPageEnc
    /// passes the first and fails the second.
    /// </summary>
    public virtual OMLexedEnc OMgetLexedPageEnc(String sEnc)
    {
      OMEnc oEnc = OMgetEnc(sEnc);

      if (oEnc.OMgetType() != OMEnc.PAGE_TYPE)
      {
        throw OMErrors.OMcreate(7, this, "OMgetLexedPageEnc");
      }

      try
      {
        return (OMLexedEnc)oEnc;
      }
      catch (InvalidCastException)
      {
        throw OMErrors.OMcreate(6, this, "OMgetLexedPageEnc");
      }
    }

    /// <summary>
    /// Counted variant of OMgetLexedPageEnc.
    /// </summary>
    public virtual OMLexedEnc OMgetLexedPageEncRef(String sEnc)
    {
      OMLexedEnc oEnc;
      oEnc = OMgetLexedPageEnc(sEnc);
      oEnc.OMincRefCount();

      return oEnc;
    }

    /// <summary>
    /// Requires CALLBACK_TYPE; createCB calls this, so every callback lookup fails with 7 when sEnc
    /// names a page encyclopedia.
    /// </summary>
    public virtual OMEnc OMgetCallbackEnc(String sEnc)
    {
      OMEnc oEnc = OMgetEnc(sEnc);

      if (oEnc.OMgetType() != OMEnc.CALLBACK_TYPE)
      {
        throw OMErrors.OMcreate(7, this, "OMgetCallbackEnc");
      }

      return oEnc;
    }

    /// <summary>
    /// Counted variant; initAddConnector takes its reference here and OMremoveConnector returns it.
    /// </summary>
    public virtual OMEnc OMgetCallbackEncRef(String sEnc)
    {
      OMEnc oEnc;
      oEnc = OMgetCallbackEnc(sEnc);
      oEnc.OMincRefCount();

      return oEnc;
    }

    /// <summary>
    /// Counted under lock(this), the monitor held while devices are added and removed.
    /// </summary>
    public virtual int OMgetDeviceCount()
    {
      int iCount;

      lock (this)
      {
        iCount = PRO_oDeviceMap.Count;
      }

      return iCount;
    }

    public virtual int OMgetEncCount()
    {
      int iCount;

      lock (this)
      {
        iCount = PRO_oEncMap.Count;
      }

      return iCount;
    }

    /// <summary>
    /// Central lookup used by most methods here. A state of 8 or a type of 6 turns that filter off;
    /// otherwise a mismatch returns null just as an unknown name does. With bLock true the info's
    /// state lock is taken and the caller must release it with OMunlockState. Example: asking for
    /// ADMIN_CLNT_NAME with OMStatus.DEVICE_OPEN and OMDeviceInfo.IO returns null while that client
    /// is registered but closed.
    /// </summary>
    public virtual OMDeviceInfo OMgetDeviceInState(String sName,
                                                   int iState,
                                                   int iType,
                                                   bool bLock)
    {
      OMDeviceInfo oDvInfo = null;

      if (sName == null)
      {
        throw OMErrors.OMcreate(11, this, "OMgetDeviceInState");
      }

      // PRO_oDeviceLock covers only the map read and filter checks; the state lock is taken after
      // leaving it, so a wait for a busy device does not hold up other lookups.
      lock (PRO_oDeviceLock)
      {
        if (!PRO_oDeviceMap.Contains(sName))
          return null;

        oDvInfo = (OMDeviceInfo)PRO_oDeviceMap[sName];

        if (iState != 8 && oDvInfo.OMgetState() != iState)
          return null;
        if (iType != 6 && oDvInfo.OMgetType() != iType)
          return null;
      }

      // Only a non-null result is ever locked, so callers can throw on null without unlocking.
      if (bLock)
      {
        oDvInfo.OMlockState();
      }

      return oDvInfo;
    }

    /// <summary>
    /// Null or empty names fail with 11; initOMNEVerse sets the first value, from MML_UNIQUE_NAME
    /// or admin@domain.
    /// </summary>
    public virtual void OMsetUniqueName(String sUniqueName)
    {
      if (sUniqueName == null || sUniqueName.Length == 0)
      {
        throw OMErrors.OMcreate(11, this, "OMsetUniqueName");
      }

      PRO_sUniqueName = sUniqueName;
    }

    public virtual String OMgetUniqueName()
    {
      return PRO_sUniqueName;
    }

    public virtual String OMgetAdminName()
    {
      return PRO_sAdminName;
    }

    public virtual Object OMgetCaller()
    {
      return PRO_oCaller;
    }

    public virtual String OMgetOutputCnnctrName()
    {
      return PRO_sOutputCnnctrName;
    }

    public virtual System.DateTime OMgetStartTime()
    {
      return PRO_oStartTime;
    }

    /* Encyclopedia Mgmt functions */

    public virtual void OMaddPageEnc(String sEnc)
    {
      // Creates and registers a plain page encyclopedia under lock(this); null fails with 11 and a
      // name already in the map with 8. The object is built before the duplicate test, so on a
      // duplicate it is simply not stored.
      OMPageEnc oEnc;

      lock (this)
      {
        if (sEnc == null)
        {
          throw OMErrors.OMcreate(11, this, "OMaddPageEnc");
        }

        oEnc = new OMPageEnc(this, sEnc);

        if (PRO_oEncMap.Contains(sEnc))
        {
          throw OMErrors.OMcreate(8, this, "OMaddPageEnc");
        }

        PRO_oEncMap[sEnc] = oEnc;

        PRO_oEncList.Add(oEnc);
      }
    }

    /// <summary>
    /// Registers a lexed page encyclopedia primed with the com.prideren.omne.pages package and
    /// three page references before it becomes visible in the map; a duplicate name fails with 8
    /// only after that priming.
    /// </summary>
    public virtual void OMaddLexedPageEnc(String sEnc)
    {
      OMLexedEnc oEnc;

      lock (this)
      {
        if (sEnc == null)
        {
          throw OMErrors.OMcreate(11, this, "OMaddLexedPageEnc");
        }

        oEnc = new OMLexedEnc(this, sEnc);

        /* we add the most common pages that will be used for */
        /* launched operations, such as add page ref. */

        oEnc.OMaddPackage("com.prideren.omne.pages");

        /* the lexed enc is primed with these pages before it is added */

        oEnc.OMaddPageRef("add_page_ref", "add_page_ref", "no help for now", 0, false);
        oEnc.OMaddPageRef("add_page_tbl", "add_page_tbl", "no help for now", 0, false);
        oEnc.OMaddPageRef("add_package_to_enc", "add_package_to_enc", "no help for now", 0, false);

        if (PRO_oEncMap.Contains(sEnc))
        {
          throw OMErrors.OMcreate(8, this, "OMaddLexedPageEnc");
        }

        PRO_oEncMap[sEnc] = oEnc;

        PRO_oEncList.Add(oEnc);
      }
    }

    /// <summary>
    /// Registers a page encyclopedia built by the caller, stored under the name it reports through
    /// OMgetName.
    /// </summary>
    public virtual void OMaddPageEnc(OMPageEnc oEnc)
    {
      lock (this)
      {
        if (oEnc == null)
        {
          throw OMErrors.OMcreate(11, this, "OMaddPageEnc");
        }

        if (PRO_oEncMap.Contains(oEnc))
        {
          throw OMErrors.OMcreate(8, this, "OMaddPageEnc");
        }

        PRO_oEncMap[oEnc.OMgetName()] = oEnc;

        PRO_oEncList.Add(oEnc);
      }
    }

    /// <summary>
    /// Creates a callback encyclopedia with type literal 1 and registers it; null fails with 11 and
    /// a duplicate name with 8.
    /// </summary>
    public virtual void OMaddCallbackEnc(String sEnc)
    {
      OMEnc oEnc;

      lock (this)
      {
        if (sEnc == null)
        {
          throw OMErrors.OMcreate(11, this, "OMaddCallbackEnc");
        }

        oEnc = new OMEnc(sEnc, 1);

        if (PRO_oEncMap.Contains(sEnc))
        {
          throw OMErrors.OMcreate(8, this, "OMaddCallbackEnc");
        }

        PRO_oEncMap[sEnc] = oEnc;

        PRO_oEncList.Add(oEnc);
      }
    }

    /// <summary>
    /// Registers a caller-built callback encyclopedia under the name it reports.
    /// </summary>
    public virtual void OMaddCallbackEnc(OMEnc oEnc)
    {
      lock (this)
      {
        if (oEnc == null)
        {
          throw OMErrors.OMcreate(11, this, "OMaddCallbackEnc");
        }

        if (PRO_oEncMap.Contains(oEnc))
        {
          throw OMErrors.OMcreate(8, this, "OMaddCallbackEnc");
        }

        PRO_oEncMap[oEnc.OMgetName()] = oEnc;

        PRO_oEncList.Add(oEnc);
      }
    }

    /// <summary>
    /// Unregisters by name and returns the encyclopedia without consulting its reference count;
    /// afterwards lookups by name fail with 7, and OMputEncRef ignores it because it is no longer a
    /// map value.
    /// </summary>
    public virtual OMEnc OMremoveEnc(String sEnc)
    {
      OMEnc oEnc = null;

      lock (this)
      {
        if (sEnc == null)
        {
          throw OMErrors.OMcreate(11, this, "OMremoveEnc");
        }

        if (!PRO_oEncMap.Contains(sEnc))
        {
          throw OMErrors.OMcreate(7, this, "OMremoveEnc");
        }

        oEnc = (OMEnc)PRO_oEncMap[sEnc];
        PRO_oEncMap.Remove(sEnc);
        PRO_oEncList.Remove(oEnc);
      }

      return oEnc;
    }

    /// <summary>
    /// Runs the full teardown with no exception to rethrow, so per-device errors are logged;
    /// nothing happens when PRO_bLicensed is false. lock(this) is held throughout, and the remove
    /// methods take the same monitor again on this thread, which Monitor allows.
    /// </summary>
    public virtual void OMshutdown()
    {
      lock (this)
      {
        if (!PRO_bLicensed) return;

        uninit(null);
      }
    }

    /* logging */

    public virtual bool OMloggingEnabled()
    {
      return PRO_bLogAction;
    }
    /// <summary>
    /// Turns on logAction output; whether it goes to the log, the trace or both still depends on
    /// PRO_iLogAction.
    /// </summary>
    public virtual void OMenableLogging()
    {
      PRO_bLogAction = true;
    }
    public virtual void OMdisableLogging()
    {
      PRO_bLogAction = false;
    }

    /// <summary>
    /// Compares against exactly log_and_trace, log_only and trace_only; anything else fails with 6
    /// and a null string throws NullReferenceException. initOMNEVerse calls this with
    /// MML_LOG_ACTION, so an unknown value there aborts init.
    /// </summary>
    public virtual void OMsetLogAction(String sAction)
    {
      if (sAction.CompareTo("log_and_trace") == 0)
      {
        PRO_iLogAction = LOG_ACTION_TRACE_AND_LOG;
        return;
      }

      if (sAction.CompareTo("log_only") == 0)
      {
        PRO_iLogAction = LOG_ACTION_LOG_ONLY;
        return;
      }

      if (sAction.CompareTo("trace_only") == 0)
      {
        PRO_iLogAction = LOG_ACTION_TRACE_ONLY;
        return;
      }

      throw OMErrors.OMcreate(6, this, "OMsetLogAction");
    }

    /* page logging */

    public virtual bool OMpageLoggingEnabled()
    {
      // Page logging starts disabled after init.
      return PRO_bLogPage;
    }

    public virtual void OMenablePageLogging()
    {
      PRO_bLogPage = true;
    }

    public virtual void OMdisablePageLogging()
    {
      PRO_bLogPage = false;
    }

    /// <summary>
    /// Creates an extra event table with the given duplicate rule and keeps it in
    /// PRO_oCallOutStore, so uninit closes it if it is never returned through OMputCallOut.
    /// </summary>
    public virtual OMCallOut OMgetCallOut(bool bAllowDups)
    {
      OMCallOut oCallOut = new OMCallOut(bAllowDups);
      PRO_oCallOutStore.Add(oCallOut);

      return oCallOut;
    }

    /// <summary>
    /// Returns a table from OMgetCallOut: null fails with 11 and a table not in the store with 7.
    /// It leaves the store before it is closed, so a second call with the same table fails with 7.
    /// </summary>
    public virtual void OMputCallOut(OMCallOut oCallOut)
    {
      if (oCallOut == null)
      {
        throw OMErrors.OMcreate(11, this, "OMputCallOut");
      }

      if (!PRO_oCallOutStore.Contains(oCallOut))
      {
        throw OMErrors.OMcreate(7, this, "OMputCallOut");
      }

      PRO_oCallOutStore.Remove(oCallOut);
      oCallOut.OMclose();
    }

    /// <summary>
    /// Stores or replaces the value for sKey in the synchronized Hashtable; a null key throws
    /// ArgumentNullException.
    /// </summary>
    public virtual void OMstoreObject(String sKey, Object oObj)
    {
      PRO_oObjectStore[sKey] = oObj;
    }

    /// <summary>
    /// Returns null for an unknown key, as the Hashtable indexer does.
    /// </summary>
    public virtual Object OMfetchObject(String sKey)
    {
      return PRO_oObjectStore[sKey];
    }

    /// <summary>
    /// The argument is used as the key of the entry to remove.
    /// </summary>
    public virtual void OMremoveObject(Object oObj)
    {
      PRO_oObjectStore.Remove(oObj);
    }

    public virtual IDictionary OMgetObjectStore()
    {
      // Returns a shallow copy, so callers can enumerate it without affecting the store.
      return new Hashtable(PRO_oObjectStore);
    }

    /* protected members */

    internal OMReaper PRO_oReaper;

    /// <summary>
    /// Name-to-info map; every add and remove method updates it together with PRO_oDeviceList,
    /// which holds the same infos in insertion order for OMgetDeviceList and uninit.
    /// </summary>
    protected internal IDictionary PRO_oDeviceMap;
    /// <summary>
    /// Broadcast device names mapped to themselves, kept beside PRO_oBroadcastDvList, which
    /// OMsendBroadcastMessage walks.
    /// </summary>
    protected internal IDictionary PRO_oBroadcastDvMap;
    /// <summary>
    /// Encyclopedias by name; PRO_oEncList holds the same objects in registration order, which
    /// uninit follows when removing them.
    /// </summary>
    protected internal IDictionary PRO_oEncMap;
    protected internal IList PRO_oDeviceList;
    protected internal IList PRO_oBroadcastDvList;
    protected internal IList PRO_oEncList;
    /// <summary>
    /// Alias names added by OMaddAlias, plus the unique name once addAdminClnt runs.
    /// </summary>
    protected internal IList PRO_oAliases;

    /// <summary>
    /// Default event table behind OMinsertEvent, OMdeleteEvent and OMdisplayEvents; closed by
    /// uninit.
    /// </summary>
    protected internal OMCallOut PRO_oCallOut;

    /// <summary>
    /// admin@domain unless MML_UNIQUE_NAME supplies another value at init.
    /// </summary>
    protected internal String PRO_sUniqueName;
    protected internal String PRO_sAdminName;
    /// <summary>
    /// Admin name with oc appended, computed in init.
    /// </summary>
    protected internal String PRO_sOutputCnnctrName;
    /// <summary>
    /// Device names of the log and process timers created in init.
    /// </summary>
    protected internal String PRO_sLogTimer;
    protected internal String PRO_sProcTimer;
    /// <summary>
    /// Admin client name given to init; while null, OMaddAlias and OMremoveAlias fail with 11.
    /// </summary>
    protected internal String PRO_sAdminClnt;

    protected internal bool PRO_bRecoverable;
    protected internal Object PRO_oCaller;
    protected internal System.DateTime PRO_oStartTime;
    /// <summary>
    /// Set true in init; while true, sends and queue operations naming unknown devices fail with 7
    /// instead of being dropped.
    /// </summary>
    protected internal bool PRO_bOkToRun;

    /// <summary>
    /// PRO_bLogAction switches logAction on; PRO_iLogAction picks log, trace or both.
    /// </summary>
    protected internal bool PRO_bLogAction;
    protected internal int PRO_iLogAction;
    protected internal bool PRO_bLogPage;

    /// <summary>
    /// Monitor used only inside OMgetDeviceInState.
    /// </summary>
    protected internal Object PRO_oDeviceLock;

    protected internal IDictionary PRO_oObjectStore;
    /// <summary>
    /// Event tables handed out by OMgetCallOut and not yet returned.
    /// </summary>
    protected internal IList PRO_oCallOutStore;

    protected internal virtual void logAction(String sLogMsg)
    {
      // Example: with PRO_bLogAction true and PRO_iLogAction 1 the message goes to both OMlog and
      // OMtrace, with 2 only to the trace, with 3 only to the log. Unless MML_LOG_ACTION or
      // OMsetLogAction sets it, PRO_iLogAction keeps its default 0 and matches neither branch.
      if (PRO_bLogAction)
      {
        if (PRO_iLogAction == OMNEVerse.LOG_ACTION_LOG_ONLY
            || PRO_iLogAction == OMNEVerse.LOG_ACTION_TRACE_AND_LOG)
        {
          OMMisc.OMlog(sLogMsg);
        }
        if (PRO_iLogAction == OMNEVerse.LOG_ACTION_TRACE_ONLY
            || PRO_iLogAction == OMNEVerse.LOG_ACTION_TRACE_AND_LOG)
        {
          OMMisc.OMtrace(sLogMsg);
        }
      }
    }

    /// <summary>
    /// Shared body of the plain, Tnl and broadcast client adds. It validates names and a positive
    /// frequency, resolves the stream callback (type 3) and optional open, close and end-notify
    /// callbacks (type 5), attaches a counted page encyclopedia reference, and registers the info
    /// in the device map and list, plus the broadcast collections when bBroadcast is set.
    /// </summary>
    protected void initAddClient(String sName,
                                 String sPhysicalName,
                                 String sProxyAddr,
                                 String sRelatedDevice,
                                 String sPageEnc,
                                 String sCBEnc,
                                 String sCallback,
                                 String sFinishOpen,
                                 String sStartClose,
                                 String sEndNotify,
                                 String sSalvager,
                                 long lFrequency,
                                 Object oContext,
                                 bool bBroadcast,
                                 int iProtocol,
                                 int iEncoding)
    {
      lock (this)
      {
        OMIODeviceInfo oIODevInfo;
        OMStdStreamCB oStreamCB = null;
        OMStdOpenCloseCB oFinishOpenCB = null;
        OMStdOpenCloseCB oStartCloseCB = null;
        OMStdOpenCloseCB oEndNotifyCB = null;

        if (sName == null || sCBEnc == null || sCallback == null)
        {
          throw OMErrors.OMcreate(11, this, "initAddClient");
        }

        // Example: the three-argument OMaddClient passes RECOVER_FREQUENCY, 4000, which passes; a
        // caller passing 0 fails here with 6.
        if (lFrequency <= 0)
        {
          throw OMErrors.OMcreate(6, this, "initAddClient");
        }

        if (PRO_oDeviceMap.Contains(sName))
        {
          throw OMErrors.OMcreate(8, this, "initAddClient");
        }

        try
        {
          oStreamCB = (OMStdStreamCB)createCB(sCBEnc, sCallback,
              3);

          if (sPageEnc != null)
          {
            oStreamCB.OMsetPageEnc(OMgetPageEncRef(sPageEnc));
          }

          if (sFinishOpen != null && sFinishOpen.Length != 0)
          {
            oFinishOpenCB = (OMStdOpenCloseCB)createCB(sCBEnc,
                sFinishOpen, 5);
          }

          if (sStartClose != null && sStartClose.Length != 0)
          {
            oStartCloseCB = (OMStdOpenCloseCB)createCB(sCBEnc,
                sStartClose, 5);
          }

          if (sEndNotify != null && sEndNotify.Length != 0)
          {
            oEndNotifyCB = (OMStdOpenCloseCB)createCB(sCBEnc, sEndNotify,
                5);
          }

          oIODevInfo = new OMIODeviceInfo(sName, sPhysicalName,
              sProxyAddr, sRelatedDevice, bBroadcast,
              oStreamCB, oFinishOpenCB, oStartCloseCB,
              oEndNotifyCB, sSalvager, oContext,
              1, lFrequency, sName, this,
              OMTags.DEFAULT_PRIORITY, iProtocol, iEncoding);
        }
        catch (OMException e)
        {
          throw OMErrors.OMappend(e, 1004,
              this, "initAddClient");
        }

        try
        {
          PRO_oDeviceMap[sName] = oIODevInfo;
          PRO_oDeviceList.Add(oIODevInfo);

          // The device and broadcast entries are added in the same lock(this) block, so both
          // appear together.
          if (bBroadcast)
          {
            PRO_oBroadcastDvMap[sName] = sName;
            PRO_oBroadcastDvList.Add(oIODevInfo);
          }
        }
        catch (Exception)
        {
          throw OMErrors.OMcreate(1011, this, "initAddClient");
        }

        logAction("added client " + sName);
      }
    } /* initAddClient() */

    /// <summary>
    /// Opens a registered CLIENT_TYPE IO device by constructing an OMIOClientDevice with the
    /// requested blocking-mode literal and the protocol and encoding stored at add time. Errors
    /// carry the name OMopenClient for both the blocking and the async entry point, and there is no
    /// state reset on failure.
    /// </summary>
    protected internal virtual void initOpenClient(String sName,
                                                   int iBlockingMode)
    {
      OMDeviceInfo oDvInfo = OMgetDeviceInState(sName, OMDeviceInfo.ANY, 6, true);

      if (oDvInfo == null)
      {
        throw OMErrors.OMcreate(7, this, "OMopenClient");
      }

      try
      {
        if (oDvInfo.OMgetType() != OMDeviceInfo.IO)
        {
          throw OMErrors.OMcreate(6, this, "OMopenClient");
        }

        if (oDvInfo.OMgetState() == OMStatus.DEVICE_OPEN)
        {
          throw OMErrors.OMcreate(
              8, this, "OMopenClient");
        }

        if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
        {
          throw OMErrors.OMcreate(10, this, "OMopenClient");
        }

        OMIODeviceInfo oIODevInfo = (OMIODeviceInfo)oDvInfo;

        if (oIODevInfo.OMgetIOType() != OMIODeviceInfo.CLIENT_TYPE)
        {
          throw OMErrors.OMcreate(6, this, "OMopenClient");
        }

        // Built from the info's physical name, proxy, callbacks, context and controller; no
        // reference is kept here.
        new OMIOClientDevice(oIODevInfo.OMgetDeviceName(),
            oIODevInfo.OMgetPhysicalName(), oIODevInfo.OMgetProxy(),
            (OMStreamCallback)oIODevInfo.OMgetCallback(),
            oIODevInfo.OMgetFinishOpen(), oIODevInfo.OMgetContext(),
            oIODevInfo.OMgetController(), oIODevInfo, iBlockingMode,
            oIODevInfo.OMgetProtocol(), oIODevInfo.OMgetEncoding());
      }
      catch (OMException e)
      {
        throw OMErrors.OMappend(e, 1004,
                                this, "OMopenClient");
      }
      finally
      {
        oDvInfo.OMunlockState();
      }

      logAction("opened client " + sName);
    } /* initOpenClient() */

    /// <summary>
    /// Shared body of the server and broadcast-server adds. Servers use their own name as physical
    /// name, with no proxy, no salvager and frequency 0, so no positive-frequency check applies;
    /// the caller's thread priority is stored for OMopenServer.
    /// </summary>
    protected void initAddServer(String sName,
                                 String sRelatedDevice,
                                 String sPageEnc,
                                 String sCBEnc,
                                 String sCallback,
                                 String sFinishOpen,
                                 String sStartClose,
                                 String sEndNotify,
                                 Object oContext,
                                 ThreadPriority iPriority,
                                 bool bBroadcast)
    {
      lock (this)
      {
        OMIODeviceInfo oIODevInfo;
        OMStdStreamCB oStreamCB = null;
        OMStdOpenCloseCB oFinishOpenCB = null;
        OMStdOpenCloseCB oStartCloseCB = null;
        OMStdOpenCloseCB oEndNotifyCB = null;

        if (sName == null || sCBEnc == null || sCallback == null)
        {
          throw OMErrors.OMcreate(11, this, "initAddServer");
        }

        if (PRO_oDeviceMap.Contains(sName))
        {
          throw OMErrors.OMcreate(8, this, "initAddServer");
        }

        try
        {
          oStreamCB = (OMStdStreamCB)createCB(sCBEnc, sCallback,
              3);

          if (sPageEnc != null)
          {
            oStreamCB.OMsetPageEnc(OMgetPageEncRef(sPageEnc));
          }

          if (sFinishOpen != null && sFinishOpen.Length != 0)
          {
            oFinishOpenCB = (OMStdOpenCloseCB)createCB(sCBEnc,
                sFinishOpen, 5);
          }

          if (sStartClose != null && sStartClose.Length != 0)
          {
            oStartCloseCB = (OMStdOpenCloseCB)createCB(sCBEnc,
                sStartClose, 5);
          }

          if (sEndNotify != null && sEndNotify.Length != 0)
          {
            oEndNotifyCB = (OMStdOpenCloseCB)createCB(sCBEnc,
                sEndNotify, 5);
          }

          oIODevInfo = new OMIODeviceInfo(sName, sName, null,
              sRelatedDevice, bBroadcast,
              oStreamCB, oFinishOpenCB, oStartCloseCB,
              oEndNotifyCB, null, oContext,
              2, (long)0, null,
              this, iPriority, 17, 1);
        }
        catch (OMException e)
        {
          throw OMErrors.OMappend(e, 1004,
                                  this, "initAddServer");
        }

        try
        {
          PRO_oDeviceMap[sName] = oIODevInfo;
          PRO_oDeviceList.Add(oIODevInfo);

          if (bBroadcast)
          {
            PRO_oBroadcastDvMap[sName] = sName;
            PRO_oBroadcastDvList.Add(oIODevInfo);
          }
        }
        catch (Exception)
        {
          throw OMErrors.OMcreate(1011, this, "initAddServer");
        }

        logAction("added server " + sName);
      }
    }

    /// <summary>
    /// Shared body of the connector adds. The connector callback must resolve to type 1; it
    /// receives a counted reference to the callback encyclopedia, the admin callback name as its
    /// stream callback and the page encyclopedia name as its stream encyclopedia. OMremoveConnector
    /// gives back the encyclopedia reference and unsets the stream encyclopedia.
    /// </summary>
    protected void initAddConnector(String sName,
                                    String sPhysicalDevice,
                                    String sRelatedDevice,
                                    String sCBEnc,
                                    String sPageEnc,
                                    String sCnnctrCallback,
                                    String sAdminCallback,
                                    String sFinishOpen,
                                    String sStartClose,
                                    Object oContext,
                                    bool bBroadcast,
                                    int iProtocol)
    {
      lock (this)
      {
        OMConnectorInfo oCnnctrInfo;
        OMStdCnnctrCB oConnectorCB = null;
        OMStdOpenCloseCB oFinishOpenCB = null;
        OMStdOpenCloseCB oStartCloseCB = null;

        // The admin callback name is required even though here it is only stored as a string on
        // the connector callback.
        if (sName == null || sCBEnc == null || sCnnctrCallback == null
            || sAdminCallback == null)
        {
          throw OMErrors.OMcreate(11, this, "initAddConnector");
        }

        if (PRO_oDeviceMap.Contains(sName))
        {
          throw OMErrors.OMcreate(8, this, "initAddConnector");
        }

        try
        {
          oConnectorCB = (com.prideren.omne.callbacks.OMStdCnnctrCB)
              createCB(sCBEnc, sCnnctrCallback, 1);

          // OMgetCallbackEncRef raises the count that OMremoveConnector later lowers with
          // OMputEncRef.
          oConnectorCB.OMsetCallbackEnc(OMgetCallbackEncRef(sCBEnc));
          oConnectorCB.OMsetStreamCB(sAdminCallback);

          if (sPageEnc != null)
          {
            oConnectorCB.OMsetStreamEnc(sPageEnc);
          }

          if (sFinishOpen != null && sFinishOpen.Length != 0)
          {
            oFinishOpenCB = (OMStdOpenCloseCB)createCB(sCBEnc,
                sFinishOpen, 5);
          }

          if (sStartClose != null && sStartClose.Length != 0)
          {
            oStartCloseCB = (OMStdOpenCloseCB)createCB(sCBEnc,
                sStartClose, 5);
          }

          oCnnctrInfo = new OMConnectorInfo(sName, sPhysicalDevice,
              sRelatedDevice, bBroadcast,
              oConnectorCB, oFinishOpenCB,
              oStartCloseCB, oContext, this, iProtocol);
        }
        catch (OMException e)
        {
          throw OMErrors.OMappend(e, 1004,
              this, "initAddConnector");
        }

        try
        {
          PRO_oDeviceMap[sName] = oCnnctrInfo;
          PRO_oDeviceList.Add(oCnnctrInfo);
        }
        catch (Exception)
        {
          throw OMErrors.OMcreate(1011, this, "initAddConnector");
        }

        logAction("added connector " + sName);
      }
    }

    /// <summary>
    /// Output files need only a name: there is no stream callback or page encyclopedia, and sCBEnc
    /// is consulted only when an open or close callback is named. Example: a finish-open name with
    /// a null sCBEnc reaches OMgetEnc, fails with 11 and is appended with 1004.
    /// </summary>
    protected void initAddOutputFile(String sName,
                                     String sPhysicalName,
                                     String sRelatedDevice,
                                     String sCBEnc,
                                     String sFinishOpen,
                                     String sStartClose,
                                     bool bBroadcast)
    {
      lock (this)
      {
        OMIODeviceInfo oIODevInfo;
        OMStdOpenCloseCB oFinishOpenCB = null;
        OMStdOpenCloseCB oStartCloseCB = null;

        if (sName == null)
        {
          throw OMErrors.OMcreate(11, this, "initAddOutputFile");
        }

        if (PRO_oDeviceMap.Contains(sName))
        {
          throw OMErrors.OMcreate(8, this, "initAddOutputFile");
        }

        try
        {
          if (sFinishOpen != null && sFinishOpen.Length != 0)
          {
            oFinishOpenCB = (OMStdOpenCloseCB)createCB(sCBEnc,
                sFinishOpen, 5);
          }

          if (sStartClose != null && sStartClose.Length != 0)
          {
            oStartCloseCB = (OMStdOpenCloseCB)createCB(sCBEnc,
                sStartClose, 5);
          }

          /* physical name is the file name in this case and there is
             no proxy; the standard protocol is used for output files */

          oIODevInfo = new OMIODeviceInfo(sName, sPhysicalName, null,
              sRelatedDevice, bBroadcast, null,
              oFinishOpenCB, oStartCloseCB, null, null, null,
              4, (long)0, sName,
              this, OMTags.DEFAULT_PRIORITY, 17, 1);
        }
        catch (OMException e)
        {
          throw OMErrors.OMappend(e, 1004,
                                  this, "initAddOutputFile");
        }

        try
        {
          PRO_oDeviceMap[sName] = oIODevInfo;
          PRO_oDeviceList.Add(oIODevInfo);

          if (bBroadcast)
          {
            PRO_oBroadcastDvMap[sName] = sName;
            PRO_oBroadcastDvList.Add(oIODevInfo);
          }
        }
        catch (Exception)
        {
          throw OMErrors.OMcreate(1011, this, "initAddOutputFile");
        }

        logAction("added output file " + sName);

      } /* lock (this) */
    } /* initAddOutputFile() */

    /* protected constructor: subclass ctor's should call this */

    protected internal OMNEVerse(String sAdminName,
                                 String sDmnSrvrAddr,
                                 String sLocBrokAddr,
                                 String sLoggerAddr,
                                 String sDomainName,
                                 String sLogType,
                                 String sLogFile,
                                 String sLogDir,
                                 String sAdminClnt,
                                 String sAdminCertFile,
                                 String sAdminCertName,
                                 Object oCaller,
                                 bool bStartReaper,
                                 bool bOpenCnnctrs,
                                 bool bOpenAdminClnt,
                                 bool bEncryptedAdminClnt,
                                 bool bUseLexedEnc,
                                 bool bDeviceLogging)
    {
      // Constructor for subclasses with every option, including device logging; like the public
      // ones it passes any init failure to uninit, which rethrows it.
      try
      {
        initOMNEVerse(sAdminName, sDmnSrvrAddr, sLocBrokAddr,
                      sLoggerAddr, sDomainName, sLogType, sLogFile,
                      sLogDir, sAdminClnt, sAdminCertFile, sAdminCertName,
                      oCaller,
                      bStartReaper,
                      bOpenCnnctrs,
                      bOpenAdminClnt,
                      bEncryptedAdminClnt,
                      bUseLexedEnc,
                      bDeviceLogging);
      }
      catch (Exception oExc)
      {
        uninit(oExc);
      }
    }

    /// <summary>
    /// Builds all controller state in a fixed order: argument checks, fields and synchronized
    /// collections, process name and MML_ environment values, unique name, logger, optional reaper,
    /// then encyclopedias, admin connector, timers, default event table and admin client.
    /// Encyclopedias come before any device because createCB resolves every callback through the
    /// callbacks encyclopedia.
    /// </summary>
    protected internal virtual void initOMNEVerse(String sAdminName,
                                                  String sDmnSrvrAddr,
                                                  String sLocBrokAddr,
                                                  String sLoggerAddr,
                                                  String sDomainName,
                                                  String sLogType,
                                                  String sLogFile,
                                                  String sLogDir,
                                                  String sAdminClnt,
                                                  String sAdminCertFile,
                                                  String sAdminCertName,
                                                  Object oCaller,
                                                  bool bRecoverable,
                                                  bool bOpenCnnctrs,
                                                  bool bOpenAdminClnt,
                                                  bool bEncryptedAdminClnt,
                                                  bool bUseLexedEnc,
                                                  bool bDeviceLogging)
    {
      OMPageEnc oPageEnc = null;
      OMEnc oCBEnc = null;

      /* checking here for licensed since init can be called from ctor's
         and elswhere.  makes sense to block no matter how init called
       */

      if (!PRO_bLicensed)
      {
        throw OMErrors.OMcreate(13, this, "initOMNEVerse");
      }

      // Admin name, domain server, broker, logger and domain name are mandatory; log type, file
      // and directory may be null.
      if (sAdminName == null || sDmnSrvrAddr == null || sLoggerAddr == null
          || sDomainName == null || sLocBrokAddr == null)
      {
        throw OMErrors.OMcreate(11, this, "initOMNEVerse");
      }

      // Opening the admin client needs its name and certificate name even when the client is not
      // encrypted.
      if (bOpenAdminClnt)
      {
        if (sAdminClnt == null || sAdminCertName == null)
        {
          throw OMErrors.OMcreate(11, this, "initOMNEVerse");
        }
      }

      PRO_sLogTimer = "log_timer";
      PRO_sProcTimer = "process_log_timer";
      PRO_sAdminName = sAdminName;
      PRO_sAdminClnt = sAdminClnt;
      // Example: admin name adm gives output connector name admoc.
      PRO_sOutputCnnctrName = PRO_sAdminName + "oc";

      /***** INIT HASHTABLES *******/

      PRO_oDeviceMap = Hashtable.Synchronized(new Hashtable());
      // The Synchronized wrappers serialise each individual call; sequences such as adding to the
      // map and then to the list rely on lock(this) instead.
      PRO_oBroadcastDvMap = Hashtable.Synchronized(new Hashtable());
      PRO_oEncMap = Hashtable.Synchronized(new Hashtable());

      /***** INIT LISTS *******/

      PRO_oDeviceList = ArrayList.Synchronized(new ArrayList());
      PRO_oBroadcastDvList = ArrayList.Synchronized(new ArrayList());
      PRO_oEncList = ArrayList.Synchronized(new ArrayList());
      PRO_oAliases = ArrayList.Synchronized(new ArrayList());
      PRO_oCallOutStore = ArrayList.Synchronized(new ArrayList());

      /***** INIT OBJECT STORE *******/

      PRO_oObjectStore = Hashtable.Synchronized(new Hashtable());

      /***** INIT variables *******/
      PRO_oStartTime = System.DateTime.Now;
      // bRecoverable is the value the constructors call bStartReaper; it decides whether a reaper
      // is built here and gates the reaper stop in uninit.
      PRO_bRecoverable = bRecoverable;
      PRO_oCaller = oCaller;
      PRO_bOkToRun = true;
      // Device logging decides from the start whether logAction writes anything.
      PRO_bLogAction = bDeviceLogging;
      PRO_bLogPage = false;
      // A fresh monitor per instance, locked only by OMgetDeviceInState.
      PRO_oDeviceLock = new Object();

      /* first set process name, MML_ env vars, and unique name */

      OMMisc.OMsetProcName(PRO_sAdminName);

      // Published through OMMisc.OMsetEnv so later OMMisc.OMgetEnv reads return the values this
      // instance was built with.
      OMMisc.OMsetEnv("MML_DMN_SRVR_ADDR", sDmnSrvrAddr);
      OMMisc.OMsetEnv("MML_LOC_BROK_ADDR", sLocBrokAddr);
      OMMisc.OMsetEnv("MML_LOGGER_ADDR", sLoggerAddr);
      OMMisc.OMsetEnv("MML_DOMAIN_NAME", sDomainName);
      OMMisc.OMsetEnv("MML_LOG_TYPE", sLogType);

      // File and directory are written only when given, so a null argument leaves any existing
      // value in place.
      if (sLogFile != null)
      {
        OMMisc.OMsetEnv("MML_LOG_FILE", sLogFile);
      }

      if (sLogDir != null)
      {
        OMMisc.OMsetEnv("MML_LOG_FILE_DIR", sLogDir);
      }

      String s;

      // Example: admin name adm and domain dom give adm@dom unless MML_UNIQUE_NAME is set.
      if ((s = OMMisc.OMgetEnv("MML_UNIQUE_NAME")) == null)
      {
        s = PRO_sAdminName + "@" + sDomainName;
      }

      OMsetUniqueName(s); /* admin@domain */

      // Records version entries with OMMisc for the exceptions and verse components.
      OMMisc.OMappendVersion("OmneExceptions", "18.8.0.0 (.NET)");
      OMMisc.OMappendVersion("OmneVerse", "18.8.0.0 (.NET)");

      /***** INIT Logger *******/

      OMMisc.OMsetLogger(new OMLogger(s));

      String s1;

      // An unrecognised MML_LOG_ACTION value throws 6 from OMsetLogAction and ends init.
      if ((s1 = OMMisc.OMgetEnv("MML_LOG_ACTION")) != null)
      {
        OMsetLogAction(s1);
      }

      // The reaper is only created here; OMpostNotify triggers it and uninit stops it.
      if (bRecoverable)
      {
        try
        {
          PRO_oReaper = new OMReaper(this);
        } catch (OMException e) {
          throw OMErrors.OMappend(e, 1004,
                                  this, "initOMNEVerse");
        }
      }

      /**********************************************************/
      /* new page and callback encyclopedia objects */
      /**********************************************************/

      try
      {
        // bUseLexedEnc picks which class is registered under PAGES_ENC_NAME; both are OMPageEnc
        // instances, so OMaddPageEnc accepts either.
        if (bUseLexedEnc)
        {
          oPageEnc = new com.prideren.omne.om.OMLexedEnc(this, PAGES_ENC_NAME);
        }
        else
        {
          oPageEnc = new OMPageEnc(this, PAGES_ENC_NAME);
        }

        // Callback encyclopedia created with type literal 1, the same form
        // OMaddCallbackEnc(String) uses.
        oCBEnc = new OMEnc(CALLBACKS_ENC_NAME, 1);
        oPageEnc.OMaddPackage("com.prideren.omne.pages");
        oCBEnc.OMaddPackage("com.prideren.omne.callbacks");
        OMaddPageEnc(oPageEnc);
        OMaddCallbackEnc(oCBEnc);
        // setHelpList and setCallBackList add the page and callback names that later lookups by
        // name depend on.
        setHelpList(oPageEnc);
        setCallBackList(oCBEnc);

        /*  establish connector for name collection service */

        if (bOpenCnnctrs)
        {
          // The admin connector is added, opened and enabled under the admin name.
          addAdminCnnctr(PRO_sAdminName);
        }

        // Timers are added only after both encyclopedias exist, since their callbacks are resolved
        // by name.
        addLogTimer(PRO_sLogTimer);

        addProcTimer(PRO_sProcTimer);
        // The default event table exists only from here on; OMinsertEvent before this point finds
        // PRO_oCallOut null.
        PRO_oCallOut = new OMCallOut(true);

        if (bOpenAdminClnt)
        {
          // The admin client comes last; addAdminClnt answers a failed connection by flagging the
          // client for recovery instead of throwing.
          addAdminClnt(PRO_sAdminClnt, bEncryptedAdminClnt, sAdminCertFile,
              sAdminCertName);
        }
      }
      catch (OMException e)
      {
        // An OMException from any of these steps is appended with 1004; the constructors then hand
        // it to uninit.
        throw OMErrors.OMappend(e, 1004, this, "initOMNEVerse");
      }
    }

    /// <summary>
    /// Tears everything down in order: devices, encyclopedias, reaper, default event table, extra
    /// event tables, trace file. A null oToThrow means an orderly shutdown whose per-device errors
    /// are logged; a non-null one means init failed, those errors stay silent and oToThrow is
    /// rethrown at the end.
    /// </summary>
    protected internal virtual void uninit(Exception oToThrow)
    {
      OMDeviceInfo oDvInfo = null;
      OMIODeviceInfo oIODvInfo = null;
      IList oList = null;
      String sName = null;

      // PRO_oCallOutStore is created after the device and encyclopedia collections, so a null
      // store means none of the registries used below exist yet.
      if (PRO_oCallOutStore == null && oToThrow != null) throw oToThrow; /* init failed before the lists were made */

      // Works on a copy because each extinguish call removes its device from PRO_oDeviceList.
      oList = new ArrayList(OMgetDeviceList());

      if (oList != null)
      {
        for (int i = 0; i < oList.Count; i++)
        {
          oDvInfo = (OMDeviceInfo)oList[i];
          try
          {
            int iType = oDvInfo.OMgetType();
            // Type literals 1 to 5 choose the teardown routine and an IO device is further split
            // by its IO type; a device matching none of the branches stays registered.
            if (iType == 1)
            {
              extinguishTimer(oDvInfo);
            }
            else if (iType == 4)
            {
              extinguishQueue(oDvInfo);
            }
            else if (iType == 5)
            {
              extinguishExt(oDvInfo);
            }
            else if (iType == 3)
            {
              extinguishConnector(oDvInfo);
            }
            else if (iType == 2)
            {
              oIODvInfo = (OMIODeviceInfo)oDvInfo;
              int iIOType = oIODvInfo.OMgetIOType();

              if (iIOType == OMIODeviceInfo.CLIENT_TYPE)
              {
                extinguishClient(oDvInfo);
              }
              else if (iIOType == OMIODeviceInfo.SERVER_TYPE)
              {
                extinguishServer(oDvInfo);
              }
              else if (iIOType == OMIODeviceInfo.INPUT_FILE_TYPE)
              {
                extinguishInputFile(oDvInfo);
              }
              else if (iIOType == OMIODeviceInfo.OUTPUT_FILE_TYPE)
              {
                extinguishOutputFile(oDvInfo);
              }
            }
          }
          catch (Exception oe)
          {
            // During an init failure these errors are not logged, so the original exception is the
            // one reported.
            if (oToThrow == null)
            {
              OMMisc.OMlog(this + "(" + Thread.CurrentThread + ") " + "in shutdown of device " +
                           oDvInfo.OMgetDeviceName() + " : " + oe);
            }
          }
        }

        logAction("removed all devices");
      }

      // Encyclopedias are removed by name only after all devices, so the reference returns made by
      // the device removals above have already happened.
      oList = new ArrayList(OMgetEncList());

      if (oList != null)
      {
        for (int i = 0; i < oList.Count; i++)
        {
          try
          {
            sName = ((OMEnc)oList[i]).OMgetName();
            OMremoveEnc(sName);
          }
          catch (Exception oe)
          {
            if (oToThrow == null)
            {
              OMMisc.OMlog(this + "(" + Thread.CurrentThread + ") " + "while removing encyclopedia " +
                           sName + " : " + oe);
            }
          }
        }

        logAction("removed all encyclopaedias.");
      }

      // Both the recoverable flag and the reaper field are checked before stopping it.
      if (OMgetRecoverableFlag() && PRO_oReaper != null)
      {
        PRO_oReaper.OMstop();
        logAction("stopped reaper");
      }

      if (PRO_oCallOut != null)
      {
        PRO_oCallOut.OMclose();
        logAction("closed event table");
      }

      // OMputCallOut removes entry 0 each time, so the loop ends once every table handed out by
      // OMgetCallOut has been closed.
      while (PRO_oCallOutStore.Count > 0)
      {
        OMputCallOut((OMCallOut)PRO_oCallOutStore[0]);
      }

      logAction("closed all other event tables");

      // The trace file is released after all devices and tables are gone.
      OMMisc.OMunsetTraceFile();

      if (oToThrow != null)
      {
        throw oToThrow;
      }
    }

    /// <summary>
    /// OMopenTimer accepts only CLOSED and OMenableTimer only OPEN, so add, open and enable must
    /// run in this sequence.
    /// </summary>
    protected internal virtual void addLogTimer(String sName)
    {
      OMaddTimer(sName, null, OMNEVerse.LOG_TIMER_FREQUENCY,
                 CALLBACKS_ENC_NAME, LOG_TIMER_CALLBACK, null,
                 null, null);
      OMopenTimer(sName);
      OMenableTimer(sName);
    }

    /// <summary>
    /// Same add, open, enable sequence for the process timer.
    /// </summary>
    protected internal virtual void addProcTimer(String sName)
    {
      OMaddTimer(sName, null, OMNEVerse.PROC_TIMER_FREQUENCY,
                 CALLBACKS_ENC_NAME, PROC_TIMER_CALLBACK, null,
                 null, null);
      OMopenTimer(sName);
      OMenableTimer(sName);
    }

    /// <summary>
    /// Registers the unique name as an alias paired with run_page, adds the admin client as SSL or
    /// plain with input and output recovery enabled, and tries to open it. The alias is added
    /// directly, without the register message OMaddAlias would send.
    /// </summary>
    protected internal virtual void addAdminClnt(String sName,
                                                 bool bEncrypted,
                                                 String sCertFile,
                                                 String sCertName)
    {
      /* add this unique name as an alias */

      PRO_oAliases.Add(OMgetUniqueName());
      OMgetEnc(PAGES_ENC_NAME).OMaddPageRef(OMgetUniqueName(), "run_page");

      if (bEncrypted)
      {
        // Proxy from MML_REP_PROXY_ADDR, salvager SALVAGER_CALLBACK, frequency 30000 and encoding
        // 1 are the same in both branches.
        OMaddSslClient(OMNEVerse.ADMIN_CLNT_NAME, sName,
                       OMMisc.OMgetEnv("MML_REP_PROXY_ADDR"), null, sCertFile,
                       sCertName,
                       OMNEVerse.PAGES_ENC_NAME, OMNEVerse.CALLBACKS_ENC_NAME,
                       OMNEVerse.ADMIN_CALLBACK, OMNEVerse.ADMIN_FINISH_OPEN_CALLBACK,
                       null, null, OMNEVerse.SALVAGER_CALLBACK, 30000, null,
                       1);
      }
      else
      {
        OMaddClient(OMNEVerse.ADMIN_CLNT_NAME, sName,
                    OMMisc.OMgetEnv("MML_REP_PROXY_ADDR"), null,
                    OMNEVerse.PAGES_ENC_NAME, OMNEVerse.CALLBACKS_ENC_NAME,
                    OMNEVerse.ADMIN_CALLBACK, OMNEVerse.ADMIN_FINISH_OPEN_CALLBACK,
                    null, null, OMNEVerse.SALVAGER_CALLBACK, 30000, null,
                    1);
      }

      // Recovery is enabled while the client is still closed, which OMenableInputRecovery and
      // OMenableOutputRecovery allow.
      OMenableInputRecovery(OMNEVerse.ADMIN_CLNT_NAME);
      OMenableOutputRecovery(OMNEVerse.ADMIN_CLNT_NAME);

      try
      {
        if (bEncrypted)
        {
          OMopenSslClient(OMNEVerse.ADMIN_CLNT_NAME);
        }
        else
        {
          OMopenClient(OMNEVerse.ADMIN_CLNT_NAME);
        }
      }
      catch (OMException)
      {
        /* could not connect now: flag the device for recovery */

        OMDeviceInfo oDvInfo = OMgetDeviceInState(OMNEVerse.ADMIN_CLNT_NAME, OMDeviceInfo.ANY, OMDeviceInfo.IO, false);
        // A failed connect leaves the client registered; its recovery flag is set and OMpostNotify
        // logs the failure, clears the info and triggers the reaper, so init still completes.
        oDvInfo.OMsetRecoveryFlag();
        OMpostNotify(OMNEVerse.ADMIN_CLNT_NAME);
      }
    }

    /// <summary>
    /// Connector named after the admin, with CONNECTOR_CALLBACK and ADMIN_CALLBACK, added, opened
    /// and enabled in the order the state checks require.
    /// </summary>
    protected internal virtual void addAdminCnnctr(String sName)
    {
      OMaddConnector(sName, sName, null,
                     OMNEVerse.CALLBACKS_ENC_NAME,
                     OMNEVerse.PAGES_ENC_NAME,
                     OMNEVerse.CONNECTOR_CALLBACK,
                     OMNEVerse.ADMIN_CALLBACK, "",
                     "", null);
      OMopenConnector(sName);
      OMenableConnector(sName);
    }

    /// <summary>
    /// Broadcast connector variant with BROADCAST_CALLBACK and no page encyclopedia, brought up the
    /// same way.
    /// </summary>
    protected internal virtual void addOutputCnnctr(String sName)
    {
      OMaddBroadcastConnector(sName, sName, null,
                              OMNEVerse.CALLBACKS_ENC_NAME,
                              null,
                              OMNEVerse.CONNECTOR_CALLBACK,
                              OMNEVerse.BROADCAST_CALLBACK, "",
                              "", null);
      OMopenConnector(sName);
      OMenableConnector(sName);
    }

    /// <summary>
    /// Resolves a callback name in the callback encyclopedia sEnc and checks its kind. A lookup
    /// failure bumps the encyclopedia's no_known_object failure meter and is rethrown unchanged; a
    /// kind other than iType fails with 6; a success bumps the success meter for that name and sets
    /// this controller on the callback. Example: a name whose callback reports type 2, requested
    /// with iType 3, is found, counted as neither success nor failure, and rejected with 6.
    /// </summary>
    protected OMStdCB createCB(String sEnc,
                               String sCallback,
                               int iType)
    {
      OMStdCB oCB;
      OMEnc oEnc = OMgetCallbackEnc(sEnc);

      try
      {
        oCB = (OMStdCB)oEnc.OMgetObject(sCallback);
      }
      catch (OMException e)
      {
        oEnc.OMincFailureMeters("no_known_object");
        throw e;
      }

      if (oCB.OMgetType() != iType)
      {
        throw OMErrors.OMcreate(6, this, "createCallback");
      }

      oEnc.OMincSuccessMeters(sCallback);

      oCB.OMsetController(this);

      return oCB;
    }

    /// <summary>
    /// Brings a timer down through the public disable, close and remove methods, in the order their
    /// state checks demand, and never throws: each failure is wrapped in an OMException with code
    /// 1009 only to get its text, gathered in oExcBuf and logged once at the end. Example: if close
    /// fails, remove still runs and fails with 9 because the timer is not CLOSED, and both texts
    /// are logged together.
    /// </summary>
    protected internal virtual void extinguishTimer(OMDeviceInfo oDvInfo)
    {
      OMException oExc = null;
      StringBuilder oExcBuf = new StringBuilder();
      bool bError = false;

      if (oDvInfo.OMisDeviceEnabled())
      {
        try
        {
          OMdisableTimer(oDvInfo.OMgetDeviceName());
        } catch (Exception e) {
          bError = true;
          oExc = new OMException(1009, e.ToString());
          oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
        }
      }

      // The state is read again after disabling; only a non-CLOSED timer is closed.
      if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
      {
        try
        {
          OMcloseTimer(oDvInfo.OMgetDeviceName());
        } catch (Exception e) {
          bError = true;
          oExc = new OMException(1009, e.ToString());
          oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
        }
      }

      try
      {
        OMremoveTimer(oDvInfo.OMgetDeviceName());
      } catch (Exception oe) {
        bError = true;
        oExc = new OMException(1009, oe.ToString());
        oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
      }

      if (bError)
      {
        OMMisc.OMlog(oExcBuf.ToString());
      }
    } /* extinguishTimer() */

    /// <summary>
    /// Queue version of extinguishTimer, with the same order and error collection.
    /// </summary>
    protected void extinguishQueue(OMDeviceInfo oDvInfo)
    {
      OMException oExc = null;
      StringBuilder oExcBuf = new StringBuilder();
      bool bError = false;

      if (oDvInfo.OMisDeviceEnabled())
      {
        try
        {
          OMdisableQueue(oDvInfo.OMgetDeviceName());
        } catch (Exception e) {
          bError = true;
          oExc = new OMException(1009, e.ToString());
          oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
        }
      }

      if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
      {
        try
        {
          OMcloseQueue(oDvInfo.OMgetDeviceName());
        } catch (Exception e) {
          bError = true;
          oExc = new OMException(1009, e.ToString());
          oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
        }
      }

      try
      {
        OMremoveQueue(oDvInfo.OMgetDeviceName());
      } catch (Exception oe) {
        bError = true;
        oExc = new OMException(1009, oe.ToString());
        oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
      }

      if (bError)
      {
        OMMisc.OMlog(oExcBuf.ToString());
      }
    }

    /// <summary>
    /// External-device version, using OMdisableExt, OMcloseExt and OMremoveExt.
    /// </summary>
    protected void extinguishExt(OMDeviceInfo oDvInfo)
    {
      OMException oExc = null;
      StringBuilder oExcBuf = new StringBuilder();
      bool bError = false;

      if (oDvInfo.OMisDeviceEnabled())
      {
        try
        {
          OMdisableExt(oDvInfo.OMgetDeviceName());
        } catch (Exception e) {
          bError = true;
          oExc = new OMException(1009, e.ToString());
          oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
        }
      }

      if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
      {
        try
        {
          OMcloseExt(oDvInfo.OMgetDeviceName());
        } catch (Exception e) {
          bError = true;
          oExc = new OMException(1009, e.ToString());
          oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
        }
      }

      try
      {
        OMremoveExt(oDvInfo.OMgetDeviceName());
      } catch (Exception oe) {
        bError = true;
        oExc = new OMException(1009, oe.ToString());
        oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
      }

      if (bError)
      {
        OMMisc.OMlog(oExcBuf.ToString());
      }
    }

    /// <summary>
    /// Connector version; the enabled test here uses OMisDeviceEnabled, while OMcloseConnector
    /// itself checks OMgetStatus().OMisEnabled.
    /// </summary>
    protected internal virtual void extinguishConnector(OMDeviceInfo oDvInfo)
    {
      OMException oExc = null;
      StringBuilder oExcBuf = new StringBuilder();
      bool bError = false;

      if (oDvInfo.OMisDeviceEnabled())
      {
        try
        {
          OMdisableConnector(oDvInfo.OMgetDeviceName());
        } catch (Exception e) {
          bError = true;
          oExc = new OMException(1009, e.ToString());
          oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
        }
      }

      if (oDvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
      {
        try
        {
          OMcloseConnector(oDvInfo.OMgetDeviceName());
        } catch (Exception e) {
          bError = true;
          oExc = new OMException(1009, e.ToString());
          oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
        }
      }

      try
      {
        OMremoveConnector(oDvInfo.OMgetDeviceName());
      } catch (Exception oe) {
        bError = true;
        oExc = new OMException(1009, oe.ToString());
        oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
      }

      if (bError)
      {
        OMMisc.OMlog(oExcBuf.ToString());
      }
    } /* extinguishConnector() */

    /// <summary>
    /// Clients disable input and output separately before closing, and OMremoveClient then also
    /// clears the recovery settings.
    /// </summary>
    protected internal virtual void extinguishClient(OMDeviceInfo oDvInfo)
    {
      OMIODeviceInfo oIODvInfo = (OMIODeviceInfo)oDvInfo;
      OMException oExc = null;
      StringBuilder oExcBuf = new StringBuilder();
      bool bError = false;

      if (oIODvInfo.OMisInputEnabled())
      {
        try
        {
          OMdisableInput(oIODvInfo.OMgetDeviceName());
        } catch (Exception e) {
          bError = true;
          oExc = new OMException(1009, e.ToString());
          oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
        }
      }

      if (oIODvInfo.OMisOutputEnabled())
      {
        try
        {
          OMdisableOutput(oIODvInfo.OMgetDeviceName());
        } catch (Exception e) {
          bError = true;
          oExc = new OMException(1009, e.ToString());
          oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
        }
      }

      if (oIODvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
      {
        try
        {
          OMcloseClient(oIODvInfo.OMgetDeviceName());
        } catch (Exception e) {
          bError = true;
          oExc = new OMException(1009, e.ToString());
          oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
        }
      }

      try
      {
        OMremoveClient(oIODvInfo.OMgetDeviceName());
      } catch (Exception oe) {
        bError = true;
        oExc = new OMException(1009, oe.ToString());
        oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
      }

      if (bError)
      {
        OMMisc.OMlog(oExcBuf.ToString());
      }
    }

    /// <summary>
    /// Server version of extinguishClient.
    /// </summary>
    protected internal virtual void extinguishServer(OMDeviceInfo oDvInfo)
    {
      OMIODeviceInfo oIODvInfo = (OMIODeviceInfo)oDvInfo;
      OMException oExc = null;
      StringBuilder oExcBuf = new StringBuilder();
      bool bError = false;

      if (oIODvInfo.OMisInputEnabled())
      {
        try
        {
          OMdisableInput(oIODvInfo.OMgetDeviceName());
        } catch (Exception e) {
          bError = true;
          oExc = new OMException(1009, e.ToString());
          oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
        }
      }

      if (oIODvInfo.OMisOutputEnabled())
      {
        try
        {
          OMdisableOutput(oIODvInfo.OMgetDeviceName());
        } catch (Exception e) {
          bError = true;
          oExc = new OMException(1009, e.ToString());
          oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
        }
      }

      if (oIODvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
      {
        try
        {
          OMcloseServer(oIODvInfo.OMgetDeviceName());
        } catch (Exception e) {
          bError = true;
          oExc = new OMException(1009, e.ToString());
          oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
        }
      }

      try
      {
        OMremoveServer(oIODvInfo.OMgetDeviceName());
      } catch (Exception oe) {
        bError = true;
        oExc = new OMException(1009, oe.ToString());
        oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
      }

      if (bError)
      {
        OMMisc.OMlog(oExcBuf.ToString());
      }
    }

    /// <summary>
    /// Input files have only an input side to disable.
    /// </summary>
    protected internal virtual void extinguishInputFile(OMDeviceInfo oDvInfo)
    {
      OMIODeviceInfo oIODvInfo = (OMIODeviceInfo)oDvInfo;
      OMException oExc = null;
      StringBuilder oExcBuf = new StringBuilder();
      bool bError = false;

      if (oIODvInfo.OMisInputEnabled())
      {
        try
        {
          OMdisableInput(oIODvInfo.OMgetDeviceName());
        } catch (Exception e) {
          bError = true;
          oExc = new OMException(1009, e.ToString());
          oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
        }
      }

      if (oIODvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
      {
        try
        {
          OMcloseInputFile(oIODvInfo.OMgetDeviceName());
        } catch (Exception e) {
          bError = true;
          oExc = new OMException(1009, e.ToString());
          oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
        }
      }

      try
      {
        OMremoveInputFile(oIODvInfo.OMgetDeviceName());
      } catch (Exception oe) {
        bError = true;
        oExc = new OMException(1009, oe.ToString());
        oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
      }

      if (bError)
      {
        OMMisc.OMlog(oExcBuf.ToString());
      }
    }

    /// <summary>
    /// Output files have only an output side to disable.
    /// </summary>
    protected internal virtual void extinguishOutputFile(OMDeviceInfo oDvInfo)
    {
      OMIODeviceInfo oIODvInfo = (OMIODeviceInfo)oDvInfo;
      OMException oExc = null;
      StringBuilder oExcBuf = new StringBuilder();
      bool bError = false;

      if (oIODvInfo.OMisOutputEnabled())
      {
        try
        {
          OMdisableOutput(oIODvInfo.OMgetDeviceName());
        } catch (Exception e) {
          bError = true;
          oExc = new OMException(1009, e.ToString());
          oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
        }
      }

      if (oIODvInfo.OMgetState() != OMStatus.DEVICE_CLOSED)
      {
        try
        {
          OMcloseOutputFile(oIODvInfo.OMgetDeviceName());
        } catch (Exception e) {
          bError = true;
          oExc = new OMException(1009, e.ToString());
          oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
        }
      }

      try
      {
        OMremoveOutputFile(oIODvInfo.OMgetDeviceName());
      } catch (Exception oe) {
        bError = true;
        oExc = new OMException(1009, oe.ToString());
        oExcBuf.Append(oExc.OMgetErrorText() + "\n\n");
      }

      if (bError)
      {
        OMMisc.OMlog(oExcBuf.ToString());
      }
    }

    /// <summary>
    /// Marks an IO client as closing and records which directions were enabled as its recovery
    /// flags. It acts only when the device's close flag is not already set and the info handles
    /// input or output, so a second notification for the same device changes nothing. Example:
    /// input enabled and output disabled give input recovery true and output recovery false.
    /// </summary>
    protected internal virtual void notifyClient(OMIODeviceInfo oIODvInfo)
    {
      OMIODevice oIODevice = null;

      try
      {
        oIODevice = oIODvInfo.OMgetIODevice();
        if (!oIODevice.getCloseFlag())
        {
          if (oIODvInfo.OMisInputHandler() || oIODvInfo.OMisOutputHandler())
          {
            oIODevice.setCloseFlag();

            if (oIODevice.OMgetInputStatus().OMisEnabled())
            {
              oIODvInfo.OMsetInputRcvry(true);
            }
            else
            {
              oIODvInfo.OMsetInputRcvry(false);
            }

            if (oIODevice.OMgetOutputStatus().OMisEnabled())
            {
              oIODvInfo.OMsetOutputRcvry(true);
            }
            else
            {
              oIODvInfo.OMsetOutputRcvry(false);
            }
          }
        }
      }
      catch (OMException)
      {
      }
    }

    /// <summary>
    /// Registers the administrative page names in the given page encyclopedia, grouped by where
    /// they come from; only set_io_device_remote_info uses the two-argument OMaddPageRef, paired
    /// with ok.
    /// </summary>
    protected internal virtual void setHelpList(OMEnc oEnc)
    {
      /* omadmin page calls */

      oEnc.OMaddPageRef("add_callback_enc");
      oEnc.OMaddPageRef("add_device");
      oEnc.OMaddPageRef("add_enc");
      oEnc.OMaddPageRef("add_lexed_page_enc");
      oEnc.OMaddPageRef("add_package_to_enc");
      oEnc.OMaddPageRef("add_page_enc");
      oEnc.OMaddPageRef("add_page_ref");
      oEnc.OMaddPageRef("add_page_tbl");
      oEnc.OMaddPageRef("change_timer_frequency");
      oEnc.OMaddPageRef("close_device");
      oEnc.OMaddPageRef("collect");
      oEnc.OMaddPageRef("delete_request");
      oEnc.OMaddPageRef("destroy_device");
      oEnc.OMaddPageRef("disable_connector");
      oEnc.OMaddPageRef("disable_external");
      oEnc.OMaddPageRef("disable_input");
      oEnc.OMaddPageRef("disable_input_recovery");
      oEnc.OMaddPageRef("disable_output");
      oEnc.OMaddPageRef("disable_output_recovery");
      oEnc.OMaddPageRef("disable_queue");
      oEnc.OMaddPageRef("disable_timer");
      oEnc.OMaddPageRef("display_buffer_info");
      oEnc.OMaddPageRef("display_callback_list");
      oEnc.OMaddPageRef("display_device_callbacks");
      oEnc.OMaddPageRef("display_device_counts");
      oEnc.OMaddPageRef("display_device_info");
      oEnc.OMaddPageRef("display_device_meters");
      oEnc.OMaddPageRef("display_enc_page_info");
      oEnc.OMaddPageRef("display_enc_page_meters");
      oEnc.OMaddPageRef("display_env");
      oEnc.OMaddPageRef("display_events");
      oEnc.OMaddPageRef("display_expiration_date");
      oEnc.OMaddPageRef("display_external_info");
      oEnc.OMaddPageRef("display_log_info");
      oEnc.OMaddPageRef("display_io_info");
      oEnc.OMaddPageRef("display_io_meters");
      oEnc.OMaddPageRef("display_object_store");
      oEnc.OMaddPageRef("display_memory_info");
      oEnc.OMaddPageRef("display_peer_info");
      oEnc.OMaddPageRef("display_process_info");
      oEnc.OMaddPageRef("display_uptime");
      oEnc.OMaddPageRef("display_queue_info");
      oEnc.OMaddPageRef("display_requests");
      oEnc.OMaddPageRef("display_timer_info");
      oEnc.OMaddPageRef("display_version_info");
      oEnc.OMaddPageRef("drop_queue");
      oEnc.OMaddPageRef("enable_connector");
      oEnc.OMaddPageRef("enable_external");
      oEnc.OMaddPageRef("enable_input");
      oEnc.OMaddPageRef("enable_input_recovery");
      oEnc.OMaddPageRef("enable_output");
      oEnc.OMaddPageRef("enable_output_recovery");
      oEnc.OMaddPageRef("enable_queue");
      oEnc.OMaddPageRef("enable_timer");
      oEnc.OMaddPageRef("finalize");
      oEnc.OMaddPageRef("flush_cache");
      oEnc.OMaddPageRef("help");
      oEnc.OMaddPageRef("insert_into_broadcast_list");
      oEnc.OMaddPageRef("list_broadcast_devices");
      oEnc.OMaddPageRef("list_devices");
      oEnc.OMaddPageRef("list_enc");
      oEnc.OMaddPageRef("list_threads");
      oEnc.OMaddPageRef("open_async_client");
      oEnc.OMaddPageRef("open_device");
      oEnc.OMaddPageRef("remove_device");
      oEnc.OMaddPageRef("remove_enc");
      oEnc.OMaddPageRef("remove_from_broadcast_list");
      oEnc.OMaddPageRef("remove_package_from_enc");
      oEnc.OMaddPageRef("remove_page_ref");
      oEnc.OMaddPageRef("reopen_log");
      oEnc.OMaddPageRef("reset_device_meters");
      oEnc.OMaddPageRef("reset_io_meters");
      oEnc.OMaddPageRef("run_page");
      oEnc.OMaddPageRef("send_broadcast_data");
      oEnc.OMaddPageRef("send_device_data");
      oEnc.OMaddPageRef("queue_data");
      oEnc.OMaddPageRef("set_device_aka");
      oEnc.OMaddPageRef("set_device_category");
      oEnc.OMaddPageRef("set_device_enc");
      oEnc.OMaddPageRef("set_device_related_name");
      oEnc.OMaddPageRef("set_env");
      oEnc.OMaddPageRef("set_group_name");
      oEnc.OMaddPageRef("set_unique_name");
      oEnc.OMaddPageRef("set_synch_timeout");
      oEnc.OMaddPageRef("shutdown");
      oEnc.OMaddPageRef("toggle_cacheable");
      oEnc.OMaddPageRef("toggle_logging");
      oEnc.OMaddPageRef("toggle_recovery");
      oEnc.OMaddPageRef("unset_device_aka");
      oEnc.OMaddPageRef("unset_device_category");
      oEnc.OMaddPageRef("unset_device_enc");
      oEnc.OMaddPageRef("unset_device_related_name");
      oEnc.OMaddPageRef("unset_env");
      oEnc.OMaddPageRef("unset_group_name");

      /* omne_aliases calls */

      oEnc.OMaddPageRef("add_alias");
      oEnc.OMaddPageRef("remove_alias");
      oEnc.OMaddPageRef("list_aliases");

      /* omne_gateways calls */

      oEnc.OMaddPageRef("set_io_device_remote_info", "ok");

      /* black list calls */

      oEnc.OMaddPageRef("display_hosts_black_list");
      oEnc.OMaddPageRef("delete_from_hosts_black_list");
      oEnc.OMaddPageRef("clear_hosts_black_list");

      /* from the traceable subclass, avail through the ctlr interface  */

      oEnc.OMaddPageRef("set_trace_rollover_bytes");
      oEnc.OMaddPageRef("set_trace_rollover_lines");
      oEnc.OMaddPageRef("set_trace_file");
      oEnc.OMaddPageRef("unset_trace_file");
      oEnc.OMaddPageRef("log_msg");
      oEnc.OMaddPageRef("trace_msg");
    }

    /// <summary>
    /// Registers the callback names that createCB can resolve, including every callback-name
    /// constant declared at the top of the class.
    /// </summary>
    protected void setCallBackList(OMEnc oEnc)
    {
      oEnc.OMaddPageRef(ADMIN_FINISH_OPEN_CALLBACK);

      oEnc.OMaddPageRef("broadcast_stream_callback");
      oEnc.OMaddPageRef("call_collector_callback");
      oEnc.OMaddPageRef(CONNECTOR_CALLBACK);
      oEnc.OMaddPageRef("delay_callback");
      oEnc.OMaddPageRef("busy_callback");
      oEnc.OMaddPageRef("dump_stream_callback");
      oEnc.OMaddPageRef("dump_nm_callback");
      oEnc.OMaddPageRef("finish_open_client_callback");
      oEnc.OMaddPageRef("open_close_error_callback");
      oEnc.OMaddPageRef("finish_open_fail_callback");
      oEnc.OMaddPageRef(LOG_TIMER_CALLBACK);
      oEnc.OMaddPageRef(PROC_TIMER_CALLBACK);
      oEnc.OMaddPageRef("null_pointer_callback");
      oEnc.OMaddPageRef("null_stream_callback");
      oEnc.OMaddPageRef("parse_and_redirect_callback");
      oEnc.OMaddPageRef("print_timer_callback");
      oEnc.OMaddPageRef("redirect_queue_callback");
      oEnc.OMaddPageRef("redirect_stream_callback");
      oEnc.OMaddPageRef("request_handler_callback");
      oEnc.OMaddPageRef(SALVAGER_CALLBACK);
      oEnc.OMaddPageRef(BROADCAST_CALLBACK);
      oEnc.OMaddPageRef("silent_nm_callback");
      oEnc.OMaddPageRef(ADMIN_CALLBACK);
      oEnc.OMaddPageRef("standard_admin_nm_callback");
      oEnc.OMaddPageRef("start_close_client_callback");
      oEnc.OMaddPageRef("tell_tale_callback");
      oEnc.OMaddPageRef("exception_timer_callback");
      oEnc.OMaddPageRef("exception_stream_callback");
      oEnc.OMaddPageRef("exception_nm_callback");
      oEnc.OMaddPageRef("status_callback");
    }

    ~OMNEVerse()
    {
      // Runs OMshutdown when the object is collected; every exception is swallowed because one
      // escaping a finalizer would end the process.
      try
      {
        OMshutdown();
      }
      catch (Exception)
      {
        /* if we are in this method, we either called shutdown ourselves,
           or the object has gone out of scope, either way, it's too late
           to do anything about it at this point */
      }
    }
  }
}
