using System;
using System.Runtime.Serialization;
namespace com.prideren.omne.om
{
	/*! \file EventObject.cs 
	@brief Defines an EventObject, which is an application-extensible event class.
	*/
	/// <summary> This class is used to generically represent an event.
	/// 
	/// </summary>
	[Serializable]
	public class EventObject : ISerializable
	{
		/// <summary>
		/// The source is never null for an object built by the constructor below.
		/// </summary>
		virtual public object getSource()
		{
			return oSource;
		}
		// The object on which the event initially occurred; this field is not serialized
		[NonSerialized()]
		protected internal object oSource;
		
		/// <summary> Constructs an EventObject.
		/// 
		/// </summary>
		/// <param name="oSource">Source of the event.
		/// </param>
		/// <exception cref="OMException">oSource is null.
		/// </exception>
		public EventObject(object oSource)
		{
			// A null source is refused here, so getSource never returns null for an object built
			// through this constructor.
			if (oSource == null)
			{
				throw OMErrors.OMcreate(OMErrors.OM_BADOEBJREF, this, "EventObject");
			}
			
			this.oSource = oSource;
		}
		
		
		/// <summary> This is part of the ISerializable interface.
		/// Note that, since oSource is not serialized, nothing is written.
		/// 
		/// </summary>
		/// <param name="oInfo">Object Data.
		/// </param>
		/// <param name="oContext">Context.
		/// </param>
		public void  GetObjectData(SerializationInfo oInfo, StreamingContext oContext)
		{
		}
		
		
		/// <summary> Returns a string representation of this class.
		/// 
		/// </summary>
		/// <returns>A String.
		/// 
		/// </returns>
		public override string ToString()
		{
			return "[Source=" + oSource + "]";
		}
	}
}
