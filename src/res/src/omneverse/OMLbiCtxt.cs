/*
 * Sends one request to every address in a list on parallel background threads and waits until one
 * succeeds or all have finished. LbiCtxt holds the shared state: the addresses, the request
 * inputs, the single result, a finished-task counter and a rendezvous the calling thread waits on.
 * Each LbTask (resolve, update or delete over a "location broker" stream) or DsTask (query over a
 * "domain server" stream) handles one address index and skips hosts on the hosts blacklist,
 * recording them in a TaskState. Under a lock on the context, the first task to succeed stores its
 * result and marks the context complete, and every task then counts itself and signals once
 * readyToSignal holds.
 */
using System;
using System.Net.Sockets;
using System.Collections;
using System.Text;
using System.Threading;

namespace com.prideren.omne.om
{
	/// <summary>
	/// The counter and state are never reset, so one context serves a single runTask call.
	/// </summary>
	internal class LbiCtxt
	{
		public const int LBI_TASK_NONE = 1;
		public const int LBI_TASK_LB_RES = 2;
		public const int LBI_TASK_LB_UPD = 3;
		public const int LBI_TASK_LB_DEL = 4; 
		public const int LBI_TASK_DS = 5;

		/// <summary>
		/// Only CREATED and COMPLETE are assigned in this file; COMPLETE means a task has already
		/// published its result.
		/// </summary>
		public const int LBI_STATE_CREATED = 1;
		public const int LBI_STATE_RUNNING = 2;
		public const int LBI_STATE_COMPLETE = 3;

		internal OMResolver oResolver;
		internal OMRendezvous oRvd;

		/// <summary>
		/// Set by the first LbTask in resolve mode that succeeds; the oLbList below is likewise
		/// replaced by the first successful DsTask.
		/// </summary>
		internal OMAddress oDvAddr;
		internal IList oLbList;
		internal IList oInput;
		internal long lTimeOut;
		internal int iTask;

		internal string sProxy;
		internal int iProxyPort;

		internal int iState;

		internal string sInput1;
		internal string sInput2;

		/// <summary>
		/// Number of tasks that have finished, whatever their outcome; each task increments it
		/// under a lock on this context.
		/// </summary>
		internal int iCounter;
		internal bool bTimedOut;
		
		internal LbiCtxt(OMResolver oResolver, long lTimeOut, IList oInput, 
			string sProxyAddr, int iProxyPort)
		{
			this.oResolver = oResolver;
			this.lTimeOut = lTimeOut;
			this.oInput = oInput;
			sProxy = sProxyAddr;
			this.iProxyPort = iProxyPort;
			iState = LBI_STATE_CREATED;
			oRvd = new OMRendezvous();
			oLbList = new ArrayList();
			bTimedOut = false;
		}

		internal bool timedOut()
		{
			return bTimedOut;
		}

		/// <summary>
		/// Starts one thread per input address and returns true only if some task reached COMPLETE.
		/// Fields are assigned before any thread starts because the tasks read sInput1 and
		/// iTask-independent state from this context. An iTask other than the three handled here
		/// starts no thread.
		/// </summary>
		internal bool runTask(int iTask, string sInput, TaskState oState)
		{
			LbTask oLbTask = null;
			DsTask oDsTask = null;
			Thread t = null;
			
			// With no addresses there is nothing to try, so the call fails without starting
			// threads or waiting.
			if (oInput.Count == 0)
			{
				return false;
			}

			this.iTask = iTask;
			sInput1 = sInput;

			int i;

			if (iTask == LBI_TASK_LB_RES)
			{
				for (i = 0; i < oInput.Count; i++)
				{
					oLbTask = new LbTask (this, LbTask.LB_TASK_MODE_RES, i, oState);
					t = new Thread(new ThreadStart(oLbTask.Run));
					t.Name = "lb task";
					OMMisc.OMaddToProcGroup(t);
					t.Priority = OMTags.DEFAULT_PRIORITY;
					t.IsBackground = true;
					t.Start();
				}
			}
			else if (iTask == LBI_TASK_LB_DEL)
			{
				for (i = 0; i < oInput.Count; i++)
				{
					oLbTask = new LbTask (this, LbTask.LB_TASK_MODE_DEL, i, oState);
					t = new Thread(new ThreadStart(oLbTask.Run));
					t.Name = "lb task";
					OMMisc.OMaddToProcGroup(t);
					t.Priority = OMTags.DEFAULT_PRIORITY;
					t.IsBackground = true;
					t.Start();
				}
			}
			else if (iTask == LBI_TASK_DS)
			{
				for (i = 0; i < oInput.Count; i++)
				{
					oDsTask = new DsTask(this, i, oState);
					t = new Thread(new ThreadStart(oDsTask.Run));
					t.Name = "ds task";
					OMMisc.OMaddToProcGroup(t);
					t.Priority = OMTags.DEFAULT_PRIORITY;
					t.IsBackground = true;
					t.Start();
				}
			}

			// A positive lTimeOut bounds the wait, and a false return from the timed wait marks
			// the context as timed out.
			if (lTimeOut > 0)
			{
				if (!oRvd.OMsignalTimed(1, 0, false, lTimeOut))
				{
					bTimedOut = true;
				}
			}
			else
			{
				oRvd.OMsignal(1, 0, false);
			}
			// The state is read under the lock the tasks use. After a timeout, tasks may still be
			// running and can still set COMPLETE later.
			lock(this)
			{
				if (iState == LBI_STATE_COMPLETE)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Update variant, which needs two inputs; only LBI_TASK_LB_UPD starts threads here.
		/// </summary>
		internal bool runTask(int iTask, string sInput1, string sInput2, TaskState oState)
		{
			LbTask oLbTask= null; 
			Thread t = null;

			if (oInput.Count == 0)
			{
				return false;
			}

			this.iTask = iTask;
			this.sInput1 = sInput1;
			this.sInput2 = sInput2;

			int i;

			if (iTask == LBI_TASK_LB_UPD)
			{
				for (i = 0; i < oInput.Count; i++)
				{
					oLbTask = new LbTask (this, LbTask.LB_TASK_MODE_UPD, i, oState);
					t = new Thread(new ThreadStart(oLbTask.Run));
					t.Name = "lb task";
					OMMisc.OMaddToProcGroup(t);
					t.Priority = OMTags.DEFAULT_PRIORITY;
					t.IsBackground = true;
					t.Start();
				}
			}

			if (lTimeOut > 0)
			{
				if (!oRvd.OMsignalTimed(1, 0, false, lTimeOut))
				{
					bTimedOut = true;
				}
			}
			else
			{
				oRvd.OMsignal(1, 0, false);
			}
			lock(this)
			{
				if (iState == LBI_STATE_COMPLETE)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Called by tasks while they hold the context lock. With 3 addresses, the first success
		/// signals at once. If all fail, the signal comes when iCounter reaches 3, and each task
		/// that finishes after a success signals again.
		/// </summary>
		internal bool readyToSignal()
		{
			return (iCounter == oInput.Count || iState == LBI_STATE_COMPLETE);
		}
	}

	internal class LbTask
	{
		public const int LB_TASK_MODE_RES = 1;
		public const int LB_TASK_MODE_UPD = 2;
		public const int LB_TASK_MODE_DEL = 3;

		private LbiCtxt PRI_oCtxt;

		private int PRI_iMode;
		private int PRI_iIndex;

		private TaskState PRI_oState;

		internal LbTask(LbiCtxt oCtxt, int iMode, int iIndex, TaskState oState)
		{
			PRI_oCtxt = oCtxt;
			PRI_iMode = iMode;
			PRI_iIndex = iIndex;
			PRI_oState = oState;
		}

		/// <summary>
		/// Any exception, including the deliberate blacklist one, is swallowed so that the finally
		/// block always counts this task and wakes the waiter when due.
		/// </summary>
		internal void Run()
		{
			OMClientStream oStream = null;
			OMAddress oAddress = null;
			OMAddress oReqAddr = null;
			OMAddress oDvAddr = null;
			OMResolver oResolver = PRI_oCtxt.oResolver;
			
			oDvAddr = null;
			oStream = null;
			oAddress = null;

			bool ok = false;

			bool traced = oResolver.isTraced();

			if (traced)
			{
				OMMisc.OMtrace("running lb task " + PRI_iIndex);
			}

			try
			{
				// Parsed in every mode although only resolve uses oReqAddr; a parse failure ends
				// this task as unsuccessful.
				oReqAddr = OMResolver.parseAddr(PRI_oCtxt.sInput1);
				oAddress = (OMAddress)PRI_oCtxt.oInput[PRI_iIndex];
				
				// Blacklisted hosts are recorded for a later prune and are not counted as tried.
				if (OMMisc.OMisInHostsBlackList(oAddress.OMgetMachine()))
				{
					PRI_oState.add(oAddress.OMgetMachine());
					
					if (traced)
					{
						OMMisc.OMtrace("lb task ignoring blacklisted " + 
							oAddress.OMgetMachine() + ":" + oAddress.OMgetPort());
					}
					
					throw OMErrors.OMcreate(6, this, 
						"OMResolver");
				}
							
				// Counted only after the blacklist check, which is what lets TaskState.unreachable
				// report when every host was skipped.
				PRI_oState.incLb();

				if (traced)
				{
					OMMisc.OMtrace("lb task " + PRI_iIndex + 
						" connecting to " + oAddress.OMgetMachine() + ":" + oAddress.OMgetPort());
				}	

				oStream = new OMClientStream(oAddress.OMgetMachine(), 
					oAddress.OMgetPort(), PRI_oCtxt.sProxy, PRI_oCtxt.iProxyPort,
					"location broker", null, 
					9, 1);

				if (oResolver.ping(oStream))
				{
					if(PRI_iMode == LB_TASK_MODE_RES)
					{
						oDvAddr = oResolver.resolveWithBroker(oStream, oReqAddr);
						ok = true;
					}
					else if(PRI_iMode == LB_TASK_MODE_UPD)
					{
						oResolver.sendUpdateReq(oStream, PRI_oCtxt.sInput1, 
							PRI_oCtxt.sInput2);

						// Update and delete succeed only when the parsed response is positive;
						// resolve succeeds as soon as resolveWithBroker returns without throwing.
						if (oResolver.parseResp(oResolver.recvMLBResponse(oStream)))
						{
							ok = true;
						}
					}
					else if(PRI_iMode == LB_TASK_MODE_DEL)
					{
						oResolver.sendDeleteReq(oStream, PRI_oCtxt.sInput1);

						if (oResolver.parseResp(oResolver.recvMLBResponse(oStream)))
						{
							ok = true;
						}
					}
				}
			}
			catch (Exception e)
			{
			}
			finally
			{
				// First success wins: once the context is COMPLETE, later successes are discarded
				// so the stored result never changes.
				lock (PRI_oCtxt)
				{
					if (PRI_oCtxt.iState != LbiCtxt.LBI_STATE_COMPLETE)
					{
						if (ok)
						{
							PRI_oCtxt.oDvAddr = oDvAddr;
							PRI_oCtxt.iState = LbiCtxt.LBI_STATE_COMPLETE;
							
							if (traced)
							{
								OMMisc.OMtrace("lb task to " + 
									oAddress.OMgetMachine() + ":" + oAddress.OMgetPort() +
									" completed by " + PRI_iIndex);
							}
						}
					}

					// Incremented on every path, so the all-finished condition in readyToSignal
					// can be met even when every task fails.
					PRI_oCtxt.iCounter++;

					if (PRI_oCtxt.readyToSignal())
					{
						PRI_oCtxt.oRvd.OMsignal(0, 
							1, true);
					}
				}
			
				// The stream is released outside the context lock, so closing a connection does
				// not hold up other tasks.
				oResolver.extinguish(oStream);
				
				if (traced)
				{
					OMMisc.OMtrace("finished lb task " + PRI_iIndex);
				}

				// Pairs with the OMaddToProcGroup call that runTask made before starting this
				// thread.
				OMMisc.OMremoveFromProcGroup(Thread.CurrentThread);
			}
		}
	}

	/// <summary>
	/// Follows the same protocol as LbTask with a single mode, publishing the list of addresses
	/// returned by a domain server.
	/// </summary>
	internal class DsTask
	{
		private LbiCtxt PRI_oCtxt;

		private int PRI_iIndex;

		private TaskState PRI_oState;

		internal DsTask(LbiCtxt oCtxt, int iIndex, TaskState oState)
		{
			PRI_oCtxt = oCtxt;
			PRI_iIndex = iIndex;
			PRI_oState = oState;
		}

		internal void Run()
		{
			OMClientStream oStream = null;
			OMAddress oAddress = null;
			OMResolver oResolver = PRI_oCtxt.oResolver;

			// A per-task list means entries parsed by a task that does not win never reach the
			// shared oLbList.
			IList oLbList = new ArrayList();
			
			oStream = null;
			oAddress = null;

			bool ok = false;

			bool traced = oResolver.isTraced();

			if (traced)
			{
				OMMisc.OMtrace("running ds task " + PRI_iIndex);
			}

			try
			{
				oAddress = (OMAddress)PRI_oCtxt.oInput[PRI_iIndex];
				
				if (OMMisc.OMisInHostsBlackList(oAddress.OMgetMachine()))
				{
					PRI_oState.add(oAddress.OMgetMachine());
					
					if (traced)
					{
						OMMisc.OMtrace("ds task ignoring blacklisted " + 
							oAddress.OMgetMachine() + ":" + oAddress.OMgetPort());
					}
					
					throw OMErrors.OMcreate(6, this, 
						"OMResolver");
				}
				
				PRI_oState.incDs();

				if (traced)
				{
					OMMisc.OMtrace("ds task " + PRI_iIndex + 
						" connecting to " + oAddress.OMgetMachine() + ":" + oAddress.OMgetPort());
				}
							
				oStream = new OMClientStream(oAddress.OMgetMachine(), 
					oAddress.OMgetPort(), 
					PRI_oCtxt.sProxy, PRI_oCtxt.iProxyPort, 
					"domain server", null, 
					9, 1);

				if (oResolver.ping(oStream))
				{
					oResolver.sendDomainReq(oStream, PRI_oCtxt.sInput1);
					oResolver.parseDomainResp(
						oResolver.recvDMNResponse(oStream), oLbList);
					ok = true;
				}
			}
			catch (Exception e)
			{
			}
			finally
			{
				lock (PRI_oCtxt)
				{
					if (PRI_oCtxt.iState != LbiCtxt.LBI_STATE_COMPLETE)
					{
						if (ok)
						{
							PRI_oCtxt.oLbList = oLbList;
							PRI_oCtxt.iState = LbiCtxt.LBI_STATE_COMPLETE;
							
							if (traced)
							{
								OMMisc.OMtrace("ds task to " + 
									oAddress.OMgetMachine() + ":" + oAddress.OMgetPort() + 
									" completed by " + PRI_iIndex);
							}
						}
					}

					PRI_oCtxt.iCounter++;

					if (PRI_oCtxt.readyToSignal())
					{
						PRI_oCtxt.oRvd.OMsignal(0, 
							1, true);
					}
				}
			
				oResolver.extinguish(oStream);
				
				if (traced)
				{
					OMMisc.OMtrace("finished ds task " + PRI_iIndex);
				}

				OMMisc.OMremoveFromProcGroup(Thread.CurrentThread);
			}
		}
	}

	/// <summary>
	/// One instance is passed to every task of a run, collecting attempt counts and skipped hosts
	/// across threads; every method locks it.
	/// </summary>
	internal class TaskState
	{
		/// <summary>
		/// Aliases of the LbiCtxt task codes; nothing in this file uses them.
		/// </summary>
		internal const int LBI_REQ_RST = LbiCtxt.LBI_TASK_LB_RES, LBI_UPDATE_RST = LbiCtxt.LBI_TASK_LB_UPD, LBI_DELETE_RST = LbiCtxt.LBI_TASK_LB_DEL;
		private int iTask;
		private IList oBlackedHosts;
		private int iLbCount;
		private int iDsCount;

		internal TaskState(int iTask)
		{
			this.iTask = iTask;
			oBlackedHosts = new ArrayList();
		}

		public void incLb()
		{
			lock(this)
			{
				iLbCount++;
			}
		}

		public void incDs()
		{
			lock(this)
			{
				iDsCount++;
			}
		}

		public void add(string sHost)
		{
			lock(this)
			{
				oBlackedHosts.Add(sHost);
			}
		}

		/// <summary>
		/// True when no task of either kind got past the blacklist check, for example when every
		/// address was blacklisted.
		/// </summary>
		public bool unreachable()
		{
			lock(this)
			{
				if (iLbCount == 0 && iDsCount == 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Removes every host this run skipped from the hosts blacklist, tracing a summary first
		/// when MML_TRACE_RESOLVER is set.
		/// </summary>
		public void prune()
		{
			int i;
			lock(this)
			{
				if (OMMisc.OMisEnvYes("MML_TRACE_RESOLVER"))
				{
					OMMisc.OMtrace(ToString() + ", pruning...\n");
				}

				for (i = 0; i < oBlackedHosts.Count; i++)
				{
					OMMisc.OMdeleteFromHostsBlackList(
						(string)oBlackedHosts[i], false);
				}
			}
		}

		/// <summary>
		/// Multi-line summary of task code, attempts and skipped hosts, used in the prune trace.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("\n");
			sb.Append("                  Task : " + iTask + "\n");
			sb.Append("Location brokers tried : " + iLbCount + "\n");
			sb.Append("  Domain servers tried : " + iDsCount + "\n");

			int i;

			for (i = 0; i < oBlackedHosts.Count; i++)
			{
				sb.Append("     Black listed host : " + oBlackedHosts[i] + "\n");
			}
			
			return sb.ToString();
		}
	}
}
