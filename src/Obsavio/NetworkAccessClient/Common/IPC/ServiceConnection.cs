/*
 * The client side of the IPC with the client service: one JSON object a line over TCP on
 * loopback, answered by one JSON object a line. OBSAVIO_NAC_SERVICE (host:port) points it at the
 * service.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text.Json;
using Obsavio.NetworkAccessClient.Common.Config;

namespace Obsavio.NetworkAccessClient.Common.IPC
{
    public class ServiceConnection : IDisposable
    {
        public const string DefaultEndpoint = "127.0.0.1:47147";
        private readonly VPNIdentities _identity;
        private TcpClient _client;
        private StreamReader _reader;
        private StreamWriter _writer;

        public ServiceConnection(VPNIdentities identity)
        {
            _identity = identity;
        }

        public static string Endpoint => Environment.GetEnvironmentVariable("OBSAVIO_NAC_SERVICE") ?? DefaultEndpoint;

        /// <summary>Opens the connection; false when the service does not answer.</summary>
        public bool Connect()
        {
            Disconnect();
            string[] hostPort = Endpoint.Split(':');
            try
            {
                _client = new TcpClient(hostPort[0], int.Parse(hostPort[1]));
            }
            catch (SocketException)
            {
                return false;
            }
            NetworkStream stream = _client.GetStream();
            _reader = new StreamReader(stream);
            _writer = new StreamWriter(stream) { AutoFlush = true };
            return true;
        }

        public void Disconnect()
        {
            _client?.Dispose();
            _client = null;
        }

        public void Dispose() => Disconnect();

        /// <summary>Sends one request and returns the answer; throws when the service is not running or refuses it.</summary>
        public JsonElement Send(string cmd, object args = null)
        {
            if (_client == null && !Connect())
                throw new InvalidOperationException($"The client service is not running at {Endpoint}");
            string answer;
            try
            {
                _writer.WriteLine(JsonSerializer.Serialize(new { cmd, identity = _identity.ToString(), args }));
                answer = _reader.ReadLine() ?? throw new IOException("The client service closed the connection");
            }
            catch (IOException)
            {
                Disconnect();
                throw;
            }
            JsonElement result = JsonDocument.Parse(answer).RootElement;
            if (!result.GetProperty("ok").GetBoolean())
                throw new InvalidOperationException(result.GetProperty("error").GetString());
            return result;
        }

        /// <summary>True when the service answers; a broken connection is opened again.</summary>
        public bool IsRunning()
        {
            try { Send("ping"); return true; }
            catch (IOException) { }
            catch (InvalidOperationException) { return false; }
            try { Send("ping"); return true; }
            catch (Exception e) when (e is IOException || e is InvalidOperationException) { return false; }
        }

        /// <summary>One request on a connection of its own.</summary>
        public static JsonElement Call(string cmd, object args = null)
        {
            using ServiceConnection connection = new ServiceConnection(VPNIdentities.PowershellConsole);
            return connection.Send(cmd, args);
        }
    }
}
