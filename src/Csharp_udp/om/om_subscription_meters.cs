/*
 * Keeps five running counts: additions, removals, matches, good matches and bad matches. The
 * subscription table in this document calls one OMinc method per event and reads each count back
 * through its OMget method. OMreset zeroes all five and then resets the inherited meters, while
 * construction zeroes only these five.
 */
namespace com.prideren.omne.om
{
	/// <summary>
	/// FILE:
	/// 	om_subscription_meters.c
	/// 
	/// CREATION:
	/// 	Tue Dec 12 15:39:22 EST 2000
	/// </summary>
	public class OMSubscriptionMeters : OMMeters
	{
		//
		// DOCHEADER
		//	NAME
		//		OMSubscriptionMeters - subscription meters
		//

		internal protected long PRO_lAdditions;
		internal protected long PRO_lRemovals;
		internal protected long PRO_lMatches;
		internal protected long PRO_lGoodMatches;
		internal protected long PRO_lBadMatches;

		public OMSubscriptionMeters()
		{
			initOMSubscriptionMeters();
		}

		public void OMincAdditions()
		{
			PRO_lAdditions++;
		}

		public void OMincRemovals()
		{
			PRO_lRemovals++;
		}

		public void OMincMatches()
		{
			PRO_lMatches++;
		}

		public void OMincGoodMatches()
		{
			PRO_lGoodMatches++;
		}

		public void OMincBadMatches()
		{
			PRO_lBadMatches++;
		}

		public long OMgetAdditions()
		{
			return (PRO_lAdditions);
		}

		public long OMgetRemovals()
		{
			return (PRO_lRemovals);
		}

		public long OMgetMatches()
		{
			return (PRO_lMatches);
		}

		public long OMgetGoodMatches()
		{
			return (PRO_lGoodMatches);
		}

		public long OMgetBadMatches()
		{
			return (PRO_lBadMatches);
		}

		public override void  OMreset()
		{
			PRO_lAdditions = 0;
			PRO_lRemovals = 0;
			PRO_lMatches = 0;
			PRO_lGoodMatches = 0;
			PRO_lBadMatches = 0;
			base.OMreset();
		}

		/// <summary>
		/// Virtual so a subclass can extend setup; because the constructor calls it, an override
		/// runs before the subclass constructor body.
		/// </summary>
		internal protected virtual void  initOMSubscriptionMeters()
		{
			PRO_lAdditions = 0;
			PRO_lRemovals = 0;
			PRO_lMatches = 0;
			PRO_lGoodMatches = 0;
			PRO_lBadMatches = 0;
		}
	}
}
