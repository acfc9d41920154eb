using System;
using System.Collections;

namespace com.prideren.omne.om
{

	/// <summary>
	/// Encapsulates a page encapsulator. A lexed page encapsulator acts
	/// as a lexical switch for a page encapsulator. The service
	/// callback imp is not affected in anyway, and just uses the results
	/// of the lexical switch in the same manner as with a non-lexed
	/// page encapsulator.<p>
	/// Example: If two different tables called "stackpages.tbl" and
	/// "secondpages.tbl" both dynamically allocate a page called
	/// "pagemessaging," there is a way to distinguish it via the lexical
	/// switch. If the user enters "stackpages.pagemessaging", then the
	/// first table is used to instantiate the page, else the default from
	/// the second table is used.
	/// </summary>
	
	

	public class OMLexedEnc:OMPageEnc
	{
		/// <summary> Min permission level</summary>
		public const int MIN_PERMISSION_LEVEL = 0;

		/// <summary> Max permission level</summary>
		public const int MAX_PERMISSION_LEVEL = 16;

		/// <summary> Local constant used for parsing tables.</summary>
		protected const int LEXICAL_REFERENCE = 0;

		/// <summary> Local constant used for parsing tables.</summary>
		protected const int PAGE = 1;

		/// <summary> Local constant used for parsing tables.</summary>
		protected const int HELP_FORMAT = 2;

		/// <summary> Local constant used for parsing tables.</summary>
		protected const int PERMISSION_LEVEL = 3;

		/// <summary> Local constant used for parsing tables.</summary>
		protected const int IS_FULLY_QUALIFIED = 4;

		/// <summary> Table used for parsing tables.</summary>
		protected internal OMTbl PRO_oPageTbl;
		

		/// <summary>Hash used to look up page references.</summary>

		protected internal IDictionary PRO_oLexRefHash;
		

		/// <summary>Page list used to iterate on page references</summary>

		protected internal IList PRO_oLexRefList;
		

		/// <summary>Flag controlling whether pages are validated by clone</summary>

		protected internal bool PRO_bCheckPages;
		

		/// <summary>Construct a OMLexedEnc. This creates a OMLexedEnc object
		/// with the name given.
		/// </summary>
		/// <param name="oController">Controlling NeVe object.
		/// </param>
		/// <param name="sName">Name of the page encapsulator.
		/// </param>
		/// <exception cref="OMException">Can be thrown for a number of reasons including
		/// aborted semaphore operations.
		/// </exception>
		public OMLexedEnc(OMNEVerse oController, System.String sName):base(oController, sName)
		{
			// This runs after the base constructor has finished, so these fields are still null
			// while the base class is being constructed.
			initOMLexedEnc();
		}
		/// <summary> Add a set of page references to the lexical switch.
		/// This method adds a set of page references to the lexed page
		/// encapsulator. The page references are taken from a named table,
		/// where the first column is the lexical reference, the second
		/// is the page, and the third is the help format.  If a lexical
		/// reference has already been defined, it is ignored. If a reference
		/// to a page that had not already been defined is encountered, the
		/// object is automatically created and stored. This will fail if
		/// the object specified is not a dynamic page object.
		/// </summary>
		/// <param name="sTblName">Table file to be processed.
		/// </param>
		/// <exception cref="OMException">Can occur for a number of reasons, including
		/// not being able to find a reference in this controller or any other
		/// controller, if the object found was not a dynamic page, etc.
		/// </exception>
		
		
		public virtual void  OMaddPageTbl(System.String sTblName)
		{
			// The lock covers the whole load because PRO_oPageTbl is shared state. The nested
			// OMaddPageRef call takes the same lock again, which Monitor allows on the same
			// thread.
			lock (this)
			{
				System.String sLexRef = null;
				System.String sPage = null;
				System.String sHelp = null;
				System.String sTmp = null;
				bool bFullyQualified = false;
				int iPermissionLevel = 0;
				
				/*
				* load the table
				*/
				PRO_oPageTbl.OMloadTbl(sTblName);
				
				/*
				* Store it into the local data structures
				*/
				for (int i = 0; i < PRO_oPageTbl.OMgetNumRows(); i++)
				{
					sLexRef = PRO_oPageTbl.OMgetItem(i, LEXICAL_REFERENCE);
					sPage = PRO_oPageTbl.OMgetItem(i, PAGE);
					if (PRO_oPageTbl.OMisDefined(i, HELP_FORMAT))
					{
						sHelp = PRO_oPageTbl.OMgetItem(i, HELP_FORMAT);
					}
					else
					{
						// Every column is reset for each row so that no value carries over from
						// the previous row. A null help format here makes OMaddPageRef fetch the
						// help from the page.
						sHelp = null;
					}
					if (PRO_oPageTbl.OMisDefined(i, PERMISSION_LEVEL))
					{
						// Int32.Parse throws on non-numeric text. A number outside 0..16 is
						// rejected later by OMaddPageRef with OM_INVALID_ARG; for example, "17"
						// fails there.
						iPermissionLevel = System.Int32.Parse(PRO_oPageTbl.OMgetItem(i, PERMISSION_LEVEL));
					}
					else
					{
						// A missing permission column means level 0, the lowest allowed level.
						iPermissionLevel = 0;
					}
					if (PRO_oPageTbl.OMisDefined(i, IS_FULLY_QUALIFIED))
					{
						sTmp = PRO_oPageTbl.OMgetItem(i, IS_FULLY_QUALIFIED);
						if (sTmp.CompareTo("yes") == 0)
						{
							bFullyQualified = true;
						}
						else if (sTmp.CompareTo("no") == 0)
						{
							bFullyQualified = false;
						}
						else 
						{
							// Only the exact strings "yes" and "no" are accepted. Any other value
							// aborts the load at this row. References from earlier rows stay
							// registered, and OMclearTbl below is not reached.
							throw OMErrors.OMcreate(OMErrors.OM_INVALID_ARG, this, "OMaddPageTbl");
						}
					}
					else
					{
						bFullyQualified = false;
					}
					OMaddPageRef(sLexRef, sPage, sHelp, iPermissionLevel, bFullyQualified);
				}
				
				/*
				* free the table structures
				*/
				PRO_oPageTbl.OMclearTbl();
			}
		}
		

		/// <summary>Add a lexical reference to the internal data structure. This overrides the
		/// base class so that we can add it manually.</summary>
		/// <param name="sLexRef">Same as in base class.</param>
		/// <returns> Same as in base class.</returns>
		

		public override bool OMaddPageRef(System.String sLexRef)
		{
			// The lexical reference doubles as the page name. The help comes from the page, the
			// permission level is 0, and the reference is not fully qualified.
			return OMaddPageRef(sLexRef, sLexRef, null, 0, false);
		}
		

		/// <summary>Add a lexical reference to the internal data structure. This overrides the
		/// base class so that we can add it manually.
		/// </summary>
		/// <param name="sLexRef">Same as in base class.
		/// </param>
		/// <param name="sPage">Same as in base class.
		/// </param>
		/// <returns> Same as in base class.
		/// </returns>
		

		public override bool OMaddPageRef(System.String sLexRef, System.String sPage)
		{
			// With no help format given, the page is always looked up, even when checking is
			// disabled.
			return OMaddPageRef(sLexRef, sPage, null, 0, false);
		}
		
		
		/// <summary>Add a page reference to the internal data structure. This flavor will also
		/// take an optional help format string and an optional permission level.
		/// </summary>
		/// <param name="sLexRef"> Same as in base class.</param>
		/// <param name="sPage">Same as in base class.</param>
		/// <param name="sHelp"> Optional help format string.</param>
		/// <param name="iPermissionLevel">Users of this level or below can use the lexical reference.</param>
		/// <param name="bFullyQualified"> Is the lexical reference also fully qualified?<p>
		/// Since this is a page encapsulator, the lexical reference here can also be
		/// fully qualified. However, it might not be. Consider that local lexical
		/// references are possible. This is where one encapsulator references an object
		/// specifying the same encapsulator as part of it name, while a fully qualified
		/// reference requires a two parts of name space to reference an object, such
		/// as in cmd1/cmd2. This flag is important for the match operation when a user
		/// tries to complete a command sequence. You do not want the encapsulator to
		/// suddenly be completing a local name instead of the expected fully qualified
		/// name.<p>
		/// We have a flag here to play with: Is this a fully qualified name or not?
		/// </param>
		/// <returns> Was the new lexical reference added or not.</returns>
		
		
		public virtual bool OMaddPageRef(System.String sLexRef, System.String sPage, System.String sHelp, int iPermissionLevel, bool bFullyQualified)
		{
			lock (this)
			{
				OMLexRefEntry oLexRef;
				OMPage oPage;
				
				oPage = null;
				
				/*
				* Error checking
				*/
				if (sLexRef == null || sPage == null)
				{
					throw OMErrors.OMcreate(OMErrors.OM_NULL_ARG, this, "OMaddPageRef");
				}
				// Both bounds are inclusive. Levels 0 and 16 are accepted, while -1 and 17 throw.
				if (iPermissionLevel < 0 || iPermissionLevel > MAX_PERMISSION_LEVEL)
				{
					throw OMErrors.OMcreate(OMErrors.OM_INVALID_ARG, this, "OMaddPageRef");
				}
				
				/*
				* This lexical reference has already been defined.
				* We cannot accept it at this time, one or more
				* property objects has to be changed that might
				* be error prone. In particular, it might not be
				* the property object in here that is causing the
				* conflict! Consider the stack of page references,
				* where the search path of the stacked one includes
				* the current one. Do we replace the object in here,
				* or the one in the other controller? Can lead to
				* a lot of confusion, therefore we do not allow it.
				*/
				if (PRO_oLexRefHash.Contains(sLexRef))
				{
					// The first definition wins. A duplicate returns false and leaves the existing
					// entry untouched, so OMaddPageTbl silently skips repeated references and goes
					// on to the next row.
					return false;
				}
				
				/*
				* Verify that we can clone the page pointed to by
				* this lexical reference, if it is required to, or
				* if the page has to supply the help format.
				*/
				if (PRO_bCheckPages || sHelp == null)
				{
					// The page is resolved only when checking is on or when it must supply the
					// help text. With checking off and a help format given, the page name is
					// stored unresolved.
					oPage = (OMPage) getObject(sPage);
				}
				if (sHelp == null)
				{
					// This runs only after oPage was assigned above, because a null sHelp also
					// forces the page lookup. So a row without a help format always takes its help
					// from the page itself.
					sHelp = oPage.OMgetHelp();
				}
				
				/* 
				* We store it by hashing on lexical reference to facilitate fast
				* lookup.
				*/
				oLexRef = new OMLexRefEntry(sLexRef, sPage, sHelp, iPermissionLevel, bFullyQualified);
				// The hash and the list are always updated together. The duplicate check above
				// guarantees that the list never holds the same reference twice.
				PRO_oLexRefHash[sLexRef] = oLexRef;
				
				/*
				* We save it in a list as well to allow for fast iteration.
				*/
				PRO_oLexRefList.Add(sLexRef);
				
				return true;
			}
		}
		

		/// <summary> Look up the entry of a lexical reference in the lexical table.
		/// </summary>
		/// <param name="sLexRef">Name of the lexical reference requested.</param>
		/// <returns> The entry in the lexical table.</returns>
		
		
		public override OMLexRefEntry OMgetPageRef(System.String sLexRef)
		{
			OMLexRefEntry oLexRef = null;
			
			if (sLexRef == null)
			{
				throw OMErrors.OMcreate(OMErrors.OM_NULL_ARG, this, "OMgetPageRef");
			}
			// The Hashtable indexer returns null for an unknown key rather than throwing. That
			// null is turned into OM_OBJECT_NOT_FOUND here.
			if ((oLexRef = (OMLexRefEntry) PRO_oLexRefHash[sLexRef]) == null)
			{
				throw OMErrors.OMcreate(OMErrors.OM_OBJECT_NOT_FOUND, this, "OMgetPageRef");
			}
			return oLexRef;
		}
		

		/// <summary> Remove a lexical reference from the lexical table.
		/// </summary>
		/// <param name="sLexRef">Name of the lexical reference to remove.</param>
		
		
		public override void  OMremovePageRef(System.String sLexRef)
		{
			lock (this)
			{
				if (sLexRef == null)
				{
					throw OMErrors.OMcreate(OMErrors.OM_NULL_ARG, this, "OMremovePageRef");
				}
				if ((OMLexRefEntry) PRO_oLexRefHash[sLexRef] == null)
				{
					throw OMErrors.OMcreate(OMErrors.OM_OBJECT_NOT_FOUND, this, "OMremovePageRef");
				}
				PRO_oLexRefHash.Remove(sLexRef);
				// Removing from both structures keeps OMgetPageList in step with the hash. Without
				// this, removed references would still be listed.
				PRO_oLexRefList.Remove(sLexRef);
			}
		}
		

		/// <summary>
		/// Allocate a page list that contains the names of all of the lexical
		/// references in this page encapsulator. The returned list is allocated
		/// on the user's behalf, i.e., the internal list is not given to the
		/// user in order to maintain the integrity of the page encapsulator.
		/// </summary>
		/// <returns>
		/// An unordered list of pages.
		/// </returns>
		
		
		public override System.Collections.IList OMgetPageList()
		{
			// Must return a copy of the list, not a pointer to the internal list.
			return new System.Collections.ArrayList(PRO_oLexRefList);
		}
		
		/// <summary>
		/// Get the state of the check page flag. If set, page objects are checked
		/// before storing. This slows down startup, but assures that static pages
		/// are processed properly.
		/// </summary>
		/// <returns>
		/// State of the check page flag.
		/// </returns>
		
		public virtual bool OMgetCheckFlg()
		{
			return PRO_bCheckPages;
		}
		
		/// <summary>
		/// Enable the checking of pages before instantiation. If enabled,
		/// page objects are checked to verify that they can be cloned. This
		/// slows down startup, but assures that static pages are processed properly.
		/// </summary>
		
		public virtual void  OMenableCheck()
		{
			PRO_bCheckPages = true;
		}
		
		/// <summary> Disable the checking of pages before instantiation. If enabled,
		/// page objects are checked to verify that they can be cloned. Disabling
		/// can speed up instantiation, but might cause problems on static pages.
		/// </summary>
		
		public virtual void  OMdisableCheck()
		{
			PRO_bCheckPages = false;
		}
		
		
		/// <summary>Dynamically configure a page encapsulator's page for execution. This is
		/// used to map lexical references to page names for anonymous calls. 
		/// </summary>
		/// <param name="sLexRef">Lexical reference mapped to an object.
		/// </param>
		/// <returns> Name of the page the lexical reference maps to.
		/// </returns>
		
		
		protected internal override System.String getConfiguredPage(System.String sLexRef)
		{
			// An unknown lexical reference throws OM_OBJECT_NOT_FOUND through OMgetPageRef instead
			// of returning null.
			return OMgetPageRef(sLexRef).OMgetPage();
		}
		
		/// <summary> Initialize setup the data structures for this class.</summary>
		
		protected internal virtual void  initOMLexedEnc()
		{
			PRO_oPageTbl = new OMTbl();
			PRO_oLexRefHash = new Hashtable();
			PRO_oLexRefList = new System.Collections.ArrayList();
			// Page checking starts enabled, so by default every added reference resolves its page
			// at registration time.
			PRO_bCheckPages = true;
		}
	}
}
