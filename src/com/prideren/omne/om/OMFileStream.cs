using System;
namespace com.prideren.omne.om
{
	using System.IO;
	
	/// <summary> Concrete OMStream class for File InputStreams and OutputStreams
	/// 
	/// 
	/// </summary>
	public class OMFileStream:OMStream
	{
		
		/// <summary>Filename apropos to the File being read or written. </summary>
		
		protected internal string PRO_sFileName;
		
		
		/// <summary>  Constructor used by clients to wrap a user supplied Reader, StreamReader, 
		/// in an OMFileStream object 
		/// 
		/// </summary>
		public OMFileStream(string  sName, StreamReader  oInput)
		{
			
			// Both the reader and the name are required; either being null throws error 11.
			if (oInput == null || sName == null)
			{
				throw OMErrors.OMcreate(11, this, "OMFileStream");
			}
			
			OMsetName(sName);
			initOMRawStream(oInput);
		}



        /// <summary>  Constructor used by clients to wrap a user supplied StreamWriter in an OMFileStream 
        /// object 
        /// 
        /// </summary>
        public OMFileStream(string sName, StreamWriter oOutput)
        {
            if (oOutput == null || sName == null)
            {
                throw OMErrors.OMcreate(11, this, "OMFileStream");
            }

            OMsetName(sName);
            initOMRawStream(oOutput);
        }
		
		
		/// <summary>  Constructor used to create an OMRawStream object based upon a filename. 
		/// </summary>
		public OMFileStream(int  iType, string  sFileName, string  sName)
		{
			
			if (sFileName == null || sName == null)
			{
				throw OMErrors.OMcreate(11, this, "OMFileStream");
			}
			
			try
			{
				if (iType == 1)
				{
					// Type 1 opens an existing file for reading; type 2 creates the file or
					// truncates an existing one for writing; any other type throws error 6.
					initOMRawStream(new StreamReader(new FileStream(sFileName, FileMode.Open, FileAccess.Read, FileShare.Read)));
				}
				else if (iType == 2)
				{
                    initOMRawStream(new System.IO.StreamWriter(new System.IO.FileStream(sFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Write)));
                }
				else
				{
					throw OMErrors.OMcreate(6, this, "OMFileStream");
				}
				// Set only after the stream opened, so a failed open leaves no file name behind.
				PRO_sFileName = sFileName;
			}
			catch (System.ArgumentException)
			{
				// Each framework exception maps to its own OM code. FileNotFoundException must
				// stay caught before IOException, which it derives from, or it would be reported
				// as 1001.
				throw OMErrors.OMcreate(7, this, "OMFileStream");
			}
			catch (System.IO.FileNotFoundException)
			{
				throw OMErrors.OMcreate(1, this, "OMFileStream");
			}
			catch (System.IO.IOException)
			{
				throw OMErrors.OMcreate(1001, this, "OMFileStream");
			}
			catch (System.Security.SecurityException)
			{
				throw OMErrors.OMcreate(1003, this, "OMFileStream");
			}
			catch (System.UnauthorizedAccessException)
			{
				throw OMErrors.OMcreate(1002, this, "OMFileStream");
			}
			OMsetName(sName);
		}

		public virtual string OMgetFileName()
		{
			return PRO_sFileName;
		}

		~OMFileStream()
		{
			// Runs on the finalizer thread, where close failures cannot be reported, so they are
			// swallowed.
			if (PRO_oIn != null) 
			{
				try 
				{
					OMcloseInputStream();
				} 
				catch (Exception) 
				{ 
				}
			}
			if (PRO_oOut != null) 
			{
				try 
				{
					OMcloseOutputStream();
				} 
				catch (Exception) 
				{ 
				}
			}
		}
	}
}
