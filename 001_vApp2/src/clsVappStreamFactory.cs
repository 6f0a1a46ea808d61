using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace vApp2
{

    public class clsVappStreamFactory
    {
        /// This define a communication between a Client and a Server.
        public TcpClient  client;
        public SslStream  Stream;
        public string     hostName;
        public int        port;

        private double    timeout;
        private CancellationTokenSource tokenSource;
        private CancellationToken       cancelToken;

        // constructor
        public clsVappStreamFactory(string hostName, int port, double timeout)
        {
            this.hostName = hostName;
            this.port     = port;
            this.timeout  = timeout;

            tokenSource = new CancellationTokenSource();
            cancelToken = tokenSource.Token;
        }
        // destructor
        ~clsVappStreamFactory()
        {
            // The finalizer reuses StreamClose, which nulls each field so repeated closes do
            // nothing.
            StreamClose();
            if( tokenSource != null ) {
                tokenSource.Dispose();
            }
        }

        // The following method is invoked by the RemoteCertificateValidationDelegate.
        private static bool RemoteCertificateValidationCallback(
            Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        // Create an SSL connection to the Server named hostName.
        public void createStreamToHostNamed()
        {
            /////////////////////////////////////////////
            // Nested private operation : TCPConnect

            // with timeout.
            if( TCPConnect() != true ) {
                // 10060 is the Winsock connection-timed-out code, so a failed or slow connect
                // surfaces like a socket timeout.
                throw new SocketException( 10060 );
            }

            // Create an SSL stream
            // that will close the client's stream when SslStream.Close() is called.
            NetworkStream ns = client.GetStream();
            // The second argument keeps the NetworkStream open when the SslStream closes;
            // StreamClose closes the TcpClient separately after the SslStream.
            Stream = new SslStream( ns, true, new RemoteCertificateValidationCallback(
                (sender,certificate,chain,sslPolicyErrors ) =>
                {
                    // accept only server certificates without policy errors.
                    return sslPolicyErrors == SslPolicyErrors.None;
                }
            ) );

            // Send server the name of the requested resource.
            // The server name must match the name on the server certificate.
            // this call blocking.
            Stream.AuthenticateAsClient( hostName, null, SslProtocols.Tls12, false );

        }

        // private operation : TCP connect
        private bool TCPConnect()
        {
            try {
                // lookup host IP address
                IPAddress[] ipaAddress = Dns.GetHostAddresses( hostName );
                // This lets cancel() stop the attempt between the DNS lookup and the connect.
                cancelToken.ThrowIfCancellationRequested();

                // with timeout Connect
                client = new TcpClient();
                // timeout is in seconds and is rounded to a whole number, so 2.6 waits 3 s; only
                // the first resolved address is tried.
                if( !client.ConnectAsync( ipaAddress[0], port ).Wait( new TimeSpan( 0, 0, 0, Convert.ToInt32( timeout ) ) ) ) {
                    client.Close();
                    return false;
                }
 
            } catch( AggregateException ) {
                // timeout
                return false;
            }

            return true;
        }


        public void WriteRequest(byte[] data)
        {
            // send SIP
            if( Stream != null ){
                cancelToken.ThrowIfCancellationRequested();
                // The write is waited for, so two requests in a row (F3 then F4) cannot overlap and
                // send errors reach the caller as an AggregateException.
                Task.Run( () => Stream.WriteAsync( data, 0, data.Length, cancelToken ) ).Wait();
            }
        }

        public string ReadResponse()
        {
            string response;
            // recv SIP
            if( Stream != null ) {
                cancelToken.ThrowIfCancellationRequested();

                // One call returns at most 8192 bytes, so a longer message arrives over several
                // reads.
                Byte[] data = new Byte[8192];
                // Result blocks until data arrives or the token cancels; cancellation surfaces as
                // an AggregateException.
                Int32 bytes = Task.Run(()=>(Stream.ReadAsync( data, 0, data.Length, cancelToken ))).Result;

                response = System.Text.Encoding.UTF8.GetString( data, 0, bytes );

                clsVappLog.VappLog(
                    String.Format( "{0}recv SIP : {1} :{2}{3}", Environment.NewLine, clsVappLog.__func(), Environment.NewLine, response )
                    );
                return response;
            }
            return null;
        }

        public void cancel()
        {
            // The stream is closed before the token is cancelled, so a blocked read ends through
            // the closed stream.
            StreamClose();
            tokenSource.Cancel();
        }

        public bool isCancel()
        {
            return tokenSource.IsCancellationRequested;
        }


        public void StreamClose()
        {
            if( Stream != null ) {
                Stream.Close();
                Stream.Dispose();
                Stream = null;
            }
            if( client != null ) {
                client.Close();
                client.Dispose();
                client = null;
            }
        }
    }
}
