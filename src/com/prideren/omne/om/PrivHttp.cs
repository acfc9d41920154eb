using System;
using System.Collections;
using System.Text;

namespace com.prideren.omne.om
{

	/// <summary>
	///* This class implements HTTP internally to the license API so that the platform/release that
	///* OmneChat and OmnePerl are built under will work with the given platform-architecture license.
	///* </summary>
	///* <remarks>
	///*  <para>
	///* This class implements HTTP internally to the license API so that the platform/release that
	///* OmneChat and OmnePerl are built under will work with the given platform-architecture license.
	///* The releases are getting a little harder to predict what they will support and this problem is
	///* compounded by the fact that there is no guarantee that clients ever upgrade their HTTP to the
	///* latest and greatest.  Since there is really only just a couple of commands that are really
	///* needed, HTTP GET and HTTP POST, this class provides all of that functionality under one roof.
	///* This class does not implement the entire HTTP protocol.  Rather, it deals with HTTP GET and
	///* POST for their respective use by the LicSrvr and License classes.
	///*  </para>
	///*  <para>
	///* With the implementation of proxy support for HTTP, care has been taken to ensure that the
	///* OMparseRq and OMparseRp methods are placed in the public, API, view.  While these member
	///* functions do not provide direct use for external clients, they are listed so that it is clear
	///* that the intended users of this class includes external users.
	///*  </para>
	///*  <para>
	///* Everything this class deals is done from a singularly perspective.  It doesn't acknowledge that
	///* it can be used at both ends of an HTTP communication.  All requests are requests and it is not
	///* expected that any tool based off of this class shall ever send a response to a client request.
	///* Since this is a bare simple, bare bones implementation of HTTP, all attempts to detect and
	///* reject request attempts were held in abeyance.  For instance, setting a response header does
	///* not halt or reject the attempt for the tool using this class to send a request header.  It's a
	///* fatal error and this class does not support the use of Trailers.  Again, general protections to
	///* make sure coding errors or improper deployments are kept to a bare minimum.
	///* </para>
	///* </remarks>
	///* <see cref="License">
	///* </see>
	///* <see cref="LicSrvr">
	///* </see>
	internal class PrivHttp
	{
		protected internal StringBuilder PRO_oRpHdr;
		protected internal StringBuilder PRO_oRqHdr;
		protected internal System.String PRO_sRqHdr;
		protected internal System.String PRO_sRpHdr;
		protected internal byte[] PRO_ayHdrToParse;
		protected internal System.String PRO_sMethod;
		protected internal System.String PRO_sVersion;
		protected internal System.String PRO_sUri;
		protected internal System.String PRO_sPeer;
		protected internal System.String PRO_sCode;
		protected internal Hashtable PRO_oRqTokens;
		protected internal Hashtable PRO_oRpTokens;
		protected internal Hashtable PRO_oParsedTokens;
		protected internal bool PRO_bNeedToBuildRp;
		protected internal bool PRO_bNeedToBuildRq;
		protected internal bool PRO_bGotEnd;
		protected internal int PRO_iLineBeg;
		protected internal int PRO_iLineEnd;
		protected internal int PRO_iWordBeg;
		protected internal int PRO_iWordEnd;
		protected internal int PRO_iEolEnd;
		
		/* Parsing methods. */
		virtual protected internal bool Line
		/* Access to important data to control the parsing of a request or response.  This method attempts to
		* find the next line and if successful, this method returns true and sets data members to controlling
		* the searching of the next line, next work and the end of the current line.*/
		{
			get
			{
				int iLoop;
				int iB = PRO_iEolEnd;
				int iE = PRO_iEolEnd;
				bool bEOL = false;
				for (iLoop = iB; iLoop < PRO_ayHdrToParse.Length; iLoop++)
				{
					// A line ends only at a CR immediately followed by LF, so bytes after the last
					// CRLF are never returned as a line. The search starts at PRO_iEolEnd, the
					// byte after the previous CRLF.
					if (PRO_ayHdrToParse[iLoop] == (byte) EOL[0] && iLoop < PRO_ayHdrToParse.Length - 1 && PRO_ayHdrToParse[iLoop + 1] == (byte) EOL[1])
					{
						bEOL = true;
						iE = iLoop;
						break;
					}
				}
				if (bEOL)
				{
					PRO_iLineBeg = iB;
					PRO_iLineEnd = iE;
					// For "HTTP/1.1 200\r\n\r\n" the first call gives begin 0, end 12 and a next
					// start of 14. The second call gives an empty line with begin and end both 14.
					PRO_iEolEnd = iE + EOL.Length;
					PRO_iWordBeg = iB;
					PRO_iWordEnd = iB;
					return true;
				}
				return false;
			}
			
		}
		/*********************************************************************
		* We return null as a flag marking the end because I tend to be lazy and don't want some of my code blocks
		* to get bloated with a bunch of conditionals and row after row of if-else constructs without being able
		* to dump them all into some loop construct. By using a null for the end, this allows me to do it.
		*/
		virtual protected internal System.String Word
		/* Access to important data to control the parsing of a request or response.  This method attempts retrieve the
		* next word and if successful, returns it.  If there's no additional words, then this method return null.
		* Furthermore, if successful, this method sets data members to controlling the searching of the
		* next word and the end of the current word. */
		{
			get
			{
				int iLoop;
				int iTB = PRO_iWordEnd;
				int iTE = PRO_iWordEnd;
				bool bFB = false;
				bool bFE = false;
				for (iLoop = iTB; iLoop < PRO_iLineEnd; iLoop++)
				{
					// Only space (32) and tab (9) separate words, so a header value containing
					// spaces is split and parseTokens keeps only its first word.
					if (PRO_ayHdrToParse[iLoop] != 32 && PRO_ayHdrToParse[iLoop] != 9)
					{
						if (!bFB)
						{
							bFB = true;
							iTB = iLoop;
							bFE = true;
						}
						else
						{
							iTE = iLoop;
						}
					}
					else
					{
						if (bFB)
						{
							bFB = false;
							iTE = iLoop;
							break;
						}
					}
				}
				if (bFE)
				{
					PRO_iWordBeg = iTB;
					// A word cut off by whitespace ends at that whitespace index, and a word
					// running to the line end ends one past its last byte. In "HTTP/1.1 200" the
					// words span 0 to 8 and 9 to 12, end exclusive.
					if (bFB)
					{
						PRO_iWordEnd = iTE + 1;
					}
					else
					{
						PRO_iWordEnd = iTE;
					}
					return OMMisc.OMtoString(PRO_ayHdrToParse, PRO_iWordBeg, PRO_iWordEnd - PRO_iWordBeg);
				}
				return null;
			}
			
		}


		public PrivHttp()
		{
			initHttp();
		}
		/* The constructor that takes peers head info. */
		public PrivHttp(System.String sPeer)
		{
			// initHttp must run first because it creates the token tables that OMsetPeer writes
			// to.
			initHttp();
			OMsetPeer(sPeer);
		}

		public virtual bool OMcheckRq(System.String sHdr)
		{
			System.Collections.IEnumerator oRqTKeys;
			System.Collections.IEnumerator oRqTVals;
			System.String sName, sValue;
			bool bAccept = false;
			if (!OMparseRq(sHdr))
			{
				return false;
			}
			/* Make sure the correct method, URI, and version are in order. */
			if (OMgetMethod().CompareTo(METHOD) != 0 || OMgetUri().CompareTo(URI) != 0 || !checkVersion())
			{
				return false;
			}
			// Keys and Values of an unchanged Hashtable enumerate in the same order, which is what
			// pairs each name with its value here.
			oRqTKeys = PRO_oParsedTokens.Keys.GetEnumerator();
			oRqTVals = PRO_oParsedTokens.Values.GetEnumerator();
			/* Search for the Content Type token to make sure we are getting the type that we need. */
			while (oRqTKeys.MoveNext() && oRqTVals.MoveNext())
			{
				sName = (System.String) oRqTKeys.Current;
				sValue = (System.String) oRqTVals.Current;
				if (sName.CompareTo(ACCEPT_HDR) == 0 && sValue.CompareTo(OMNE_CONTENT_TYPE) == 0)
				{
					bAccept = true;
					break;
				}
			}
			if (bAccept)
			{
				return true;
			}
			return false;
		}

		public virtual bool OMcheckRp(System.String sHdr)
		{
			System.Collections.IEnumerator oRpTKeys;
			System.Collections.IEnumerator oRpTVals;
			System.String sName, sValue;
			bool bMatchContent = false;
			bool bMatchCache = false;
			if (!OMparseRp(sHdr))
			{
				return false;
			}
			/* Make sure the HTTP version number is correct and the response code  is correct. */
			if (!checkVersion() || OMgetCode().CompareTo(RP_CODE) != 0)
			{
				return false;
			}
			oRpTKeys = PRO_oParsedTokens.Keys.GetEnumerator();
			oRpTVals = PRO_oParsedTokens.Values.GetEnumerator();
			/* Search for the ContentType and CacheControl Tokens we need to be sure we are getting in the headers. */
			while (oRpTKeys.MoveNext() && oRpTVals.MoveNext())
			{
				sName = (System.String) oRpTKeys.Current;
				sValue = (System.String) oRpTVals.Current;
				// Code 200 alone is not enough: both Cache-Control: no-cache and Content-Type:
				// binary/omne-tunnel must also be present.
				if (!bMatchCache && sName.CompareTo(CACHE_CONTROL_HDR) == 0)
				{
					if (sValue.CompareTo(NO_CACHE) == 0)
					{
						bMatchCache = true;
					}
				}
				else if (!bMatchContent && sName.CompareTo(CONTENT_TYPE_HDR) == 0 && sValue.CompareTo(OMNE_CONTENT_TYPE) == 0)
				{
					bMatchContent = true;
				}
			}
			if (bMatchCache)
			{
				if (bMatchContent)
				{
					return true;
				}
			}
			return false;
		}

		/* Just check the response greeting when connecting to the proxy. */
		public bool OMcheckProxyRp(System.String sHdr)
		{
			
			// Clearing the code first means a failed parse cannot leave an earlier code for a
			// later OMgetCode. Only the head line is checked, but a blank line is still required.
			OMsetCode(null);
			if (!OMparseRp(sHdr))
			{
				return false;
			}
			/* Make sure the HTTP version number is correct and the response code  is correct. */
			if (!checkVersion() || OMgetCode().CompareTo(RP_CODE) != 0)
			{
				return false;
			}
			return true;
		}
		/* wrapper */
		public virtual bool OMparseRq(System.String sHdr)
		{
			return OMparseRq(OMMisc.OMtoBytes(sHdr));
		}
		/* wrapper */
		public virtual bool OMparseRp(System.String sHdr)
		{
			return OMparseRp(OMMisc.OMtoBytes(sHdr));
		}

		public virtual bool OMparseRq(byte[] ayHdr)
		{
			// The cursors must restart at 0 because Line searches from PRO_iEolEnd, which still
			// points into the previous header.
			PRO_ayHdrToParse = ayHdr;
			PRO_iLineBeg = 0;
			PRO_iLineEnd = 0;
			PRO_iWordBeg = 0;
			PRO_iWordEnd = 0;
			PRO_iEolEnd = 0;
			clearParsedTokens();
			if (!parseRq())
			{
				return false;
			}
			if (!parseTokens(PRO_oParsedTokens))
			{
				return false;
			}
			return true;
		}

		public virtual bool OMparseRp(byte[] ayHdr)
		{
			PRO_ayHdrToParse = ayHdr;
			PRO_iLineBeg = 0;
			PRO_iLineEnd = 0;
			PRO_iWordBeg = 0;
			PRO_iWordEnd = 0;
			PRO_iEolEnd = 0;
			clearParsedTokens();
			if (!parseRp())
			{
				return false;
			}
			if (!parseTokens(PRO_oParsedTokens))
			{
				return false;
			}
			return true;
		}

		public virtual System.String OMgetRqHdr(int iContentLength)
		{
			
			// Removing and re-adding Content-Length always marks the request for rebuilding, so
			// the header is rebuilt on every call. Header order follows the Hashtable, not
			// insertion order. On defaults, OMgetRqHdr(42) starts with "POST /OMNE_TUNNEL/
			// HTTP/1.1\r\n", includes "Content-Length: 42\r\n" and ends with an empty line.
			OMremoveRqToken(CONTENT_LENGTH_HDR);
			OMaddRqToken(CONTENT_LENGTH_HDR, System.Convert.ToString(iContentLength));
			if (PRO_bNeedToBuildRq)
			{
				PRO_oRqHdr = new StringBuilder();
				PRO_oRqHdr.Append(PRO_sMethod + " " + PRO_sUri + " " + PRO_sVersion + EOL);
				System.Collections.IEnumerator oMRqHTokens = PRO_oRqTokens.Keys.GetEnumerator();
				System.Collections.IEnumerator oMRqHVals = PRO_oRqTokens.Values.GetEnumerator();
				while (oMRqHTokens.MoveNext() && oMRqHVals.MoveNext())
				{
					PRO_oRqHdr.Append(((System.String) oMRqHTokens.Current) + " " + ((System.String) oMRqHVals.Current) + EOL);
				}
				PRO_oRqHdr.Append(EOL);
				PRO_sRqHdr = PRO_oRqHdr.ToString();
				PRO_bNeedToBuildRq = false;
			}
			return PRO_sRqHdr;
		}

		public virtual System.String OMgetRpHdr()
		{
			
			if (PRO_bNeedToBuildRp)
			{
				PRO_oRpHdr = new StringBuilder();
				// With defaults this line is "HTTP/1.1 200 all is well\r\n".
				PRO_oRpHdr.Append(PRO_sVersion + " " + PRO_sCode + " " + RP_PHRASE + EOL);
				System.Collections.IEnumerator oMRpHTokens = PRO_oRpTokens.Keys.GetEnumerator();
				System.Collections.IEnumerator oMRpHVals = PRO_oRpTokens.Values.GetEnumerator();
				while (oMRpHTokens.MoveNext() && oMRpHVals.MoveNext())
				{
					PRO_oRpHdr.Append(((System.String) oMRpHTokens.Current) + " " + ((System.String) oMRpHVals.Current) + EOL);
				}
				PRO_oRpHdr.Append(EOL);
				PRO_sRpHdr = PRO_oRpHdr.ToString();
				PRO_bNeedToBuildRp = false;
			}
			return PRO_sRpHdr;
		}
		
		/* Get a proper proxy request header.  Some non-essential tokens are removed.  Line ending is EOL only. */
		public System.String OMgetProxyRqHdr(System.String sHostName, int iPort)
		{
			OMremoveRqToken(HOST_HDR);
			OMremoveRqToken(CONNECTION_HDR);
			OMremoveRqToken(ACCEPT_HDR);
			OMremoveRpToken(CACHE_CONTROL_HDR);
			OMremoveRpToken(CONTENT_TYPE_HDR);
			// The method stays CONNECT and the tokens stay changed after this call, so a later
			// OMgetRqHdr builds from them. Host srv and port 8080 give "CONNECT srv:8080
			// HTTP/1.1\r\nHost: srv:8080\r\n" plus any remaining request tokens and an empty line.
			OMsetMethod(PROXY_METHOD);
			OMaddRqToken(HOST_HDR, sHostName + ":" + iPort);
			System.Collections.IEnumerator oMRqHTokens = PRO_oRqTokens.Keys.GetEnumerator();
			System.Collections.IEnumerator oMRqHVals = PRO_oRqTokens.Values.GetEnumerator();
			System.Text.StringBuilder oRqHdr = new System.Text.StringBuilder();
			oRqHdr.Append(PRO_sMethod + " " + sHostName + ":" + iPort + " " + PRO_sVersion + EOL);
			while (oMRqHTokens.MoveNext() && oMRqHVals.MoveNext())
			{
				oRqHdr.Append(((System.String) oMRqHTokens.Current) + " " + ((System.String) oMRqHVals.Current) + EOL);
			}
			oRqHdr.Append(EOL);
			return oRqHdr.ToString();
		}

		public virtual void  OMclear()
		{
			initHttp();
		}

		public virtual void  OMsetPeer(System.String sPeer)
		{
			this.PRO_sPeer = sPeer;
			OMremoveRqToken(HOST_HDR);
			OMaddRqToken(HOST_HDR, this.PRO_sPeer);
		}

		public virtual void  OMsetMethod(System.String sMethod)
		{
			this.PRO_sMethod = sMethod;
			PRO_bNeedToBuildRq = true;
		}

		public virtual void  OMsetCode(System.String sCode)
		{
			this.PRO_sCode = sCode;
			PRO_bNeedToBuildRp = true;
		}
		
		/*
		* I don't really see why, but hey, a person might want to check in every HTTP message from client to
		* server what its URI is.  Or access it just to prove some kind of point.
		*/
		public virtual void  OMsetUri(System.String sUri)
		{
			this.PRO_sUri = sUri;
			PRO_bNeedToBuildRp = true;
		}

		public virtual void  OMaddRqToken(System.String sToken, System.String sValue)
		{
			// The indexer replaces an existing value, so adding a request token twice keeps the
			// last value.
			PRO_oRqTokens[sToken] = sValue;
			PRO_bNeedToBuildRq = true;
		}

		public virtual void  OMremoveRqToken(System.String sToken)
		{
			PRO_oRqTokens.Remove(sToken);
			PRO_bNeedToBuildRq = true;
		}

		public virtual void  OMaddRpToken(System.String sToken, System.String sValue)
		{
			// Hashtable.Add throws ArgumentException if the name is already present, so a response
			// token must be removed before it is added again.
			PRO_oRpTokens.Add(sToken, sValue);
			PRO_bNeedToBuildRp = true;
		}

		public virtual void  OMremoveRpToken(System.String sToken)
		{
			PRO_oRpTokens.Remove(sToken);
			PRO_bNeedToBuildRp = true;
		}

		public virtual System.String OMgetMethod()
		{
			return PRO_sMethod;
		}

		public virtual System.String OMgetVersion()
		{
			return PRO_sVersion;
		}
		
		public virtual System.String OMgetUri()
		{
			return PRO_sUri;
		}

		public virtual System.String OMgetCode()
		{
			return PRO_sCode;
		}

		public virtual IDictionary OMgetRqTokens()
		{
			return PRO_oRqTokens;
		}

		public virtual IDictionary OMgetRpTokens()
		{
			return PRO_oRpTokens;
		}

		public virtual IDictionary OMgetParsedTokens()
		{
			return PRO_oParsedTokens;
		}
		
		/*
		* This protected method parses the request header.  It just returns whether it was successful or not.
		*/
		virtual protected internal bool parseRq()
		{
			
			/* These just cover if we reset in mid request.  Doesn't stop us from partially rebuilding. */
			PRO_bNeedToBuildRq = true;
			// The head line overwrites the fields that OMgetRqHdr and OMgetRpHdr build from, so
			// both cached headers are marked for rebuilding.
			PRO_bNeedToBuildRp = true;
			/* Parse the head line. */
			if (!Line)
			{
				return false;
			}
			if ((PRO_sMethod = Word) == null)
			{
				return false;
			}
			if ((PRO_sUri = Word) == null)
			{
				return false;
			}
			if ((PRO_sVersion = Word) == null)
			{
				return false;
			}
			return true;
		}

		/*
		* Reset the parsed tokens so that the object can be used to parse a request or response again.
		*/
		virtual protected internal void  clearParsedTokens()
		{
			PRO_oParsedTokens.Clear();
			PRO_bGotEnd = false;
		}
		
		/*
		* This protected method parses the response header.  It just returns whether it was successful or not.
		*/
		virtual protected internal bool parseRp()
		{
			/* These just cover if we reset in mid response.  Doesn't stop us from partially rebuilding. */
			PRO_bNeedToBuildRq = true;
			PRO_bNeedToBuildRp = true;
			/* Parse the head line. */
			if (!Line)
			{
				return false;
			}
			if ((PRO_sVersion = Word) == null)
			{
				return false;
			}
			if ((PRO_sCode = Word) == null)
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Each line is read as a name word and a value word, so a header must be "Name: value"
		/// with whitespace after the colon. "Name:value" is one word, has no value and fails the
		/// parse. Names keep their trailing colon, which is why the header constants end in one. A
		/// repeated name keeps its last value. Lines after the blank line are still read, and the
		/// parse succeeds only if a blank line was seen.
		/// </summary>
		virtual protected internal bool parseTokens(IDictionary oTokens)
		{
			/* Parse the tokens */
			while (Line)
			{
				if (PRO_iLineBeg == PRO_iLineEnd)
				{
					PRO_bGotEnd = true;
				}
				System.String oRqName;
				if ((oRqName = Word) != null)
				{
					System.String oRqValue;
					if ((oRqValue = Word) == null)
					{
						return false;
					}
					oTokens[oRqName] = oRqValue;
				}
			}
			if (PRO_bGotEnd)
			{
				return true;
			}
			return false;
		}
		/* Check to see if a protocol name/version is one that we are willing to accept. */
		protected internal bool checkVersion()
		{
			if (PRO_sVersion == null)
			{
				return false;
			}
			// Matching is case-sensitive, so "http/1.1" is rejected.
			if (PRO_sVersion.CompareTo(VERSION) == 0)
			{
				return true;
			}
			if (PRO_sVersion.CompareTo(VERSION_OLD) == 0)
			{
				return true;
			}
			return false;
		}
		/* Reset the object to its defaults and rebuild the default request and response tokens. */
		virtual protected internal void  initHttp()
		{
			PRO_bNeedToBuildRp = true;
			PRO_bNeedToBuildRq = true;
			PRO_bGotEnd = false;
			PRO_oRqHdr = null;
			PRO_oRpHdr = null;
			PRO_sRqHdr = null;
			PRO_sRpHdr = null;
			PRO_ayHdrToParse = null;
			PRO_sMethod = METHOD;
			PRO_sVersion = VERSION;
			PRO_sUri = URI;
			PRO_sCode = RP_CODE;
			PRO_oRqTokens = new Hashtable();
			PRO_oRpTokens = new Hashtable();
			PRO_oParsedTokens = new Hashtable();
			// PRO_sPeer is not reset, so OMclear keeps the Host value. After the parameterless
			// constructor that value is null, which the header builders concatenate as an empty
			// value.
			OMaddRqToken(HOST_HDR, PRO_sPeer);
			OMaddRqToken(CONNECTION_HDR, KEEP_ALIVE);
			OMaddRqToken(ACCEPT_HDR, OMNE_CONTENT_TYPE);
			OMaddRpToken(CACHE_CONTROL_HDR, NO_CACHE);
			OMaddRpToken(CONTENT_TYPE_HDR, OMNE_CONTENT_TYPE);
		}
		/*
		 * Constants that make for some neat references.
		 */
		public const System.String METHOD = "POST";
		public const System.String PROXY_METHOD = "CONNECT";
		public const System.String VERSION = "HTTP/1.1";
		public const System.String VERSION_OLD = "HTTP/1.0";
		public const System.String URI = "/OMNE_TUNNEL/";
		public const System.String URI_TYPE = "http://";
		public const System.String RP_CODE = "200";
		public const System.String RP_PHRASE = "all is well";
		/// <summary>
		/// Line reads EOL[0] and EOL[1] directly, so it relies on this being exactly two
		/// characters.
		/// </summary>
		public const System.String EOL = "\r\n";
		public const System.String CONTENT_LENGTH_HDR = "Content-Length:";
		public const System.String CACHE_CONTROL_HDR = "Cache-Control:";
		public const System.String CONTENT_TYPE_HDR = "Content-Type:";
		public const System.String ACCEPT_HDR = "Accept:";
		public const System.String CONNECTION_HDR = "Connection:";
		public const System.String HOST_HDR = "Host:";
		public const System.String NO_CACHE = "no-cache";
		public const System.String OMNE_CONTENT_TYPE = "binary/omne-tunnel";
		public const System.String KEEP_ALIVE = "Keep-Alive";
	}
}
