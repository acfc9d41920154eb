using System;

namespace com.prideren.omne.callbacks
{
	using OMErrors = com.prideren.omne.om.OMErrors;
	using OMException = com.prideren.omne.om.OMException;
	using OMMessage = com.prideren.omne.om.OMMessage;
	using OMMisc = com.prideren.omne.om.OMMisc;
	using OMNEVerse = com.prideren.omne.om.OMNEVerse;
	using OMNM = com.prideren.omne.om.OMNM;
	using OMPage = com.prideren.omne.om.OMPage;
	/// <summary>
	/// Request and response callback that hands admin requests to the configured page encapsulator
	/// and queues a response built from what the page wrote.
	/// </summary>
	public class standard_admin_callback:OMStdRqRpCB
	{
		/// <summary>
		/// Construct a new callback. 
		/// </summary>
		
		public standard_admin_callback():base()
		{
		}
		
		/// <summary>
		/// Called when a new request is received. The code here is for a specific
		/// application, and so you if you are instantiating this class you should
		/// be aware of it. On a request event, a page encapsulator is called to
		/// handle the incoming request. Based on the state of the request, a response
		/// might then be formulated and returned, all based on the page encapsulator
		/// you specify in the configuration.
		/// 
		/// The admin request callback should be avoiding raising exceptions to
		/// its caller. The caller likes to split up messages in order to distribute
		/// them to different callbacks; when an exception is raised all bets are
		/// off.
		/// </summary>
		/// <param name="sDeviceName"> Device name for message.
		/// </param>
		/// <param name="sRequest"> Request in progress.
		/// </param>
		/// <param name="oReadNM"> Request being processed.
		/// </param>
		/// <param name="oContext"> Any information the NeVe System wishes to give to the callback.
		/// </param>
		
		public override void  OMhandleRequest(System.String sDeviceName, System.String sRequest, OMNM oReadNM, System.Object oContext)
		{
			OMMessage oWriteMsg;
			OMMessage oFinishedMsg;
			System.String sLang = "no_known_language";
			int iError = 0;
			System.String sAdminServer = PRO_oVerse.OMgetAdminName();
			
			// Without MOM_LANG the language stays "no_known_language", so no text header is added
			// and pages that act only on English do nothing.
			if (oReadNM.OMgetFieldCount(OMNM.MOM_LANG) > 0)
			{
				sLang = oReadNM.OMgetDataString(OMNM.MOM_LANG, 0);
			}
			
			/*
			* At times, when an error condition occurs, the page encapsulator
			* may choose to send to its client a message that helps them
			* understand the error condition. Preparing for this condition,
			* we create a message to send back on any error, but don't actually
			* transmit it since if we get an error, it means that the service
			* failed, and so we don't want to be sending back the middle of a
			* message... It looks bad.
			*/
			oWriteMsg = new OMMessage();
			// Pages write into oWriteMsg; only oFinishedMsg, rebuilt from it in finishResponse, is
			// queued.
			oFinishedMsg = new OMMessage();
			
			/*
			* This is a bit hokey, since it's specific to a language, in this
			* case English. This writes the first few bytes of the message,
			* which are the header that address the message.
			*/
			if (sLang.CompareTo("english") == 0)
			{
				// The header goes into the write message before the page adds its own text, so it
				// always comes first.
				addTextHeader(sRequest, new OMNM(), oWriteMsg, sLang, sAdminServer);
			}
			
			/* 
			* Stats collection.
			*/
			System.DateTime oDate1 = System.DateTime.Now;
			
			/*
			* Call the service routine to perform the work
			*/
			try
			{
				// Only OMException is caught, and its first error code goes into the response;
				// other exceptions reach the caller. Text the page wrote before throwing stays in
				// oWriteMsg and is still copied out.
				srvcRequest(sDeviceName, sRequest, oReadNM, oWriteMsg, sLang);
			}
			catch (OMException oExcep)
			{
				iError = oExcep.OMgetFirstError();
			}
			
			/*
			* If the service routine has indicated that it wants to shut us off,
			* then return.
			*/
			if (oWriteMsg.OMgetType() == OMMessage.OMSHUTOFF)
			{
				// A page that marks the write message OMSHUTOFF gets no response at all.
				return ;
			}
			
			System.DateTime oDate2 = System.DateTime.Now;
			System.TimeSpan oDeltaDate = oDate2.Subtract(oDate1);
			
			// Only the page call is timed, and finishResponse receives the value in seconds, so
			// 250 ms becomes 0.25.
			double dMillis = oDeltaDate.TotalMilliseconds;
			
			/* 
			* Finish off the partially-build write message with some more data.
			*/
			
			if (sLang.CompareTo("english") == 0 && iError == 0)
			{
				// The footer is skipped on error and for non-English requests.
				addTextFooter(sRequest, oReadNM, oWriteMsg, sLang);
			}
			
			/* 
			* Copy client data off the read NM to create response
			*/
			
			finishResponse(PRO_oVerse, sRequest, sDeviceName, oReadNM, oWriteMsg, oFinishedMsg, dMillis / 1000.0, iError);
			
			sendResponse(sDeviceName, oFinishedMsg);
		}
		
		/// <summary>
		/// Called when a new response is received. The code here is for a specific
		/// application, and so you if you are instantiating this class you should
		/// be aware of it. On a response event, a page encapsulator is called to
		/// handle the incoming response. Based on the state of the response, there
		/// may or may not be another response sent back.
		/// 
		/// The admin request callback should be avoiding raising exceptions to
		/// its caller. The caller likes to split up messages in order to distribute
		/// them to different callbacks; when an exception is raised all bets are
		/// off.
		/// </summary>
		/// <param name="sDeviceName"> Device name for message.
		/// </param>
		/// <param name="sResponse"> Request in progress.
		/// </param>
		/// <param name="oReadNM"> Request being processed.
		/// </param>
		/// <param name="oContext"> Any information the NeVe System wishes to give to the callback.
		/// </param>
		
		public override void  OMhandleResponse(System.String sDeviceName, System.String sResponse, OMNM oReadNM, System.Object oContext)
		{
			OMMessage oWriteMsg;
			System.String sLang = null;
			
			// Here sLang stays null when MOM_LANG is absent, unlike the default used on the
			// request path.
			if (oReadNM.OMgetFieldCount(OMNM.MOM_LANG) > 0)
			{
				sLang = oReadNM.OMgetDataString(OMNM.MOM_LANG, 0);
			}
			
			/*
			* We take the same write message in and out.
			*/
			oWriteMsg = new OMMessage();
			// The page's output for a response is not sent anywhere; oWriteMsg is dropped after
			// the call.
			srvcResponse(sDeviceName, sResponse, oReadNM, oWriteMsg, sLang);
		}
		
		/// <summary>
		/// The OMhandleElse callback. 
		/// </summary>
		/// <param name="sDeviceName">
		/// Device where message originated.
		/// </param>
		/// <param name="oReadNM">
		/// Connected to NM message.
		/// </param>
		/// <param name="oContext">
		/// Any context you want to pass to the callback.
		/// </param>
		
		public override void  OMhandleElse(System.String sDeviceName, OMNM oReadNM, System.Object oContext)
		{
		}
		
		/// <summary>
		/// Finish up the response piece of an OMadmServerCallback with suffic
		/// stats data if present in the request.
		/// </summary>
		
		protected internal static void  finishResponse(OMNEVerse oVerse, System.String sRequest, System.String sDevice, OMNM oReadNM, OMMessage oWriteMsg, OMMessage oFinishedMsg, double dElapsed, int iError)
		{
			OMNM oWriteNM;
			try
			{
				// Each NM the page wrote gets the client's finishing fields added before it is
				// appended; NMs with no fields are dropped.
				if (oWriteMsg.OMgetMsgLen() > 0)
				{
					oWriteNM = new OMNM(oWriteMsg);
					bool bGood = oWriteNM.OMfirst();
					while (bGood)
					{
						if (oWriteNM.OMgetNumberOfFields() > 0)
						{
							OMStdRqRpCB.OMfinishRspMsg(oReadNM, oWriteNM);
							oFinishedMsg.OMappendMsg(oWriteNM.OMwriteMsg());
						}
						bGood = oWriteNM.OMnext();
					}
				}
			}
			catch (OMException oExcep)
			{
				// An OMException whose last error is OM_OBJECT_NOT_FOUND only ends the copy and
				// the trailer is still built; any other error is rethrown with no trailer.
				if (oExcep.OMgetLastError() != OMErrors.OM_OBJECT_NOT_FOUND)
				{
					throw oExcep;
				}
			}
			
			// Add a sync field (has nothing to do with time syncing)
			oWriteNM = new OMNM();
			// The closing NM is always appended, even when the page wrote nothing.
			OMStdRqRpCB.OMfinishRspMsg(oReadNM, oWriteNM);
			
			// Add elapsed time data if present
			if (oReadNM.OMgetFieldCount(OMNM.MOM_REQTIME) > 0)
			{
				// Timing is echoed only when the client sent MOM_REQTIME: its MOM_SENDTIME is
				// copied back and the elapsed seconds go in MOM_REQTIME.
				oReadNM.OMcopyField(oWriteNM, OMNM.MOM_SENDTIME);
				oWriteNM.OMaddData(OMNM.MOM_REQTIME, dElapsed.ToString());
			}
			
			/*
			* If responding to an OMP connect request then add server info
			*/
			if (oReadNM.OMgetFieldCount(OMNM.MOM_OMPCONNECT) > 0)
			{
				OMMisc.OMaddNodeInfo(oVerse, sDevice, oWriteNM);
			}
			
			// Send along to NeVe error codes
			if (iError == 0)
			{
				// A bare MOM_FINISH means success; on error the field carries the code and then
				// its description as two data values.
				oWriteNM.OMaddField(OMNM.MOM_FINISH);
			}
			else
			{
				oWriteNM.OMaddData(OMNM.MOM_FINISH, iError.ToString());
				oWriteNM.OMaddData(OMNM.MOM_FINISH, OMErrors.OMgetErrorDesc(iError));
			}
			
			oFinishedMsg.OMappendMsg(oWriteNM.OMwriteMsg());
		}
		
		/// <summary>
		/// Send Response. Does nothing with the device state. Should be
		/// overridden for something more exciting.
		/// </summary>
		/// <param name="sDeviceName">Name of the device to send a response on.</param>
		/// <param name="oWriteMsg">Constructed message to send.</param>
		
		protected internal virtual void  sendResponse(System.String sDeviceName, OMMessage oWriteMsg)
		{
			// Could not turn this around earlier, send it now at the bottom of
			// the callback.
			PRO_oVerse.OMgetDeviceInState(sDeviceName, OMNEVerse.OMINIT, OMNEVerse.OMEXACT, false);
			// The response is queued on the same device the request came in on.
			PRO_oVerse.OMqueueMessage(sDeviceName, oWriteMsg);
		}
		
		/// <summary>
		/// Add a text header.
		/// </summary>
		/// <param name="sRequest">
		/// Name of the original request.
		/// </param>
		/// <param name="oWriteNm">
		/// The NM to which data should be added.
		/// </param>
		/// <param name="oWriteMsg">
		/// The message to write to.
		/// </param>
		/// <param name="sLang">
		/// Language to use for the header.
		/// </param>
		/// <param name="sAdmin">
		/// Administrator to send request to.
		/// </param>
		
		protected internal virtual void  addTextHeader(System.String sRequest, OMNM oWriteNm, OMMessage oWriteMsg, System.String sLang, System.String sAdmin)
		{
			// The header text comes from OMPage and travels in MOM_TXTOUT in its own NM.
			System.String str = OMPage.addTextHeader(sRequest, sAdmin);
			oWriteNm.OMaddData(OMNM.MOM_TXTOUT, str.ToString());
			oWriteMsg.OMappendMsg(oWriteNm.OMwriteMsg());
		}
		
		/// <summary>
		/// Add a text footer. 
		/// </summary>
		/// <param name="sRequest">
		/// Name of the original request.
		/// </param>
		/// <param name="oReadNM">
		/// The NM to which data was read from.
		/// </param>
		/// <param name="oWriteMsg">
		/// The message to write to.
		/// </param>
		/// <param name="sLang">
		/// Language to use for the header.
		/// </param>
		
		protected internal virtual void  addTextFooter(System.String sRequest, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
		}
		
		/// <summary>
		/// Locate and execute a callback service routine, if there is one. This
		/// is for handling the servers responses to us.
		/// </summary>
		/// <param name="sDeviceName">
		/// Origin device of the message.
		/// </param>
		/// <param name="sRequest">
		/// Name of the incoming message.
		/// </param>
		/// <param name="oReadNM">
		/// Incoming data in NM format.
		/// </param>
		/// <param name="oWriteMsg">
		/// The message to write to.
		/// </param>
		/// <param name="sLang">
		/// Language to use for the header.
		/// </param>
		
		protected internal virtual void  srvcResponse(System.String sDeviceName, System.String sRequest, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			// Without a page encapsulator a response is ignored.
			if (PRO_oPageEnc != null)
			{
				// Responses go through the help-less page entry point, unlike requests.
				PRO_oPageEnc.OMrunHelpLessPage(sDeviceName, sRequest, oReadNM, oWriteMsg, sLang);
			}
		}
		
		
		/// <summary>
		/// Locate and execute a callback service routine, if there is one.
		/// </summary>
		/// <param name="sDeviceName">
		/// Origin device of the message.
		/// </param>
		/// <param name="sRequest">
		/// Name of the incoming message.
		/// </param>
		/// <param name="oReadNM">
		/// Incoming data in NM format.
		/// </param>
		/// <param name="oWriteMsg">
		/// The message to write to.
		/// </param>
		/// <param name="sLang">
		/// Language to use for the header.
		/// </param>
		
		protected internal virtual void  srvcRequest(System.String sDeviceName, System.String sRequest, OMNM oReadNM, OMMessage oWriteMsg, System.String sLang)
		{
			// Without a page encapsulator nothing runs and no error is raised, so the client still
			// gets a success response with only the header and trailer.
			if (PRO_oPageEnc != null)
			{
				PRO_oPageEnc.OMrunPage(sDeviceName, sRequest, oReadNM, oWriteMsg, sLang);
			}
		}
	}
}
