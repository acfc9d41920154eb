/*
 * Opens a TCP listener on the local host's first IPv4 address, registers the connector's name, IP
 * and port with an OMResolver, and hands out one wrapped server stream per accepted connection.
 * initConnector runs from either constructor and must succeed before OMgetServer or OMgetTnlServer
 * can accept. Each accept numbers its connection from PRO_iCounter, which is shared by both accept
 * methods. OMcloseConnector raises PRO_bCloseFlag before stopping the listener, so an accept that
 * fails because of the close returns null instead of throwing. OMcloseRawConnector stops only the
 * socket and is also called from the finalizer.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace com.prideren.omne.om
{
    public class OMConnector : OMPrimal
    {
        /// <summary>
        /// Name registered with the resolver and removed again on close; also the stem of every
        /// device name and alias built on accept.
        /// </summary>
        protected internal string PRO_sName;
        /// <summary>
        /// Set to null by OMcloseRawConnector, which is how repeated close calls become no-ops.
        /// </summary>
        protected internal TcpListener PRO_oConnector;
        protected internal OMConnectorMeters PRO_oMeters;
        protected internal OMResolver PRO_oResolver;
        protected internal IPAddress PRO_oInetAddr;
        /// <summary>
        /// Running connection number appended to PRO_sName, starting at 0 in initConnector and
        /// never reset afterwards.
        /// </summary>
        protected internal int PRO_iCounter;
        /// <summary>
        /// Tells the accept methods whether a failed AcceptSocket came from a deliberate close.
        /// </summary>
        protected internal bool PRO_bCloseFlag;

        /// <summary>
        /// Port 0 lets the TcpListener take any free port; the port actually bound is read back
        /// from the local endpoint and registered.
        /// </summary>
        public OMConnector(string sName)
        {
            initConnector(sName, 0);
        }

        public OMConnector(string sName, int iPort)
        {
            initConnector(sName, iPort);
        }

        /// <summary>
        /// Blocks until a client connects, then returns an OMServerStream, or null when the
        /// connector was closed during the wait.
        /// </summary>
        public virtual OMServerStream OMgetServer(int iAuthFlag)
        {
            Socket oAcceptor;
            OMServerStream oNmStream;
            string sDevName = null;
            string[] ayAlias = null;

            // Only the three OMTags authentication modes are accepted; any other value fails with
            // error 6 before any socket work is done.
            if (iAuthFlag != OMTags.AUTHENTICATE_BY_NAME &&
                iAuthFlag != OMTags.AUTHENTICATE_BY_NAME_OR_ADDR &&
                iAuthFlag != OMTags.DO_NOT_AUTHENTICATE)
            {
                throw OMErrors.OMcreate(6,
                                        this,
                                        "OMgetServer");
            }

            try
            {
                oAcceptor = PRO_oConnector.AcceptSocket();
            }
            catch (Exception eAccept) when (eAccept is InvalidOperationException || PRO_bCloseFlag)
            {
                if (!PRO_bCloseFlag)
                {
                    throw OMErrors.OMcreate(1001,
                                            this,
                                            "OMgetServer");
                }

                // A closed connector reports the end of accepting by returning null, so callers
                // must check the result.
                return null;
            }

            try
            {
                GC.KeepAlive(oAcceptor);
            }
            catch (SocketException)
            {
                // The socket is shut down and closed here, and cleanup errors are swallowed so
                // that error 1 is what reaches the caller.
                try
                {
                    oAcceptor.Shutdown(SocketShutdown.Both);
                    oAcceptor.Close();
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                }

                throw OMErrors.OMcreate(1,
                                        this,
                                        "OMgetServer");
            }

            // For example, with PRO_sName "svc" the first connection is named "svc:0", the next
            // "svc:1".
            sDevName = PRO_sName + ":" + PRO_iCounter;

            ayAlias = new string[2];
            ayAlias[0] = PRO_sName;
            // The second alias joins the name and the MML_DOMAIN_NAME environment value with "@",
            // for example "svc@" followed by that value.
            ayAlias[1] = PRO_sName + "@" + OMMisc.OMgetEnv("MML_DOMAIN_NAME");
            // The counter advances before the stream is built, so a connection whose stream
            // construction fails still uses up its number.
            PRO_iCounter++;

            try
            {
                oNmStream = new OMServerStream(oAcceptor, ayAlias,
                                               sDevName, iAuthFlag);
            }
            catch (OMException e)
            {
                // The accepted socket is not owned by any stream yet, so it is closed here before
                // the error is passed on with 1011 appended.
                try
                {
                    oAcceptor.Shutdown(SocketShutdown.Both);
                    oAcceptor.Close();
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                }

                throw OMErrors.OMappend(e, 1011,
                                        this, "OMgetServer");
            }

            return oNmStream;
        }

        /// <summary>
        /// Same validation, accept, naming and cleanup path as OMgetServer, but the socket is
        /// wrapped in an OMTnlServerStream.
        /// </summary>
        public virtual OMTnlServerStream OMgetTnlServer(int iAuthFlag)
        {
            Socket oAcceptor;
            OMTnlServerStream oNmStream;
            string sDevName = null;
            string[] ayAlias = null;

            if (iAuthFlag != OMTags.AUTHENTICATE_BY_NAME &&
                iAuthFlag != OMTags.AUTHENTICATE_BY_NAME_OR_ADDR &&
                iAuthFlag != OMTags.DO_NOT_AUTHENTICATE)
            {
                throw OMErrors.OMcreate(6,
                                        this,
                                        "OMServerStream");
            }

            try
            {
                oAcceptor = PRO_oConnector.AcceptSocket();
            }
            catch (Exception eAccept) when (eAccept is InvalidOperationException || PRO_bCloseFlag)
            {
                if (!PRO_bCloseFlag)
                {
                    throw OMErrors.OMcreate(1001,
                                            this,
                                            "OMServerStream");
                }

                return null;
            }

            // Shares PRO_iCounter with OMgetServer, so device numbers are unique across both kinds
            // of stream.
            sDevName = PRO_sName + ":" + PRO_iCounter;

            ayAlias = new string[2];
            ayAlias[0] = PRO_sName;
            ayAlias[1] = PRO_sName + "@" + OMMisc.OMgetEnv("MML_DOMAIN_NAME");
            PRO_iCounter++;

            try
            {
                oNmStream = new OMTnlServerStream(oAcceptor, ayAlias,
                                                  sDevName, iAuthFlag);
            }
            catch (OMException e)
            {
                try
                {
                    oAcceptor.Shutdown(SocketShutdown.Both);
                    oAcceptor.Close();
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                }

                throw OMErrors.OMappend(e, 1011,
                                        this, "OMgetServer");
            }

            return oNmStream;
        }

        public virtual OMConnectorMeters OMgetMeters()
        {
            return PRO_oMeters;
        }

        public virtual void OMresetMeters()
        {
            PRO_oMeters.OMreset();
        }

        /// <summary>
        /// Closes the listener and then removes PRO_sName from the resolver through a newly created
        /// OMResolver.
        /// </summary>
        public virtual void OMcloseConnector()
        {
            try
            {
                // Set before the listener stops, so a thread blocked in AcceptSocket that fails
                // because of the stop returns null instead of error 1001.
                PRO_bCloseFlag = true;
                OMcloseRawConnector();

                PRO_oResolver = new OMResolver();
                PRO_oResolver.OMdeleteFromMLB(PRO_sName);
            }
            catch (OMException e)
            {
                throw OMErrors.OMappend(e, 1011,
                                        this, "OMcloseConnector");
            }
        }

        /// <summary>
        /// Calling this again after a close does nothing, because the listener field is already
        /// null.
        /// </summary>
        public virtual void OMcloseRawConnector()
        {
            if (null != PRO_oConnector)
            {
                try
                {
                    PRO_oConnector.Stop();
                    // Reached only when Stop succeeds; if Stop throws, the field keeps its value
                    // and error 1001 is raised.
                    PRO_oConnector = null;
                }
                catch (SocketException)
                {
                    throw OMErrors.OMcreate(1001,
                                            this,
                                            "OMcloseRawConnector");
                }
            }
        }

        /// <summary>
        /// The finalizer releases the listening socket but does not unregister the name; only
        /// OMcloseConnector does that.
        /// </summary>
        ~OMConnector()
        {
            OMcloseRawConnector();
        }

        /// <summary>
        /// Setup order: reset state, create the resolver, bind and start the listener, record the
        /// local address in the meters, then register with the resolver. Every failure after the
        /// bind closes the listener before it throws.
        /// </summary>
        protected internal virtual void initConnector(string sName,
                                                      int iChosenPort)
        {
            IPHostEntry oHostEntry = null;
            IPAddress oIpAddr = null;
            string sHostName = null;
            string sIpAddr = null;
            int iPort = 0;

            PRO_iCounter = 0;
            PRO_sName = sName;
            PRO_oMeters = new OMConnectorMeters();
            PRO_bCloseFlag = false;

            try
            {
                PRO_oResolver = new OMResolver();
            }
            catch (OMException e)
            {
                throw OMErrors.OMappend(e, 1004,
                                        this, "initConnector");
            }

            try
            {
                oHostEntry = OMMisc.OMgetHostEntry(OMMisc.OMgetHostName());

                // The first IPv4 entry in the host's address list wins; IPv6 entries are skipped,
                // and a host with none fails with error 1001.
                for (int iI = 0; iI < oHostEntry.AddressList.Length; iI++)
                {
                    if (oHostEntry.AddressList[iI].AddressFamily == AddressFamily.InterNetwork)
                    {
                        oIpAddr = oHostEntry.AddressList[iI];
                        break;
                    }
                }

                if (oIpAddr == null)
                {
                    throw OMErrors.OMcreate(1001,
                                            this,
                                            "initConnector");
                }

                PRO_oConnector = new TcpListener(oIpAddr, iChosenPort);
                PRO_oConnector.Start();
            }
            catch (SocketException)
            {
                throw OMErrors.OMcreate(1001,
                                        this, "initConnector");
            }

            try
            {
                // The bound address and port are read from LocalEndpoint because with port 0 only
                // the started listener knows the real port.
                PRO_oInetAddr = IPAddress.Parse(((IPEndPoint)PRO_oConnector.LocalEndpoint).Address.ToString());
                sHostName = OMMisc.OMgetHostName();
                sIpAddr = ((IPEndPoint)PRO_oConnector.LocalEndpoint).Address.ToString();
                iPort = ((IPEndPoint)PRO_oConnector.LocalEndpoint).Port;

                PRO_oMeters.OMsetLocalAddress(new OMAddress(sHostName, sIpAddr,
                                                            iPort,
                                                            PRO_oInetAddr));
            }
            catch (OMException)
            {
                // Any failure while recording the address releases the port before error 1011 is
                // thrown.
                OMcloseRawConnector();
                throw OMErrors.OMcreate(1011,
                                        this, "initConnector");
            }
            catch (Exception)
            {
                OMcloseRawConnector();
                throw OMErrors.OMcreate(1011,
                                        this, "initConnector");
            }

            try
            {
                // The name is published only after the listener is running, so a registered name
                // always refers to a port that was listening.
                PRO_oResolver.OMupdateMLB(PRO_sName, sIpAddr, iPort);
            }
            catch (OMException e)
            {
                OMcloseRawConnector();
                throw OMErrors.OMappend(e, 1011,
                                        this, "initConnector");
            }
        }
    }
}
