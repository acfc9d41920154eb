using com.prideren.omne.om;

namespace com.prideren.omne.pages{

  /// <fdesc>
  /// Adds the named callback enc to the verse.
  /// </fdesc>
  public class add_callback_enc : OMPage{

    public add_callback_enc(){
      // The help string lists the expected field, its count and its kind.
      OMsetHelp("MNM_ENC_NAME 1 data" + "\n");
    }//end constructor
		  
    public override void OMrunPage(OMNEVerse oVerse,
                                   string sCurDevice,
                                   OMNM oReadNM,
                                   OMMessage oWriteMsg,
                                   string sLang) {
      // The encoding name is required; getParam fails when it is absent.
      oVerse.OMaddCallbackEnc(getParam(oReadNM, OMFieldIds.MNM_ENC_NAME));
    }//end OMrunPage

  }

}
