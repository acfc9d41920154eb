using System;
using System.Collections;


namespace com.prideren.omne.om{
	/// <summary>
	/// OMResolver is a common class that all other MIL3 adapters use to communicate with Broker and Domain Server processes. 
	/// This object does translation from logical to physical address. It supports broadcast for all shards on Domain Server to acquire MLB information 
	/// and search all MLBs in parallel right outside of any MIL3 application.
	/// </summary>
	public class OMResolver : OMPrimal{
		private OMAddress PRI_oMLBAddr;
		private OMAddress PRI_oProxyAddr;
		private string PRI_sProxyAddr;
		private int PRI_iProxyPort;
		private IList PRI_oMLBList;
		private int PRI_iLbiMode;
		private long PRI_lLbiTimeOut;
		private bool PRI_bPing;
		private bool PRI_bTrace;
		private const String MLB_RESOLVE_REQUEST = "mrv_lb";
		private const String DMN_LIST_REQUEST    = "mrv_show_tree";
		private const String MLB_UPDATE_REQUEST  = "mrv_lb_set_info";
		private const String MLB_DELETE_REQUEST  = "mrv_lb_delete";
		private const String LOC_BROK_SEP_STR    = "@";
		private const String DMN_ADDR_SEP        = "~";
		private const int LOC_BROK_SEP           = '@';
		private const int PORT_SEP               = ':';
		private const int IP_SEP                 = '.';
		private const String LBI_PARALLEL		 = "parallel";
		private const String LBI_SEQUENTIAL	 	 = "sequential";
		private const int LBI_MODE_PAR			 = 1;
		private const int LBI_MODE_SEQ			 = 2;
		/// <summary>
		/// This default is non-zero, so with no MML_LBI_TIMEOUT set the LBI paths are used.
		/// </summary>
		private const int DEF_LBI_TIMEOUT		 = 10000;
		private const String PING_REQUEST    = "ping";

		/// <summary>
		/// The constructor creates an OMResolver with environment variables: MML_LOC_BROK_ADDR, MML_REP_PROXY_ADDR(optional),
		/// MML_LBI_MODE(optional), MML_LBI_TIMEOUT(optional) and MML_TRACE_RESOLVER(optional).
		/// </summary>
		public OMResolver(){
			String sTrace, sLbiMode, sLbiTo;

			// Only the exact values "yes" and "no" are accepted; anything else fails construction
			// with E_ENV.
			if( ( sTrace = OMMisc.OMgetEnv("MML_TRACE_RESOLVER") ) == null )
				PRI_bTrace = false;
			else if( sTrace.CompareTo("yes") == 0 )
				PRI_bTrace = true;
			else if ( sTrace.CompareTo("no") == 0 )
				PRI_bTrace = false;
			else 
				throw OMErrors.OMcreate( OMException.E_ENV, this, "OMResolver" );

			// The broker address must carry a port so that it parses as a physical address. A bare
			// name parses as logical and fails below with E_ADDR.
			if( OMMisc.OMgetEnv("MML_LOC_BROK_ADDR") == null ) //Either a symbolic address or a network address (NOT an OMNE address)
				throw OMErrors.OMcreate( OMException.E_ENV, this, "OMResolver" );

			PRI_oMLBAddr = parseAddr( OMMisc.OMgetEnv("MML_LOC_BROK_ADDR") ); //LB (host:port) -> network address (IPAddress:Port)!

			if( PRI_oMLBAddr.OMgetType() != OMAddress.NETADDR_PHY && PRI_oMLBAddr.OMgetType() != OMAddress.SREG_PHY )
				throw OMErrors.OMcreate( OMException.E_ADDR, this, "OMResolver" );

			if( OMMisc.OMgetEnv("MML_REP_PROXY_ADDR") != null ){
				PRI_oProxyAddr = parseAddr( OMMisc.OMgetEnv("MML_REP_PROXY_ADDR") ); //Proxy Address (host:port) -> network address (IPAddress:Port)!

				if( PRI_oProxyAddr.OMgetType() != OMAddress.NETADDR_PHY && PRI_oProxyAddr.OMgetType() != OMAddress.SREG_PHY )
					throw OMErrors.OMcreate( OMException.E_ADDR, this, "OMResolver" );

				// Which field holds the proxy host depends on its parsed type: an IP address fills
				// OMgetAddress, while a host name fills OMgetHost.
				if( PRI_oProxyAddr.OMgetAddress()== null){
					PRI_sProxyAddr = PRI_oProxyAddr.OMgetHost();
					PRI_iProxyPort = PRI_oProxyAddr.OMgetPort();
				}
				else{
					PRI_sProxyAddr = PRI_oProxyAddr.OMgetAddress();
					PRI_iProxyPort = (int)PRI_oProxyAddr.OMgetPort();
				}
			}
			else{
				// Without a proxy, every stream and LBI context receives a null proxy host and
				// port 0.
				PRI_oProxyAddr = null;
				PRI_sProxyAddr = null;
				PRI_iProxyPort = 0;
			}

			// An unset mode means sequential; an unknown value throws E_ADDR.
			if( (sLbiMode = OMMisc.OMgetEnv("MML_LBI_MODE") ) != null ){
				if( sLbiMode.CompareTo(LBI_PARALLEL) == 0 )
					PRI_iLbiMode = LBI_MODE_PAR;
				else if(sLbiMode.CompareTo(LBI_SEQUENTIAL) == 0 )
					PRI_iLbiMode = LBI_MODE_SEQ;
				else
					throw OMErrors.OMcreate( OMException.E_ADDR, this, "OMResolver" );
			}
			else
				PRI_iLbiMode = LBI_MODE_SEQ;

			if( (sLbiTo = OMMisc.OMgetEnv("MML_LBI_TIMEOUT") ) != null ){
				// A non-numeric value makes Convert.ToInt32 throw FormatException, and negative
				// values are rejected. 0 is allowed and, combined with sequential mode, selects
				// the direct broker path.
				PRI_lLbiTimeOut = System.Convert.ToInt32( sLbiTo );
				if( PRI_lLbiTimeOut < 0 )
					throw OMErrors.OMcreate( OMException.E_ADDR, this, "OMResolver" );
			}
			else
				PRI_lLbiTimeOut = DEF_LBI_TIMEOUT;

			// Always true in this class, so ping always sends a request and waits for the reply.
			PRI_bPing = true;
		}

		/// <summary>
		/// Send delete request with default domain name.
		/// 
		/// </summary>
		/// <param name="sDeviceName">A string describes the device name.</param>
		public virtual void OMdeleteFromMLB(string sDeviceName){
			deleteFromMLB( OMMisc.OMgetEnv("MML_DOMAIN_NAME"), sDeviceName );
		}

		/// <summary>
		/// Send deleteFromMLB request with given domain name.
		/// </summary>
		/// <param name="sDomainName">A string describes domain name.</param>
		/// <param name="sDeviceName">A string describes the device name.</param>
		public virtual void OMdeleteFromMLB(string sDomainName, string sDeviceName){
			deleteFromMLB( sDomainName, sDeviceName );
		}
		
		/// <summary>
		/// Send update request with default domain name.
		/// </summary>
		/// <param name="sDeviceName">A string describes the device name.</param>
		/// <param name="sHostName">A string host name of the device.</param>
		/// <param name="iPort">An integer port of the device to be updated.</param>
		public virtual void OMupdateMLB(string sDeviceName, string sHostName, int iPort){
			updateMLB( OMMisc.OMgetEnv("MML_DOMAIN_NAME"), sDeviceName, sHostName, iPort );
		}

		/// <summary>
		/// Send update request with given domain name.
		/// </summary>
		/// <param name="sDomainName">A string describes domain name.</param>
		/// <param name="sDeviceName">A string describes the device name.</param>
		/// <param name="sHostName">A string host name of the device.</param>
		/// <param name="iPort">An integer port of the device to be updated.</param>
		public virtual void OMupdateMLB(string sDomainName, string sDeviceName, string sHostName, int iPort){
			updateMLB( sDomainName, sDeviceName, sHostName, iPort );
		}

		/// <summary>
		/// Resolves an input address into an OMAddress object, this method just parse the sAddr and return the OMAddress without message transfer.
		/// </summary>
		/// <param name="sAddr">The address string that the user passes.</param>
		/// <returns>The return value is an OMAddress object resolved from the input string.</returns>
		public static OMAddress OMresolveAddrType(string sAddr){

			// parseType calls IndexOf on the string, so null is rejected here with E_PARAM
			// instead.
			if( sAddr == null )
				throw OMErrors.OMcreate( OMException.E_PARAM, "OMResolver", "OMresolveAddrType");

			return parseAddr(sAddr);
		}

		/// <summary>
		/// Resolves an input address into an OMAddress object,
		/// It will send a resolve request to Local MLB with default MML_DOMAIN_NAME, if input address is NETWORK type, the method will just return.
		/// When the Local MLB is not available or there is no proper record in Local MLB, it will search the resolve info in another MLB by requesting to DMN.
		/// Then it will send a resolve request to another MLB in particular domain and return the resolved OMAddress to user.
		/// </summary>
		/// <param name="sAddr">The address string that the user passes.</param>
		/// <returns>The return value is an OMAddress object resolved from the input string.</returns>
		public virtual OMAddress OMresolveAddr(string sAddr){
			OMAddress oRetAddr = null;
			OMAddress oAddr = null;
			OMClientStream oMlb = null;
			string sDomain = null;
			TaskState oState = new TaskState(TaskState.LBI_REQ_RST);

			if( sAddr == null )
				throw OMErrors.OMcreate( OMException.E_PARAM, this, "OMresolveAddr" );

			oAddr = parseAddr( sAddr );

			// Physical addresses need no broker lookup and are returned exactly as parsed, with no
			// network traffic.
			if( oAddr.OMgetType() == OMAddress.SREG_PHY ){
				if( isTraced() )
					OMMisc.OMtrace( "resolved " + sAddr + " as " + oAddr );
				return oAddr;
			}

			if( oAddr.OMgetType() == OMAddress.NETADDR_PHY ){
				if( isTraced() )
					OMMisc.OMtrace( "resolved " + sAddr + " as " + oAddr );
				return oAddr;
			}

			// The direct broker path below runs only when MML_LBI_MODE is sequential or unset and
			// MML_LBI_TIMEOUT is 0. With the default timeout of 10000, every resolve goes through
			// resolveAddrAsync.
			if( PRI_iLbiMode == LBI_MODE_PAR || PRI_lLbiTimeOut > 0 ){ //LBI handled differently, under a different set of calls.
				try{
					oRetAddr = resolveAddrAsync( sAddr, oState );
					if( oRetAddr == null )
						throw OMErrors.OMcreate( OMException.E_RESV, this, "OMresolveAddr" );
				}
				finally{
					// If oState reports unreachable hosts, it is pruned whether the lookup
					// succeeded or threw.
					if( oState.unreachable() )
						oState.prune();
				}
			}
			else{
				// Only logical addresses get this far. A local name uses MML_DOMAIN_NAME and a
				// remote one uses its own domain.
				if( oAddr.OMgetType() == OMAddress.LOC_MML )
					sDomain = OMMisc.OMgetEnv("MML_DOMAIN_NAME");
				else if( oAddr.OMgetType() == OMAddress.REM_MML )
					sDomain = oAddr.OMgetDomain();

				try{
					oMlb = getActiveMLB( sDomain, oState );			  //this will find an available MLB	
					oRetAddr = resolveWithBroker( oMlb, oAddr );

					if( oRetAddr == null )
						throw OMErrors.OMcreate( OMException.E_RESV, this, "OMresolveAddr" );
				}
				catch( OMException oEx ){
					throw oEx;
				}
				finally{
					if( oState.unreachable() )
						oState.prune();
					// Closes the broker stream on both success and failure. oMlb is still null if
					// getActiveMLB threw, and extinguish ignores null.
					extinguish( oMlb );
				}
			}

			if( isTraced() )
				OMMisc.OMtrace( "resolved " + sAddr + " as " + oRetAddr );

			return oRetAddr;
		}

		/// <summary>
		/// An internal method that returns the object's trace field.
		/// </summary>
		/// <returns>An internal method that returns the object's trace field</returns>
		internal bool isTraced(){
			return PRI_bTrace;
		}

		/// <summary>
		/// Resolves an input address into an OMAddress object. It uses lbi to perform logical to physical address translation.
		/// </summary>
		/// <param name="sAddr">An input string that contains the address of the destination device.</param>
		/// <param name="oState">An instance of TaskState class that contains the state of a lbi request.</param>
		/// <returns></returns>
		private OMAddress resolveAddrAsync(string sAddr, TaskState oState){
			LbiCtxt oInputCtxt, oDmnCtxt;
			OMAddress oAddr = parseAddr(sAddr);
			OMAddress oDsAddr, oLbAddr;
			string sDomain;
			string sDs, sLb;
			IList oAddrInput, oDsList;
			IList oLbList = null;

			// Physical addresses are rejected here with E_ADDR; OMresolveAddr has already returned
			// them before calling this method.
			if( oAddr.OMgetType() == OMAddress.LOC_MML )
				sDomain = OMMisc.OMgetEnv( "MML_DOMAIN_NAME" );
			else if( oAddr.OMgetType() == OMAddress.REM_MML )
				sDomain = oAddr.OMgetDomain();
			else
				throw OMErrors.OMcreate( OMException.E_ADDR, this, "resolveAddrAsync" );

			//search local domain
			if( oAddr.OMgetType() == OMAddress.LOC_MML ){
				// The local MLB is asked first only for local names; remote names go straight to
				// the domain servers.
				oAddrInput = getAddrList( PRI_oMLBAddr );
				oInputCtxt = getLbiContext( oAddrInput );
				if( oInputCtxt.runTask( OMNMConst.LBI_RESOLVE, sAddr, oState ) )
					return oInputCtxt.oDvAddr;								//found it in local domain
				// Only a timeout adds the host to the blacklist, which getActiveMLB and getMLBList
				// check before connecting. Other failures leave the host eligible.
				if( oInputCtxt.timedOut() )
					OMMisc.OMaddToHostsBlackList( PRI_oMLBAddr.OMgetMachine() ); //if timeout, local MLB is not available
			}

			//search other domains
			oDsList = getDsList();

			if( PRI_iLbiMode == LBI_MODE_SEQ){		//sequentially call mrv_info to get MLB list, then call mrv_lb
				// Each domain server gets its own context, and its whole MLB list is tried before
				// the next server is asked.
				for(int i = 0; i < oDsList.Count; i++){ //has to be a sequential loop
					sDs = (string)oDsList[i];
					oDsAddr = parseAddr( sDs );
					oAddrInput = getAddrList( oDsAddr );
					oDmnCtxt = getLbiContext( oAddrInput );
					if( oDmnCtxt.runTask( OMNMConst.LBI_MRV_INFO, sDomain, oState) ){
						oLbList = oDmnCtxt.oLbList;
						for( int m = 0; m < oLbList.Count; m++){
							sLb = (string)oLbList[m];
							oLbAddr = parseAddr( sLb );
							oAddrInput = getAddrList( oLbAddr );
							oInputCtxt = getLbiContext( oAddrInput );
							if( oInputCtxt.runTask( OMNMConst.LBI_RESOLVE, sAddr, oState ) )
								return oInputCtxt.oDvAddr;						//if succeeded, end the search
							if( oInputCtxt.timedOut() )
								OMMisc.OMaddToHostsBlackList( oLbAddr.OMgetMachine() ); 
								//if timeout, this LB is not available, but still search other LB
						}
					}
					else if(oDmnCtxt.timedOut())
						OMMisc.OMaddToHostsBlackList( oDsAddr.OMgetMachine() );
						//if this DMN timeout, it is not eligible for future search, but still search other DMN
				}
			}
			else if( PRI_iLbiMode == LBI_MODE_PAR ){	//call mrv_info to all DMNs & return as many MLB list as possible, then call mrv_lb to all LBs
				// Each stage receives all of its addresses in a single context. If the domain
				// stage fails, the method returns null without asking any broker.
				oAddrInput = getAddrList( oDsList );
				oDmnCtxt = getLbiContext( oAddrInput );
				if( oDmnCtxt.runTask( OMNMConst.LBI_MRV_INFO, sDomain, oState ) ){
					oAddrInput = getAddrList( oDmnCtxt.oLbList );
					oInputCtxt = getLbiContext( oAddrInput );
					if( oInputCtxt.runTask( OMNMConst.LBI_RESOLVE, sAddr, oState ) )
						return oInputCtxt.oDvAddr; //if succeeded, end the search
				}
			}

			// A null result makes OMresolveAddr throw E_RESV.
			return null;
		}

		/// <summary>
		/// Gets the ArrayList of object reference.
		/// </summary>
		/// <param name="oAddr">The OMAddress class object added to the ArrayList.</param>
		/// <returns>An ArrayList containing OMAdress object.</returns>
		internal IList getAddrList(OMAddress oAddr){
			// Wraps a single address so that single-host and multi-host tasks pass the same kind
			// of input to LbiCtxt.
			IList oOutput = new ArrayList();

			oOutput.Add(oAddr);
			return oOutput;
		}

		/// <summary>
		/// Return a list of OMAddress.
		/// </summary>
		/// <param name="oAddrList">The ArrayList that contains all the input address.</param>
		/// <returns>The return value is an ArrayList.</returns>
		internal IList getAddrList(IList oAddrList){
			// Entries must be strings and each one is parsed, so one malformed entry throws E_ADDR
			// for the whole list.
			OMAddress oAddr = null;
			string sAddr = null;

			IList oOutput = new ArrayList();

			for( int i = 0; i < oAddrList.Count; i++ ){
				sAddr = (string)oAddrList[i];
				oAddr = parseAddr(sAddr);
				oOutput.Add(oAddr);
			}

			return oOutput;
		}

		/// <summary>
		/// Gets LBI context for lbi query
		/// </summary>
		/// <param name="oInput">An ArrayList object.</param>
		/// <returns>An object of LbiCtxt.</returns>
		private LbiCtxt getLbiContext( IList oInput){
			// Every context shares the configured timeout and proxy settings.
			return new LbiCtxt(this, PRI_lLbiTimeOut, oInput, PRI_sProxyAddr, PRI_iProxyPort);
		}

		/// <summary>
		/// A util method that gets a list of domain servers. 
		/// MML_DMN_SRVR_ADDR args, separated by tildes, each pointing to a currently running domain server.
		/// </summary>
		/// <returns>A list of domain servers.</returns>
		private IList getDsList(){
			string sDs;
			string[] soDataArr = null;
			IList oOutput = new ArrayList();

			if( ( sDs = OMMisc.OMgetEnv("MML_DMN_SRVR_ADDR") ) == null )
				throw OMErrors.OMcreate( OMException.E_ENV, this, "OMResolver" );

			// String.Split keeps empty entries, so "a:1~~b:2" yields three entries, the middle one
			// empty.
			soDataArr = sDs.Split( DMN_ADDR_SEP.ToCharArray() );

			for( int i = 0; i < soDataArr.Length; i++ )
				oOutput.Add( soDataArr[i] );

			return oOutput;
		}

		/// <summary>
		/// Request other MLB lists in specified domain, this is obtained by issuing a show tree resolve request to one of the available domain servers.
		/// </summary>
		/// <param name="sDomain">A string that provides the name of domain.</param>
		/// <param name="oState">The state of the task being performed.</param>
		/// <returns>An ArrayList containing all the mlb addresses. </returns>
		private IList getMLBList(string sDomain, TaskState oState){
			IList oOutput = new ArrayList();	
			String sDmnSrvr = null;
			String sDmnList = null;	
			String[] soDataArr = null;	
			bool bConnected = false;
			OMClientStream oDmnSock = null;
			OMAddress oDmnAddr = null;

			if( ( sDmnList = OMMisc.OMgetEnv("MML_DMN_SRVR_ADDR") ) == null )
				throw OMErrors.OMcreate( OMException.E_ENV, this, "OMResolver" );

			soDataArr = sDmnList.Split( DMN_ADDR_SEP.ToCharArray() );

			for(int i = 0; i < soDataArr.Length; i++ ){
				sDmnSrvr = soDataArr[i];
				oDmnAddr = parseAddr( sDmnSrvr );
			
				// Blacklisted servers are recorded in oState but never contacted; incDs counts
				// only the servers actually tried.
				if( OMMisc.OMisInHostsBlackList( oDmnAddr.OMgetMachine() ) ){
					oState.add( oDmnAddr.OMgetMachine() );
					continue; //black listed, try next
				}

				oState.incDs();
				try{
					oDmnSock = new OMClientStream(	oDmnAddr.OMgetMachine(),
						oDmnAddr.OMgetPort(),
						PRI_sProxyAddr,
						PRI_iProxyPort,
						OMACConstants.RESOLVER_NAME,
						null,
						OMLim.OM_TIMEOUT,
						OMMessage.OM_EXPECT_REQ );
					// The first server that answers the ping is used and the loop stops. Any
					// OMException moves on to the next entry.
					if( ping(oDmnSock) ){
						bConnected = true;
						break;
					}
				}
				catch( OMException ){ //connecting or pinging caused problem, but try next
				}
			}
			
			//this means we can't connect to any
			if( !bConnected ){
				// No domain server could be reached, which includes the case where every entry is
				// blacklisted.
				throw OMErrors.OMcreate( 1004, this, "OMResolver" );
			}
			
			try{
				sendDomainReq(  oDmnSock, sDomain );
				if( !parseDomainResp( recvDMNResponse( oDmnSock ), oOutput ) )
					throw OMErrors.OMcreate( OMException.E_RESV, this, "getMLBList" );
			}
			catch( OMException oEx ){
				throw oEx;
			}
			finally{
				// The domain server stream is closed whether or not the response parsed.
				extinguish( oDmnSock );
			}

			return oOutput;
		}

		/// <summary>
		/// This method send a resolve the specific OMAddress object using the local MLB and read a response back from MLB request.
		/// </summary>
		/// <param name="oMlb">An OMClientStream object, the stream is connected to an MLB.</param>
		/// <param name="oAddr">An input OMAddress object that the local MLB resolves.</param>
		/// <returns>Returns all the addresses of destination information.</returns>
		internal OMAddress resolveWithBroker(OMClientStream oMlb, OMAddress oAddr){

			sendResolveReq( oMlb, oAddr.OMgetName() );

			if( !parseResolveResp( recvMLBResponse( oMlb ), oAddr ) )
				throw OMErrors.OMcreate( OMException.E_RESV, this, "resolveWithBroker" );

			// oAddr was filled in by parseResolveResp above. Only the bare name was sent to the
			// broker, so for a remote address the copy gets its name rebuilt: name "dev" and
			// domain "east" give "dev@east".
			OMAddress oRetAddr = new OMAddress( oAddr );
			if( oRetAddr.OMgetType() == OMAddress.REM_MML )
				oRetAddr.OMsetName( oAddr.OMgetName() + LOC_BROK_SEP_STR + oAddr.OMgetDomain() );

			return oRetAddr;
		}

		/// <summary>
		/// A helper method that returns an active MLB connection.
		/// </summary>
		/// <param name="sDomain">A string that provides the name of domain to connect to.</param>
		/// <param name="oState">The state of the task being performed.</param>
		/// <returns>A OMCLientStream object.</returns>
		private OMClientStream getActiveMLB(string sDomain, TaskState oState){
			OMClientStream oMlb = null;	
			OMAddress oMLBAddr = null;
			int i;

			// The configured local MLB is tried first only when the target domain is the local
			// one. If it is blacklisted, it is recorded in oState and skipped without a connection
			// attempt.
			if( OMMisc.OMgetEnv("MML_DOMAIN_NAME").CompareTo( sDomain ) == 0 ){
				if( OMMisc.OMisInHostsBlackList( PRI_oMLBAddr.OMgetMachine() ) ){
					oState.add( PRI_oMLBAddr.OMgetMachine() );
				}		
				else{
					oState.incLb();
					try{
						oMlb = new OMClientStream(	PRI_oMLBAddr.OMgetMachine(),
							PRI_oMLBAddr.OMgetPort(),
							PRI_sProxyAddr,
							PRI_iProxyPort,
							OMACConstants.RESOLVER_NAME,
							null,
							OMLim.OM_TIMEOUT,
							OMMessage.OM_EXPECT_REQ );
						if( ping(oMlb) ){
							return oMlb;
						}
					}
					catch( OMException oEx ){ 
						// Connection errors (E_CONN) fall through to the next candidate, and so
						// does a failed ping. Any other error aborts the search.
						if( oEx.OMgetLastError() != OMException.E_CONN )
							throw oEx;
					}
				}
			}

			// Replaces the stored list on every call. The list comes from the first domain server
			// that answers a ping.
			PRI_oMLBList = getMLBList(sDomain, oState);
			
			for( i = 0; i < PRI_oMLBList.Count; i++){
				oMLBAddr = parseAddr( (string)PRI_oMLBList[i] );

				if( OMMisc.OMisInHostsBlackList( oMLBAddr.OMgetMachine() ) ){
					oState.add( oMLBAddr.OMgetMachine() );
					continue;
				}		

				oState.incLb();
				try{
					oMlb = new OMClientStream(	oMLBAddr.OMgetMachine(),
						oMLBAddr.OMgetPort(),
						PRI_sProxyAddr,
						PRI_iProxyPort,
						OMACConstants.RESOLVER_NAME,
						null,
						OMLim.OM_TIMEOUT,
						OMMessage.OM_EXPECT_REQ ); 
						if( ping(oMlb) ){
							return oMlb;
						}
				}
				catch( OMException oEx ){ 
					if( oEx.OMgetLastError() != OMException.E_CONN )
						throw oEx;
				}
			}

			// Reached when every candidate was blacklisted, refused the connection or failed the
			// ping.
			throw OMErrors.OMcreate( OMException.E_PARAM, this, "getActiveMLB" );
		}

		/// <summary>
		/// A method that parse the response from MLB, get the devices that have been returned in response.
		/// </summary>
		/// <param name="oNm">An instance of OMNM class of expected response from MLB.</param>
		/// <returns>The devices stored in response.</returns>
		internal bool parseResp( OMNM oNm ){
			string sResp;
			int iRetVal;
			bool bRetVal = false;

			try{
				for( bool bMore = oNm.OMfirst(); bMore; bMore = oNm.OMnext() ){
					if( oNm.OMgetNumberOfFields() != 0 ){
						if( isTraced() )
							oNm.OMdump();
						// Only the first record with an error code decides the result. An empty
						// code means success. Code 7 returns false without throwing, which callers
						// report as E_RESV. Any other code throws 1007. A non-numeric code raises
						// FormatException from Convert.ToInt32, which the OMException handler
						// below does not wrap.
						if( oNm.OMgetFieldCount( OMNMConst.ERROR_CODE_TAG ) > 0){
							sResp = oNm.OMgetDataString( OMNMConst.ERROR_CODE_TAG, 0);
						
							if( sResp.Length > 0){		//check if there's an error code
								iRetVal = System.Convert.ToInt32(sResp);
								if( iRetVal != 7 ){
									throw OMErrors.OMcreate( 1007, this, "parsePingRp" );
								}
							}
							else {							//OK
								bRetVal = true;
							}
							
							return bRetVal;
						}
					}
				}
			}
			catch( OMException oEx ){
				throw OMErrors.OMappend( oEx, 1011, this, "parseResp" );
			}

			// A response with no error-code record also yields false.
			return bRetVal;
		}

		/// <summary>
		/// Parse a response from MLB could be successful or failure
		/// </summary>
		/// <param name="oNm">An OMNM class object in with response data.</param>
		/// <param name="oAddr">A destination which is known with its name and has not been resolved with network address.</param>
		/// <returns>The return value is a bool, true if it is successful in all the cases, otherwise false.</returns>
		private bool parseResolveResp(OMNM oNm, OMAddress oAddr){
			OMAddress oRespLoc = new OMAddress();
			string sResp = null;
			string sDevName = null;
			OMByteBuffer oBuf = null;
			bool bRetVal = false;

			try{
				for( bool bMore = oNm.OMfirst(); bMore; bMore = oNm.OMnext() ){
					if( oNm.OMgetNumberOfFields() != 0 ){
						if( isTraced() )
							oNm.OMdump();
						// The first record carrying an error code ends the scan. A non-empty code
						// throws 1007. An empty one returns whatever earlier records already set,
						// so a success needs its host record to come before the error-code record.
						if( oNm.OMgetFieldCount(OMNMConst.ERROR_CODE_TAG) > 0 ){
							oBuf = oNm.OMgetDataItem( OMNMConst.ERROR_CODE_TAG, 0);
							if( oBuf.OMgetCurLen() > 0 )
								throw OMErrors.OMcreate( 1007, this, "parseResolveResp" );
							return bRetVal;
						}

						if( oNm.OMgetFieldCount( OMNMConst.DEV_TAG ) > 0 ){
							sDevName = oNm.OMgetDataString(OMNMConst.DEV_TAG, 0);
							if( sDevName.Length == 0 )
								throw OMErrors.OMcreate( OMException.E_RESV, this, "parseResolveResp" );
							// The broker must echo exactly the name that was sent. A different
							// device name throws 1007 rather than resolving to another target.
							if( oAddr.OMgetName().CompareTo( sDevName ) != 0 )
								throw OMErrors.OMcreate( 1007, this, "parseResolveResp" );
						}

						// Each host record must parse as "host:port" or "ip:port", and it
						// overwrites oAddr in place. A later record therefore replaces an earlier
						// one, and resolveWithBroker reads the result from oAddr itself.
						if( oNm.OMgetFieldCount( OMNMConst.NHOST_TAG ) > 0){
						
							sResp = oNm.OMgetDataString(OMNMConst.NHOST_TAG, 0);
							if( sResp.Length == 0 )
								throw OMErrors.OMcreate( OMException.E_RESV, this, "parseResolveResp" );

							oRespLoc = parseAddr( sResp );

							if( oRespLoc.OMgetType() == OMAddress.NETADDR_PHY)
								oAddr.OMsetAddress( oRespLoc.OMgetAddress() );
							else if( oRespLoc.OMgetType() == OMAddress.SREG_PHY )
								oAddr.OMsetHost( oRespLoc.OMgetHost() );
							else
								throw OMErrors.OMcreate( 1007, this, "parseResolveResp" );

							oAddr.OMsetPort( oRespLoc.OMgetPort() );

							bRetVal = true;
						}
					}
				}
			}
			catch( OMException oEx ){
				throw OMErrors.OMappend( oEx, 1011, this, "parseResolveResp" );
			}

			return bRetVal;
		}

		/// <summary>
		/// A method that parse the response from DMN, get the MLB names that stored in response.
		/// </summary>
		/// <param name="oNm">An instance of OMNM class of expected response from DMN.</param>
		/// <param name="oMLBList">An ArrayList of all the names of MLBs.</param>
		/// <returns>An ArrayList of all the names of the MLBs.</returns>
		internal bool parseDomainResp(OMNM oNm, IList oMLBList){
			OMByteBuffer oBuf = null;
			string sLB = null;
			bool bRetVal = false;

			try{
				for( bool bMore = oNm.OMfirst(); bMore; bMore = oNm.OMnext()){
					if( oNm.OMgetNumberOfFields() != 0 ){
						if( isTraced() )
							oNm.OMdump();
						if( oNm.OMgetFieldCount(OMNMConst.ERROR_CODE_TAG) > 0 ){
							oBuf = oNm.OMgetDataItem( OMNMConst.ERROR_CODE_TAG, 0);
							// Same early exit as in parseResolveResp: an empty error code returns
							// whatever brokers were collected before it.
							if( oBuf.OMgetCurLen() > 0 )
								throw OMErrors.OMcreate( 1007, this, "parseDomainResp" );
							return bRetVal;
						}
						// Every host record is appended, so the list keeps the server's order and
						// any duplicates. True means at least one entry was added.
						if( oNm.OMgetFieldCount(OMNMConst.NHOST_TAG) > 0 ){
							sLB = oNm.OMgetDataString( OMNMConst.NHOST_TAG, 0);
							if( sLB.Length == 0 )
								throw OMErrors.OMcreate( OMException.E_RESV, this, "parseDomainResp" );
							oMLBList.Add( sLB );
							bRetVal = true;
						}
					}
				}
			}
			catch( OMException oEx ){
				throw OMErrors.OMappend( oEx, 1011, this, "parseDomainResp" );
			}

			return bRetVal;
		}

		/// <summary>
		/// A method that reads response from MLB using OMNM API.
		/// </summary>
		/// <param name="oMlb">An OMClientStream object, a stream connected to MLB.</param>
		/// <returns>Expected response in OMNM format.</returns>
		internal OMNM recvMLBResponse(OMClientStream oMlb){
			OMMessage oMsg;
            
			try{
				// A null message is reported as E_READ and then wrapped with 1011, like any other
				// read failure.
				if( (oMsg = oMlb.OMgetMessage() ) == null )
					throw OMErrors.OMcreate( OMException.E_READ, this, "recvMLBResponse" );
				return new OMNM( oMsg );
			}
			catch( OMException oEx ){
				throw OMErrors.OMappend( oEx, 1011, this, "recvMLBResponse" );
			}
		}

		/// <summary>
		/// A method that reads response from DMN using OMNM API.
		/// </summary>
		/// <param name="oDmn">An OMClientStream object, a stream connected to DMN.</param>
		/// <returns>Expected response in OMNM format.</returns>
		internal OMNM recvDMNResponse(OMClientStream oDmn){
			OMMessage oMsg;
            
			try{
				if( (oMsg = oDmn.OMgetMessage() ) == null )
					throw OMErrors.OMcreate( OMException.E_READ, this, "recvDMNResponse" );
				return new OMNM( oMsg );
			}
			catch( OMException oEx ){
				throw OMErrors.OMappend( oEx, 1011, this, "recvDMNResponse" );
			}
		}

		/// <summary>
		/// Send a delete request of sDeviceName to MLB
		/// </summary>
		/// <param name="oMlb">An OMClientStream object, a stream connected to MLB.</param>
		/// <param name="sDeviceName">A String that is identifier for delete request, which address the user wants to delete.</param>
		internal void sendDeleteReq( OMClientStream oMlb, string sDeviceName){

			try{
				OMNM oRq = new OMNM();
				oRq.OMaddData( OMNMConst.NM_REQ, MLB_DELETE_REQUEST);
				oRq.OMaddData( OMNMConst.DEV_TAG, sDeviceName );
				OMMessage oMsg = oRq.OMwriteMsg();
				oMlb.OMputMessage(oMsg);
			}
			catch( OMException oEx ){
				throw OMErrors.OMappend( oEx, 1011, this, "sendDeleteReq" );
			}
		}

		/// <summary>
		/// Send an update request of sAddress device name to MLB.
		/// </summary>
		/// <param name="oMlb"> OMClientStream a stream connected to MLB.</param>
		/// <param name="sDeviceName">A String that is identifier for update request, which is the device the user wants to update.</param>
		/// <param name="sAddress">A String that is identifier for update request, which is the address the user wants to update.</param>
		internal void sendUpdateReq( OMClientStream oMlb, string sDeviceName, string sAddress){

			try{
				OMNM oRq = new OMNM();
				oRq.OMaddData( OMNMConst.NM_REQ, MLB_UPDATE_REQUEST);
				oRq.OMaddData( OMNMConst.DEV_TAG, sDeviceName );
				oRq.OMaddData( OMNMConst.NHOST_TAG, sAddress );
				OMMessage oMsg = oRq.OMwriteMsg();
				oMlb.OMputMessage(oMsg);
			}
			catch( OMException oEx ){
				throw OMErrors.OMappend( oEx, 1011, this, "sendUpdateReq" );
			}
		}

		/// <summary>
		/// Send a resolve request to MLB
		/// </summary>
		/// <param name="oMlb">an OMClientStream object, a stream connected to an MLB.</param>
		/// <param name="sAddr">a String that is identifier for resolve request, which is the address the user wants to resolve.</param>
		private void sendResolveReq( OMClientStream oMlb, String sAddr){

			try{
				OMNM oRq = new OMNM();
				oRq.OMaddData( OMNMConst.NM_REQ, MLB_RESOLVE_REQUEST);
				oRq.OMaddData( OMNMConst.DEV_TAG, sAddr );
				OMMessage oMsg = oRq.OMwriteMsg();
				oMlb.OMputMessage(oMsg);
			}
			catch( OMException oEx ){
				throw OMErrors.OMappend( oEx, 1011, this, "sendResolveReq" );
			}
		}

		/// <summary>
		/// Send a request of sDomain name to DMN
		/// </summary>
		/// <param name="oDmn">an OMClientStream object, a stream connected to a Domain Server.</param>
		/// <param name="sDomain">A String that is identifier of domain name for request.</param>
		internal void sendDomainReq( OMClientStream oDmn, String sDomain){

			try{
				OMNM oRq = new OMNM();
				oRq.OMaddData( OMNMConst.NM_REQ, DMN_LIST_REQUEST);
				oRq.OMaddData( OMNMConst.RDMN_TAG, sDomain );
				OMMessage oMsg = oRq.OMwriteMsg();
				oDmn.OMputMessage( oMsg );
			}
			catch( OMException oEx ){
				throw OMErrors.OMappend( oEx, 1011, this, "sendDomainReq" );
			}
		}

		/// <summary>
		/// Internal method that translates a string into a new OMAddress.
		/// </summary>
		/// <param name="sAddr">An String that is need to be translated.</param>
		/// <returns>An object of OMAddress type.</returns>
		internal static OMAddress parseAddr( string sAddr ){
			OMAddress oTmpAddr = parseType( sAddr );
			OMAddress oRetLoc;

			// For a remote address, the part before '@' is parsed again and must itself be a
			// logical name, so "host:80@east" is rejected. The result keeps that name and the
			// domain but is retyped REM_MML.
			if( oTmpAddr.OMgetType() == OMAddress.REM_MML ){
				OMAddress oRemAddr = parseType( oTmpAddr.OMgetName() );

				if( oRemAddr.OMgetType() != OMAddress.LOC_MML)
					throw OMErrors.OMcreate( OMException.E_ADDR, "OMResolver", "parseAddr" );

				oRemAddr.OMsetDomain( oTmpAddr.OMgetDomain() );
				oRemAddr.OMsetType( OMAddress.REM_MML );

				oRetLoc = oRemAddr;
			}
			else{
				oRetLoc = oTmpAddr;
			}

			return oRetLoc;
		}

		/// <summary>
		/// A helper function to translate a string into a new OMAddress.
		/// </summary>
		/// <param name="sAddr">An String that is need to be translated.</param>
		/// <returns>An object of OMAddress type.</returns>
		private static OMAddress parseType( string sAddr ){
			int iPos, idxA, idxB, idxC, idxD, iPort, iAddrLen;
			string sTempPort, sAddress;
			bool bPort = false;
			bool bAbort;
			OMAddress oOutput = new OMAddress();

			// A first '@' marks a remote logical address: "dev@east" gives name "dev" and domain
			// "east". A leading or trailing '@' ("@east", "dev@") is rejected with E_ADDR.
			if( ( iPos = sAddr.IndexOf('@') ) != -1 ){
				if( iPos == 0 || iPos == sAddr.Length - 1 )
					throw OMErrors.OMcreate( OMException.E_ADDR, "OMResolver", "parseType" );
				oOutput.OMsetDomain( sAddr.Substring( iPos+1, sAddr.Length - (iPos+1) ) );
				oOutput.OMsetName( sAddr.Substring( 0, iPos ) );
				oOutput.OMsetType( OMAddress.REM_MML );
				
				return oOutput;
			}

			iAddrLen = sAddr.Length;
			sAddress = sAddr.Substring(0, iAddrLen);

			// Only a port makes a string a physical address; without ':' the whole string is a
			// local logical name. The port must parse as an integer in 0..65535, so ":80", "host:"
			// and "host:x" all throw E_ADDR.
			if( ( iPos = sAddress.IndexOf( (char)PORT_SEP ) ) != -1 ){
				if( iPos == 0 || iPos == (sAddress.Length - 1) )
					throw OMErrors.OMcreate( OMException.E_ADDR, "OMResolver", "parseType" );
				sTempPort = sAddress.Substring(( iPos+1 ), ( sAddress.Length - iPos-1 ));
				try{
					iPort = Int32.Parse(sTempPort);
				}
				catch( FormatException ){
					throw OMErrors.OMcreate( OMException.E_ADDR, "OMResolver", "parseType" );
				}
				if( iPort < 0 || iPort > 65535 )
					throw OMErrors.OMcreate( OMException.E_ADDR, "OMResolver", "parseType" );
				bPort = true;
				oOutput.OMsetPort( iPort );
				iAddrLen = iPos;
			}
			else
				iAddrLen = sAddress.Length;

			idxA = 0;
			idxB = 0;
			idxC = 0;
			idxD = 0;
			bAbort = false;
			
			sAddress = sAddress.Substring(0, iAddrLen);

			// Scans the dot-separated parts of the host. idxC counts parts ended by a dot and idxB
			// counts parts that parsed as integers. Two adjacent dots or a non-numeric part sets
			// bAbort and stops the scan.
			while( idxA < sAddress.Length && ( ( iPos = sAddress.IndexOf( (char)IP_SEP, idxA ) ) != -1 ) ){ 
				if( iPos == idxA ){
					bAbort = true;
					break;
				}

				sTempPort = sAddress.Substring( idxA, ( iPos - idxA ) );
				idxA = iPos + 1;
			
				if( int.TryParse( sTempPort, out iPort ) )
					idxB++;
				else {
					bAbort = true;
					break;
				}

				if( iPort < 0 || iPort > 255 ){
					bAbort = true;
					break;
				}
				idxC++;
			}
			
			// Handles the part after the last dot, or the whole host when there is no dot. A
			// failed TryParse leaves iPort at 0, so only bAbort records that failure.
			if( idxA < sAddress.Length ){
				sTempPort = sAddress.Substring( idxA, ( sAddress.Length - idxA ) );
				if( int.TryParse( sTempPort, out iPort ) )
					idxB++;
				else
					bAbort = true;

				if( iPort < 0 || iPort > 255 )
					bAbort = true;
			}

			if( bPort ){
				if( !bAbort && idxC == 3 && idxB == 4 ){
					oOutput.OMsetType( OMAddress.NETADDR_PHY );
					oOutput.OMsetAddress( sAddress );
				}
				else{
					oOutput.OMsetType( OMAddress.SREG_PHY );
					oOutput.OMsetHost( sAddress );
				}
				oOutput.OMsetName( sAddr );
			}
			else{
				oOutput.OMsetName( sAddr );
				oOutput.OMsetType( OMAddress.LOC_MML );
			}
			return oOutput;
		}

		/// <summary>
		/// Sends a device name or device address and its updated address to specified domain name, MLB will update its internal record.
		/// </summary>
		/// <param name="sDomainName">A String that specifies the domain.</param>
		/// <param name="sDeviceName">A String that is identifier for update request, which is the address the user wants to update.</param>
		/// <param name="sHostName">A String that is the host name of the device.</param>
		/// <param name="iPort">An integer that specifies the port of the device.</param>
		private void updateMLB( string sDomainName, string sDeviceName, string sHostName, int iPort ){
			OMClientStream oMlb = null;
			TaskState oState = new TaskState(TaskState.LBI_UPDATE_RST);

			// The shorter overloads pass MML_DOMAIN_NAME, so an unset variable is rejected here
			// with E_PARAM.
			if( sDeviceName == null || sHostName == null || sDomainName == null )
				throw OMErrors.OMcreate( OMException.E_PARAM, this, "OMupdateMLB" );

			// Same port range that parseType enforces, so the "host:port" string sent below parses
			// back on the receiving side's terms.
			if( iPort < 0 || iPort > 65535 )
				throw OMErrors.OMcreate( OMException.E_ADDR, this, "OMupdateMLB" );

			if( PRI_iLbiMode == LBI_MODE_PAR || PRI_lLbiTimeOut > 0 ){ //LBI handled differently, under a different set of calls.
				try{
					// A false result, meaning no broker accepted the update, is reported as
					// E_PARAM.
					if( !updateMLBAsync( sDomainName, sDeviceName, sHostName, iPort, oState ) )
						throw OMErrors.OMcreate( OMException.E_PARAM, this, "OMupdateMLB" );
				}
				finally{
					if( oState.unreachable() )
						oState.prune();
				}
			}
			else{
				try{
					oMlb = getActiveMLB(sDomainName, oState);		
					sendUpdateReq(  oMlb, sDeviceName, sHostName + ":" + System.Convert.ToInt32(iPort));
					if( !parseResp( recvMLBResponse( oMlb ) ) )
						throw OMErrors.OMcreate( OMException.E_RESV, this, "OMupdateMLB" );
				}
				catch( OMException oEx ){
					throw oEx;
				}
				finally{
					if( oState.unreachable() )
						oState.prune();
					extinguish( oMlb );
				}
			}
		}

		/// <summary>
		/// Sends a device name or device address and its updated address to specified domain name, MLB will update its internal record using lbi method.
		/// </summary>
		/// <param name="sDomain">A String that specifies the domain.</param>
		/// <param name="sDv">A String that is identifier for device name, which is the address the user wants to update.</param>
		/// <param name="sHost">A String that is the host name of the device.</param>
		/// <param name="iPort">An integer that specifies the port of the device.</param>
		/// <param name="oState">The state of the task being performed.</param>
		/// <returns>A bool, true if succeeds, false otherwise.</returns>
		private bool updateMLBAsync( string sDomain, string sDv, string sHost, int iPort, TaskState oState ){
			LbiCtxt oInputCtxt, oDmnCtxt;
			OMAddress oDsAddr, oLbAddr;
			IList oAddrInput = null;
			IList oLbList = null;
			IList oDsList = null;
			string sDs, sLb, sAddress;

			// Builds the address string as "host:port": host "node1" and port 7000 give
			// "node1:7000".
			sAddress = sHost + ":" + iPort;

			// The configured MLB is tried first only for the local domain; other domains start
			// from the domain servers. deleteFromMLBAsync follows the same order.
			if( OMMisc.OMgetEnv("MML_DOMAIN_NAME").CompareTo( sDomain ) == 0 ){ 
				oAddrInput = getAddrList( PRI_oMLBAddr );
				oInputCtxt = getLbiContext( oAddrInput );
				if( oInputCtxt.runTask( OMNMConst.LBI_LB_UPDATE, sDv, sAddress, oState ) )
					return true;								
				if( oInputCtxt.timedOut() )
					OMMisc.OMaddToHostsBlackList( PRI_oMLBAddr.OMgetMachine() ); 
			}

			//search other domains

			oDsList = getDsList();

			if( PRI_iLbiMode == LBI_MODE_SEQ){		//sequentially call mrv_info to get MLB list, then call mrv_lb
				for(int i = 0; i < oDsList.Count; i++){ //has to be a sequential loop
					sDs = (string)oDsList[i];
					oDsAddr = parseAddr( sDs );
					oAddrInput = getAddrList( oDsAddr );
					oDmnCtxt = getLbiContext( oAddrInput );
					if( oDmnCtxt.runTask( OMNMConst.LBI_MRV_INFO, sDomain, oState) ){
						oLbList = oDmnCtxt.oLbList;
						for( int m = 0; m < oLbList.Count; m++){
							sLb = (string)oLbList[m];
							oLbAddr = parseAddr( sLb );
							oAddrInput = getAddrList( oLbAddr );
							oInputCtxt = getLbiContext( oAddrInput );
							if( oInputCtxt.runTask( OMNMConst.LBI_LB_UPDATE, sDv, sAddress, oState ) )
								return true;						
							if( oInputCtxt.timedOut() )
								OMMisc.OMaddToHostsBlackList( oLbAddr.OMgetMachine() ); 
						}
					}
					else if(oDmnCtxt.timedOut())
						OMMisc.OMaddToHostsBlackList( oDsAddr.OMgetMachine() );
				}
			}
			else if( PRI_iLbiMode == LBI_MODE_PAR ){	//call mrv_info to all DMNs & return as many MLB list as possible, then call mrv_lb to all LBs
				oAddrInput = getAddrList( oDsList );
				oDmnCtxt = getLbiContext( oAddrInput );
				if( oDmnCtxt.runTask( OMNMConst.LBI_MRV_INFO, sDomain, oState ) ){
					oAddrInput = getAddrList( oDmnCtxt.oLbList );
					oInputCtxt = getLbiContext( oAddrInput );
					if( oInputCtxt.runTask( OMNMConst.LBI_LB_UPDATE, sDv, sAddress, oState ) )
						return true; 
				}
			}

			return false;
		}

		/// <summary>
		/// Sends a delete request for a device name to MLB of specified domain name. MLB will update its internal record.
		/// </summary>
		/// <param name="sDomainName">A String that specifies the domain name.</param>
		/// <param name="sDeviceName">A String that is identifier for delete request, which address the user wants to delete.</param>
		private void deleteFromMLB( string sDomainName, string sDeviceName ){

			OMClientStream oMlb = null;
			TaskState oState = new TaskState(TaskState.LBI_DELETE_RST);

			if( sDeviceName == null || sDomainName == null  )
				throw OMErrors.OMcreate( OMException.E_PARAM, this, "deletFromMLB" );

			if( PRI_iLbiMode == LBI_MODE_PAR || PRI_lLbiTimeOut > 0 ){ //LBI handled differently, under a different set of calls.
				try{
					// A false result is reported here as E_RESV, while the update path reports
					// E_PARAM.
					if( !deleteFromMLBAsync( sDomainName, sDeviceName, oState ) )
						throw OMErrors.OMcreate( OMException.E_RESV, this, "deleteFromMLB" );
				}
				finally{
					if( oState.unreachable() )
						oState.prune();
				}
			}
			else{
				try{
					oMlb = getActiveMLB(sDomainName, oState);	
					sendDeleteReq( oMlb, sDeviceName );
					if( !parseResp( recvMLBResponse( oMlb ) ) )
						throw OMErrors.OMcreate( OMException.E_RESV, this, "deleteFromMLB" );
				}
				catch( OMException oEx ){
					throw oEx;
				}
				finally{
					if( oState.unreachable() )
						oState.prune();
					extinguish( oMlb );
				}
			}
		}

		/// <summary>
		/// Sends a delete request for a device name to MLB of specified domain name using lbi method. MLB will update its internal record.
		/// </summary>
		/// <param name="sDomain">A String that specifies the domain name.</param>
		/// <param name="sDevice">A String that is identifier for delete request, which address the user wants to delete.</param>
		/// <param name="oState">The state of the task being performed.</param>
		/// <returns>Returns a bool, true if succeeds, false otherwise.</returns>
		private bool deleteFromMLBAsync( string sDomain, string sDevice, TaskState oState ){
			LbiCtxt oInputCtxt, oDmnCtxt;
			OMAddress oDsAddr, oLbAddr;
			IList oAddrInput = null;
			IList oLbList = null;
			IList oDsList = null;

			if( OMMisc.OMgetEnv("MML_DOMAIN_NAME").CompareTo( sDomain ) == 0 ){ 
				oAddrInput = getAddrList( PRI_oMLBAddr );
				oInputCtxt = getLbiContext( oAddrInput );
				if( oInputCtxt.runTask( OMNMConst.LBI_LB_DELETE, sDevice, oState ) )
					return true;								
				if( oInputCtxt.timedOut() )
					OMMisc.OMaddToHostsBlackList( PRI_oMLBAddr.OMgetMachine() ); 
			}

			//search other domains

			oDsList = getDsList();

			if( PRI_iLbiMode == LBI_MODE_SEQ){		//sequentially call mrv_info to get MLB list, then call mrv_lb
				for(int i = 0; i < oDsList.Count; i++){ //has to be a sequential loop
					string sDs = (string)oDsList[i];
					oDsAddr = parseAddr( sDs );
					oAddrInput = getAddrList( oDsAddr );
					oDmnCtxt = getLbiContext( oAddrInput );
					if( oDmnCtxt.runTask( OMNMConst.LBI_MRV_INFO, sDomain, oState) ){
						oLbList = oDmnCtxt.oLbList;
						for( int m = 0; m < oLbList.Count; m++){
							string sLb = (string)oLbList[m];
							oLbAddr = parseAddr( sLb );
							oAddrInput = getAddrList( oLbAddr );
							oInputCtxt = getLbiContext( oAddrInput );
							if( oInputCtxt.runTask( OMNMConst.LBI_LB_DELETE, sDevice, oState ) )
								return true;						
							if( oInputCtxt.timedOut() )
								OMMisc.OMaddToHostsBlackList( oLbAddr.OMgetMachine() ); 
						}
					}
					else if(oDmnCtxt.timedOut())
						OMMisc.OMaddToHostsBlackList( oDsAddr.OMgetMachine() );
				}
			}
			else if( PRI_iLbiMode == LBI_MODE_PAR ){	//call mrv_info to all DMNs & return as many MLB list as possible, then call mrv_lb to all LBs
				oAddrInput = getAddrList( oDsList );
				oDmnCtxt = getLbiContext( oAddrInput );

				if( oDmnCtxt.runTask( OMNMConst.LBI_MRV_INFO, sDomain, oState ) ){
					oAddrInput = getAddrList( oDmnCtxt.oLbList );
					oInputCtxt = getLbiContext( oAddrInput );
					if( oInputCtxt.runTask( OMNMConst.LBI_LB_DELETE, sDevice, oState ) )
						return true; 
				}
			}

			return false;
		}

		/// <summary>
		/// A helper method that closes the stream pointed to by oStr.
		/// </summary>
		/// <param name="oStr">An OMClientStream object.</param>
		internal void extinguish( OMClientStream oStr){

			// Errors on close are swallowed, so a finally block that calls this never replaces an
			// exception already in flight.
			if( oStr != null ){
				try{
					(oStr).OMcloseStream();
					oStr = null;
				}
				catch(Exception){}
			}
		}

		/// <summary>
		/// A utility to ping the open socket when the Boolean field PRI_bPing is true.
		/// </summary>
		/// <param name="oStr">An OMClientStream object.</param>
		/// <returns>True if PRI_bPing is false. Otherwise it returns a return value that is the pong response received from the socket.</returns>
		internal bool ping(OMClientStream oStr){
			OMNM oRq = new OMNM();

			// With pinging off, the stream is treated as usable without any traffic.
			if( PRI_bPing ){	
				oRq.OMaddData( OMNMConst.NM_REQ, PING_REQUEST);
				oStr.OMputMessage(oRq.OMwriteMsg());

				OMMessage oMsg;
				// Blocks for a single reply; a null message throws E_READ, labelled with the ping
				// request name.
				if( (oMsg = oStr.OMgetMessage() ) == null )
					throw OMErrors.OMcreate( OMException.E_READ, this, PING_REQUEST );
				return parsePingRp( oMsg );
			}
			else
				return true;
		}

		/// <summary>
		/// Gets the Pong response from the OMNM object and checks for an error code before returning success.
		/// </summary>
		/// <param name="oMsg">An OMMessage that contains the response.</param>
		/// <returns>Returns true if OMNM object contains the pong response. Otherwise it returns and false.</returns>
		private bool parsePingRp(OMMessage oMsg){
			OMNM oNM = new OMNM(oMsg);
			string sRet = null;
			int iRetVal;
			bool bRetVal = false;

			try{
				bool bMore = oNM.OMfirst();
				while( bMore ){
					if( oNM.OMgetNumberOfFields() != 0 ){
						if( isTraced() )
							oNM.OMdump();
						if( oNM.OMgetFieldCount(OMNMConst.ERROR_CODE_TAG) > 0){
							sRet = oNM.OMgetDataString(OMNMConst.ERROR_CODE_TAG, 0);
							if( sRet.Length > 0){		
								iRetVal = System.Convert.ToInt32(sRet);				
								// An error code equal to NM_RSP is the expected pong and counts as
								// success, as does an empty code. Any other value throws 1007. A
								// reply with no error-code record returns false.
								if( iRetVal == OMNMConst.NM_RSP )			
									bRetVal = true;		
								else
									throw OMErrors.OMcreate( 1007, this, "parsePingRp" );
							}
							else {							//OK
								bRetVal = true;
							}
							
							return bRetVal;
						}
					}
					bMore = oNM.OMnext();
				}
			}
			catch( OMException oEx ){
				throw OMErrors.OMappend( oEx, 1011, this, "parsePingRp" );
			}
			return bRetVal;
		}
	}
}
