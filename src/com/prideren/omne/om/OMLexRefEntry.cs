/*
 * Holds one page entry: its sLexRef, page name, optional help text, permission level and a
 * fully-qualified flag. The protected internal constructor sets every field once, and the class
 * offers only getters, so an entry does not change after it is created.
 */
using com.prideren.omne.om;


namespace com.prideren.omne.om
{
/**
 <summary>
 This class encapsulates virtual pages.
 </summary>
*/
public class OMLexRefEntry : OMPrimal
{
  protected internal OMLexRefEntry(string sLexRef, 
                                   string sPage, 
                                   string sHelp, 
                                   int iPermissionLevel,
                                   bool bFullyQualified)
  {
    PRI_sLexRef   = sLexRef;
    PRI_sPage     = sPage;
    // Both branches leave PRI_sHelp equal to sHelp, so a null help text stays null and OMgetHelp
    // returns null.
    if (sHelp != null)
    {
      PRI_sHelp     = sHelp;
    }
    else
    {
      PRI_sHelp   = null;
    }
    PRI_iPermissionLevel = iPermissionLevel;
    PRI_bFullyQualified = bFullyQualified;
  }

  public virtual string OMgetPage()
  {
    return PRI_sPage;
  }

  public virtual string OMgetLexRef()
  {
    return PRI_sLexRef;
  }

  public virtual string OMgetHelp()
  {
    return PRI_sHelp;
  }

  public virtual int OMgetPermissionLevel()
  {
    return PRI_iPermissionLevel;
  }

  public virtual bool OMisFullyQualified()
  {
    return PRI_bFullyQualified;
  }

  /** private attributes **/
  private string        PRI_sLexRef;
  private string        PRI_sPage;
  private string        PRI_sHelp;
  private int           PRI_iPermissionLevel;
  private bool          PRI_bFullyQualified;
}
}
