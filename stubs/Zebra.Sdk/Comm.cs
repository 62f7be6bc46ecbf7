// Stand-in for Zebra's printer SDK (Zebra.Sdk.Comm), which no registry serves: a raw TCP
// connection to a label printer, with the members PrintService calls.
using System.Net.Sockets;
using System.Text;

namespace Zebra.Sdk.Comm
{
    public class ConnectionException : Exception
    {
        public ConnectionException(string message, Exception? inner = null) : base(message, inner) { }
    }

    public abstract class Connection
    {
        public abstract void Open();
        public abstract void Close();
        public abstract void Write(byte[] data);

        /// <summary>
        /// Sends the request, then reads until <paramref name="isComplete"/> accepts what arrived or
        /// no more data comes within the wait time.
        /// </summary>
        public abstract string SendAndWaitForResponse(string request, Func<string, bool> isComplete);
    }

    public class TcpConnection : Connection
    {
        private const int ConnectTimeoutMs = 5000;
        private const int ResponseTimeoutMs = 5000;

        private readonly string _address;
        private readonly int _port;
        private TcpClient? _client;

        public TcpConnection(string address, int port)
        {
            _address = address;
            _port = port;
        }

        public override void Open()
        {
            try
            {
                var client = new TcpClient();
                if (!client.ConnectAsync(_address, _port).Wait(ConnectTimeoutMs))
                {
                    client.Dispose();
                    throw new ConnectionException($"Could not connect to {_address}:{_port}: timed out");
                }
                _client = client;
            }
            catch (Exception ex) when (ex is not ConnectionException)
            {
                throw new ConnectionException($"Could not connect to {_address}:{_port}", ex);
            }
        }

        public override void Write(byte[] data)
        {
            try
            {
                Stream().Write(data, 0, data.Length);
                Stream().Flush();
            }
            catch (Exception ex) when (ex is not ConnectionException)
            {
                throw new ConnectionException("Could not write to the printer", ex);
            }
        }

        public override string SendAndWaitForResponse(string request, Func<string, bool> isComplete)
        {
            Write(Encoding.ASCII.GetBytes(request));
            var answer = new StringBuilder();
            var buffer = new byte[1024];
            var stream = Stream();
            stream.ReadTimeout = ResponseTimeoutMs;
            try
            {
                while (!isComplete(answer.ToString()))
                {
                    var read = stream.Read(buffer, 0, buffer.Length);
                    if (read == 0) break;
                    answer.Append(Encoding.ASCII.GetString(buffer, 0, read));
                }
            }
            catch (IOException)
            {
                // No more data within the wait time: the caller judges what arrived.
            }
            return answer.ToString();
        }

        /// <summary>
        /// Safe to call when the connection was never opened or is already closed.
        /// </summary>
        public override void Close()
        {
            _client?.Dispose();
            _client = null;
        }

        private NetworkStream Stream()
            => _client?.GetStream() ?? throw new ConnectionException("The connection is not open");
    }
}
