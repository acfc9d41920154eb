/*
 * Stores subscriptions, each a set of OMField values with a caller context, and finds every
 * subscription whose field numbers all occur among the numbers found for a message. Each distinct
 * field gets a reference-counted positive number through addFld and getNum. A subscription becomes
 * the sorted list of its numbers, kept as a path in a trie of EntNode objects whose children are
 * ordered by key, with the context on the path's last node. OMfind and OMremove map fields to
 * numbers the same way and walk that path, and OMremove also prunes emptied nodes and releases
 * numbers. OMmatch builds a sorted number list from a message and walks the trie as a merge;
 * instance buffers and the returned list are shared without locking, so calls on one instance must
 * not run at the same time.
 */
using System;
using System.Collections;
using com.prideren.omne.om;

namespace com.prideren.omne.om
{
public class OMSubscriptions : OMPrimal
{
    /// <summary>
    /// getNum never hands out 0, because numbering starts at FIRST_MAPPING, so findFld can return
    /// it to mean the field has no number.
    /// </summary>
    protected internal const int NO_MAPPING = 0;
    protected internal const int FIRST_MAPPING = 1;
    protected internal const int NO_INDEX = -1;
    /// <summary>
    /// 65536 slots, one per field id; PRI_oActiveFlds is indexed by OMgetFieldId, so ids must lie
    /// in 0..65535.
    /// </summary>
    protected internal const int MAX_FIELDS = (1 << 16);

    /// <summary>
    /// Root of the trie; its key is NO_KEY, and a context stored on it belongs to a subscription
    /// with no fields.
    /// </summary>
    private EntNode PRI_oRoot;
    /// <summary>
    /// Set by find to the deepest node it reached; delete reads it right after calling find.
    /// </summary>
    private EntNode PRI_oLast;
    private OMSubscriptionMeters PRI_oMeters;

    /// <summary>
    /// Returned by OMmatch and cleared at the start of the next call, so callers must copy it to
    /// keep the results.
    /// </summary>
    private IList PRI_oMatchList;
    /// <summary>
    /// Numbers currently assigned, and below them released numbers waiting for reuse.
    /// </summary>
    private IList PRI_oInUseList;
    private IList PRI_oFreeList;
    /// <summary>
    /// Field to EntFldInfo (number and reference count), and number back to a stored OMField;
    /// addFld and removeFld keep the two in step.
    /// </summary>
    private IDictionary PRI_oFldToNum;
    private IDictionary PRI_oNumToFld;
    private int PRI_iNextNum;
    /// <summary>
    /// Per field id, how many subscribed field references use that id; OMmatch skips ids whose
    /// count is zero.
    /// </summary>
    private int[] PRI_oActiveFlds;
    /// <summary>
    /// Scratch buffer for OMmatch, grown to twice the message's field count because each field can
    /// add two numbers.
    /// </summary>
    private int[] PRI_aiNum;
    /// <summary>
    /// Reused by OMmatch: its id is changed for each field while its data stays the empty string
    /// given here.
    /// </summary>
    private OMField PRI_oTmpFld;

    public OMSubscriptions()
    {
        PRI_oRoot = new EntNode();
        PRI_oLast = null;
        PRI_oInUseList = new ArrayList();
        PRI_oFreeList = new ArrayList();
        PRI_oMatchList = new ArrayList();
        PRI_oFldToNum = new System.Collections.Hashtable();
        PRI_oNumToFld = new System.Collections.Hashtable();
        PRI_oActiveFlds = new int[MAX_FIELDS];
        PRI_oMeters = new OMSubscriptionMeters();
        PRI_aiNum = new int[16];
        PRI_oTmpFld = new OMField(0, "");
        PRI_iNextNum = FIRST_MAPPING;
    }

    /// <summary>
    /// Rejects a null array and any field set that already has a non-null context; otherwise each
    /// field gains a number or one more reference before the sorted numbers are inserted. Sorting
    /// makes field order irrelevant, so {B, A} and {A, B} give the same path.
    /// </summary>
    public void OMadd(OMField[] oFldArr, Object oContext) {
        if (oFldArr == null) {
            throw OMErrors.OMcreate(11, this, "OMadd");
        }
        if (OMfind(oFldArr) != null) {
            throw OMErrors.OMcreate(8, this, "OMadd");
        }
        int[] aiSeq = new int[oFldArr.Length];
        for (int i = 0, n = oFldArr.Length; i < n; i++) {
            aiSeq[i] = addFld(oFldArr[i]);
        }
        Array.Sort(aiSeq); /* the sequence needs to be sorted for lookup */
        insert(aiSeq, oContext);
        PRI_oMeters.OMincAdditions();
    }
        
    /// <summary>
    /// Every field must already have a number, or the error is raised before anything changes;
    /// references are released only after delete succeeds, so a failed removal leaves the numbering
    /// as it was.
    /// </summary>
    public Object OMremove(OMField[] oFldArr) {
        if (oFldArr == null) {
            throw OMErrors.OMcreate(11, this, "OMremove");
        }
        Object oContext;
        int[] aiSeq = new int[oFldArr.Length];
        {
            int iNum;
            int i = 0;
            int n = oFldArr.Length;
            for (; i < n; i++) {
                iNum = findFld(oFldArr[i]);
                if (iNum != NO_MAPPING) {
                    aiSeq[i] = iNum;
                }
                else {
                    throw OMErrors.OMcreate(7, this, "OMremove");
                }
            }
        }
        Array.Sort(aiSeq); /* the sequence needs to be sorted for lookup */
        if ((oContext = delete(aiSeq)) == null) {
            throw OMErrors.OMcreate(7, this, "OMremove");
        }
        for (int i = 0, n = aiSeq.Length; i < n; i++) {
            removeFld(aiSeq[i]);
        }
        PRI_oMeters.OMincRemovals();
        return oContext;
    }
        
    /// <summary>
    /// Returns null as soon as one field has no number, since no stored path can then contain it.
    /// </summary>
    public Object OMfind(OMField[] oFldArr) {
        if (oFldArr == null) {
            throw OMErrors.OMcreate(11, this, "OMfind");
        }
        int[] aiSeq = new int[oFldArr.Length];
        {
            int iNum;
            int i = 0;
            int n = oFldArr.Length;
            for (; i < n; i++) {
                iNum = findFld(oFldArr[i]);
                if (iNum != NO_MAPPING) {
                    aiSeq[i] = iNum;
                }
                else {
                    return null;
                }
            }
        }
        Array.Sort(aiSeq); /* the sequence needs to be sorted for lookup */
        return find(aiSeq);
    }

    /// <summary>
    /// Collects numbers only for field ids that some subscription uses; a field with data can add
    /// both its own number and the number of PRI_oTmpFld carrying the same id.
    /// </summary>
    public IList OMmatch(OMNM oNM) {
        if (oNM == null) {
            throw OMErrors.OMcreate(11, this, "OMmatch");
        }
        OMField oFld;
        int iNum;
        int iNumOfFields = (int)oNM.OMgetNumberOfFields();
        int j = 0;
        if (PRI_aiNum.Length < 2 * iNumOfFields) {
            PRI_aiNum = new int[2 * iNumOfFields];
        }
        PRI_oMatchList.Clear();
        oFld = oNM.OMgetFirstField();
        for (; oFld != null; oFld = oNM.OMgetNextField()) {
            if (PRI_oActiveFlds[oFld.OMgetFieldId()] > 0) {
                iNum = findFld(oFld);
                if (iNum != NO_MAPPING) {
                    PRI_aiNum[j] = iNum;
                    j++;
                }
                // Second lookup with PRI_oTmpFld, which has this field's id and the empty data it
                // was created with.
                if (oFld.OMgetCurLen() > 0) {
                    PRI_oTmpFld.OMsetFieldId((oFld.OMgetFieldId()));
                    iNum = findFld(PRI_oTmpFld);
                    if (iNum != NO_MAPPING) {
                        PRI_aiNum[j] = iNum;
                        j++;
                    }
                }
            }
        }
        // Only the first j slots hold numbers from this call; older values past them are left out
        // of the sort and the copy.
        Array.Sort(PRI_aiNum, 0, j); /* path's sequence needs sorting for lookup */
        int[] aiSeq = new int[j];
        for (int i = 0; i < j; i++) {
            aiSeq[i] = PRI_aiNum[i];
        }
        // Example: stored paths [2 5] and [3], message numbers [2 5 7]: [2 5] is collected, [3] is
        // not because 3 is absent.
        match(aiSeq, PRI_oMatchList);
        PRI_oMeters.OMincMatches();
        // Every call counts as one match and as exactly one of a good or a bad match.
        if (PRI_oMatchList.Count == 0) {
            PRI_oMeters.OMincBadMatches();
        }
        else {
            PRI_oMeters.OMincGoodMatches();
        }
        return PRI_oMatchList;
    }
        
    public OMSubscriptionMeters OMgetMeters() {
        return PRI_oMeters;
    }

    public void OMresetMeters() {
        PRI_oMeters.OMreset();
    }

    public void OMdump() {
        System.Text.StringBuilder oBuf = new System.Text.StringBuilder();
        OMdump(oBuf);
        Console.Out.WriteLine(oBuf.ToString());
    }

    public void OMdump(System.Text.StringBuilder oBuf) {
        oBuf.Append("                  <OMSubscriptions> (" + GetHashCode() + ")\n");
        dump(oBuf);
        dumpLegend(oBuf);
        dumpMeters(oBuf);
    }
        
    /// <summary>
    /// Walks from the root one number at a time, descending into an existing child with that key or
    /// splicing a new node into the parent's children where keys stay ascending. The node reached
    /// last receives the context, so an empty sequence stores it on the root.
    /// </summary>
    private void insert(int[] aiSeq, Object oContext) {
        EntNode[] aoNodes;
        EntNode oNum;
        EntNode oParent = PRI_oRoot;
        {
            int iIdx;
            int i = 0;
            for (; i < aiSeq.Length; i++) {
                // Built before the search because searchNodes takes a node; it is discarded when a
                // child with this key already exists.
                oNum = new EntNode(aiSeq[i], oParent);
                if (oParent.PRO_iChildren == 0) {
                    iIdx = NO_INDEX;
                }
                else {
                    iIdx = searchNodes(oParent.PRO_oChildren, oNum);
                }
                // searchNodes returns -(insertion point)-1 when the key is absent, and these two
                // steps undo it. Example: keys [2 5 9] and key 7 give -3, so iIdx becomes 2 and
                // the new array is [2 5 7 9].
                if (iIdx < 0) {
                	iIdx += 1;
                    iIdx *= -1;
                    // A fresh array one longer than before is built, so PRO_oChildren.Length
                    // equals PRO_iChildren after every insertion.
                    aoNodes = new EntNode[oParent.PRO_iChildren + 1];
                    int j = 0;
                    for (; j < iIdx; j++) {
                        aoNodes[j] = oParent.PRO_oChildren[j];
                    }
                    aoNodes[j] = oNum;
                    j++;
                    for (; j < aoNodes.Length; j++) {
                        aoNodes[j] = oParent.PRO_oChildren[j - 1];
                    }
                    oParent.PRO_oChildren = aoNodes;
                    oParent.PRO_iChildren = aoNodes.Length;
                    oParent = oNum;
                }
                else {
                    oParent = oParent.PRO_oChildren[iIdx];
                }
            }
        }
        oParent.PRO_oSubscriber = oContext;
    }
        
    /// <summary>
    /// Follows the path key by key from the root; returns null as soon as a key is missing, else
    /// the context on the last node, which may itself be null.
    /// </summary>
    private Object find(int[] aiSeq) {
        EntNode oNum;
        EntNode oParent = PRI_oRoot;
        // PRI_oLast ends on the last node reached; delete relies on it after a successful find.
        PRI_oLast = oParent;
        {
            int iIdx;
            int i = 0;
            for (; i < aiSeq.Length; i++) {
                oNum = new EntNode(aiSeq[i], oParent);
                if (oParent.PRO_iChildren == 0) {
                    iIdx = NO_INDEX;
                }
                else {
                    iIdx = searchNodes(oParent.PRO_oChildren, oNum);
                }
                if (iIdx < 0) {
                    return null;
                }
                oParent = oParent.PRO_oChildren[iIdx];
                PRI_oLast = oParent;
            }
        }
        return PRI_oLast.PRO_oSubscriber;
    }

    /// <summary>
    /// After find, clears the context and climbs toward the root, unlinking each node left with no
    /// context and no children. Example: paths [1 2] and [1 3]; removing [1 2] drops node 2 from
    /// node 1's children and stops, because node 1 still holds 3.
    /// </summary>
    private Object delete(int[] aiSeq) {
        if (find(aiSeq) == null) {
            return null;
        }
        if (PRI_oLast.PRO_oSubscriber == null) {
            return null;
        }
        EntNode[] aoNodes;
        EntNode oNum;
        EntNode oParent;
        Object oContext = PRI_oLast.PRO_oSubscriber;
        PRI_oLast.PRO_oSubscriber = null;
        oNum = PRI_oLast;
        oParent = PRI_oLast.PRO_oParent;
        while (oNum != PRI_oRoot) {
            int iIdx = searchNodes(oParent.PRO_oChildren, oNum);
            // A node with a context or children stays, and so do all its ancestors; the loop still
            // climbs but changes nothing above it.
            if ((oNum.PRO_oSubscriber == null) && (oNum.PRO_iChildren == 0)) {
                oParent.PRO_iChildren--;
                // When the count reaches zero the old array is left in place; insert, find,
                // matchEntries and dump go by PRO_iChildren, so it is not read, and the parent
                // becomes a removal candidate on the next pass.
                if (oParent.PRO_iChildren > 0) {
                    aoNodes = new EntNode[oParent.PRO_iChildren];
                    int i = 0;
                    for (; i < iIdx; i++) {
                        aoNodes[i] = oParent.PRO_oChildren[i];
                    }
                    // Skips the removed node at iIdx.
                    i++;
                    for (; i < oParent.PRO_oChildren.Length; i++) {
                        aoNodes[i - 1] = oParent.PRO_oChildren[i];
                    }
                    oParent.PRO_oChildren = aoNodes;
                    break;
                }
            }
            // The loop ends once oNum reaches the root, so a null oParent set below is never used.
            oNum = oNum.PRO_oParent;
            if (oNum.PRO_oParent != null) {
                oParent = oNum.PRO_oParent;
            } else {
                oParent = null;
            }
        }
        return oContext;
    }

    /// <summary>
    /// Starts the merge at the root over the whole sequence and all root children; with no root
    /// children the upper bound is -1 and matchEntries returns after the root's own context.
    /// </summary>
    private void match(int[] aiSeq, IList oMatchList) {
        int iFrom = 0;
        int iTo = aiSeq.Length - 1;
        matchEntries(PRI_oRoot, aiSeq, iFrom, iTo, 0, (PRI_oRoot.PRO_iChildren - 1), oMatchList);
    }
        
    /// <summary>
    /// Adds this node's context, then merges the children (ascending keys, n0..n1) against the
    /// ascending numbers i0..i1, recursing into each child whose key appears among the numbers.
    /// Each pass matches or skips the lowest key or lowest number, jumping ahead with the insertion
    /// point from a binary search, and stops once either range is empty or the ranges no longer
    /// overlap.
    /// </summary>
    private void matchEntries(EntNode oParent, int[] aiSeq, int iFrom, int iTo,
            int iNodesFrom, int iNodesTo, IList oMatchList) {
        if (oParent.PRO_oSubscriber != null) {
            oMatchList.Add(oParent.PRO_oSubscriber);
        }
        if (oParent.PRO_iChildren == 0) {
            return;
        }
        EntNode[] aoChildren;
        int iNodeIdx;
        int iSeqIdx;
        int i0, i1, n0, n1;
        i0 = iFrom;
        i1 = iTo;
        n0 = iNodesFrom;
        n1 = iNodesTo;
        aoChildren = oParent.PRO_oChildren;
        while (true) {
            if (i0 > i1) {
                return;
            }
            if (n0 > n1) {
                return;
            }
            // The smallest remaining number exceeds every remaining key, or, in the next test, the
            // smallest key exceeds every remaining number: nothing more can match.
            if  (aiSeq[i0] > aoChildren[n1].PRO_iKey) {
                return;
            }
            if (aoChildren[n0].PRO_iKey > aiSeq[i1]) {
                return;
            }
            // The lowest key is not above the lowest number, so that number is looked up among the
            // children.
            if (aoChildren[n0].PRO_iKey <= aiSeq[i0]) {
                iNodeIdx = searchInNodes(aoChildren, n0, n1, aiSeq[i0]);
                if (iNodeIdx >= 0) {
                    matchEntries(aoChildren[iNodeIdx], aiSeq, i0 + 1, i1, 0,
                        (aoChildren[iNodeIdx].PRO_iChildren - 1), oMatchList);
                    i0++;
                    n0 = iNodeIdx + 1;
                }
                else {
                	// Not found: the decoded insertion point is the first child with a larger key,
                	// so the number is skipped and all smaller children are passed over.
                	iSeqIdx = iNodeIdx + 1;
                    iSeqIdx *= -1;
                    if (iSeqIdx > n1) {
                        return;
                    }
                    else {
                        i0++;
                        n0 = iSeqIdx;
                    }
                }
            }
            else if (aiSeq[i0] <= aoChildren[n0].PRO_iKey) {
                // Here the lowest key is above the lowest number, so the key is looked up among
                // the numbers instead.
                iSeqIdx = searchInSeq(aiSeq, i0, i1, aoChildren[n0].PRO_iKey);
                if (iSeqIdx >= 0) {
                    // The binary search can land on any of several equal numbers; step back to the
                    // first of them.
                    for (; iSeqIdx > i0; iSeqIdx--) {
                        if (aiSeq[iSeqIdx - 1] != aoChildren[n0].PRO_iKey) {
                            break;
                        }
                    }
                    matchEntries(aoChildren[n0], aiSeq, iSeqIdx, i1, 0,
                        (aoChildren[n0].PRO_iChildren - 1), oMatchList);
                    n0++;
                    i0 = iSeqIdx + 1;
                }
                else {
                	// Key absent from the numbers: skip this child and continue from the first
                	// number larger than its key.
                	iNodeIdx = iSeqIdx + 1;
                    iNodeIdx *= -1;
                    if (iNodeIdx > i1) {
                        return;
                    }
                    else {
                        n0++;
                        i0 = iNodeIdx;
                    }
                }
            }
        }
    }
        
    /// <summary>
    /// Binary search over aiSeq[iFrom..iTo], which must be non-empty and ascending. It returns an
    /// index holding iNum, or -(p)-1 where p is the position iNum would take, so the result is
    /// negative only when iNum is absent. Example: [2 5 9] searched for 7 narrows to indices 1 and
    /// 2, finds neither equal and returns -3.
    /// </summary>
    private int search(int[] aiSeq, int iNum, int iFrom, int iTo) {
        int iFirst, iLast, iMidPoint;
        iFirst = iFrom;
        iLast = iTo;
        /* early termination */
        if (aiSeq[iFirst] > iNum) {
            // Below the whole range: the insertion point is iFirst.
            return (-iFirst-1);
        }
        if (aiSeq[iLast] < iNum) {
            // Above the whole range: the insertion point is iLast + 1.
            return (-iLast-1 - 1);
        }
		// Keeps aiSeq[iFirst] <= iNum <= aiSeq[iLast] while the gap shrinks, so the answer is at
		// iFirst, at iLast, or between them.
		while ((iLast - iFirst) > 1) {
		    iMidPoint = (iFirst + iLast) / 2;
		    if (aiSeq[iMidPoint] <= iNum) {
		        iFirst = iMidPoint;
		    }
		    else {
		        iLast = iMidPoint;
		    }
		}
		if (aiSeq[iFirst] == iNum) {
		    return (iFirst);
		}
		else if (aiSeq[iLast] == iNum) {
		    return (iLast);
		}
		else {
		    // Strictly between the two neighbours, so iLast is the insertion point.
		    return (-iLast-1);
		}
    }
        
    /// <summary>
    /// Same search over PRO_iKey of aoNodes[iFrom..iTo]; matchEntries calls it only after checking
    /// that the range is non-empty.
    /// </summary>
    private int searchInNodes(EntNode[] aoNodes, int iFrom, int iTo, int iNum) {
        int iFirst, iLast, iMidPoint;
        iFirst = iFrom;
        iLast = iTo;
        /* the idea is to check whether the extremes of the range ofer a */
        /* foot print to a possible solution; if so, ease the bisection  */
        if (aoNodes[iFirst].PRO_iKey > iNum) {
            return (-iFirst-1);
        }
        if (aoNodes[iLast].PRO_iKey < iNum) {
            return (-iLast-1 - 1);
        }
        while ((iLast - iFirst) > 1) {
            iMidPoint = (iFirst + iLast) / 2;
            if (aoNodes[iMidPoint].PRO_iKey <= iNum) {
                iFirst = iMidPoint;
            }
            else {
                iLast = iMidPoint;
            }
        }
        if (aoNodes[iFirst].PRO_iKey == iNum) {
            return (iFirst);
        }
        else if (aoNodes[iLast].PRO_iKey == iNum) {
            return (iLast);
        }
        else {
            return (-iLast-1);
        }
    }
    
    private int searchInSeq(int[] aiSeq, int iFrom, int iTo, int iNum) {
        return (search(aiSeq, iNum, iFrom, iTo));
    }
        
    /// <summary>
    /// Same search over a whole child array, which must hold at least one node; insert and find
    /// test PRO_iChildren first, and in delete the array contains oNum.
    /// </summary>
    private int searchNodes(EntNode[] aoNodeSeq, EntNode oNum) {
        int iFirst = 0;
        int iLast = aoNodeSeq.Length - 1;
        int iMidPoint;
        int iNum = oNum.PRO_iKey;
        /* early termination */
        if (aoNodeSeq[iFirst].PRO_iKey > iNum) {
            return (-iFirst-1);
        }
        if (aoNodeSeq[iLast].PRO_iKey < iNum) {
            return (-iLast-1 - 1);
        }
        while ((iLast - iFirst) > 1) {
            iMidPoint = (iFirst + iLast) / 2;
            if (aoNodeSeq[iMidPoint].PRO_iKey <= iNum) {
                iFirst = iMidPoint;
            }
            else {
                iLast = iMidPoint;
            }
        }
        if (aoNodeSeq[iFirst].PRO_iKey == iNum) {
            return (iFirst);
        }
        else if (aoNodeSeq[iLast].PRO_iKey == iNum) {
            return (iLast);
        }
        else {
            return (-iLast-1);
        }
    }

    internal void dump(System.Text.StringBuilder oBuf) {
        PRI_oRoot.dump(oBuf);
    }

    /// <summary>
    /// Finds the smallest and largest numbers, then walks the range between them so entries print
    /// in ascending order, skipping gaps left by released numbers. Example: numbers 1 and 4 print
    /// two lines, and 2 and 3 print nothing.
    /// </summary>
    internal void dumpLegend(System.Text.StringBuilder oBuf) {
        IDictionary oMap = PRI_oNumToFld;
        oBuf.Append("\n               Legend\n\n");
        if (oMap.Count == 0) {
            return;
        }
        IDictionaryEnumerator oIter = oMap.GetEnumerator();
        DictionaryEntry oEntry;
        int iNum;
        int iMinKey = Int32.MaxValue;
        int iMaxKey = Int32.MinValue;
        OMField oFld;
        while (oIter.MoveNext()) {
            oEntry = (DictionaryEntry)oIter.Current;
            iNum = (int)oEntry.Key;
            if (iNum > iMaxKey) {
                iMaxKey = iNum;
            }
            if (iNum < iMinKey) {
                iMinKey = iNum;
            }
        }
        for (int i = iMinKey; i <= iMaxKey; i++) {
            oFld = (OMField)PRI_oNumToFld[i];
            if (oFld == null) {
                continue;
            }
            oBuf.Append(OMMisc.OMrightAdjust(Convert.ToString(i), 10) + " : "
                + oFld.OMgetFieldId() + "=" + oFld.OMgetDataString() + "\n");
        }
    }

    internal void dumpMeters(System.Text.StringBuilder oBuf) {
        oBuf.Append("\n               Meters\n\n");
        oBuf.Append("   additions : " + PRI_oMeters.OMgetAdditions() + "\n");
        oBuf.Append("    removals : " + PRI_oMeters.OMgetRemovals() + "\n");
        oBuf.Append("     matches : " + PRI_oMeters.OMgetMatches() + "\n");
        oBuf.Append("good matches : " + PRI_oMeters.OMgetGoodMatches() + "\n");
        oBuf.Append(" bad matches : " + PRI_oMeters.OMgetBadMatches() + "\n");
    }

    /// <summary>
    /// PRI_oFldToNum is a Hashtable, so whether a field is found follows OMField's Equals and
    /// GetHashCode.
    /// </summary>
    protected internal virtual int findFld(OMField oFld) {
        EntFldInfo oInfo = (EntFldInfo)PRI_oFldToNum[oFld];
        if (oInfo != null) {
            return oInfo.iNum;
        }
        else {
            return NO_MAPPING;
        }
    }
        
    /// <summary>
    /// A known field gains one reference. A new one takes a number from getNum, starts at one
    /// reference and gets a stored OMField for the legend and for removeFld, with data only when
    /// the field has any. Either way the id's active count rises, which OMmatch uses to skip unused
    /// ids.
    /// </summary>
    protected internal virtual int addFld(OMField oFld) {
        EntFldInfo oInfo = (EntFldInfo)PRI_oFldToNum[oFld];
        if (oInfo != null) {
            oInfo.iSubscribers++;
        }
        else {
            oInfo = new EntFldInfo(getNum());
            PRI_oFldToNum[oFld] = oInfo;
            if (oFld.OMgetCurLen() == 0) {
                PRI_oNumToFld[oInfo.iNum] = new OMField(oFld.OMgetFieldId());
            } else {
                PRI_oNumToFld[oInfo.iNum] = new OMField(oFld.OMgetFieldId(), 
                    oFld.OMgetData());
            }
        }
        PRI_oActiveFlds[oFld.OMgetFieldId()]++;
        return oInfo.iNum;
    }
        
    /// <summary>
    /// Goes from number to stored field to info, so the stored OMField must match the key addFld
    /// added. The number is released and both map entries are dropped only when the last reference
    /// goes.
    /// </summary>
    protected internal virtual void removeFld(int iNum) {
        int iMapping = iNum;
        OMField oFld = (OMField)PRI_oNumToFld[iMapping];
        EntFldInfo oInfo = (EntFldInfo)PRI_oFldToNum[oFld];
        if (oInfo == null) {
            throw OMErrors.OMcreate(1010, this, "removeFld");
        }
        PRI_oActiveFlds[oFld.OMgetFieldId()]--;
        oInfo.iSubscribers--;
        if (oInfo.iSubscribers == 0) {
            putNum(oInfo.iNum);
            PRI_oFldToNum.Remove(oFld);
            PRI_oNumToFld.Remove(iMapping);
        }
    }
        
    /// <summary>
    /// Reuses the most recently released number when there is one, else issues the next new one;
    /// every issued number is recorded as in use.
    /// </summary>
    protected internal virtual int getNum() {
        int iNum;
        int iTmp;
        if (PRI_oFreeList.Count < 1) {
            iTmp = PRI_iNextNum;
            PRI_oInUseList.Add(PRI_iNextNum);
            PRI_iNextNum++;
        }
        else {
            iNum = (int)PRI_oFreeList[PRI_oFreeList.Count-1];
            PRI_oFreeList.RemoveAt(PRI_oFreeList.Count-1);
            PRI_oInUseList.Add(iNum);
            iTmp = iNum;
        }
        return iTmp;
    }
        
    /// <summary>
    /// Rejects a number that was never issued or is not in use, then queues it for reuse; the
    /// in-use search is linear in the count of numbers in use.
    /// </summary>
    protected internal virtual void putNum(int iNum) {
        int iTmp;
        bool bFound = false;
        if (iNum >= PRI_iNextNum) {
            throw OMErrors.OMcreate(6, this, "putNum");
        }
        for (int i = 0, n = PRI_oInUseList.Count; i < n; i++) {
            iTmp = (int)PRI_oInUseList[i];
            if (iNum == iTmp) {
                PRI_oInUseList.RemoveAt(i);
                bFound = true;
                break;
            }
        }
        if (!bFound) {
            throw OMErrors.OMcreate(1010, this, "putNum");
        }
        PRI_oFreeList.Add(iNum);
    }
}

/// <summary>
/// Trie node: PRO_iKey is a field number (NO_KEY on the root), PRO_oChildren is ordered by key, and
/// PRO_oSubscriber holds a context when a stored path ends here.
/// </summary>
internal class EntNode
{
    private const int NO_KEY = -1;

    protected internal EntNode PRO_oParent;
    protected internal EntNode[] PRO_oChildren;
    protected internal Object PRO_oSubscriber;
    /// <summary>
    /// Counts live children; after a removal down to zero it can differ from PRO_oChildren.Length,
    /// so loops go by this field.
    /// </summary>
    protected internal int PRO_iChildren;
    protected internal int PRO_iKey;

    internal EntNode() {
        PRO_iKey = NO_KEY;
        PRO_oParent = null;
        PRO_oChildren = null;
        PRO_oSubscriber = null;
        PRO_iChildren = 0;
    }

    internal EntNode(int iKey, EntNode oParent) {
        PRO_iKey = iKey;
        PRO_oParent = oParent;
        PRO_oChildren = null;
        PRO_oSubscriber = null;
        PRO_iChildren = 0;
    }

    /// <summary>
    /// Prints one line per node, depth first, with the full key path rebuilt by walking up the
    /// parents, the child count and the context's hash; the root prints only its context and a
    /// newline.
    /// </summary>
    protected internal void dump(System.Text.StringBuilder oBuf) {
        IList oPath = new ArrayList();
        EntNode oParent = PRO_oParent;
        if (PRO_iKey != NO_KEY) {
            oBuf.Append("[");
            oPath.Add(PRO_iKey);
            while (oParent != null) {
                if (oParent.PRO_iKey != NO_KEY) {
                    oPath.Add(oParent.PRO_iKey);
                }
                oParent = oParent.PRO_oParent;
            }
            for (int i = oPath.Count - 1; i >= 0; i--) {
                oBuf.Append(Convert.ToString(oPath[i]));
                if (i > 0) {
                    oBuf.Append(" ");
                }
            }
            oBuf.Append("] ");
            oBuf.Append("(" + PRO_iChildren + ") ");
        }
        if (PRO_oSubscriber != null) {
            oBuf.Append("<" + PRO_oSubscriber.GetHashCode() + ">");
        }
        oBuf.Append("\n");
        for (int i = 0; i < PRO_iChildren; i++) {
            PRO_oChildren[i].dump(oBuf);
        }
    }

    public override string ToString() {
        System.Text.StringBuilder oBuf = new System.Text.StringBuilder();
        int iParentHash;
        int iSubscribersHash;
        if (PRO_oParent == null) {
            iParentHash = 0;
        } else {
            iParentHash = PRO_oParent.GetHashCode();
        }
        if (PRO_oSubscriber == null) {
            iSubscribersHash = 0;
        } else {
            // Shows only whether a context exists, as 1 or 0, not its hash.
            iSubscribersHash = 1;
        }
        oBuf.Append("[" + GetHashCode() + " -> " + iParentHash
            + ", <" + PRO_iKey + ">, " + PRO_iChildren + ", " + iSubscribersHash
            + "]");
        return oBuf.ToString();
    }
}

/// <summary>
/// Reference count and number for one distinct field, created by addFld on the field's first use,
/// so the count starts at 1.
/// </summary>
internal class EntFldInfo
{
    public int iSubscribers;
    public int iNum;

    internal EntFldInfo(int iNum) {
        iSubscribers = 1;
        this.iNum = iNum;
    }
}
}
