namespace com.prideren.omne.om
{
	/*! \file OMConnectionEvent.cs
		@brief Defines a asynchronous OMConnector event.
	*/
	/// <summary> This class implements a OMConnector asynchronous event. It
	/// inherits the EventObject class.
	/// 
	/// </summary>
	/// <see cref="EventObject">
	/// 
	/// 
	/// 
	/// </see>
	public class OMConnectionEvent:EventObject
	{
		/// <summary> No event has taken place; this is the default type.  </summary>
		public const int OM_CONNECTION_NO_TYPE = 1;
		/// <summary> The connector has been opened.  </summary>
		public const int OM_CONNECTION_OPENED = 2;
		/// <summary> The connector has been closed, and must be opened for further communication.
		/// 
		/// </summary>
		/// <seealso cref="OMConnector.OMopenConnection">
		/// </seealso>
		public const int OM_CONNECTION_CLOSED = 3;
		/// <summary> The connection is broken by either party.  </summary>
		public const int OM_CONNECTION_BROKEN = 4;
		// The type of event
		protected internal int PRO_iType;
		
		/// <summary> Creates a basic asynchronous OMConnector event.
		/// 
		/// </summary>
		/// <param name="oSource">The source of the event.
		/// </param>
		/// <exception cref="OMException">oSource is null.
		/// </exception>
		public OMConnectionEvent(object oSource):base(oSource)
		{
			// This constructor is the only way to get OM_CONNECTION_NO_TYPE, since setType refuses
			// that value.
			PRO_iType = OM_CONNECTION_NO_TYPE;
		}
		
		/// <summary> Creates a asynchronous OMConnector event.
		/// 
		/// </summary>
		/// <param name="oSource">The source of the event.
		/// </param>
		/// <param name="iType">The type of event.
		/// </param>
		/// <exception cref="OMException">oSource is null.
		/// </exception>
		/// <exception cref="OMException">Invalid type.
		/// </exception>
		public OMConnectionEvent(object oSource, int iType):base(oSource)
		{
			// The type goes through setType, so passing OM_CONNECTION_NO_TYPE here throws even
			// though it is the default of the other constructor.
			setType(iType);
		}
		
		/// <summary> Gets the type of event.
		/// 
		/// </summary>
		/// <returns> The event type.
		/// 
		/// </returns>
		public virtual int getType()
		{
			return PRO_iType;
		}
		
		/// <summary> Sets the type of event.
		/// 
		/// </summary>
		/// <param name="iType">The type of event.
		/// </param>
		/// <exception cref="OMException">Invalid type.
		/// </exception>
		public virtual void  setType(int iType)
		{
			// Only OPENED (2), CLOSED (3) and BROKEN (4) pass. NO_TYPE (1) and any other value
			// raise OM_ILLPARM, so once set, the type can never return to NO_TYPE.
			if (iType != OM_CONNECTION_OPENED && iType != OM_CONNECTION_CLOSED && iType != OM_CONNECTION_BROKEN)
			{
				throw OMErrors.OMcreate(OMErrors.OM_ILLPARM, this, "OMConnectionEvent");
			}
			
			PRO_iType = iType;
		}
	}
}
