/*
 * Maps sets of message fields to caller contexts, and for an incoming message returns the contexts
 * whose every field is present. Each distinct field (id plus data, or id alone) gets a small
 * positive number through addFld and getNum, and FldInfo counts how many subscriptions use it. A
 * subscription is stored as its sorted number array in two places: a list that OMmatch scans, and
 * a hashtable keyed by IntKey that find uses for exact lookup. A per-field-id counter in
 * PRI_oActiveFlds lets OMmatch skip message fields nobody subscribes to. OMremove depends on find
 * having just stored the lookup key in PRI_oKey.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace com.prideren.omne.om
{
  /// <summary>
  /// Description : Subscription routines
  /// 
  /// Update      : 970605
  /// Summary     : Changed the way that matching is done. Added
  ///               a field mapping scheme instead of using the
  ///               data from the incoming message. This is drastically
  ///               faster.
  /// 
  /// Update      : 970622
  /// Summary     : Added a filter mechanism that uses two hash tables.
  ///               This only works for sparse subscriptions. Data is the
  ///               important field, not the position. Sparse is >= x% filtering.
  ///               For normal and sparse subscriptions 50% or less is quite slow.
  /// 
  /// Update      : 980112
  /// Summary     : Changed to a numbering scheme instead of using the
  ///               field id to access the data. Can now have multiple
  ///               subscriptions against the same field.
  ///               Subscriptions is now implemented using one hash table.
  /// 
  /// Update      : 000403 
  /// Summary     : Added single and unique match modes.
  /// </summary>
  public class OMSubscriptionsOld : OMPrimal
  {
    /// <summary>
    /// Number 0 means a field has no mapping; numbering starts at 1, so 0 is never handed out, and
    /// findFld returns it for unknown fields.
    /// </summary>
    protected internal const int NO_MAPPING = 0;
    protected internal const int FIRST_MAPPING = 1;
    protected internal const int NO_INDEX = -1;
    /// <summary>
    /// Size of PRI_oActiveFlds, so every field id used here must lie from 0 to 65535 or the array
    /// index throws.
    /// </summary>
    protected internal const int MAX_FIELDS = 65536;
    private OMSubscriptionMeters PRI_oMeters;
    /// <summary>
    /// Numbers currently handed out by getNum; putNum checks membership here before freeing one.
    /// </summary>
    private System.Collections.IList PRI_oInUseList; // ints
    /// <summary>
    /// Freed numbers, reused last-in first-out by getNum before PRI_oNextNum is advanced.
    /// </summary>
    private System.Collections.IList PRI_oFreeList; // ints
    private System.Collections.IList PRI_oSubList; // Subscription
    /// <summary>
    /// Returned to callers by OMmatch and cleared at the start of the next call, so a caller must
    /// copy it before matching again.
    /// </summary>
    private System.Collections.IList PRI_oMatchList; // Object
    /// <summary>
    /// Key is the IntKey of a subscription's sorted numbers; value is the list of subscriptions
    /// with that exact set, newest last.
    /// </summary>
    private System.Collections.IDictionary PRI_oSubMap; // IntKey(s)
    /// <summary>
    /// Field to FldInfo (number and subscriber count), paired with the number-to-field map below;
    /// removeFld drops both entries together when the count reaches zero.
    /// </summary>
    private System.Collections.IDictionary PRI_oFldToNum; // OMField(s)
    private System.Collections.IDictionary PRI_oNumToFld; // Integer(s)  
    private int PRI_oNextNum = 1;
    /// <summary>
    /// Per field id, how many subscription fields use that id; OMmatch looks up a message field
    /// only when this is above zero.
    /// </summary>
    private int[] PRI_oActiveFlds;
    /// <summary>
    /// While true, OMadd rejects a field set that is already present.
    /// </summary>
    private bool PRI_bUniqueMode = true;
    /// <summary>
    /// While true, OMmatch stops after the first matching subscription.
    /// </summary>
    private bool PRI_bSingleMode;
    /// <summary>
    /// Scratch buffer reused across OMmatch calls, grown to twice the message field count when too
    /// small.
    /// </summary>
    private int[] PRI_aiNum;
    /// <summary>
    /// Sorted numbers from the last find; PRI_oKey is the IntKey built from them, which
    /// removeMultiKey reuses.
    /// </summary>
    private int[] PRI_aiSubSeq;
    private IntKey PRI_oKey; // recent key after searching
    /// <summary>
    /// Reused for the id-only lookup in OMmatch; only its field id is changed for each message
    /// field.
    /// </summary>
    private OMField PRI_oTmpFld;

    public OMSubscriptionsOld()
    {
      initSubscriptions();
    }

    public virtual void OMadd(OMField[] oFldArr, System.Object oContext)
    {
      Subscription oSubscription = null;

      // Both checks run before any numbers are allocated, so a null array, or an existing field
      // set in unique mode, leaves the tables unchanged.
      if (oFldArr == null)
        throw OMErrors.OMcreate(OMErrors.OMBAD_ARG, this, "OMadd");

      // CHECK FOR A MATCH 
      if (PRI_bUniqueMode && (OMfind(oFldArr) != null))
        throw OMErrors.OMcreate(OMErrors.OMINUSE, this, "OMadd");

      int[] aiNum = new int[oFldArr.Length];

      // Each field gets its existing number with the count raised, or a new number; fields with
      // the same id and data share one number.
      for (int i = 0, j = oFldArr.Length; i < j; i++)
        aiNum[i] = addFld(oFldArr[i]);

      // Sorting makes the key independent of field order, so fields given as [B, A] and as [A, B]
      // land in the same map list and are found by find.
      System.Array.Sort(aiNum);

      oSubscription = new Subscription(aiNum, oContext);
      PRI_oSubList.Add(oSubscription);

      addMultiKey(oSubscription, aiNum);

      PRI_oMeters.OMincAdditions();
    } // OMadd

    public virtual System.Object OMremove(OMField[] oFldArr)
    {
      if (oFldArr == null)
        throw OMErrors.OMcreate(OMErrors.OMBAD_ARG, this, "OMremove");

      // find also leaves the lookup key in PRI_oKey, which removeMultiKey below needs, so no other
      // lookup may run in between.
      Subscription oSubscription = find(oFldArr);
      if (oSubscription == null)
        throw OMErrors.OMcreate(OMErrors.OMNOTFOUND, this, "OMremove");

      int i, j;

      // Releases each number; one whose count drops to zero goes back on the free list and loses
      // its field mappings.
      for (i = 0, j = oSubscription.aiNum.Length; i < j; i++)
        removeFld(oSubscription.aiNum[i]);

      // find returned the last subscription in the key's list, so removing the last entry removes
      // that same one.
      removeMultiKey();

      i = PRI_oSubList.IndexOf(oSubscription);


      // A subscription present in the map but missing from the list is treated as an internal
      // error.
      if (i != NO_INDEX)
        PRI_oSubList.RemoveAt(i);
      else
        throw OMErrors.OMcreate(OMErrors.OMMAJOR, this, "OMremove");

      PRI_oMeters.OMincRemovals();

      return oSubscription.oContext;
    } // OMremove

    public virtual System.Object OMfind(OMField[] oFldArr)
    {
      if (oFldArr == null)
        throw OMErrors.OMcreate(OMErrors.OMBAD_ARG, this, "OMfind");

      Subscription oSubscription = find(oFldArr);
      if (oSubscription == null)
        return null;

      return oSubscription.oContext;
    } // OMfind

    public virtual System.Collections.IList OMmatch(OMNM oNM)
    {
      if (oNM == null)
        throw OMErrors.OMcreate(OMErrors.OMBAD_ARG, this, "OMmatch");

      Subscription oSubscription;
      OMField oField;
      bool bStatus;
      int iNum;

      int iTotal = (int)oNM.OMgetNumberOfFields();

      // iMax counts the numbers collected. Each message field can add two of them, exact and
      // id-only, so the buffer is grown to twice the field count, for example 20 slots for 10
      // fields.
      int iMax = 0;

      // resize the extra space
      if (PRI_aiNum.Length < iTotal * 2)
        PRI_aiNum = new int[iTotal * 2];

      PRI_oMatchList.Clear();

      for (oField = oNM.OMgetFirstField(); oField != null; oField = oNM.OMgetNextField())
      {
        // Skips field ids no subscription uses, avoiding both hashtable lookups.
        if (PRI_oActiveFlds[oField.OMgetFieldId()] > 0)
        {
          // Exact lookup: same id and same data.
          iNum = findFld(oField);
          if (iNum != NO_MAPPING)
          {
            PRI_aiNum[iMax] = iNum;
            iMax++;
          }
          // second mapping
          if (oField.OMgetCurLen() > 0)
          {
            // For a field with data, also look up the id-only entry through PRI_oTmpFld set to
            // this id, because addFld stores a field without data as its id alone. A subscription
            // on just the field id therefore matches any value.
            PRI_oTmpFld.OMsetFieldId(oField.OMgetFieldId());
            iNum = findFld(PRI_oTmpFld);
            if (iNum != NO_MAPPING)
            {
              PRI_aiNum[iMax] = iNum;
              iMax++;
            }
          }
        }
      }

      // Sorts only the filled part, and the copy below gives BinarySearch an array of exactly iMax
      // entries, so stale values past iMax never take part.
      Array.Sort(PRI_aiNum, 0, iMax);

      int[] aiNumArray = new int[iMax];

      for (int i = 0; i < iMax; i++)
        aiNumArray[i] = PRI_aiNum[i];

      // Scans every subscription; one matches when each of its numbers is in the message's set.
      // Example: message numbers [2,5,9] match a subscription [2,9] but not [2,7].
      for (int i = 0, j = PRI_oSubList.Count; i < j; i++)
      {
        oSubscription = (Subscription)PRI_oSubList[i];

        bStatus = true;

        for (int k = 0, m = oSubscription.aiNum.Length; k < m; k++)
        {
            if (Array.BinarySearch(aiNumArray, oSubscription.aiNum[k]) < 0)
          {
            bStatus = false;
            break;
          }
        }

        // got a match
        if (bStatus)
        {
          PRI_oMatchList.Add(oSubscription.oContext);
          // SINGLE MODE ONLY
          if (PRI_bSingleMode)
            break;
        }
      }

      // Every call counts as a match attempt, and also as good when at least one context was
      // found, otherwise as bad.
      PRI_oMeters.OMincMatches();
      if (PRI_oMatchList.Count == 0)
        PRI_oMeters.OMincBadMatches();
      else
        PRI_oMeters.OMincGoodMatches();

      return PRI_oMatchList;
    } // OMmatch

    public virtual void OMsetSingleMode(bool bMode)
    {
      PRI_bSingleMode = bMode;
    }

    public virtual bool OMgetSingleMode()
    {
      return PRI_bSingleMode;
    }

    public virtual void OMsetUniqueMode(bool bMode)
    {
      PRI_bUniqueMode = bMode;
    } // OMsetUniqueMode

    public virtual bool OMgetUniqueMode()
    {
      return PRI_bUniqueMode;
    } // OMgetUniqueMode

    public OMSubscriptionMeters OMgetMeters()
    {
      return PRI_oMeters;
    } // OMgetMeters
    
    public void OMresetMeters()
    {
      PRI_oMeters.OMreset();
    } // OMresetMeters
    
    public virtual void OMdump()
    {
      StringBuilder oBuf = new StringBuilder();

      OMdump(oBuf);

      System.Console.Out.WriteLine(oBuf.ToString());
    }

    /// <summary>
    /// Writes one line per subscription: the list index, then for each number its field id followed
    /// by 0 for an id-only field or by 1 and the data, then the raw numbers in parentheses.
    /// </summary>
    public virtual void OMdump(System.Text.StringBuilder oBuf)
    {
      oBuf.Append("<OMSubscriptons> (" + this.GetHashCode() + ")\n");
      {
        Subscription oSub;
        int iNum;
        OMField oField;
        int j;

        for (int i = 0; i < PRI_oSubList.Count; i++)
        {
          oSub = (Subscription)PRI_oSubList[i];

          oBuf.Append("#" + i + "\t");

          for (j = 0; j < oSub.aiNum.Length; j++)
          {
            iNum = (int)oSub.aiNum[j];
            oField = (OMField)PRI_oNumToFld[iNum];

            if (oField.OMgetCurLen() == 0)
              oBuf.Append(oField.OMgetFieldId() + " 0 ");
            else
              oBuf.Append(oField.OMgetFieldId() + " 1 " + oField.OMgetDataString() + " ");
          }

          oBuf.Append(" ( ");
          for (j = 0; j < oSub.aiNum.Length; j++)
            oBuf.Append(oSub.aiNum[j] + " ");
          oBuf.Append(")");

          oBuf.Append("\n");
        }
      }
    }

    /// <summary>
    /// Appends the subscription to the list for its exact number set, creating the list on first
    /// use; equal sets share a list only when unique mode is off.
    /// </summary>
    private void addMultiKey(Subscription oSub, int[] aiNum)
    {
      System.Collections.IList oList;

      IntKey oKey = new IntKey(aiNum);

      oList = (System.Collections.IList)PRI_oSubMap[oKey];
      if (oList == null)
      {
        oList = new System.Collections.ArrayList();
        oList.Add(oSub);
        // put the key in the list
        PRI_oSubMap[oKey] = oList;
      }
      else
        oList.Add(oSub);
    }

    /// <summary>
    /// Builds PRI_oKey from PRI_aiSubSeq and returns the newest subscription stored for that set,
    /// or null when the set is unknown.
    /// </summary>
    private Subscription findMultiKey()
    {
      // set key
      PRI_oKey = new IntKey(PRI_aiSubSeq);

      Subscription oSub;

      System.Collections.IList oList = (System.Collections.IList)PRI_oSubMap[PRI_oKey];
      if (oList == null)
        return null;

      int iMax = oList.Count;
      oSub = (Subscription)oList[iMax - 1];

      return oSub;
    }

    /// <summary>
    /// Drops the last subscription in the list for PRI_oKey, and removes the key when the list held
    /// only that one entry.
    /// </summary>
    private void removeMultiKey()
    {
      System.Collections.IList oList;

      oList = (System.Collections.IList)PRI_oSubMap[PRI_oKey];
      if (oList != null)
      {
        int iSize = oList.Count;

        // assume that the key is last entry
        oList.RemoveAt(iSize - 1);
        // if list is empty remove
        if (iSize == 1)
          PRI_oSubMap.Remove(PRI_oKey);
      }
    }

    /// <summary>
    /// Returns null as soon as any field has no number, since then no subscription can contain it;
    /// otherwise sorts the numbers so the key equals the one built in OMadd.
    /// </summary>
    private Subscription find(OMField[] oFldArr)
    {
      PRI_aiSubSeq = new int[oFldArr.Length];

      for (int i = 0; i < oFldArr.Length; i++)
      {
        int iNum = findFld(oFldArr[i]);
        if (iNum == NO_MAPPING)
          return null;
        PRI_aiSubSeq[i] = iNum;
      }

      System.Array.Sort(PRI_aiSubSeq);

      return findMultiKey();
    }

    /// <summary>
    /// Returns the field's number, or NO_MAPPING (0) when no subscription uses that field.
    /// </summary>
    protected internal virtual int findFld(OMField oFld)
    {
      FldInfo oFldInfo = (FldInfo)PRI_oFldToNum[oFld];
      if (oFldInfo == null)
        return NO_MAPPING;
      return oFldInfo.iNum;
    }

    /// <summary>
    /// A new field starts with one subscriber and gets a stored copy holding just its id when it
    /// has no data, or its id and data; a known field only gains a subscriber. The id counter rises
    /// in both cases.
    /// </summary>
    protected internal virtual int addFld(OMField oFld)
    {
      FldInfo oFldInfo = (FldInfo)PRI_oFldToNum[oFld];

      if (oFldInfo == null)
      {
        oFldInfo = new FldInfo(getNum());

        PRI_oFldToNum[oFld] = oFldInfo;

        if (oFld.OMgetCurLen() == 0)
          PRI_oNumToFld[oFldInfo.iNum] = new OMField(oFld.OMgetFieldId());
        else
          PRI_oNumToFld[oFldInfo.iNum] = new OMField(oFld.OMgetFieldId(), oFld.OMgetData());
      }
      else
        oFldInfo.iSubscribers++;

      PRI_oActiveFlds[oFld.OMgetFieldId()]++;
      return oFldInfo.iNum;
    }

    /// <summary>
    /// Reverses addFld for one number: lowers the id counter and the subscriber count, and at zero
    /// frees the number and removes both mappings. A missing mapping is an internal error.
    /// </summary>
    protected internal virtual void removeFld(int iNum)
    {
      System.Int32 oNumKey = (System.Int32)(iNum);
      OMField oFld = (OMField)PRI_oNumToFld[oNumKey];
      FldInfo oFldInfo = (FldInfo)PRI_oFldToNum[oFld];

      if (oFldInfo == null)
        throw OMErrors.OMcreate(OMErrors.OMMAJOR, this, "removeFld");

      PRI_oActiveFlds[oFld.OMgetFieldId()]--;

      oFldInfo.iSubscribers--;
      // if no one is subscribing
      if (oFldInfo.iSubscribers == 0)
      {
        putNum(oFldInfo.iNum);

        PRI_oFldToNum.Remove(oFld);
        PRI_oNumToFld.Remove(oNumKey);
      }
    }

    /// <summary>
    /// Reuses the most recently freed number when there is one, otherwise takes PRI_oNextNum and
    /// advances it. Example: after 1, 2 and 3 are handed out and 2 is freed, the next call returns
    /// 2 and the one after returns 4.
    /// </summary>
    protected internal virtual int getNum()
    {
      System.Int32 oInt;
      int iNum;

      if (PRI_oFreeList.Count < 1)
      {
        iNum = PRI_oNextNum;

        oInt = (System.Int32)(PRI_oNextNum);

        PRI_oInUseList.Add(oInt);
        PRI_oNextNum++;
      }
      else
      {
        oInt = (System.Int32)PRI_oFreeList[PRI_oFreeList.Count - 1];
        PRI_oFreeList.RemoveAt(PRI_oFreeList.Count - 1);
        PRI_oInUseList.Add(oInt);

        iNum = (int)oInt;
      }

      return iNum;
    }

    /// <summary>
    /// Accepts only a number below PRI_oNextNum that is in the in-use list (found by linear scan);
    /// anything else throws, so a number cannot be freed twice.
    /// </summary>
    protected internal virtual void putNum(int iNum)
    {
      System.Int32 oInt;
      bool bStatus = false;

      if (iNum >= PRI_oNextNum)
        throw OMErrors.OMcreate(OMErrors.OMBAD_VALUE, this, "putNum");

      for (int i = 0, j = PRI_oInUseList.Count; i < j; i++)
      {
        oInt = (System.Int32)PRI_oInUseList[i];
        if (iNum == (int)oInt)
        {
          PRI_oInUseList.RemoveAt(i);
          bStatus = true;
          break;
        }
      }

      if (!bStatus)
        throw OMErrors.OMcreate(OMErrors.OMMAJOR, this, "putNum");

      PRI_oFreeList.Add(iNum);
    }

    /// <summary>
    /// Creates all tables and the meters; the scratch buffer starts at 16 slots and grows in
    /// OMmatch as messages need.
    /// </summary>
    protected internal virtual void initSubscriptions()
    {
      PRI_oInUseList = new System.Collections.ArrayList();
      PRI_oFreeList = new System.Collections.ArrayList();
      PRI_oSubList = new System.Collections.ArrayList();
      PRI_oMatchList = new System.Collections.ArrayList();
      PRI_oFldToNum = new System.Collections.Hashtable();
      PRI_oNumToFld = new System.Collections.Hashtable();
      PRI_oSubMap = new System.Collections.Hashtable();
      PRI_oActiveFlds = new int[MAX_FIELDS];
      PRI_oMeters = new OMSubscriptionMeters();
      PRI_aiNum = new int[16];
      PRI_oTmpFld = new OMField(0, "");
    }
  }
}

/// <summary>
/// Subscriber count and number for one distinct field; it starts at one subscriber because addFld
/// creates it for its first user.
/// </summary>
internal class FldInfo
{
  public int iSubscribers;
  public int iNum;

  internal FldInfo(int iNum)
  {
    iSubscribers = 1;
    this.iNum = iNum;
  }
}

/// <summary>
/// A subscriber's sorted field numbers and the context returned by OMmatch, OMfind and OMremove.
/// </summary>
internal class Subscription
{
  public int[] aiNum;
  public object oContext;

  internal Subscription(int[] aiNum, object oContext)
  {
    this.aiNum = aiNum;
    this.oContext = oContext;
  }
}

/// <summary>
/// Hashtable key that compares number arrays by content, so two separately built arrays with the
/// same sorted values find the same entry.
/// </summary>
internal class IntKey
{
  public int[] aiNum;

  internal IntKey(int[] aiNum)
  {
    this.aiNum = aiNum;
  }

  /// <summary>
  /// Polynomial hash: for [2,5] it gives (0*31+2)*31+5 = 67. Order changes the result, which is why
  /// the arrays are sorted first.
  /// </summary>
  public override int GetHashCode()
  {
    int iRes = 0;

    for (int i = 0, j = aiNum.Length; i < j; i++)
    {
      iRes *= 31;
      iRes += aiNum[i];
    }

    return iRes;
  }

  /// <summary>
  /// Equal only to another IntKey with the same length and the same values in the same positions.
  /// </summary>
  public override bool Equals(object oObj)
  {
    IntKey oKey = oObj as IntKey;
    if (oKey != null)
    {
      if (aiNum.Length == oKey.aiNum.Length)
      {
        for (int i = 0, j = aiNum.Length; i < j; i++)
        {
          if (aiNum[i] != oKey.aiNum[i])
            return false;
        }

        return true;
      }

      return false;
    }

    return false;
  }
}
