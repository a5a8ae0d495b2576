// The replacement service's one loopback port, as the app's proxy settings reach it. A proxy-form HTTP request passes
// on to the service's HttpListener behind it; a CONNECT to a host the service stands in for is answered with TLS under
// a certificate of the service's own authority, and the requests inside pass on the same way. The authority is made
// once and kept (OZQUAKE_SERVICE_CA names its PEM certificate, its key lies beside it), so the device and the tests
// trust it through SSL_CERT_FILE; a client that does not trust it reaches nothing over https.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace OzQuakeStubService
{
    public static class Front
    {
        static readonly string[] Hosts = { "service.ozquake.example", "maps.googleapis.com", "nominatim.openstreetmap.org",
            "bulletins.tsunami.example", "marketing.brilavan.example" };

        static X509Certificate2 certificate;

        /// <summary>Listens on the port and passes each connection on to the listener at the inner port.</summary>
        public static void Start(int port, int inner, string authorityPath)
        {
            certificate = CreateCertificate(LoadOrCreateAuthority(authorityPath));
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(client, inner));
                }
            });
        }

        static async Task Serve(TcpClient client, int inner)
        {
            using (client)
            using (var back = new TcpClient())
            {
                try
                {
                    Stream stream = client.GetStream();
                    var head = await ReadHead(stream);
                    if (head.StartsWith("CONNECT "))
                    {
                        var host = head.Split(' ')[1].Split(':')[0];
                        if (Array.IndexOf(Hosts, host) < 0)
                        {
                            await Write(stream, "HTTP/1.1 502 Bad Gateway\r\nContent-Length: 0\r\n\r\n");
                            return;
                        }
                        await Write(stream, "HTTP/1.1 200 Connection established\r\n\r\n");
                        var tls = new SslStream(stream);
                        await tls.AuthenticateAsServerAsync(certificate);
                        stream = tls;
                        head = "";
                    }
                    await back.ConnectAsync(IPAddress.Loopback, inner);
                    var backStream = back.GetStream();
                    await Write(backStream, head);
                    await Task.WhenAny(stream.CopyToAsync(backStream), backStream.CopyToAsync(stream));
                }
                catch (Exception ex) when (ex is IOException || ex is AuthenticationException || ex is SocketException)
                {
                    // the client went away or did not trust the certificate
                }
            }
        }

        static async Task<string> ReadHead(Stream stream)
        {
            var head = new StringBuilder();
            var one = new byte[1];
            while (!head.ToString().EndsWith("\r\n\r\n") && await stream.ReadAsync(one, 0, 1) == 1)
                head.Append((char)one[0]);
            return head.ToString();
        }

        static Task Write(Stream stream, string text) => stream.WriteAsync(Encoding.Latin1.GetBytes(text), 0, text.Length);

        static X509Certificate2 LoadOrCreateAuthority(string path)
        {
            var keyPath = Path.ChangeExtension(path, ".key");
            if (File.Exists(path) && File.Exists(keyPath))
                return X509Certificate2.CreateFromPemFile(path, keyPath);
            using (var key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=OzQuake replacement service", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
                var authority = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                File.WriteAllText(keyPath, key.ExportPkcs8PrivateKeyPem());
                File.WriteAllText(path, authority.ExportCertificatePem());
                return X509Certificate2.CreateFromPemFile(path, keyPath);
            }
        }

        static X509Certificate2 CreateCertificate(X509Certificate2 authority)
        {
            using (var key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=" + Hosts[0], key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                foreach (var host in Hosts)
                    names.AddDnsName(host);
                request.CertificateExtensions.Add(names.Build());
                request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                var serial = BitConverter.GetBytes(DateTime.UtcNow.Ticks);
                using (var issued = request.Create(authority, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1), serial))
                    return X509CertificateLoader.LoadPkcs12(issued.CopyWithPrivateKey(key).Export(X509ContentType.Pfx), null);
            }
        }
    }
}
