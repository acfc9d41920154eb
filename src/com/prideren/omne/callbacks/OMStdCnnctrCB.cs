#define DEBUG
#define TRACE

using System;
using com.prideren.omne.om;
namespace com.prideren.omne.callbacks
{
	/*******************************************
	* OMStdCnnctrCB class
	*
	* OMStdCnnctrCB is an implementation of the OMCallback interface.
	* OMStdCnnctrCB is a convenience super class.
	*
	* OMStdCnnctrCB is designed to be extended for use with the
	* OMConnector class.
	*******************************************/
	public class OMStdCnnctrCB:OMStdCB, OMConnectorCallback, OMCallback
	{
	/*****************************************
	*
	* DATA
	*
	*****************************************/
		protected internal OMEnc PRO_oCallbackEnc;
		protected internal string   PRO_sStreamCB;
		protected internal string   PRO_sStreamEnc;

	/*****************************************
	*
	* CONTRUCTORS
	*
	*****************************************/
		public OMStdCnnctrCB()
		{
			 // Marks this object as a connector callback, so code that dispatches on the callback
			 // type treats every subclass as one.
			 OMsetType(OMCallback_Fields.CONNECTOR_CALLBACK);
		}

	/*****************************************
	*
	* ACCESSORS
	*
	*****************************************/
		public virtual void OMsetCallbackEnc(OMEnc oEnc)
		{
			// A null encoding is rejected, so once set the callback encoding is never null.
			if (oEnc == null)
				throw OMErrors.OMcreate(OMTags.OMERR_NULL_POINTER_ARG, this, "OMsetCallbackEnc");

			PRO_oCallbackEnc = oEnc;
		}

		public virtual OMEnc OMgetCallbackEnc()
		{
			return PRO_oCallbackEnc;
		}

		public virtual void OMsetStreamCB(System.String sStreamCB)
		{
			if (sStreamCB == null)
				throw OMErrors.OMcreate(6, this, "OMsetStreamCB");

			PRO_sStreamCB = sStreamCB;
		}

		public virtual System.String OMgetStreamCB()
		{
			return PRO_sStreamCB;
		}

		/*****************************************
		* OMsetStreamEnc()
		* ARG : the name of the encoding for the new stream
		*****************************************/
		public virtual void OMsetStreamEnc(System.String sStreamEnc)
		{
			// The reference is taken before the name is stored, so a failing lookup leaves the
			// previous name in place.
			if (sStreamEnc == null)
				throw OMErrors.OMcreate(6, this, "OMsetStreamEnc");

			PRO_oVerse.OMgetPageEncRef(sStreamEnc);
			PRO_sStreamEnc = sStreamEnc;
		}

		public virtual void OMunsetStreamEnc()
		{
			// Hands back the reference taken in OMsetStreamEnc(). Each set must be paired with one
			// unset, because a second set without an unset takes another reference but keeps only
			// the newest name.
			PRO_oVerse.OMputEncRef(PRO_sStreamEnc);
			PRO_sStreamEnc = "";
		}

		public virtual System.String OMgetStreamEnc()
		{
			return PRO_sStreamEnc;
		}

	/*****************************************
	*
	* PUBLIC ABSTRACTION
	*
	*****************************************/
		public virtual void OMcall(System.String sDeviceName, OMServerStream oServer, System.Object oContext)
		{
		}
	}
}
