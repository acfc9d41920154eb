/*
 * Tracks outstanding OMRequest objects in an OMList keyed by their request string and matches
 * incoming responses to them by that key. OMaddRequest stores a request and, when its time-out is
 * positive, registers it as a timed event on PRO_oVerse; OMdeleteRequest and deleteRequest undo
 * both steps. OMhandleResponse feeds each response element to the waiting requests with that key
 * until one is done. It then notifies that request's observers and removes it once its maximum
 * response count is reached.
 */
using System;

using com.prideren.omne.om;

namespace com.prideren.omne.callbacks
{
	/// <summary>Stardard request/response callback.</summary>
	
	public class request_handler_callback : OMStdRqRpCB
	{
		internal OMList PRI_oRqList;

		public request_handler_callback()
		{
            PRI_oRqList = new OMList();
		}

		public virtual void OMaddRequest( OMRequest oRq )
		{
	        PRI_oRqList.OMadd( oRq.OMgetRequest(), oRq ); 
            if( oRq.OMgetTimeOut() > 0 )
            {
                PRO_oVerse.OMinsertEvent( oRq, oRq.OMgetContext(), false, oRq.OMgetTimeOut() );
            }
		}

		public virtual void OMdeleteRequest( OMRequest oRq )
		{
    		OMRequest oTmp;
		    int iIndex = 0;
			String sKey = oRq.OMgetRequest();
			bool bFound = false;

    		// Several requests may share one key, so the search compares references and counts
    		// iIndex, which is the position among that key's items that OMremove expects.
    		oTmp = (OMRequest) PRI_oRqList.OMgetFirstKeyedItem( sKey );
    		while( oTmp != null )
    		{
        		if ( (object) oTmp == (object) oRq ) 
                {
            		bFound = true;
            		break;
        		} 
				else
				{
					iIndex++;
				}

        		oTmp = (OMRequest) PRI_oRqList.OMgetNextKeyedItem();
    		}

    		if ( bFound)
    		{
        		PRI_oRqList.OMremove( sKey, iIndex );
        		if ( oRq.OMgetTimeOut() != 0 )
        		{
            		PRO_oVerse.OMdeleteEvent( oRq );
				}
    		}
    		else
    		{
        		throw OMErrors.OMcreate( OMTags.OM_NOT_FOUND, this, "OMdeleteRequest" );
    		}
		}

		public virtual OMList OMgetRqList()
		{
			return PRI_oRqList;
		}

		public override void OMhandleResponse(String sDeviceName, String sResponse, OMNM oReadNM, System.Object oContext)
		{
		    OMRequest oTmp;
			int iMax;
			int iIndex = 0;
			bool bDelete = false;

		    oTmp = (OMRequest) PRI_oRqList.OMgetFirstKeyedItem( sResponse );

    		while (oTmp != null)
    		{
        		// A request that consumes the element but is not yet done lets the search continue
        		// to the next request with the same key.
        		if (oTmp.OMconsume( oReadNM ))
        		{
            		// Need to remove this request, only once we have seen it all
            		if (oTmp.OMisDone())
            		{
                        oTmp.notifyObservers(oTmp.OMgetContext());
                        iMax = oTmp.OMgetMaxRpCount();
                        // A maximum of 0 means no limit, so the request stays registered.
                        // Otherwise it is removed once its count is no longer below the maximum,
                        // for example at count 3 with maximum 3.
                        if ((iMax == 0) || (oTmp.OMgetRpCount() < oTmp.OMgetMaxRpCount()))

                        {
                            break;
                        }
                        bDelete = true;
						break;
            		}
        		}
            	iIndex++;

	        	oTmp = (OMRequest) PRI_oRqList.OMgetNextKeyedItem();
    		}

    		if ( bDelete ) 
			{
        		deleteRequest(oTmp, sResponse, iIndex);
    		}
		}

		public override void OMhandleRequest(String sDeviceName, String sRequest, OMNM oReadNM, System.Object oContext)
		{
		}

		public override void OMhandleElse(String sDeviceName, OMNM oReadNM, System.Object oContext)
		{
		}

		protected internal virtual void deleteRequest(OMRequest oRq, String sResponse, int iIndex)
		{
			PRI_oRqList.OMremove( sResponse, iIndex );
			try	{
				if (oRq.OMgetTimeOut() != 0)
				{           	
                    // Moved for race condition
                    PRO_oVerse.OMdeleteEvent(oRq);
				}
			}
			catch (OMException e)
			{
				// An OM_NOT_FOUND error from removing the timed event is swallowed, because the
				// list entry is already gone; any other error is rethrown.
				if (e.OMgetLastError() != OMTags.OM_NOT_FOUND)
				{
					throw e;
				}
			}
		}
	}
}
