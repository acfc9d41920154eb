/*
 * Routes each element of an incoming message to request, response or other handlers that a
 * subclass supplies. OMcall wraps the message in an OMNM cursor, walks it with OMfirst and OMnext,
 * and skips elements that have no fields. An element with an OM_MY_NAM field counts as a response,
 * and one with an OM_ACO_NAM field counts as a request; OM_MY_NAM wins when both are present.
 * OMfinishRspMsg builds the reply side of that pairing.
 */
using System;
using com.prideren.omne.om;


namespace com.prideren.omne.callbacks
{
    public abstract class OMStdRqRpCB : OMStdStreamCB
    {
        public OMStdRqRpCB()
        {
        }

        public override void OMcall(String sDeviceName, OMMessage oReadMsg, System.Object oContext)
        {
            OMNM oReadNM;
            bool success;
            String sRequest = null;
            String sResponse = null;

            oReadNM = new OMNM(oReadMsg);
            success = oReadNM.OMfirst();
            while (success)
            {
                if (oReadNM.OMgetNumberOfFields() != 0)
                {

                    if (oReadNM.OMgetFieldCount(OMTags.OM_MY_NAM) > 0)
                    {
                        sResponse = oReadNM.OMgetDataString(OMTags.OM_MY_NAM, 0);
                        // A response whose name is the empty string is dropped, and it does not
                        // fall through to OMhandleElse.
                        if (sResponse.Length > 0)
                        {
                            OMhandleResponse(sDeviceName, sResponse, oReadNM, oContext);
                        }
                    }
                    else if (oReadNM.OMgetFieldCount(OMTags.OM_ACO_NAM) > 0)
                    {
                        sRequest = oReadNM.OMgetDataString(OMTags.OM_ACO_NAM, 0);
                        if (sRequest.Length > 0)
                        {
                            OMhandleRequest(sDeviceName, sRequest, oReadNM, oContext);
                        }
                    }
                    else
                    {
                        // Reached only when the element has fields but neither name field.
                        OMhandleElse(sDeviceName, oReadNM, oContext);
                    }
                }
                success = oReadNM.OMnext();
            }
        }

        /// <summary>
        /// Copies the request's OM_ACO_NAM value into the reply's OM_MY_NAM, so the peer's OMcall
        /// routes the reply as a response under the same name (a request named "ping" comes back as
        /// response "ping"). It then copies four more header fields across unchanged.
        /// </summary>
        public static void OMfinishRspMsg(OMNM oReadNM, OMNM oWriteNM)
        {
            String sRequest = oReadNM.OMgetDataString(OMTags.OM_ACO_NAM, 0);
            oWriteNM.OMaddData(OMTags.OM_MY_NAM, sRequest);

            oReadNM.OMcopyField(oWriteNM, OMTags.OM_SAK_NAM);
            oReadNM.OMcopyField(oWriteNM, OMTags.OM_SND_NAM);
            oReadNM.OMcopyField(oWriteNM, OMTags.OM_COD_NAM);
            oReadNM.OMcopyField(oWriteNM, OMTags.OM_ERR_NAM);
        }

        public abstract void OMhandleRequest(String sDeviceName, String sRequest, OMNM oReadNM, System.Object oContext);
        public abstract void OMhandleResponse(String sDeviceName, String sResponse, OMNM oReadNM, System.Object oContext);
        public abstract void OMhandleElse(String sDeviceName, OMNM oReadNM, System.Object oContext);
    }
}
