/*
 * Replacement for the servers the app calls, which can't be had here: the company's web service
 * (app.kisanservice.example, see KisanappWebMethod), geoip-db.com, OpenWeatherMap, YouTube
 * thumbnails and the image hosts. It is an HTTP proxy on 127.0.0.1: absolute-form requests
 * (GET http://host/path) for HTTP, CONNECT host:443 for HTTPS, served with a self-signed
 * certificate made at start. Answers come from the JSON files in data/ (embedded, or a folder).
 * In-process: KisanServer.Start(dataDir, port, storeDir), then SetEnvironment() before any
 * HttpClient is made. Standalone: dotnet run --project stubs/KisanServer -- --port N [--data DIR] [--store DIR]
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace QuariRix.Stubs
{
    public static class KisanServer
    {
        /// <summary>
        /// dataDir: folder of the data files (null: the shipped ones); port 0: any free one;
        /// storeDir: registrations and certificate files (null: $KISANSERVER_STORE, else a new temp folder).
        /// </summary>
        public static ServerHandle Start(string dataDir = null, int port = 0, string storeDir = null)
        {
            return new ServerHandle(dataDir, port, storeDir ?? Environment.GetEnvironmentVariable("KISANSERVER_STORE"));
        }

        static void Main(string[] args)
        {
            string Arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
            var handle = Start(Arg("--data"), int.Parse(Arg("--port") ?? "0"), Arg("--store"));
            Console.WriteLine("HTTP_PROXY=" + handle.ProxyUrl + "\nHTTPS_PROXY=" + handle.ProxyUrl + "\nSSL_CERT_FILE=" + handle.CertBundle);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public sealed class ServerHandle : IDisposable
    {
        public const string ServiceHost = "app.kisanservice.example";
        static readonly string[] HttpsHosts = { "geoip-db.com", "img.youtube.com" };
        static readonly string[] ImageHosts = { "openweathermap.org", "img.youtube.com", "app.kisanimages.example", "app.products.example", "images.example", "media.example" };
        static readonly string[] ImageKeys = { "ProductId", "CropDiseaseId", "ImageUrl", "VideoURL", "icon" };
        // Service method: data file, then pairs of (query parameter, field it must equal).
        static readonly Dictionary<string, string[]> Routes = new Dictionary<string, string[]>
        {
            ["GetState"] = new[] { "states" },
            ["GetDistrict"] = new[] { "districts", "state", "StateName" },
            ["GetTaluka"] = new[] { "talukas", "district", "DistrictName" },
            ["GetProfession"] = new[] { "professions" },
            ["GetNews_Event"] = new[] { "news" },
            ["GetDistributor"] = new[] { "distributors", "state", "State", "district", "District" },
            ["GetProductCategory"] = new[] { "categories" },
            ["GetProductDetails"] = new[] { "products", "categoryId", "CategoryId" },
            ["GetProductDescription"] = new[] { "descriptions", "productId", "ProductId" },
            ["GetDiseaseName"] = new[] { "diseases", "cropId", "CropId" },
            ["GetCropDiseaseDetails"] = new[] { "problems", "cropId", "CropId", "disease", "Group" },
            ["GetProductCropDisease"] = new[] { "problemproducts", "cropDiseaseId", "CropDiseaseId" },
            ["GetVideos_Event"] = new[] { "videos" },
        };
        static readonly JsonSerializerOptions Out = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly Dictionary<string, JsonNode> data = new Dictionary<string, JsonNode>();
        readonly HashSet<string> images = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        readonly TcpListener listener;
        readonly X509Certificate2 cert;

        public int Port { get; }
        public string ProxyUrl => "http://127.0.0.1:" + Port;
        /// <summary>PEM of the HTTPS hosts' self-signed certificate (for curl --cacert).</summary>
        public string CertFile { get; }
        /// <summary>System bundle plus CertFile: the value for SSL_CERT_FILE.</summary>
        public string CertBundle { get; }
        /// <summary>Holds registrations.jsonl (a JSON object a line) and the certificate files.</summary>
        public string StoreDir { get; }

        internal ServerHandle(string dataDir, int port, string storeDir)
        {
            foreach (var name in Routes.Values.Select(r => r[0] + ".json").Concat(new[] { "weather.json", "geoip.json", "images.json" }))
            {
                var text = dataDir != null ? File.ReadAllText(Path.Combine(dataDir, name))
                    : new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(name)).ReadToEnd();
                CollectImages(data[name[..^5]] = JsonNode.Parse(text, null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }), null);
            }
            // "-id" in images.json: that image is missing, though another file names it.
            images.RemoveWhere(id => images.Contains("-" + id) || id.StartsWith("-"));
            StoreDir = Directory.CreateDirectory(storeDir ?? Directory.CreateTempSubdirectory("kisanserver-").FullName).FullName;

            var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var request = new CertificateRequest("CN=KisanServer replacement", key, HashAlgorithmName.SHA256);
            var names = new SubjectAlternativeNameBuilder();
            Array.ForEach(HttpsHosts, names.AddDnsName);
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyCertSign, true));
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            // A restart on the same store keeps its certificate, which clients may already trust.
            var pfx = Path.Combine(StoreDir, "kisan-cert.pfx");
            if (!File.Exists(pfx))
            {
                File.WriteAllBytes(pfx, request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(90)).Export(X509ContentType.Pfx));
            }
            cert = X509CertificateLoader.LoadPkcs12FromFile(pfx, null);
            CertFile = Path.Combine(StoreDir, "kisan-cert.pem");
            CertBundle = Path.Combine(StoreDir, "ca-bundle.pem");
            File.WriteAllText(CertFile, cert.ExportCertificatePem() + "\n");
            const string system = "/etc/ssl/certs/ca-certificates.crt";
            File.WriteAllText(CertBundle, (File.Exists(system) ? File.ReadAllText(system) + "\n" : "") + cert.ExportCertificatePem() + "\n");

            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            _ = Task.Run(AcceptLoop); // off the caller's synchronization context
        }

        /// <summary>
        /// Sets HTTP_PROXY, HTTPS_PROXY and SSL_CERT_FILE in .NET's copy of the environment (read for
        /// the proxy) and in the C library's (read by OpenSSL), before the first request and TLS check.
        /// </summary>
        public void SetEnvironment()
        {
            foreach (var (name, value) in new[] { ("HTTP_PROXY", ProxyUrl), ("HTTPS_PROXY", ProxyUrl), ("SSL_CERT_FILE", CertBundle) })
            {
                Environment.SetEnvironmentVariable(name, value);
                setenv(name, value, 1);
            }
        }

        [DllImport("libc")]
        static extern int setenv(string name, string value, int overwrite);

        public void Dispose()
        {
            listener.Stop();
        }

        // An image exists for each value of ImageKeys (a URL's file stem) and each name in images.json.
        void CollectImages(JsonNode node, string key)
        {
            if (node is JsonObject o)
            {
                foreach (var p in o) CollectImages(p.Value, p.Key);
            }
            else if (node is JsonArray a)
            {
                foreach (var item in a) CollectImages(item, key);
            }
            else if (node != null && (key == null || ImageKeys.Contains(key)))
            {
                images.Add(Path.GetFileNameWithoutExtension(node.ToString().Split('?')[0].Split('/').Last()));
            }
        }

        async Task AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(client));
                }
            }
            catch (Exception)
            {
            }
        }

        async Task Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    Stream stream = client.GetStream();
                    var request = await ReadRequest(stream);
                    string host = null;
                    if (request.Method == "CONNECT")
                    {
                        host = request.Target.Split(':')[0];
                        await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                        var ssl = new SslStream(stream);
                        await ssl.AuthenticateAsServerAsync(cert);
                        request = await ReadRequest(stream = ssl);
                    }
                    var uri = new Uri(request.Target.StartsWith("/") ? "http://" + (host ?? request.Host) + request.Target : request.Target);
                    var (status, type, body) = Answer(request.Method, uri, request.Body);
                    var head = $"HTTP/1.1 {status} {(status == 200 ? "OK" : status == 404 ? "Not Found" : "Bad Gateway")}\r\n"
                        + $"Content-Type: {type}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n";
                    await stream.WriteAsync(Encoding.ASCII.GetBytes(head).Concat(body).ToArray());
                    await stream.FlushAsync();
                }
            }
            catch (Exception)
            {
            }
        }

        // Request line, Host header and a Content-Length body.
        static async Task<(string Method, string Target, string Host, byte[] Body)> ReadRequest(Stream stream)
        {
            var parts = (await ReadLine(stream)).Split(' ');
            string line, host = null;
            var body = new byte[0];
            while ((line = await ReadLine(stream)) != "")
            {
                var header = line.Split(':', 2);
                if (header[0].Equals("host", StringComparison.OrdinalIgnoreCase)) host = header[1].Trim();
                // Only a Content-Length body is read, so a chunked request body, which HTTP/1.1
                // servers must accept, is not read.
                if (header[0].Equals("content-length", StringComparison.OrdinalIgnoreCase)) body = new byte[int.Parse(header[1])];
            }
            await stream.ReadExactlyAsync(body);
            return (parts[0], parts[1], host, body);
        }

        static async Task<string> ReadLine(Stream stream)
        {
            var bytes = new List<byte>();
            var one = new byte[1];
            while (await stream.ReadAsync(one) == 1 && one[0] != '\n') bytes.Add(one[0]);
            return Encoding.ASCII.GetString(bytes.ToArray()).TrimEnd('\r');
        }

        static Dictionary<string, string> Form(string text)
        {
            return text.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
                .ToDictionary(kv => Unescape(kv[0]), kv => kv.Length > 1 ? Unescape(kv[1]) : "", StringComparer.OrdinalIgnoreCase);
        }

        static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        static (int, string, byte[]) Json(int status, JsonNode node) => (status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(node.ToJsonString(Out)));

        static (int, string, byte[]) Text(int status, string text) => (status, "text/plain", Encoding.ASCII.GetBytes(text));

        (int, string, byte[]) Answer(string method, Uri uri, byte[] body)
        {
            var query = Form(uri.Query);
            var segments = uri.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries);
            string host = uri.Host.ToLowerInvariant(), last = segments.LastOrDefault() ?? "";
            if (host == ServiceHost && last == "PostUserDetails" && method == "POST")
            {
                var line = new JsonObject();
                foreach (var field in Form(Encoding.UTF8.GetString(body))) line[field.Key] = field.Value;
                lock (images)
                {
                    File.AppendAllText(Path.Combine(StoreDir, "registrations.jsonl"), line.ToJsonString(Out) + "\n");
                }
                return Json(200, new JsonObject { ["Result"] = "Success" });
            }
            if (host == ServiceHost && Routes.TryGetValue(last, out var route))
            {
                var rows = data[route[0]].AsArray().Where(row => Enumerable.Range(0, route.Length / 2).All(i =>
                    string.Equals((string)row[route[2 * i + 2]], query.GetValueOrDefault(route[2 * i + 1]), StringComparison.OrdinalIgnoreCase)));
                return Json(200, new JsonArray(rows.Select(r => r.DeepClone()).ToArray()));
            }
            if (host == "geoip-db.com" && segments.FirstOrDefault() == "json")
            {
                // The same stored location is returned for every caller, while the real
                // geoip-db.com service looks up the address the request comes from.
                return Json(200, data["geoip"]);
            }
            if (host == "api.openweathermap.org" && last == "weather")
            {
                var cities = data["weather"].AsArray();
                // Coordinates pick the city in weather.json with the smallest sum of squared
                // latitude and longitude differences, so any point gets one of the stored cities'
                // weather. OpenWeatherMap answers for the point itself.
                var city = query.TryGetValue("lat", out var lat) && query.TryGetValue("lon", out var lon)
                    ? cities.MinBy(c => Math.Pow((double)c["coord"]["lat"] - double.Parse(lat, CultureInfo.InvariantCulture), 2)
                        + Math.Pow((double)c["coord"]["lon"] - double.Parse(lon, CultureInfo.InvariantCulture), 2))
                    : cities.FirstOrDefault(c => string.Equals((string)c["name"], query.GetValueOrDefault("q")?.Split(',')[0], StringComparison.OrdinalIgnoreCase));
                return city != null ? Json(200, city) : Json(404, new JsonObject { ["cod"] = "404", ["message"] = "city not found" });
            }
            if (ImageHosts.Contains(host))
            {
                // img.youtube.com/vi/{id}/default.jpg names the video; the other hosts name the file.
                string id = host == "img.youtube.com" && segments.Length > 1 ? segments[^2] : Path.GetFileNameWithoutExtension(last);
                // Any known image comes back as a small PNG, even when a .jpg is requested, while
                // the real hosts send the actual picture.
                return images.Contains(id) ? (200, "image/png", Png(id)) : Text(404, "not found");
            }
            // A host not listed gets 502 instead of being forwarded, unlike a real proxy, which
            // passes the request on to that host.
            return host == ServiceHost || HttpsHosts.Contains(host) || host == "api.openweathermap.org"
                ? Text(404, "not found") : Text(502, "no such host behind the replacement");
        }

        // An 8x8 PNG of one colour taken from the id.
        static byte[] Png(string id)
        {
            int hash = id.Aggregate(17, (h, c) => h * 31 + c);
            var raw = Enumerable.Range(0, 8 * 25).Select(i => i % 25 == 0 ? (byte)0 : (byte)(hash >> (8 * ((i % 25 - 1) % 3)))).ToArray();
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) z.Write(raw);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            Chunk(png, "IHDR", new byte[] { 0, 0, 0, 8, 0, 0, 0, 8, 8, 2, 0, 0, 0 });
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream png, string type, byte[] content)
        {
            var bytes = Encoding.ASCII.GetBytes(type).Concat(content).ToArray();
            var number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, content.Length);
            png.Write(number);
            png.Write(bytes);
            uint crc = 0xFFFFFFFF;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
            png.Write(number);
        }
    }
}
