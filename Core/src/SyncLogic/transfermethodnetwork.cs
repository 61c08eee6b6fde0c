/*
 * Moves a sync archive file between two machines over raw TCP on a fixed port. The sender connects
 * to the destination host and streams the file in 1024-byte chunks. The receiver listens on the
 * first IPv4 address of the local host, accepts one client asynchronously, and writes everything
 * it reads to a fixed file name under the temp location until the peer closes the connection. Both
 * sides raise SynchProgressUpdate as they go and check the background job manager for cancellation
 * between chunks. The connected client is held in a field that the accept callback sets and the
 * receive loop polls.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using APICommon;
using APICommon.Common;
using log4net;

namespace Core.SyncLogic
{
    internal class TransferMethodNetwork : ITransferMethod
    {
        private static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private const int BufferSize = 1024;
        /// <summary>
        /// Both ends use this port: the sender connects to it on Destination and the receiver
        /// listens on it.
        /// </summary>
        private const int Port = 13000;
        /// <summary>
        /// Set by the TcpClient constructor when sending, or by AcceptTcpClientCallback on another
        /// thread when receiving. It is reset to null in each finally block, so the next receive's
        /// wait loop starts from null.
        /// </summary>
        private TcpClient _tcpClient;
        private TcpListener _listener;

        public string PackageTempLocation { get; private set; }

        public TransferMethodNetwork(string packageTempLocation)
        {
            Label = "Network";
            Type = SyncTransferMethod.Network;
            PackageTempLocation = packageTempLocation;
        }

        public string Label { get; private set; }
        public SyncTransferMethod Type { get; private set; }

        private readonly System.Collections.Generic.List<SyncDataType> _dataTypeCapabilities = new System.Collections.Generic.List<SyncDataType>(
            new[]
            {
                SyncDataType.History,
                SyncDataType.Playlist,
                SyncDataType.Preload,
                SyncDataType.Settings,
                SyncDataType.Shortlist,
                SyncDataType.Filters
            });

        public System.Collections.Generic.List<SyncDataType> DataTypeCapabilities => _dataTypeCapabilities;
        public string Source { get; private set; }

        public void SetSource(string source)
        {
            Source = source;
        }

        public string Destination { get; private set; }

        public void SetDestination(string destination)
        {
            Destination = destination;
        }

        /// <summary>
        /// Needs a non-null archive and a non-empty Destination; otherwise it logs and throws
        /// SyncException. It returns true only after the TCP send completes. A false result from
        /// the send becomes a SyncException, and any exception is logged with the destination and
        /// rethrown.
        /// </summary>
        public bool SendSynchArchive(SynchArchive synchArchive)
        {
            string destination = Destination;
            if (synchArchive != null && Destination != null && Destination.Length > 0)
            {
                try
                {
                    if (SendArchiveViaTcp(destination, synchArchive.Path))
                    {
                        UpdateProgress(null, 100);
                        return true;
                    }

                    string errorMessage = "Unknown error while sending SynchPackage[" + Utils.SafeDumpObjectToString(synchArchive) + "]";
                    LogWriter.Error(errorMessage);
                    throw new SyncException(errorMessage);
                }
                catch (Exception e)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed sending archive to [" + Destination + "]", false));
                    throw;
                }
            }

            string errorMessage2 = "Missing critical data to send archive Destination[" + Utils.SafeDumpObjectToString(Destination) + "] or destination is invalid";
            LogWriter.Error(errorMessage2);
            throw new SyncException(errorMessage2);
        }

        /// <summary>
        /// Always writes to the same file name under PackageTempLocation, and the receive opens it
        /// with FileMode.Create, so an earlier received archive there is overwritten. On success it
        /// returns a SynchArchive wrapping that path.
        /// </summary>
        public SynchArchive ReceiveSynchArchive()
        {
            try
            {
                var archivePath = Path.Combine(PackageTempLocation, "SollavanExport.ths");
                if (ReceiveArchiveViaTcp(archivePath))
                {
                    UpdateProgress(null, 100);
                    return new SynchArchive(archivePath);
                }

                LogWriter.Error("Unknown error while receiving synch archive");
                throw new SyncException("Unknown error while receiving synch archive");
            }
            catch (Exception e)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed receiving archive from [" + Source + "]", false));
                throw;
            }
        }

        private readonly JobProgressHelper _jobProgressHelper = new JobProgressHelper();

        private bool SendArchiveViaTcp(string targetHost, string sourcePath)
        {
            // Sets the 0–100 range that GetTotalProgressComplete maps chunk counts into for the
            // per-chunk progress below.
            _jobProgressHelper.SetupFlags(0, 100);
            NetworkStream networkStream = null;
            FileStream sourceFile = null;
            try
            {
                // The constructor both resolves targetHost and connects, so a host that is
                // unreachable or not listening throws here, before any file is opened.
                _tcpClient = new TcpClient(targetHost, Port);
                UpdateProgress("Connected to the Server...", 20);
                networkStream = _tcpClient.GetStream();
                sourceFile = new FileStream(sourcePath, FileMode.Open, FileAccess.Read);
                // Rounds up so a partial last chunk is counted. For a 2500-byte file, 2500/1024 is
                // about 2.44, which gives 3 chunks of 1024, 1024 and 452 bytes. An empty file
                // gives 0 chunks, so the loop is skipped and true is returned after connecting.
                long chunks = Convert.ToInt64(Math.Ceiling(Convert.ToDouble(sourceFile.Length) / Convert.ToDouble(BufferSize)));
                long bytesRemaining = sourceFile.Length;
                int chunkCounter = 0;
                for (int i = 0; i < chunks; i++)
                {
                    chunkCounter++;
                    int bytesUsed;
                    // Only the final chunk takes the else branch. bytesRemaining is not reduced
                    // there because it is not read after the loop.
                    if (bytesRemaining > BufferSize)
                    {
                        bytesUsed = BufferSize;
                        bytesRemaining -= bytesUsed;
                    }
                    else
                    {
                        bytesUsed = (int)bytesRemaining;
                    }

                    var pack = new byte[bytesUsed];

                    // Read the bytes from the source file                  
                    sourceFile.Read(pack, 0, bytesUsed);
                    networkStream.Write(pack, 0, pack.Length);
                    // The step text shows chunk progress such as "2/3", and the percentage comes
                    // from the helper range set above.
                    UpdateProgress("Sending to \"" + targetHost + "\": " + chunkCounter + "/" + chunks, _jobProgressHelper.GetTotalProgressComplete((int)chunks, chunkCounter));

                    // Cancellation is checked only after a whole chunk has been written; the
                    // exception then passes through the catch and the finally below.
                    if (BackgroundJobManager.StopIsPending()) throw new SyncException("Synch cancelled");
                }
                sourceFile.Close();
                return true;
            }
            catch (Exception e)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed sending synch archive", false));
                throw;
            }
            finally
            {
                // Releases the file, then the stream, then the client, whether the send succeeded
                // or threw, and nulls _tcpClient for later transfers.
                if (sourceFile != null)
                {
                    sourceFile.Close();
                }

                if (networkStream != null)
                {
                    networkStream.Close();
                }

                if (_tcpClient != null)
                {
                    _tcpClient.Close();
                    _tcpClient = null;
                }
            }
        }

        public delegate void SynchManagerProgressEventHandler(
            ITransferMethod transferMethodWhichRaisedThisEvent, string message, int percentComplete);

        private bool ReceiveArchiveViaTcp(string targetPath)
        {
            IPAddress ipAddress;
            try
            {
                // Listens only on the first IPv4 address of this host, not on all interfaces.
                // Setup errors are logged and rethrown before the try block whose finally stops
                // the listener.
                ipAddress = IPAddress.Parse(LocalIpAddress());
                _listener = new TcpListener(ipAddress, Port);
                _listener.Start();
            }
            catch (Exception e)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed receiving synch archive", false));
                throw;
            }

            var buffer = new byte[BufferSize];
            NetworkStream networkStream = null;
            FileStream receivedBytes = null;
            try
            {
                UpdateProgress("Waiting for connection on [" + ipAddress + "]..", 10);
                // The accept completes on another thread through AcceptTcpClientCallback, which
                // sets _tcpClient. This loop spins until that happens, checking for cancellation
                // on each pass.
                _listener.BeginAcceptTcpClient(AcceptTcpClientCallback, null);
                while (_tcpClient == null)
                {
                    if (BackgroundJobManager.StopIsPending()) throw new SyncException("Synch cancelled");
                }
                networkStream = _tcpClient.GetStream();
                UpdateProgress("Connected to a client", 20);
                long totalBytesWritten = 0;
                receivedBytes = new FileStream(targetPath, FileMode.Create, FileAccess.Write);
                int read;
                // Read returns 0 only when the sender closes its side. No length is sent ahead, so
                // the archive is everything received up to the close.
                while ((read = networkStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    receivedBytes.Write(buffer, 0, read);
                    totalBytesWritten += read;
                    // The percentage stays at 20 because this side never learns the total size;
                    // only the byte count in the message advances.
                    UpdateProgress("Receiving: " + totalBytesWritten, 20);
                    if (BackgroundJobManager.StopIsPending()) throw new SyncException("Synch cancelled");
                }
                receivedBytes.Close();
                return true;
            }
            catch (Exception e)
            {
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed receiving synch package", false));
                throw;
            }
            finally
            {
                // Stopping the listener first means no further connection is accepted while the
                // file and connection are closed.
                _listener.Stop();

                // Close things
                if (receivedBytes != null)
                {
                    receivedBytes.Close();
                }
                if (networkStream != null)
                {
                    networkStream.Close();
                }
                if (_tcpClient != null)
                {
                    _tcpClient.Close();
                    _tcpClient = null;
                }
            }
        }

        /// <summary>
        /// Runs on a thread chosen by the socket layer. Errors from EndAcceptTcpClient are only
        /// logged and leave _tcpClient null, so the receive loop keeps waiting until a stop is
        /// requested.
        /// </summary>
        private void AcceptTcpClientCallback(IAsyncResult result)
        {
            if (_listener != null)
            {
                try
                {
                    _tcpClient = _listener.EndAcceptTcpClient(result);
                }
                catch (Exception e)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, false));
                }
            }
        }

        /// <summary>
        /// Resolves this machine's own host name through DNS and returns the first IPv4 address in
        /// the order listed. If there is none, it returns an empty string.
        /// </summary>
        private static string LocalIpAddress()
        {
            string localIp = "";
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    localIp = ip.ToString();
                    break;
                }
            }
            return localIp;
        }

        /// <summary>
        /// Raises the event only when a handler is attached. The message may be null, as in the 100
        /// percent completion calls.
        /// </summary>
        private void UpdateProgress(string message, int percentageComplete)
        {
            if (SynchProgressUpdate != null) SynchProgressUpdate(message, percentageComplete);
        }

        public event SyncManager.SynchManagerProgressEventHandler SynchProgressUpdate;
    }
}
