#define DEBUG
#define TRACE

using System;
using System.Collections;
namespace com.prideren.omne.om
{

	/************************************
	* OMList class
	*
	* OMList implements a general purpose list.
	* A typical list can store arbitrary data, any number of items
	* under each of the list's keys.
	*
	* Traversal from the first item of the whole list is synchronized
	* on the list's backbone.
	*
	************************************/
	public class OMList:OMPrimal
	{
	/*****************************************
	*
	* DATA
	*
	*****************************************/
		protected internal long    PRO_lNumKeys;
		/// <summary>
		/// Invariant: a key is present only while its item list is non-empty, and these two
		/// counters track the key and item totals.
		/// </summary>
		protected internal long    PRO_lNumItems;

		protected internal Hashtable PRO_oBackbone;

		// stuff required to cache a place in the list
		protected internal IEnumerator PRO_oKeysList;
		protected internal IEnumerator PRO_oItemsList;
		protected internal IList PRO_oCurKey;

	/*****************************************
	*
	* CONSTRUCTOR
	*
	*****************************************/
		public OMList()
		{
			initOMList(0);
		}

		public OMList(int iInitialSize)
		{
			initOMList(iInitialSize);
		}

	/*****************************************
	*
	* PUBLIC ABSTRACTION
	*
	*****************************************/
		/*****************************************
		* OMadd()
		* reports err :
		* ????? - error appending item (*this, item, key) to list
		*****************************************/
		public virtual void OMadd(object oKey, object oItem)
		{
			// Null keys and null items are both rejected, so a null return from the getters always
			// means "not found".
			if (oKey == null || oItem == null)
			{
				throw OMErrors.OMcreate(OMTags.OMERR_NULL_POINTER_ARG, this, "OMadd");
			}

			IList vals;

			if (PRO_oBackbone[oKey] == null)	// need new key
			{
				vals = new ArrayList();
				vals.Add(oItem);

				PRO_oBackbone[oKey] = vals;
				PRO_lNumKeys++;
			}
			else					// else key already exists
			{
				vals = (ArrayList) PRO_oBackbone[oKey];
				vals.Add(oItem);
			}

			PRO_lNumItems++;
		}


		/*****************************************
		* OMaddAt()
		*
		* reports err :
		* ????? - error appending item (*this, item, key) to list
		*****************************************/
		public virtual void OMaddAt(object oKey, object oItem, int iIndex)
		{
			if (oKey == null || oItem == null)
			{
				throw OMErrors.OMcreate(OMTags.OMERR_NULL_POINTER_ARG, this, "OMaddAt");
			}

			IList vals;

			// For a new key iIndex is ignored and the item becomes element 0. For an existing key,
			// Insert throws if iIndex exceeds the current count.
			if (PRO_oBackbone[oKey] == null)	// need new key
			{
				vals = new ArrayList();
				vals.Add(oItem);

				PRO_oBackbone[oKey] = vals;
				PRO_lNumKeys++;
			}
			else					// else key already exists
			{
				vals = (ArrayList) PRO_oBackbone[oKey];
				vals.Insert(iIndex, oItem);
			}

			PRO_lNumItems++;
		}

		/*****************************************
		* OMremove()
		* ARG : OMremove(key, index) returns the item removed from this list
		* reports err :
		* ????? - error removing item at index from (this list, index)
		*****************************************/
		public virtual object OMremove(Object oKey, int iIndex)
		{
			IList vals;
			object removed = null;

			if (oKey == null)
				throw OMErrors.OMcreate(OMTags.OMERR_NULL_POINTER_ARG, this, "OMremove");

			if (iIndex < 0)
				throw OMErrors.OMcreate(OMTags.OMERR_LIST_INDEX_OOB, this, "OMremove");

			// An unknown key returns null without error, but a bad index on a known key is an
			// error. For example, Count 3 with index 3 fails because 3 < 4.
			ArrayList t = (ArrayList) PRO_oBackbone[oKey];
			vals = t;
			if (t != null)
			{
				if (vals.Count < iIndex + 1)
					throw OMErrors.OMcreate(OMTags.OMERR_LIST_INDEX_OOB, this, "OMremove");

				removed = vals[iIndex];
				vals.RemoveAt(iIndex);

				// The key is dropped together with its last item, which keeps the non-empty
				// invariant.
				if (vals.Count == 0)
				{
					PRO_oBackbone.Remove(oKey);
					PRO_lNumKeys--;
				}

				PRO_lNumItems--;
			}

			return removed;
		}

		/*****************************************
		* OMremove()
		* ARG : OMremove(key, val) returns the item removed from this list
		* reports err :
		* ????? - error removing val at index from (this list, index)
		*****************************************/
		public  object OMremove(object oKey, object oVal)
		{
			if (oKey == null || oVal == null)
				throw OMErrors.OMcreate(OMTags.OMERR_NULL_POINTER_ARG, this, "OMremove");

			IList vals;
			object removed = null;

			if ((vals = (IList) PRO_oBackbone[oKey]) != null)
			{
				int index;

				// IndexOf matches with Equals and removes only the first equal item. Null is
				// returned when there is no match.
				if ((index = vals.IndexOf(oVal)) >= 0)
				{
					removed = vals[index];
					vals.RemoveAt(index);

					if (vals.Count == 0)
					{
						PRO_oBackbone.Remove(oKey);
						PRO_lNumKeys--;
					}

					PRO_lNumItems--;
				}
			}

			return removed;
		}

		/*****************************************
		* OMget()
		* ARG : OMget(key, index) returns the message stored at index 'index'
		* reports err :
		* ????? - error getting item at index from (this list, index)
		*****************************************/
		public virtual object OMget(object oKey, int iIndex)
		{
			if (oKey == null)
			{
				throw OMErrors.OMcreate(OMTags.OMERR_NULL_POINTER_ARG, this, "OMget");
			}

			if (iIndex < 0)
			{
				throw OMErrors.OMcreate(OMTags.OMERR_LIST_INDEX_OOB, this, "OMget");
			}

			IList vals;
			object specified = null;

			ArrayList t = (ArrayList) PRO_oBackbone[oKey];
			vals = t;
			if (t != null)
			{
				// Unlike OMremove(), an index past the end returns null rather than raising an
				// error.
				if (vals.Count < iIndex + 1)
				{
					return null;
				}

				specified = vals[iIndex];
			}

			return specified;
		}

		/*****************************************
		* OMgetFirstKeyedItem()
		* ARG : OMgetFirstKeyedItem(key) returns the first message with key 'key'
		*****************************************/
		public virtual object OMgetFirstKeyedItem(object oKey)
		{
			if (oKey == null)
			{
				throw OMErrors.OMcreate(OMTags.OMERR_NULL_POINTER_ARG, this, "OMgetFirstKeyedItem");
			}

			ArrayList t = (ArrayList) PRO_oBackbone[oKey];
			IList vals = t;
			if (t != null)
				PRO_oItemsList = vals.GetEnumerator();
			else
				return null;

			return OMgetNextKeyedItem();
		}

		/*****************************************
		* OMgetNextKeyedItem()
		* ARG : OMgetNextKeyedItem() returns the message after the message which
		* caused the latest positive return from either of the previous two
		* methods.  This list traversing is only usefull when used in a
		* synchronized segment.
		* reports err :
		* ????? - error retrieving next item
		*****************************************/
		public virtual object OMgetNextKeyedItem()
		{
			if (PRO_oItemsList == null)
				throw OMErrors.OMcreate(OMTags.OMERR_NULL_POINTER_ARG, this, "OMgetNextKeyedItem");

			// Adding to or removing from this key's list mid-traversal makes MoveNext throw
			// InvalidOperationException.
			if (PRO_oItemsList.MoveNext())
				return PRO_oItemsList.Current;

			// Clearing the cursor makes any further call an error until a new traversal is
			// started.
			PRO_oItemsList = null;	// housekeeping for reuse of list
			return null;
		}

		public virtual object OMgetFirstItem()
		{
			object t;
			// The lock covers only the cursor setup, not the later OMgetNextItem() calls.
			// Hashtable order is unspecified, so keys come back in no fixed order.
			System.Threading.Monitor.Enter(t = PRO_oBackbone.SyncRoot);
			try
			{
				PRO_oKeysList = PRO_oBackbone.Values.GetEnumerator();

				if (PRO_oKeysList.MoveNext())
				{
					PRO_oCurKey = (ArrayList) PRO_oKeysList.Current;
					PRO_oItemsList = PRO_oCurKey.GetEnumerator();
				}
				else
				{
					return null;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(t);
			}

			return OMgetNextItem();
		}

		public virtual object OMgetNextItem()
		{
			if (PRO_oKeysList == null || PRO_oItemsList == null)
				throw OMErrors.OMcreate(OMTags.OMERR_NULL_POINTER_ARG, this, "OMgetNextItem");

			if (PRO_oItemsList.MoveNext())	// check inner loop first
			{
				return PRO_oItemsList.Current;
			}

			// This loop skips any key whose list yields nothing and moves on to the next key.
			while (PRO_oKeysList.MoveNext())
			{
				PRO_oCurKey = (ArrayList) PRO_oKeysList.Current;
				PRO_oItemsList = PRO_oCurKey.GetEnumerator();

				if (PRO_oItemsList.MoveNext())
				{
					return PRO_oItemsList.Current;
				}
			}

			// at this point list is exhausted
			PRO_oKeysList = null;	// housekeeping for reuse of list
			PRO_oItemsList = null;

			return null;
		}


		/*****************************************
		* OMgetCount()
		*****************************************/
		public virtual int OMgetCount(object oKey)
		{
			if (oKey == null)
				throw OMErrors.OMcreate(OMTags.OMERR_NULL_POINTER_ARG, this, "OMgetCount");

			ArrayList t = (ArrayList) PRO_oBackbone[oKey];
			IList vals = t;
			if (t != null)
				return vals.Count;
			else
				return 0;
		}

		public virtual System.Collections.ArrayList OMgetKeyedList(object oKey)
		{
			if (oKey == null)
				throw OMErrors.OMcreate(OMTags.OMERR_NULL_POINTER_ARG, this, "OMgetKeyedList");

			// This is the live internal list, not a copy. Adding or removing through it leaves the
			// key and item counters out of step.
			return (ArrayList) PRO_oBackbone[oKey];
		}

		public  System.Collections.ArrayList OMgetKeyList()
		{
			System.Collections.ArrayList list = new System.Collections.ArrayList();

			IDictionaryEnumerator iter = PRO_oBackbone.GetEnumerator();
			while (iter.MoveNext())
			{
				list.Add(iter.Entry.Key);
			}

			return list;
		}

		/*****************************************
		* OMremoveKey()
		* ARG : OMremoveKey(key) removes all items associated with 'key'
		* reports err :
		* ????? - key not found in list
		*****************************************/
		public virtual void OMremoveKey(object oKey)
		{
			if (oKey == null)
				throw OMErrors.OMcreate(OMTags.OMERR_NULL_POINTER_ARG, this, "OMremoveKey");

			ArrayList t = (ArrayList) PRO_oBackbone[oKey];
			IList vals = t;
			// Unlike OMremove(), an unknown key here is an error.
			if (t == null)
				throw OMErrors.OMcreate(7, this, "OMremoveKey");

			// Every item under the key is subtracted from the item total at once.
			PRO_lNumItems -= vals.Count;
			PRO_oBackbone.Remove(oKey);
			PRO_lNumKeys--;
		}

		public virtual int OMgetKeyCount()
		{
			return((int) PRO_lNumKeys);
		}

		public virtual int OMgetTotalCount()
		{
			return((int) PRO_lNumItems);
		}

		/*****************************************
		* OMreset()
		*****************************************/
		public virtual void OMreset()
		{
			// The traversal cursors are not cleared here.
			PRO_oBackbone.Clear();
			PRO_lNumKeys = 0;
			PRO_lNumItems = 0;
		}


	/*****************************************
	*
	* PROTECTED HELPERS
	*
	*****************************************/
		protected internal virtual void initOMList(int iInitialSize)
		{
			if (iInitialSize < 0)
			{
				throw OMErrors.OMcreate(6, this, "initOMList");
			}

			// A size of 0 uses the Hashtable default capacity.
			if (iInitialSize == 0)
			{
				PRO_oBackbone = new Hashtable();
			}
			else
			{
				PRO_oBackbone = new Hashtable(iInitialSize);
			}

			PRO_lNumKeys = 0;
			PRO_lNumItems = 0;
		}
	}

}
