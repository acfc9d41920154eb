/*
 * Receives notice from an Observable, with an argument object, through update.
 */
using System;

namespace com.prideren.omne.om
{
	public interface Observer {
		void update(Observable o, Object arg);
	}
}
