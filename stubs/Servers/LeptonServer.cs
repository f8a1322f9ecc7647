// Stand-in for the Lepton server: HTTPS on 127.0.0.1 with a self-signed certificate, answering from data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace LegionServers
{
    public sealed class LeptonServer : IDisposable
    {
        private readonly Store _store;
        private readonly int _quarkPort;
        private readonly TcpListener _listener;
        private readonly X509Certificate2 _certificate;

        public int Port { get; private set; }

        public LeptonServer(Store store, int port, int quarkPort)
        {
            _store = store;
            _quarkPort = quarkPort;
            _certificate = CreateCertificate();
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Task.Run(AcceptLoop);
        }

        private static X509Certificate2 CreateCertificate()
        {
            using (RSA rsa = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                names.AddIpAddress(IPAddress.Loopback);
                request.CertificateExtensions.Add(names.Build());
                using (X509Certificate2 cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
                    return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
            }
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        private async Task Serve(TcpClient client)
        {
            using (client)
            using (var ssl = new SslStream(client.GetStream()))
            {
                try
                {
                    await ssl.AuthenticateAsServerAsync(_certificate);
                    string method, path, body;
                    if (!ReadRequest(ssl, out method, out path, out body))
                        return;
                    int status;
                    string answer = Answer(method, path, body, out status);
                    Console.WriteLine("[lepton] " + method + " " + path + " -> " + status);
                    byte[] content = Encoding.UTF8.GetBytes(answer);
                    string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\nContent-Type: application/json\r\nContent-Length: "
                        + content.Length + "\r\nConnection: close\r\n\r\n";
                    ssl.Write(Encoding.ASCII.GetBytes(head));
                    ssl.Write(content);
                    ssl.Flush();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[lepton] " + ex.Message);
                }
            }
        }

        private static bool ReadRequest(Stream stream, out string method, out string path, out string body)
        {
            method = path = body = null;
            var head = new StringBuilder();
            int b;
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                if ((b = stream.ReadByte()) < 0)
                    return false;
                head.Append((char)b);
            }
            string[] lines = head.ToString().Split("\r\n");
            string[] first = lines[0].Split(' ');
            method = first[0];
            path = first[1];
            int length = 0;
            foreach (string line in lines)
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    length = int.Parse(line.Substring(15).Trim());
            var bytes = new byte[length];
            int read = 0;
            while (read < length)
            {
                int n = stream.Read(bytes, read, length - read);
                if (n <= 0)
                    return false;
                read += n;
            }
            body = Encoding.UTF8.GetString(bytes);
            return true;
        }

        /// <summary>The answer to one request, as the client's Lepton classes read it.</summary>
        public string Answer(string method, string path, string body, out int status)
        {
            status = 200;
            string lepton = "127.0.0.1:" + Port;
            Dictionary<string, string> form = ParseForm(body);
            string route = path.Split('?')[0];
            if (method == "GET")
            {
                switch (route)
                {
                    case "/gateways": return _store.ReadText("gateways.json", "$LEPTON", lepton);
                    case "/api": return Success(_store.Read("config.json", "$QUARK_HOST", "127.0.0.1", "$QUARK_PORT", _quarkPort.ToString()));
                    case "/api/project": return Success(_store.Read("project.json"));
                    case "/api/shop": return Success(_store.Read("shop.json"));
                    case "/api/reward": return Success(_store.Read("reward.json"));
                    case "/api/payment": return Success(_store.Read("payment.json"));
                }
            }
            else if (method == "POST")
            {
                switch (route)
                {
                    case "/api/session":
                        return Session(Field(form, "service") != null && Field(form, "service_id") != null);
                    case "/api/session/google":
                    case "/api/session/facebook":
                        return Session(Field(form, "code") != null && Field(form, "service_id") != null);
                    case "/api/session/account_linking":
                        if (_store.FindSession(Field(form, "auth_token")) == null || Field(form, "code") == null)
                            return Failure(4, "Invalid authorization token");
                        LinkService(Field(form, "new_service"));
                        return Success(null);
                    case "/api/advertising":
                        return _store.FindSession(Field(form, "auth_key")) != null
                            ? Success(new JsonObject { ["maximum_views"] = false })
                            : Failure(4, "Invalid authorization token");
                    case "/api/advertising/chest":
                        return _store.FindSession(Field(form, "auth_key")) != null ? Success(null) : Failure(4, "Invalid authorization token");
                    case "/payment/google":
                        // The billing check never confirms a payment here.
                        return new JsonObject { ["status"] = 100, ["data"] = "Payment not confirmed" }.ToJsonString();
                }
            }
            status = 404;
            return Failure(404, "Not found: " + method + " " + route);
        }

        /// <summary>The linked service goes into the profile's "services", which later profile reads send.</summary>
        private void LinkService(string service)
        {
            _store.UpdateProfile(p =>
            {
                JsonArray services = p["services"].AsArray();
                if (service != null && !services.Any(s => (string)s == service))
                    services.Add(service);
            });
        }

        private string Session(bool valid)
        {
            if (!valid)
                return Failure(400, "Missing sign-in parameters");
            byte[] cryptoKey;
            string authKey = _store.OpenSession(out cryptoKey);
            return new JsonObject { ["auth_key"] = authKey, ["crypto_key"] = Convert.ToBase64String(cryptoKey) }.ToJsonString();
        }

        private static string Success(JsonNode data)
        {
            var answer = new JsonObject { ["status"] = 0 };
            if (data != null)
                answer["data"] = data;
            return answer.ToJsonString();
        }

        private static string Failure(int status, string error)
        {
            return new JsonObject { ["status"] = status, ["error"] = error }.ToJsonString();
        }

        private static string Field(Dictionary<string, string> form, string name)
        {
            string value;
            return form.TryGetValue(name, out value) && value.Length > 0 ? value : null;
        }

        private static Dictionary<string, string> ParseForm(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in (body ?? string.Empty).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                form[key] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
