/*
 * Resolves page names to new page objects and keeps the settings for that lookup. A lexical
 * reference is mapped to a page name, and that page name becomes a class name. Names containing a
 * dot are looked up directly; other names are tried under each registered package prefix in the
 * order the prefixes were added. Resolved Types can be cached by page name, and each OMgetObject
 * call returns a fresh instance. The class also keeps a reference count and per-page success and
 * failure counters. Callers keep these in step; the class does not use them itself.
 */
using System;
using System.Collections;
using System.Reflection;

using com.prideren.omne;

namespace com.prideren.omne.om
{


public class OMEnc : OMPrimal {
  public const int CALLBACK_TYPE = 1;
  /// <summary>
  /// PAGE_TYPE and PAGE_ENC both equal 2, and OM_EHR_TYPE equals CALLBACK_TYPE, which is 1.
  /// </summary>
  public const int PAGE_TYPE = (CALLBACK_TYPE + 1);
  public const int PAGE_ENC = PAGE_TYPE;
  public const int OM_EHR_TYPE = CALLBACK_TYPE;

  protected internal string PRO_sName;
  protected internal ArrayList PRO_oPackageList;
  protected internal int PRO_iType;
  protected internal int PRO_iRefCount;
  protected internal IDictionary PRO_oPageCache;
  protected internal bool PRO_bCacheable;
  protected internal IDictionary PRO_oPageSuccessMeters;
  protected internal IDictionary PRO_oPageFailureMeters;
  protected internal IDictionary PRO_oPageMap;
  protected internal IList PRO_oPageList;

/// <summary>
/// A null name throws code 11. Caching starts enabled, the reference count starts at 0, and all
/// maps and lists start empty.
/// </summary>
public OMEnc(string sName, int iType) {

  if (sName == null) {
    throw OMErrors.OMcreate(11, this, "OMEnc");
  }

  PRO_sName = sName;


  PRO_oPackageList = new ArrayList();

  PRO_iType = iType;

  PRO_iRefCount = 0;

  PRO_oPageCache = Hashtable.Synchronized(new Hashtable());

  PRO_bCacheable = true;

  PRO_oPageSuccessMeters = Hashtable.Synchronized(new Hashtable());

  PRO_oPageFailureMeters = Hashtable.Synchronized(new Hashtable());

  PRO_oPageMap = Hashtable.Synchronized(new Hashtable());

  PRO_oPageList = new ArrayList();
}


public virtual void OMsetCacheable() {
  lock (this) {
    PRO_bCacheable = true;
  }
}

/// <summary>
/// This only stops new reads and writes of the cache. Types already cached stay there until
/// OMflushCache is called.
/// </summary>
public virtual void OMclearCacheable() {
  lock (this) {
    PRO_bCacheable = false;
  }
}

public virtual void OMflushCache() {
  lock (this) {
    PRO_oPageCache.Clear();
  }
}

public virtual bool OMgetCacheable() {
  return PRO_bCacheable;
}

public virtual int OMgetCacheSize() {
  return PRO_oPageCache.Count;
}

public virtual string OMgetName() {
  return PRO_sName;
}


public virtual int OMgetType() {
  return PRO_iType;
}

  public virtual void OMincRefCount() {
    lock (this) {
    PRO_iRefCount++;
  }
  }

  public virtual void OMdecRefCount() {
    lock (this) {
    PRO_iRefCount--;
  }
  }

  public virtual int OMgetRefCount() {
    return PRO_iRefCount;
  }

  public virtual IDictionary OMgetSuccessMeters() {
  return PRO_oPageSuccessMeters;
}


public virtual IDictionary OMgetFailureMeters() {
  return PRO_oPageFailureMeters;
}

  public virtual void OMincSuccessMeters(string sPage) {

  int iMeter = 0;

    // The read, increment and write happen under the dictionary's lock, so concurrent calls for
    // the same page are counted together. The first call for "x" stores 1 and the second stores 2.
    lock (PRO_oPageSuccessMeters) {
    if (PRO_oPageSuccessMeters.Contains(sPage)) {
      iMeter = (int)PRO_oPageSuccessMeters[sPage];
    }

    iMeter++;

    PRO_oPageSuccessMeters[sPage] = iMeter;
  }
}


  public virtual void OMincFailureMeters(string sPage) {
    int iMeter = 0;

    lock (PRO_oPageFailureMeters) {

    if (PRO_oPageFailureMeters.Contains(sPage)) {
      iMeter = (int)PRO_oPageFailureMeters[sPage];
    }

    iMeter++;

    PRO_oPageFailureMeters[sPage] = iMeter;
  }
}

/// <summary>
/// A null or empty argument throws code 11. A reference that is already mapped is left unchanged
/// and the method returns false. On success the reference is stored in both the map and the ordered
/// list.
/// </summary>
public virtual bool OMaddPageRef(string sLexRef, string sPage) {
  lock (this) {
    if (sLexRef == null || sLexRef.Length == 0 ||
      sPage == null || sPage.Length == 0) {
      throw OMErrors.OMcreate(11, this, "OMaddPageRef");
    }

    if (PRO_oPageMap.Contains(sLexRef)) {
      return false;
    }

    PRO_oPageMap[sLexRef] = sPage;
    PRO_oPageList.Add(sLexRef);
    return true;
  }
}

/// <summary>
/// Maps a page name to itself, so OMgetObject accepts the page name as its own reference.
/// </summary>
public virtual bool OMaddPageRef(string sPage) {
      return OMaddPageRef(sPage, sPage);
}

/// <summary>
/// A null reference throws code 11, and an unmapped reference throws code 7. The reference is
/// removed from both the map and the list.
/// </summary>
public virtual void OMremovePageRef(string sLexRef) {
  lock (this) {
    if (sLexRef == null) {
      throw OMErrors.OMcreate(11, this, "OMremovePageRef");
    }

    if (!PRO_oPageMap.Contains(sLexRef)) {
      throw OMErrors.OMcreate(7, this, "OMremovePageRef");
    }

    PRO_oPageMap.Remove(sLexRef);
    PRO_oPageList.Remove(sLexRef);
  }
}

/// <summary>
/// Returns a snapshot copy, so changes the caller makes to it do not reach the internal list.
/// </summary>
public virtual IList OMgetPageList() {

  IList oCopy;

  oCopy = new ArrayList(PRO_oPageList);
  return oCopy;
}


/// <summary>
/// A null package throws code 11, and a package already present throws code 8. The order in which
/// packages are added is the order getUnqualifiedObject searches them.
/// </summary>
public virtual void OMaddPackage(string sPackage) {
  lock (this) {
    if (sPackage == null) {
      throw OMErrors.OMcreate(11, this, "OMaddPackage");
    }

    if (PRO_oPackageList.Contains(sPackage)) {
      throw OMErrors.OMcreate(8, this, "OMaddPackage");
    }

    PRO_oPackageList.Add(sPackage);
  }
}

public virtual void OMremovePackage(string sPackage) {
  lock (this) {
    if (sPackage == null) {
      throw OMErrors.OMcreate(11, this, "OMremovePackage");
    }

    if (!PRO_oPackageList.Contains(sPackage)) {
      throw OMErrors.OMcreate(7, this, "OMremovePackage");
    }

    PRO_oPackageList.Remove(sPackage);
  }
}

public virtual IList OMgetPackageList() {

  IList oCopy;

  oCopy = new ArrayList(PRO_oPackageList);
  return oCopy;
}

/// <summary>
/// An unmapped reference gives a null page name, and that becomes code 7. Otherwise the page name
/// is resolved into a new object.
/// </summary>
public virtual object OMgetObject(string sLexRef) {
  
  string sPage;
  object oObj;

  lock (this) {

    sPage = null;

    if ((sPage = getConfiguredPage(sLexRef)) == null) {
      throw OMErrors.OMcreate(7, this, "OMgetObject");
    }

    oObj = getObject(sPage);
    return oObj;
  }
}
  /// <summary>
  /// Builds a new page instance on every call only to read its help text. A reference whose class
  /// is not an OMPage fails at the cast.
  /// </summary>
  public string OMgetPageHelp(string sPage) {
    return((OMPage)(OMgetObject(sPage))).OMgetHelp();
  }

/// <summary>
/// A cache hit skips the name search. If no object is produced, the method throws code 7.
/// </summary>
protected internal virtual object getObject(string sPage) {
  object oObj = null;

  // first check cached page
  if ((oObj = getCachedObject(sPage)) == null) {

    
    // find the page, fully qualified or not

    if (isFullyQualifiedPage(sPage)) {
      oObj = getQualifiedObject(sPage);
    }
    else {
      oObj = getUnqualifiedObject(sPage);
    }
    
    
  }
  
  if (oObj == null) {
    throw OMErrors.OMcreate(7, this, "OMgetObject");
  }

  return oObj;
}

protected internal virtual string getConfiguredPage(string sLexRef) {

  if (sLexRef == null) {
      throw OMErrors.OMcreate(11, this, "getConfiguredPage");
  }

  // The Hashtable indexer returns null for a missing key. OMgetObject treats that null as not
  // found.
  return (string) PRO_oPageMap[sLexRef];
}

/// <summary>
/// "a.b" counts as fully qualified and "b" does not.
/// </summary>
protected internal virtual bool isFullyQualifiedPage(string sPage) {
  if (sPage.IndexOf('.') == -1) {
    return false;
  }

  return true;
}

/// <summary>
/// For packages ["p1","p2"] and page "x", the loop tries "p1.x" and then "p2.x", and stops at the
/// first match. Code 7 from one package moves on to the next package; any other error propagates.
/// If no package matches, the result is null.
/// </summary>
protected internal virtual object getUnqualifiedObject(string sPage) {
  object oObj = null;
  string sPackage = null;

  IEnumerator oPkgEnum = PRO_oPackageList.GetEnumerator();
  
  while (oObj == null && oPkgEnum.MoveNext()) {
    sPackage = (string)oPkgEnum.Current;
    try {
      oObj = createInstance(sPackage + ".", sPage);
    }
    catch(OMException oExc) {
      if (oExc.OMgetLastError() != 7) {
        throw oExc;
      }
    }
  }
  
  return oObj;
}

/// <summary>
/// Looks up the name with no prefix. Code 7 becomes a null result, which getObject then reports as
/// code 7.
/// </summary>
protected internal virtual object getQualifiedObject(string sPage) {
  object oObj = null;  
  try {
    oObj = createInstance(null, sPage);
  }
  catch(OMException oExc) {
    if (oExc.OMgetLastError() != 7) {
          throw oExc;
    }
  }

  return oObj;
}

/// <summary>
/// Returns null when caching is off or the page has no cached Type. Any failure to construct an
/// instance from a cached Type becomes code 1004.
/// </summary>
protected internal virtual object getCachedObject(string sPage) {
  
  object oObj = null;
  Type oType = null;

  if (PRO_bCacheable) {

    oType = (Type) PRO_oPageCache[sPage];

    if (oType != null) {
    
      try {
	oObj = Activator.CreateInstance(oType);
      }
      catch (System.UnauthorizedAccessException) {
	throw OMErrors.OMcreate(1004, this, "getCachedObject");
      }
      catch (Exception) {
	throw OMErrors.OMcreate(1004, this, "getCachedObject");
      }
      
    }

  }


return oObj;
}

protected internal virtual object createInstance(
				string sPackage, string sPage) {
  Type oType = null;
  object oObj = null;
  string sFullClassName;
  Assembly oAssembly;

  // Looks first in the assembly of the method that called createInstance. If the name is not
  // there, it scans every assembly loaded in the current AppDomain and uses the first match. Both
  // lookups are case-sensitive and return null instead of throwing.
  oAssembly = Assembly.GetCallingAssembly();

  if (sPackage != null) {
    sFullClassName = sPackage + sPage;
  }
  else {
    sFullClassName = sPage;
  }

  oType = oAssembly.GetType(sFullClassName, false, false);
  if (oType == null) {
    AppDomain currentDomain = AppDomain.CurrentDomain;
    Assembly[] assemblies = currentDomain.GetAssemblies();
    for (int iDx=0; iDx < assemblies.Length; iDx++) {
      oType = assemblies[iDx].GetType(sFullClassName, false, false);
      if (oType != null) {
	oAssembly = assemblies[iDx];
	    break;
      }
    }
    if (oType == null) {
	throw OMErrors.OMcreate(7, this, "createInstance");
    }
  }

  // The Type is cached under the bare page name, not the full class name. A later getObject for
  // that page therefore skips the package search.
  if (PRO_bCacheable) {
    PRO_oPageCache[sPage] = oType;
  }

  
  try {
    // The instance comes from whichever assembly found the type. An ArgumentException becomes code
    // 1004.
    oObj = oAssembly.CreateInstance(sFullClassName);
  }
  catch (System.ArgumentException) {
    throw OMErrors.OMcreate(1004, this, "getObject");
  }

  return oObj;
}

} // OMEnc class

} // com.prideren.omne.om
