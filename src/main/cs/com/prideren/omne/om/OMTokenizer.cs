using System;

namespace com.prideren.omne.om
{
	/// <summary>
	/// Splits a char array into tokens separated by whitespace. Text between two quote characters
	/// is one token and may contain whitespace. Example with defaults: ab 'c d' e gives ab, c d and
	/// e.
	/// </summary>
	public class OMTokenizer:OMPrimal
	{
		/// <summary>
		/// Default quote character for group tokenization
		/// </summary>

		public static char DEF_TOKEN_MARKER = '\'' ;
		public const System.String DEF_WHITE_SPACE = " \t\n\r";

		// STATES of scanner
		// All these states correspond to the conditions that exist
		// after the previous character was processed.
		protected internal const int STATE_NONE = 0;
		protected internal const int STATE_START = 1;
		protected internal const int STATE_IN_WHITE_SPACE = 2;
		protected internal const int STATE_IN_TOKEN = 3;
		protected internal const int STATE_START_QUOTED_TOKEN = 4;
		protected internal const int STATE_IN_QUOTED_TOKEN = 5;
		protected internal const int STATE_END_QUOTED_TOKEN = 6;
		protected internal const int STATE_END = 7;


		protected internal char[] PRO_acStream;
		protected internal char[] PRO_acWhiteSpace;
		protected internal int PRO_iCurPtr;
		protected internal int PRO_iTokenStart;
		protected internal int PRO_iTokenEnd;
		protected internal int PRO_iState;
		protected internal long PRO_lNumTokens;
		protected internal char PRO_cTknMarker;
		protected internal System.String PRO_sNextToken;
		protected internal bool PRO_bGotToken;
		/// <summary>
		/// True while PRO_sNextToken holds a token found by a look-ahead that OMgetNextToken has
		/// not yet returned.
		/// </summary>
		protected internal bool PRO_bCurToken;


		/// <summary>
		/// Create a empty tokenizer
		/// </summary>
		
		public OMTokenizer()
		{
			initOMTokenizer();
		}
		
		/// <summary>
		/// Create a tokenizer given a unicode char stream
		/// to be tokenized  
		/// </summary>
		/// <param name="acStream"> The stream to be tokenized </param>
		
		public OMTokenizer(char[] acStream)
		{
			initOMTokenizer();
			OMsetStream(acStream);
		}
		
		/// <summary>
		/// Create a tokenizer given a string
		/// to be tokenized  
		/// </summary>
		/// <param name="sStream"> The String to be tokenized </param>
		
		public OMTokenizer(System.String sStream)
		{
			initOMTokenizer();
			OMsetStream(sStream);
		}
		
		/// <summary>
		/// Set a new stream to be tokenized. This can be used
		/// to tokenize another stream of  chars without
		/// creating a new instance of Tokenizer 
		/// </summary>
		/// <param name="acStream"> the stream to tokenized </param>
		
		public virtual void  OMsetStream(char[] acStream)
		{
			// Scanning state and the token count are reset, but the whitespace set and quote
			// character are kept. The array is stored by reference, so later changes to it affect
			// the scan.
			if (acStream == null)
			{
				throw OMErrors.OMcreate(11, this, "OMsetStream");
			}
			PRO_acStream = acStream;
			PRO_bCurToken = false;
			PRO_iState = STATE_NONE;
			PRO_iCurPtr = 0;
			PRO_lNumTokens = 0;
		}
		
		/// <summary>
		/// Set a new string to be tokenized. This can be used
		/// tokenize another string without
		/// creating a new instance of Tokenizer 
		/// </summary>
		/// <param name="sStream"> the string of chars to be tokenized </param>
		
		public virtual void  OMsetStream(System.String sStream)
		{
			if (sStream == null)
			{
				throw OMErrors.OMcreate(11, this, "OMsetStream");
			}
			PRO_acStream = sStream.ToCharArray();
			PRO_bCurToken = false;
			PRO_iState = STATE_NONE;
			PRO_iCurPtr = 0;
			PRO_lNumTokens = 0;
		}
		
		/// <summary>
		/// Sets the whitespace characters accepted by the tokenizer.
		/// By default the tokenizer accepts " \t\n\r" as whitespace
		/// 
		/// </summary>
		/// <param name="sWhiteSpace"> whitespace characters to be accepted </param>
		
		public virtual void  OMsetWhiteSpace(System.String sWhiteSpace)
		{
			if (sWhiteSpace == null)
			{
				throw OMErrors.OMcreate(11, this, "OMsetWhiteSpace");
			}
			PRO_acWhiteSpace = sWhiteSpace.ToCharArray();
		}
		
		/// <summary>
		/// Sets the quote character to indicate group 
		/// tokenization 
		/// 
		/// </summary>
		/// <param name="cQuote">     quoting token for group tokenization
		/// </param>
		
		public virtual void  OMsetQuote(char cQuote)
		{
			PRO_cTknMarker = cQuote;
		}
		
		/// <summary>
		/// Returns the number of tokens processed so far
		/// </summary>
		/// <returns> long number of tokens processed </returns>
		
		public virtual long OMgetTokenCount()
		{
			return PRO_lNumTokens;
		}
		
		/// <summary>
		/// Tests if there are more tokens available from this tokenizer's string.
		/// If this method returns <tt>true</tt>, then a subsequent call to
		/// <tt>OMgetNextToken</tt> will successfully return a token.
		/// </summary>
		/// <returns> <code>true</code> if and only if there is at least one token in the string
		///       after the current position; <code>false</code> otherwise
		///  </returns>
		
		public virtual bool OMhasMoreTokens()
		{
			// Already got a token, don't make it inefficient
			// if he wants to do repeated queries, moreToParse
			// is for that.
			
			if (PRO_bCurToken == true)
				return true;
			
			// The scan consumes input, so its token is cached behind PRO_bCurToken and repeated
			// calls return true without scanning again. With only whitespace left, the scan finds
			// nothing, returns false and moves to STATE_END.
			if (moreToParse())
			{
				getNextToken();
				if (PRO_bGotToken == true)
				{
					PRO_bCurToken = true;
					return true;
				}
				else
					return false;
			}
			else 
				return false;
		}
		
		/// <summary>
		/// Returns the next token from this tokenizer.
		/// </summary>
		/// <returns> the next token from this tokenizer. </returns>
		/// <exception cref="OMNoSuchElementException"> if there are no more tokens in this tokenizer's string. </exception>
		
		public virtual System.String OMgetNextToken()
		{
			if (PRO_bCurToken == true)
			{
				PRO_bCurToken = false;
			}
			else
			{
				// First check if there is more and get the token
				
				bool bRet = OMhasMoreTokens();
				if (bRet)
				{
					// Don't reset again
					PRO_bCurToken = false;
				}
				else
				{
					throw OMErrors.OMcreate(7, this, "OMgetNextToken");
				}
			}
			
			// Only tokens handed out here are counted, and peeks leave the count unchanged.
			PRO_lNumTokens += 1;
			
			return PRO_sNextToken;
		}
		
		/// <summary>
		/// Peek the next token from this tokenizer.
		/// </summary>
		/// <returns> the next token from this tokenizer. </returns>
		/// <exception cref="OMNoSuchElementException"> if there are no more tokens in this tokenizer's string. </exception>
		
		public virtual System.String OMpeekNextToken()
		{
			if (PRO_bCurToken == true)
			{
				// PRO_bCurToken stays set, so the next OMgetNextToken returns this same token.
				return PRO_sNextToken;
			}
			else
			{
				// First check if there is more and get the token
				
				bool bRet = OMhasMoreTokens();
				if (bRet)
				{
					return PRO_sNextToken;
				}
				else
				{
					throw OMErrors.OMcreate(7, this, "OMgetNextToken");
				}
			}
		}
		
		/// <summary>
		/// Key method that scans the bytes for tokens 
		/// 
		/// </summary>
		/// <exception cref="OMIllegalFormat">         when input format is incorrect in 
		/// quoted mode </exception>
		/// <exception cref="OMNullObject">           when input stream is not set </exception>
		
		protected internal virtual void  getNextToken()
		{
			PRO_sNextToken = null;
			PRO_bGotToken = false;

			if (PRO_acStream == null)
			{
				throw OMErrors.OMcreate(11, this, "OMgetNextToken");
			}
			
			// The first scan after construction or OMsetStream restarts all positions at 0.
			if (PRO_iState == STATE_NONE)
			{
				PRO_iCurPtr = 0;
				PRO_iTokenStart = 0;
				PRO_iTokenEnd = 0;
				PRO_iState = STATE_START;
			}
			
			while (PRO_iCurPtr < PRO_acStream.Length)
			{
				// Whitespace is tested before the quote, so a quote character that is also in the
				// whitespace set acts only as whitespace.
				if (isWhiteSpace(PRO_acStream[PRO_iCurPtr]))
				{
					switch (PRO_iState)
					{
						
						//  The first two cases can be seen as syntactic
						//  sugar                 
						
						case STATE_START: 
							PRO_iState = STATE_IN_WHITE_SPACE; break;
						
						case STATE_IN_TOKEN: 
							PRO_iTokenEnd = PRO_iCurPtr - 1;
							PRO_bGotToken = true;
                            PRO_iState = STATE_IN_WHITE_SPACE;
                            PRO_sNextToken = new System.String(PRO_acStream, PRO_iTokenStart, PRO_iTokenEnd - PRO_iTokenStart + 1);
							break;
						
						case STATE_START_QUOTED_TOKEN: 
							// Whitespace right after an opening quote becomes the first character
							// of the quoted token rather than being skipped.
							PRO_iTokenStart = PRO_iCurPtr; // token start just after quote
                            PRO_iState = STATE_IN_QUOTED_TOKEN; 
                            break;
						
						case STATE_END_QUOTED_TOKEN: 
                            // when getting back, point to last char actually added

                            PRO_iTokenEnd = PRO_iCurPtr - 2;

                            PRO_bGotToken = true;
                            PRO_iState = STATE_IN_WHITE_SPACE;
                            PRO_sNextToken = new System.String(
                                PRO_acStream,
                                PRO_iTokenStart,
                                PRO_iTokenEnd - PRO_iTokenStart + 1);
                            
                            break;
						
						case STATE_IN_QUOTED_TOKEN: 
                            ; // go on, nothing to do here but add to the token
						break;
						
						case STATE_IN_WHITE_SPACE: 
							// nothing to do here just continue
						break;
						
						case STATE_END: 
							// nothing to do here just continue
						break;
					}

                    // This breaks before PRO_iCurPtr++, so the whitespace that ended the token is
                    // scanned again on the next call, where STATE_IN_WHITE_SPACE ignores it.
                    if (PRO_bGotToken == true)
					{
						break;
					}
				}
				else if (PRO_acStream[PRO_iCurPtr] == PRO_cTknMarker)
				{
					switch (PRO_iState)
					{
						
						case STATE_END:
							break;
						
						case STATE_START: 
						case STATE_IN_WHITE_SPACE: 
							PRO_iState = STATE_START_QUOTED_TOKEN; // just ignored
							break;
						
						// A quote straight after a word ends that word and opens a quoted token:
						// ab'c' yields ab, then c.
						case STATE_IN_TOKEN: 
							PRO_iTokenEnd = PRO_iCurPtr - 1;
							PRO_bGotToken = true;
							PRO_iState = STATE_START_QUOTED_TOKEN;
							// cur will still appear as a token
							// but it should be taken as the start
							// quoted token that it is
							PRO_sNextToken = new System.String(PRO_acStream, PRO_iTokenStart, PRO_iTokenEnd - PRO_iTokenStart + 1);
							break;
						
						case STATE_START_QUOTED_TOKEN: 
							
							// Two quotes in a row set the start at the second quote, so the step
							// after the loop yields an empty token.
							PRO_iTokenStart = PRO_iCurPtr;
							PRO_bGotToken = true;
							PRO_iState = STATE_END_QUOTED_TOKEN;
							break;
						
						case STATE_IN_QUOTED_TOKEN: 
							// This end is provisional because PRO_iCurPtr still points at the
							// closing quote. The step after the loop recomputes the token once the
							// pointer has moved past it.
							PRO_iTokenEnd = PRO_iCurPtr - 2;
							PRO_bGotToken = true;
							PRO_iState = STATE_END_QUOTED_TOKEN;
							PRO_sNextToken = new System.String(PRO_acStream, PRO_iTokenStart, PRO_iTokenEnd - PRO_iTokenStart + 1);
							break;
						
						case STATE_END_QUOTED_TOKEN: 
							PRO_iState = STATE_START_QUOTED_TOKEN;
							break;
						}
				}
				else
				{
					switch (PRO_iState)
					{
						
						case STATE_END:
							break;
						
						case STATE_START: 
						case STATE_IN_WHITE_SPACE: 
							PRO_iTokenStart = PRO_iCurPtr; 
							PRO_iState = STATE_IN_TOKEN; 
							break;
						
						case STATE_START_QUOTED_TOKEN: 
							PRO_iTokenStart = PRO_iCurPtr; 
							PRO_iState = STATE_IN_QUOTED_TOKEN; 
							break;
						
						case STATE_END_QUOTED_TOKEN: 
							PRO_iTokenEnd = PRO_iCurPtr - 2;
							PRO_bGotToken = true;
                            PRO_iTokenStart = PRO_iCurPtr;
                            PRO_iState = STATE_IN_TOKEN;
                            PRO_sNextToken = new System.String(
                                PRO_acStream,
                                PRO_iTokenStart,
                                PRO_iTokenEnd - PRO_iTokenStart + 1);
                            
                            break;
						
						case STATE_IN_TOKEN: 
							; // nothing to do here
						break;
						
						case STATE_IN_QUOTED_TOKEN: 
							;
						// nothing to do here
						break;
						}
					}
				
				// Here the character is consumed before the break, unlike in the whitespace
				// branch, so a quote that ended a token is not scanned twice.
				PRO_iCurPtr++;

                // loop out here - assuming we took care of curptr

                if ((PRO_bGotToken == true))
                {
                    break;
                }
			}

		    // This step runs after every scan, including one that stopped with a token in hand.
		    // STATE_IN_TOKEN only gets here when the input ran out inside a word, and that word
		    // becomes the last token. STATE_END_QUOTED sets the end one before the closing quote,
		    // which is now PRO_iCurPtr - 2, and goes back to STATE_START. Example: 'a b' gives
		    // start 1, pointer 5, end 3, token a b.
		    switch (PRO_iState)
		    {
		        case STATE_IN_TOKEN:
		            PRO_iTokenEnd = PRO_iCurPtr - 1;
		            PRO_bGotToken = true;
		            PRO_iState = STATE_START;
		            PRO_sNextToken = new System.String(PRO_acStream, PRO_iTokenStart, PRO_iTokenEnd - PRO_iTokenStart + 1);
		            break;

		        case STATE_IN_QUOTED_TOKEN:
		            // Input that ends inside a quoted token raises error 6.
		            throw OMErrors.OMcreate(6, this, "OMgetNextToken");

		        case STATE_END_QUOTED_TOKEN:
                    PRO_iTokenEnd = PRO_iCurPtr - 2;
		            PRO_iState = STATE_START;
		            PRO_sNextToken = new System.String(PRO_acStream, PRO_iTokenStart, PRO_iTokenEnd - PRO_iTokenStart + 1);
		            break;

		        case STATE_START:
		            break;

		        case STATE_IN_WHITE_SPACE:
		            break;

		        case STATE_END:
		            break;
		    }

		    // Once the array is used up the state becomes STATE_END, and later scans find no token
		    // until OMsetStream is called.
		    if (PRO_iCurPtr >= PRO_acStream.Length)
			{
				PRO_iState = STATE_END;
			}
			
			
		}
		
		/// <returns>
		/// true if we have more to parse, we can quit even when all
		/// stream is parse because of white space at the end 
		/// </returns>
		
		protected internal virtual bool moreToParse()
		{
			// This is true even when only whitespace remains, because OMhasMoreTokens relies on
			// the scan to detect that case.
			if (PRO_iCurPtr < PRO_acStream.Length)
				return true;
			else
				return false;
		}
		
		protected internal virtual void  initOMTokenizer()
		{
			PRO_acStream = null;
			PRO_iCurPtr = 0;
			PRO_iTokenStart = 0;
			PRO_iTokenEnd = 0;
			PRO_iState = STATE_NONE;
			PRO_lNumTokens = 0;
			PRO_cTknMarker = DEF_TOKEN_MARKER;
			// The whitespace set and quote character survive OMsetStream, and only construction
			// resets them to defaults.
			PRO_acWhiteSpace = DEF_WHITE_SPACE.ToCharArray();
			PRO_sNextToken = null;
			PRO_bGotToken = false;
			PRO_bCurToken = false;
		}

        protected internal virtual bool isWhiteSpace(char cChar)
		{
			int iCounter;
		    for (iCounter = 0; iCounter < PRO_acWhiteSpace.Length; iCounter++)
			{
				if (cChar == PRO_acWhiteSpace[iCounter])
				{
					return true;
				}
			}

		    return false;
		}
	}
}
