using System;
using System.Collections;
using System.Text;
namespace com.prideren.omne.om
{
	
	/// <summary> Class to handle Http headers </summary>
	class OMHttp : OMPrimal
	{
		public const string METHOD = "POST";
		public const string PROXY_METHOD = "CONNECT";
		public const string VERSION = "HTTP/1.1";
		public const string VERSION_OLD = "HTTP/1.0";
		public const string URI = "/OMNE_TUNNEL/";
		public const string URI_TYPE = "http://";
		public const string RP_CODE = "200";
		public const string RP_PHRASE = "all is well";
		public const string EOL = "\r\n";
		public const string CONTENT_LENGTH_HDR = "Content-Length:";
		public const string CACHE_CONTROL_HDR = "Cache-Control:";
		public const string CONTENT_TYPE_HDR = "Content-Type:";
		public const string ACCEPT_HDR = "Accept:";
		public const string CONNECTION_HDR = "Connection:";
		public const string HOST_HDR = "Host:";
		public const string NO_CACHE = "no-cache";
		public const string OMNE_CONTENT_TYPE = "binary/omne-tunnel";
		public const string KEEP_ALIVE = "Keep-Alive";
		/// <summary> internal use only</summary>
        protected internal System.Text.StringBuilder PRO_oRpHdr;
		
		/// <summary> internal use only</summary>
        protected internal System.Text.StringBuilder PRO_oRqHdr;
		
		/// <summary> internal use only</summary>
        protected internal string PRO_sRqHdr;
		
		/// <summary> internal use only</summary>
        protected internal string PRO_sRpHdr;
		
		/// <summary> internal use only</summary>
        protected internal byte[] PRO_ayHdrToParse;
		
		/// <summary> internal use only</summary>
        protected internal string PRO_sMethod;
		
		/// <summary> internal use only</summary>
        protected internal string PRO_sVersion;
		
		/// <summary> internal use only</summary>
        protected internal string PRO_sUri;
		
		/// <summary> internal use only</summary>
        protected internal string PRO_sPeer;
		
		/// <summary> internal use only</summary>
        protected internal string PRO_sCode;
		
		/// <summary> internal use only</summary>
        protected internal System.Collections.Hashtable PRO_oRqTokens;
		
		/// <summary> internal use only</summary>
        protected internal System.Collections.Hashtable PRO_oRpTokens;
		
		/// <summary> internal use only</summary>
        protected internal System.Collections.Hashtable PRO_oParsedTokens;
		
		/// <summary> internal use only</summary>
        protected internal bool PRO_bNeedToBuildRp;
		
		/// <summary> internal use only</summary>
        protected internal bool PRO_bNeedToBuildRq;
		
		/// <summary> internal use only</summary>
        protected internal bool PRO_bGotEnd;
		
		/// <summary> internal use only</summary>
        protected internal int PRO_iLineBeg;
		
		/// <summary> internal use only</summary>
        protected internal int PRO_iLineEnd;
		
		/// <summary> internal use only</summary>
        protected internal int PRO_iWordBeg;
		
		/// <summary> internal use only</summary>
        protected internal int PRO_iWordEnd;
		
		/// <summary> internal use only</summary>
        protected internal int PRO_iEolEnd;
		
		/// <summary> constructor
		/// 
		/// </summary>
		public OMHttp()
		{
			initHttp();
		}
		
		/// <summary> constructor
		/// 
		/// </summary>
		public OMHttp(string sPeer)
		{
			initHttp();
			OMsetPeer(sPeer);
		}
		
		/// <summary> internal use only </summary>
		protected internal virtual bool Line
		{
			get
			{
				int i, iEolCand = PRO_iEolEnd, iBeg = PRO_iEolEnd;
				bool bFound = false;
				
				for (i = iEolCand; i < PRO_ayHdrToParse.Length; i++)
				{
					if (PRO_ayHdrToParse[i] == EOL[0] && (i < PRO_ayHdrToParse.Length - 1 && PRO_ayHdrToParse[i + 1] == EOL[1]))
					{
						bFound = true;
						iEolCand = i;
						break;
					}
                }
				if (bFound)
				{
					PRO_iLineBeg = iBeg;
					PRO_iLineEnd = iEolCand;
					PRO_iEolEnd = iEolCand + 2;
					PRO_iWordBeg = iBeg;
					PRO_iWordEnd = iBeg;
					return true;
				}
				return false;
			}
		}
		
		/// <summary> internal use only </summary>
		protected internal virtual string Word
		{
			get
			{
				int i, iBeg = PRO_iWordEnd, iEnd = PRO_iWordEnd;
				bool bInWord = false, bGotWord = false;
				
				for (i = iBeg; i < PRO_iLineEnd; i++)
				{
					if (PRO_ayHdrToParse[i] != ' ' && PRO_ayHdrToParse[i] != '\t')
					{
						if (bInWord == false)
						{
							bInWord = true;
							iBeg = i;
							iEnd = i;
							bGotWord = true;
						}
						else
						{
							iEnd = i;
						}
					}
					else
					{
						if (bInWord)
						{
							bInWord = false;
							iEnd = i;
							break;
						}
					}
				}
				if (bGotWord)
				{
					PRO_iWordBeg = iBeg;
					if (bInWord)
					{
						PRO_iWordEnd = iEnd + 1;
					}
					else
					{
						PRO_iWordEnd = iEnd;
					}
					return OMMisc.OMtoString(PRO_ayHdrToParse, PRO_iWordBeg, PRO_iWordEnd - PRO_iWordBeg);
				}
				
				return null;
			}
		}

		/// <summary> Checks a request header
		/// 
		/// </summary>
        /// <seealso cref="com.prideren.omne.om.OMHttp.OMparseRq(String)">
		/// </seealso>
        public virtual bool OMcheckRq(string sHdr)
		{
			IEnumerator eNames, eValues;
			string sName, sValue;
			bool bGotAccept = false;
			
			if (OMparseRq(sHdr) == false)
			{
				return false;
			}
			
			if (0 != System.String.CompareOrdinal(OMgetMethod(), METHOD) ||
				(0 != System.String.CompareOrdinal(OMgetUri(), URI) &&
				 0 != System.String.CompareOrdinal(OMgetUri(), URI_TYPE + PRO_oParsedTokens[HOST_HDR] + URI)) ||
				checkVersion() == false)
			{
				return false;
			}
			
			for (eNames = PRO_oParsedTokens.Keys.GetEnumerator(), eValues = PRO_oParsedTokens.Values.GetEnumerator();
				eNames.MoveNext() && eValues.MoveNext(); )
			{
				sName = (string) eNames.Current;
				sValue = (string) eValues.Current;
				
				if (0 == System.String.CompareOrdinal(sName, ACCEPT_HDR) &&
					0 == System.String.CompareOrdinal(sValue, OMNE_CONTENT_TYPE))
				{
					bGotAccept = true;
					break;
				}
			}
			if (bGotAccept)
			{
				return true;
			}
			
			return false;
		}
		
		/// <summary> Checks a reply header
		/// 
		/// </summary>
        /// <seealso cref="com.prideren.omne.om.OMHttp.OMparseRp(String)">
		/// </seealso>
        public virtual bool OMcheckRp(string sHdr)
		{
			IEnumerator eNames, eValues;
			string sName, sValue;
			bool bGotContent = false, bGotCache = false;
			
			
			if (OMparseRp(sHdr) == false)
			{
				return false;
			}
			
			if (checkVersion() == false ||
				0 != System.String.CompareOrdinal(OMgetCode(), RP_CODE))
			{
				return false;
			}
			
			for (eNames = PRO_oParsedTokens.Keys.GetEnumerator(), eValues = PRO_oParsedTokens.Values.GetEnumerator();
				eNames.MoveNext() && eValues.MoveNext(); )
			{
				sName = (string) eNames.Current;
				sValue = (string) eValues.Current;
				
				if (bGotCache == false && (0 == System.String.CompareOrdinal(sName, CACHE_CONTROL_HDR)))
				{
					if (0 == System.String.CompareOrdinal(sValue, NO_CACHE))
					{
						bGotCache = true;
					}
				}
				else if (bGotContent == false && 0 == System.String.CompareOrdinal(sName, CONTENT_TYPE_HDR))
				{
					if (0 == System.String.CompareOrdinal(sValue, OMNE_CONTENT_TYPE))
					{
						bGotContent = true;
					}
				}
			}
			if (bGotCache)
			{
				if (bGotContent)
				{
					return true;
				}
			}
			
			return false;
		}

        public bool OMcheckProxyRp(string sHdr)
        {
            OMsetCode(null);
            if (OMparseRp(sHdr) == false)
            {
                return false;
            }

            if (checkVersion() == false ||
                0 != System.String.CompareOrdinal(OMgetCode(), RP_CODE))
            {
                return false;
            }

            return true;
        }
		/// <summary> parses a string request header, using OMparseRq(byte[]) </summary>
		/// <seealso cref="com.prideren.omne.om.OMHttp.OMparseRq(byte[])">
		/// </seealso>
        public virtual bool OMparseRq(string sHdr)
		{
			return OMparseRq(OMMisc.OMtoBytes(sHdr));
		}
		
		/// <summary> parses a string reply header, using OMparseRp(byte[]) </summary>
		/// <seealso cref="com.prideren.omne.om.OMHttp.OMparseRp(byte[])">
		/// </seealso>
        public virtual bool OMparseRp(string sHdr)
		{
			return OMparseRp(OMMisc.OMtoBytes(sHdr));
		}
		
		/// <summary> parses a request header, using parseRq</summary>
        public virtual bool OMparseRq(byte[] ayHdr)
		{
			PRO_ayHdrToParse = ayHdr;
			PRO_iLineBeg = 0;
			PRO_iLineEnd = 0;
			PRO_iWordBeg = 0;
			PRO_iWordEnd = 0;
			PRO_iEolEnd = 0;
			
			clearParsedTokens();
			if (parseRq() == false)
			{
				return false;
			}
			if (parseTokens(PRO_oParsedTokens) == false)
			{
				return false;
			}
			
			return true;
		}
		
		/// <summary> parses a reply header, using parseRp</summary>
        public virtual bool OMparseRp(byte[] ayHdr)
		{
			PRO_ayHdrToParse = ayHdr;
			PRO_iLineBeg = 0;
			PRO_iLineEnd = 0;
			PRO_iWordBeg = 0;
			PRO_iWordEnd = 0;
			PRO_iEolEnd = 0;
			
			clearParsedTokens();
			if (parseRp() == false)
			{
				return false;
			}
			if (parseTokens(PRO_oParsedTokens) == false)
			{
				return false;
			}
			
			return true;
		}
		
		/// <summary> formats a request header as a string, to be used for outbound messages </summary>
		public virtual string OMgetRqHdr(int iContentLength)
		{
			System.Collections.IEnumerator eNames, eValues;
			
			OMremoveRqToken(CONTENT_LENGTH_HDR);
			OMaddRqToken(CONTENT_LENGTH_HDR, System.Convert.ToString(iContentLength));
			
			if (PRO_bNeedToBuildRq)
			{
				PRO_oRqHdr = new System.Text.StringBuilder();
				PRO_oRqHdr.Append(PRO_sMethod + " " + URI_TYPE + PRO_sPeer + PRO_sUri + " " + PRO_sVersion + EOL);
				
				for (eNames = PRO_oRqTokens.Keys.GetEnumerator(), eValues = PRO_oRqTokens.Values.GetEnumerator();
					eNames.MoveNext() && eValues.MoveNext(); )
				{
					PRO_oRqHdr.Append((string) eNames.Current + " " + (string) eValues.Current + EOL);
				}
				PRO_oRqHdr.Append(EOL);
				PRO_sRqHdr = PRO_oRqHdr.ToString();
				PRO_bNeedToBuildRq = false;
			}
			return PRO_sRqHdr;
		}
		
		/// <summary> formats a reply header as a string, to be used for outbound messages </summary>
		public virtual string OMgetRpHdr()
		{
			System.Collections.IEnumerator eNames, eValues;
			
			if (PRO_bNeedToBuildRp)
			{
				PRO_oRpHdr = new System.Text.StringBuilder();
				PRO_oRpHdr.Append(PRO_sVersion + " " + PRO_sCode + " " + RP_PHRASE + EOL);
				
				for (eNames = PRO_oRpTokens.Keys.GetEnumerator(), eValues = PRO_oRpTokens.Values.GetEnumerator();
					eNames.MoveNext() && eValues.MoveNext(); )
				{
					PRO_oRpHdr.Append((string) eNames.Current + " " + (string) eValues.Current + EOL);
				}
				PRO_oRpHdr.Append(EOL);
				PRO_sRpHdr = PRO_oRpHdr.ToString();
				PRO_bNeedToBuildRp = false;
			}
			return PRO_sRpHdr;
		}

        public string OMgetProxyRqHdr(string sHostName, int iPort)
        {
            OMremoveRqToken(HOST_HDR);
            OMremoveRqToken(CONNECTION_HDR);
            OMremoveRqToken(ACCEPT_HDR);
            OMremoveRpToken(CACHE_CONTROL_HDR);
            OMremoveRpToken(CONTENT_TYPE_HDR);
            OMsetMethod(PROXY_METHOD);
            OMaddRqToken(HOST_HDR, sHostName + ":" + iPort);
            System.Text.StringBuilder oSb = new System.Text.StringBuilder();

            oSb.Append(PRO_sMethod + " " + sHostName +  ":" + iPort + " " + PRO_sVersion + EOL);
            for (IEnumerator eNames = PRO_oRqTokens.Keys.GetEnumerator(), eValues = PRO_oRqTokens.Values.GetEnumerator(); eNames.MoveNext() && eValues.MoveNext(); )
            {
                oSb.Append((string) eNames.Current + " " + (string) eValues.Current + EOL);
            }

            oSb.Append(EOL);

            return oSb.ToString();

        }

		/// <summary> Clears this http header formatter to it's initialized state </summary>
		public virtual void  OMclear()
		{
			initHttp();
		}
		
		/// <summary> sets the peer string, used for Host header</summary>
		/// <seealso cref="com.prideren.omne.om.OMHttp.OMaddRqToken(String, String)">
		/// </seealso>
		public virtual void  OMsetPeer(string sPeer)
		{
			PRO_sPeer = sPeer;
			OMremoveRqToken(HOST_HDR);
			OMaddRqToken(HOST_HDR, PRO_sPeer);
		}
		
		/// <summary> sets the method string, only used for outbound headers</summary>
        public virtual void  OMsetMethod(string sMethod)
		{
			PRO_sMethod = sMethod;
			PRO_bNeedToBuildRq = true;
		}
		
		/// <summary> sets the code string, only used for outbound headers</summary>
        public virtual void  OMsetCode(string sCode)
		{
			PRO_sCode = sCode;
			PRO_bNeedToBuildRp = true;
		}
		
		/// <summary> sets the uri, only used for outbound headers</summary>
        public virtual void  OMsetUri(string sUri)
		{
			PRO_sUri = sUri;
			PRO_bNeedToBuildRp = true;
		}
		
		/// <summary> adds a token/value to the list of tokens used for outbound request headers</summary>
        public virtual void  OMaddRqToken(string sToken, string sValue)
		{
			PRO_oRqTokens[sToken] = sValue;
			PRO_bNeedToBuildRq = true;
		}
		
		/// <summary> removes a token and its value from the list of tokens used for outbound request headers</summary>
        public virtual void  OMremoveRqToken(string sToken)
		{
			PRO_oRqTokens.Remove(sToken);
			PRO_bNeedToBuildRq = true;
		}
		
		/// <summary> adds a token/value to the list of tokens used for outbound reply headers</summary>
        public virtual void  OMaddRpToken(string sToken, string sValue)
		{
			PRO_oRpTokens.Add(sToken, sValue);
			PRO_bNeedToBuildRp = true;
		}
		
		/// <summary> removes a token and its value from the list of tokens used for outbound reply headers</summary>
        public virtual void  OMremoveRpToken(string sToken)
		{
			PRO_oRpTokens.Remove(sToken);
			PRO_bNeedToBuildRp = true;
		}
		
		/// <summary> retrieves the method used for outbound request headers</summary>
        public virtual string OMgetMethod()
		{
			return PRO_sMethod;
		}
		
		/// <summary> retrieves the version used for outbound headers</summary>
        public virtual string OMgetVersion()
		{
			return PRO_sVersion;
		}
		
		/// <summary> retrieves the uri used for outbound headers</summary>
        public virtual string OMgetUri()
		{
			return PRO_sUri;
		}
		
		/// <summary> retrieves the code used for outbound replies</summary>
        public virtual string OMgetCode()
		{
			return PRO_sCode;
		}
		
		/// <summary> returns the Hashtable of tokens/values used for outbound request headers</summary>
        public virtual System.Collections.IDictionary OMgetRqTokens()
		{
			return PRO_oRqTokens;
		}
		
		/// <summary> returns the Hashtable of tokens/values used for outbound reply headers</summary>
        public virtual System.Collections.IDictionary OMgetRpTokens()
		{
			return PRO_oRpTokens;
		}
		
		/// <summary> returns the Hashtable of tokens/values parsed from a header</summary>
        public virtual System.Collections.IDictionary OMgetParsedTokens()
		{
			return PRO_oParsedTokens;
		}
		
		/// <summary> internal use only </summary>
        protected internal virtual bool parseRq()
		{
			PRO_bNeedToBuildRq = true;
			PRO_bNeedToBuildRp = true;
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
		
		protected internal virtual void clearParsedTokens()
		{
			PRO_oParsedTokens.Clear();
			PRO_bGotEnd = false;
		}
		
		/// <summary> internal use only </summary>
        protected internal virtual bool parseRp()
		{
			PRO_bNeedToBuildRq = true;
			PRO_bNeedToBuildRp = true;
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
		
		/// <summary> internal use only </summary>
        protected internal virtual bool parseTokens(System.Collections.IDictionary oTokens)
		{
			string sName, sValue;
			
			while (Line)
			{
				if (PRO_iLineBeg == PRO_iLineEnd)
				{
					PRO_bGotEnd = true;
				}
				
				if ((sName = Word) != null)
				{
					if ((sValue = Word) == null)
					{
						return false;
					}
					oTokens[sName] = sValue;
				}
			}
			
			if (PRO_bGotEnd)
			{
				return true;
			}
			return false;
		}

        protected internal bool checkVersion()
        {
            if (PRO_sVersion == null)
            {
                return false;
            }
            if (0 == string.CompareOrdinal(PRO_sVersion, VERSION))
            {
                return true;
            }
            if (0 == string.CompareOrdinal(PRO_sVersion, VERSION_OLD))
            {
                return true;
            }
            return false;
        }
		/// <summary> internal use only </summary>
        protected internal virtual void initHttp()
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
			
			PRO_oRqTokens = new System.Collections.Hashtable();
			PRO_oRpTokens = new System.Collections.Hashtable();
			PRO_oParsedTokens = new System.Collections.Hashtable();
			
			OMaddRqToken(HOST_HDR, PRO_sPeer);
			OMaddRqToken(CONNECTION_HDR, KEEP_ALIVE);
			OMaddRqToken(ACCEPT_HDR, OMNE_CONTENT_TYPE);
			
			OMaddRpToken(CACHE_CONTROL_HDR, NO_CACHE);
			OMaddRpToken(CONTENT_TYPE_HDR, OMNE_CONTENT_TYPE);
		}
	}
}
