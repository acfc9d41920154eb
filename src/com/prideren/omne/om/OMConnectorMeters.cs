using com.prideren.omne.om;


namespace com.prideren.omne.om
{
/**
 <summary>
 This class is used to get a handle to the meters on a connector. 
 ex.) OMConnectorMeters oMeter = (OMConnectorMeters) oConnector.OMgetDeviceMeters();
 System.out.println("The Messages Queued is " + oMeter.OMgetMessagesQueued();
 </summary>
*/
public class OMConnectorMeters : OMDeviceMeters
{
  /** constructors **/
  public OMConnectorMeters()
  {
    initOMConnectorMeters();
  }


  public OMConnectorMeters(OMConnectorMeters oMeters):base(oMeters)
  {
    // A new OMAddress is built from the source's address, so the two meter sets don't share one
    // instance.
    PRI_oLocalAddress = new OMAddress(oMeters.OMgetLocalAddress());
  }


  /** protected and public methods **/

  public virtual void OMsetLocalAddress(OMAddress oAddr)
  {
    PRI_oLocalAddress = oAddr;
  }

  public virtual OMAddress OMgetLocalAddress()
  {
    return PRI_oLocalAddress;
  }

  protected internal virtual void initOMConnectorMeters()
  {
    // The local address stays null until OMsetLocalAddress is called.
    PRI_oLocalAddress = null;
  }

  /** protected and private attributes **/

  private OMAddress     PRI_oLocalAddress;
}
}
