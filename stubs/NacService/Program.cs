/*
 * STAND-IN for the network access client's service and for a policy server; not the product.
 *
 *   NacService service [host:port]   the client service the cmdlets reach over IPC (one JSON
 *                                    object a line), on OBSAVIO_NAC_SERVICE or 127.0.0.1:47147
 *   NacService policy-server PORT    a policy server on 127.0.0.1:PORT, serving its certificate
 *                                    at /certificate and an admin login page at /admin/login
 *
 * The service keeps the VPN state: connecting opens a TCP connection to the profile's server
 * address, and the byte counts are what went over that connection. It reads and writes the
 * settings store through the Common library, and logs each request with its time in
 * <config dir>/service/service.log (health checks, firewall switches and messages among them).
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.IPC;

/// <summary>
/// Runs one of two servers, chosen by the first argument: a line-based JSON command server or a
/// small HTTP server. The command server gives each accepted connection its own task and answers
/// every request line with one JSON line, whose ok flag is false when Handle threw. The VPN state
/// lives in static fields that the handlers and the background reader read and change under the
/// Gate lock. Connect sets Connecting and then releases the lock while it dials, so a second
/// connect made meanwhile gets -730.
/// </summary>
static class Program
{
    static readonly object Gate = new object();
    static TcpClient _vpn;
    static string _state = "Disconnected";
    static long _download, _upload;
    static DateTime _connectedAt;

    static int Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "service")
            return Service(args.Length > 1 ? args[1] : ServiceConnection.Endpoint);
        if (args.Length > 1 && args[0] == "policy-server")
            return PolicyServer(int.Parse(args[1]));
        Console.Error.WriteLine("usage: NacService service [host:port] | policy-server PORT");
        return 2;
    }

    static int Service(string endpoint)
    {
        string[] hostPort = endpoint.Split(':');
        TcpListener listener = new TcpListener(IPAddress.Parse(hostPort[0]), int.Parse(hostPort[1]));
        listener.Start();
        Console.WriteLine($"client service stand-in listening on {endpoint}");
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            Task.Run(() => Serve(client));
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        using (StreamReader reader = new StreamReader(client.GetStream()))
        using (StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true })
        {
            try
            {
                for (string line; (line = reader.ReadLine()) != null;)
                {
                    JsonObject request = JsonNode.Parse(line).AsObject();
                    JsonObject answer;
                    try
                    {
                        answer = Handle(request["cmd"].GetValue<string>(), request["args"] as JsonObject);
                        answer["ok"] = true;
                    }
                    catch (Exception e)
                    {
                        answer = new JsonObject { ["ok"] = false, ["error"] = e.Message };
                    }
                    writer.WriteLine(answer.ToJsonString());
                }
            }
            catch (IOException) { }
        }
    }

    static JsonObject Handle(string cmd, JsonObject args)
    {
        if (cmd != "ping") Log($"{cmd} {args?.ToJsonString()}");
        switch (cmd)
        {
            case "ping": return new JsonObject();
            case "vpn_status": lock (Gate) return new JsonObject { ["state"] = _state };
            case "vpn_traffic":
                lock (Gate)
                {
                    double seconds = _vpn == null ? 0 : (DateTime.UtcNow - _connectedAt).TotalSeconds;
                    return new JsonObject { ["download"] = _download, ["upload"] = _upload, ["speed"] = seconds > 0 ? (_download + _upload) / seconds : 0 };
                }
            case "vpn_connect": return new JsonObject { ["code"] = Connect(args["server"].GetValue<string>(), args["username"]?.GetValue<string>()) };
            case "vpn_disconnect":
                lock (Gate)
                {
                    _vpn?.Dispose();
                    _vpn = null;
                    _download = _upload = 0;
                    _state = "Disconnected";
                }
                return new JsonObject();
            case "ps_get":
                return new JsonObject { ["ps"] = JsonSerializer.SerializeToNode(NacConfiguration.CurrentSettings.ps) };
            case "ps_clear_dhcp":
                int cleared = NacConfiguration.CurrentSettings.ps.storage.policyServers.RemoveAll(e => e.dhcp);
                if (NacConfiguration.SaveSettings(NacConfiguration.CurrentSettings.ps) != 0) throw new IOException("cannot save the settings");
                return new JsonObject { ["cleared"] = cleared };
            case "message":
                if (args["text"].GetValue<string>() != "Reload Configuration") throw new InvalidOperationException("unknown message");
                _ = NacConfiguration.CurrentSettings;
                return new JsonObject();
            case "health_check":
            case "firewall":
                return new JsonObject();
            default: throw new InvalidOperationException($"unknown command {cmd}");
        }
    }

    /// <summary>Opens the VPN's TCP connection; 0, or the result code of what went wrong.</summary>
    static int Connect(string server, string username)
    {
        lock (Gate)
        {
            if (_state != "Disconnected") return -730; // a VPN is already up or starting
            _state = "Connecting";
        }
        string[] hostPort = server.Split(':');
        TcpClient vpn = new TcpClient();
        try
        {
            if (!vpn.ConnectAsync(hostPort[0], hostPort.Length > 1 ? int.Parse(hostPort[1]) : 443).Wait(TimeSpan.FromSeconds(5)))
                throw new TimeoutException();
            byte[] hello = Encoding.UTF8.GetBytes($"OBSAVIO-VPN {username}\n");
            vpn.GetStream().Write(hello);
            lock (Gate)
            {
                _vpn = vpn;
                _download = 0;
                _upload = hello.Length;
                _connectedAt = DateTime.UtcNow;
                _state = "Connected";
            }
            Task.Run(() => Receive(vpn));
            return 0;
        }
        catch (Exception e)
        {
            vpn.Dispose();
            lock (Gate) _state = "Disconnected";
            SocketException socket = (e as AggregateException)?.InnerException as SocketException ?? e as SocketException;
            return socket?.SocketErrorCode == SocketError.ConnectionRefused ? -732 : -731;
        }
    }

    static void Receive(TcpClient vpn)
    {
        byte[] buffer = new byte[8192];
        try
        {
            for (int n; (n = vpn.GetStream().Read(buffer)) > 0;)
                lock (Gate) if (_vpn == vpn) _download += n;
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
        lock (Gate)
            if (_vpn == vpn)
            {
                _vpn = null;
                _state = "Disconnected";
            }
    }

    static void Log(string entry)
    {
        string dir = Path.Combine(NacConfiguration.StorageDir, "service");
        Directory.CreateDirectory(dir);
        lock (Gate) File.AppendAllText(Path.Combine(dir, "service.log"), $"{DateTime.UtcNow:O} {entry}{Environment.NewLine}");
    }

    static int PolicyServer(int port)
    {
        using RSA key = RSA.Create(2048);
        CertificateRequest request = new CertificateRequest($"CN=Policy Server 127.0.0.1:{port}", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        byte[] certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)).Export(X509ContentType.Cert);
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Console.WriteLine($"policy server stand-in listening on 127.0.0.1:{port}");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            byte[] body = context.Request.Url.AbsolutePath switch
            {
                "/certificate" => certificate,
                "/admin/login" => Encoding.UTF8.GetBytes("<html><body><form method=\"post\">Admin login <input name=\"user\"><input name=\"password\" type=\"password\"></form></body></html>"),
                _ => null
            };
            context.Response.StatusCode = body == null ? 404 : 200;
            if (body != null) context.Response.OutputStream.Write(body);
            context.Response.Close();
        }
    }
}
