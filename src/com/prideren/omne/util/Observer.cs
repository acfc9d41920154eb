using System;
using OMUtility;

namespace com.prideren.omne.om
{
	public interface Observer {
		void update(Observable o, Object arg);
	}
}
