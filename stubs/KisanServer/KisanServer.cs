/*
 * Replacement for the servers the app calls, which can't be had here: the company's web service
 * (KisanappWebMethod's app.kisanservice.example), geoip-db.com, OpenWeatherMap, YouTube thumbnails
 * and the image hosts. It listens on 127.0.0.1 as an HTTP proxy: absolute-form requests
 * (GET http://host/path) for HTTP, CONNECT host:443 for HTTPS, served with a certificate signed by
 * a CA it makes at start. Answers come from the JSON files in data/ (embedded, or a folder).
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
        /// Starts the replacement. dataDir: folder of the data files (null: the shipped ones);
        /// port 0: any free one; storeDir: where registrations and certificate files go (null:
        /// $KISANSERVER_STORE, else a new temp folder).
        /// </summary>
        public static ServerHandle Start(string dataDir = null, int port = 0, string storeDir = null)
        {
            return new ServerHandle(dataDir, port, storeDir ?? Environment.GetEnvironmentVariable("KISANSERVER_STORE"));
        }

        static void Main(string[] args)
        {
            string Arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
            var handle = Start(Arg("--data"), int.Parse(Arg("--port") ?? "0"), Arg("--store"));
            Console.WriteLine("HTTP_PROXY=" + handle.ProxyUrl);
            Console.WriteLine("HTTPS_PROXY=" + handle.ProxyUrl);
            Console.WriteLine("SSL_CERT_FILE=" + handle.CertBundle);
            Console.WriteLine("store: " + handle.StoreDir);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public sealed class ServerHandle : IDisposable
    {
        public const string ServiceHost = "app.kisanservice.example";
        static readonly string[] HttpsHosts = { "geoip-db.com", "img.youtube.com" };
        static readonly string[] ImageHosts = { "openweathermap.org", "img.youtube.com", "app.kisanimages.example", "app.products.example", "images.example", "media.example" };
        static readonly string[] ImageKeys = { "ProductId", "CropDiseaseId", "ImageUrl", "VideoURL", "icon" };

        /// <summary>
        /// Service method: data file, then pairs of (query parameter, field it must equal).
        /// </summary>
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
        readonly X509Certificate2 leaf;
        readonly object storeLock = new object();

        public int Port { get; }
        public string ProxyUrl => "http://127.0.0.1:" + Port;
        /// <summary>PEM of the CA that signs the HTTPS hosts' certificate (for curl --cacert).</summary>
        public string CaFile { get; }
        /// <summary>System bundle plus CaFile: the value for SSL_CERT_FILE.</summary>
        public string CertBundle { get; }
        /// <summary>Holds registrations.jsonl (one JSON object a line) and the certificate files.</summary>
        public string StoreDir { get; }

        internal ServerHandle(string dataDir, int port, string storeDir)
        {
            foreach (var name in Routes.Values.Select(r => r[0]).Concat(new[] { "weather", "geoip", "images" }))
            {
                string text;
                if (dataDir != null)
                {
                    text = File.ReadAllText(Path.Combine(dataDir, name + ".json"));
                }
                else
                {
                    using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(name + ".json")))
                    {
                        text = reader.ReadToEnd();
                    }
                }
                data[name] = JsonNode.Parse(text, null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
                CollectImages(data[name], null);
            }
            StoreDir = storeDir ?? Directory.CreateTempSubdirectory("kisanserver-").FullName;
            Directory.CreateDirectory(StoreDir);

            var now = DateTimeOffset.UtcNow;
            var caKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var caRequest = new CertificateRequest("CN=KisanServer replacement CA", caKey, HashAlgorithmName.SHA256);
            caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            caRequest.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
            caRequest.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(caRequest.PublicKey, false));
            var ca = caRequest.CreateSelfSigned(now.AddDays(-1), now.AddYears(1));
            var leafKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var leafRequest = new CertificateRequest("CN=" + HttpsHosts[0], leafKey, HashAlgorithmName.SHA256);
            var names = new SubjectAlternativeNameBuilder();
            foreach (var host in HttpsHosts)
            {
                names.AddDnsName(host);
            }
            leafRequest.CertificateExtensions.Add(names.Build());
            leafRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
            leafRequest.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            leafRequest.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(ca, true, false));
            leaf = leafRequest.Create(ca, now.AddDays(-1), now.AddDays(90), RandomNumberGenerator.GetBytes(8)).CopyWithPrivateKey(leafKey);
            CaFile = Path.Combine(StoreDir, "kisan-ca.pem");
            CertBundle = Path.Combine(StoreDir, "ca-bundle.pem");
            File.WriteAllText(CaFile, ca.ExportCertificatePem() + "\n");
            const string system = "/etc/ssl/certs/ca-certificates.crt";
            File.WriteAllText(CertBundle, (File.Exists(system) ? File.ReadAllText(system) + "\n" : "") + ca.ExportCertificatePem() + "\n");

            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            _ = AcceptLoop();
        }

        /// <summary>
        /// Points this process at the replacement: HTTP_PROXY, HTTPS_PROXY and SSL_CERT_FILE. .NET
        /// reads them once, when the first HttpClient/WebClient is made.
        /// </summary>
        public void SetEnvironment()
        {
            Environment.SetEnvironmentVariable("HTTP_PROXY", ProxyUrl);
            Environment.SetEnvironmentVariable("HTTPS_PROXY", ProxyUrl);
            Environment.SetEnvironmentVariable("SSL_CERT_FILE", CertBundle);
        }

        public void Dispose()
        {
            listener.Stop();
        }

        /// <summary>
        /// An image exists for each value of ImageKeys (the file stem of a URL) and each name in images.json.
        /// </summary>
        void CollectImages(JsonNode node, string key)
        {
            if (node is JsonObject o)
            {
                foreach (var p in o)
                {
                    CollectImages(p.Value, p.Key);
                }
            }
            else if (node is JsonArray a)
            {
                foreach (var item in a)
                {
                    CollectImages(item, key);
                }
            }
            else if (node != null && (key == null || ImageKeys.Contains(key)))
            {
                string value = node.ToString().Split('?')[0];
                images.Add(Path.GetFileNameWithoutExtension(value.Substring(value.LastIndexOf('/') + 1)));
            }
        }

        async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(client));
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
                    if (request?.Method == "CONNECT")
                    {
                        host = request.Target.Split(':')[0];
                        await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                        var ssl = new SslStream(stream);
                        await ssl.AuthenticateAsServerAsync(leaf);
                        stream = ssl;
                        request = await ReadRequest(stream);
                    }
                    if (request == null)
                    {
                        return;
                    }
                    var uri = request.Target.StartsWith("/") ? new Uri("http://" + (host ?? request.Host) + request.Target) : new Uri(request.Target);
                    var (status, type, body) = Answer(request.Method, uri, request.Body);
                    string reason = status == 200 ? "OK" : status == 404 ? "Not Found" : "Bad Gateway";
                    var head = $"HTTP/1.1 {status} {reason}\r\nContent-Type: {type}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n";
                    await stream.WriteAsync(Encoding.ASCII.GetBytes(head));
                    await stream.WriteAsync(body);
                    await stream.FlushAsync();
                }
            }
            catch (Exception)
            {
            }
        }

        class Request
        {
            public string Method, Target, Host;
            public byte[] Body = new byte[0];
        }

        /// <summary>
        /// Reads the request line, the headers and a Content-Length body; null when the peer closed.
        /// </summary>
        static async Task<Request> ReadRequest(Stream stream)
        {
            var line = await ReadLine(stream);
            if (string.IsNullOrEmpty(line))
            {
                return null;
            }
            var parts = line.Split(' ');
            var request = new Request { Method = parts[0], Target = parts[1] };
            int length = 0;
            bool expect = false;
            while (!string.IsNullOrEmpty(line = await ReadLine(stream)))
            {
                int colon = line.IndexOf(':');
                string name = line.Substring(0, colon).Trim().ToLowerInvariant(), value = line.Substring(colon + 1).Trim();
                if (name == "host") request.Host = value;
                if (name == "content-length") length = int.Parse(value);
                if (name == "expect") expect = true;
            }
            if (length > 0)
            {
                if (expect)
                {
                    await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                }
                request.Body = new byte[length];
                await stream.ReadExactlyAsync(request.Body);
            }
            return request;
        }

        static async Task<string> ReadLine(Stream stream)
        {
            var bytes = new List<byte>();
            var one = new byte[1];
            while (await stream.ReadAsync(one) == 1 && one[0] != '\n')
            {
                bytes.Add(one[0]);
            }
            return Encoding.ASCII.GetString(bytes.ToArray()).TrimEnd('\r');
        }

        static Dictionary<string, string> Form(string text)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in text.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split('=', 2);
                values[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
            }
            return values;
        }

        (int, string, byte[]) Json(int status, JsonNode node) => (status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(node.ToJsonString(Out)));

        (int, string, byte[]) Answer(string method, Uri uri, byte[] body)
        {
            var query = Form(uri.Query);
            var segments = uri.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries);
            string host = uri.Host.ToLowerInvariant();
            string last = segments.LastOrDefault() ?? "";
            if (host == ServiceHost && last == "PostUserDetails" && method == "POST")
            {
                var line = new JsonObject();
                foreach (var field in Form(Encoding.UTF8.GetString(body)))
                {
                    line[field.Key] = field.Value;
                }
                lock (storeLock)
                {
                    File.AppendAllText(Path.Combine(StoreDir, "registrations.jsonl"), line.ToJsonString(Out) + "\n");
                }
                return Json(200, new JsonObject { ["Result"] = "Success" });
            }
            if (host == ServiceHost && Routes.TryGetValue(last, out var route))
            {
                var rows = data[route[0]].AsArray().Where(row => Enumerable.Range(0, route.Length / 2)
                    .All(i => string.Equals((string)row[route[2 * i + 2]], query.GetValueOrDefault(route[2 * i + 1]), StringComparison.OrdinalIgnoreCase)));
                return Json(200, new JsonArray(rows.Select(r => r.DeepClone()).ToArray()));
            }
            if (host == "geoip-db.com" && segments.FirstOrDefault() == "json")
            {
                return Json(200, data["geoip"]);
            }
            if (host == "api.openweathermap.org" && last == "weather")
            {
                var cities = data["weather"].AsArray();
                JsonNode city;
                if (query.TryGetValue("lat", out var lat) && query.TryGetValue("lon", out var lon)
                    && double.TryParse(lat, NumberStyles.Float, CultureInfo.InvariantCulture, out var la)
                    && double.TryParse(lon, NumberStyles.Float, CultureInfo.InvariantCulture, out var lo))
                {
                    city = cities.OrderBy(c => Math.Pow((double)c["coord"]["lat"] - la, 2) + Math.Pow((double)c["coord"]["lon"] - lo, 2)).FirstOrDefault();
                }
                else
                {
                    city = cities.FirstOrDefault(c => string.Equals((string)c["name"], query.GetValueOrDefault("q")?.Split(',')[0], StringComparison.OrdinalIgnoreCase));
                }
                return city != null ? Json(200, city) : Json(404, new JsonObject { ["cod"] = "404", ["message"] = "city not found" });
            }
            if (ImageHosts.Contains(host))
            {
                // img.youtube.com/vi/{id}/default.jpg names the video; the other hosts name the file.
                string id = host == "img.youtube.com" && segments.Length > 1 ? segments[segments.Length - 2] : Path.GetFileNameWithoutExtension(last);
                if (id != "" && images.Contains(id))
                {
                    return (200, "image/png", Png(id));
                }
                return (404, "text/plain", Encoding.ASCII.GetBytes("not found"));
            }
            return (host == ServiceHost || HttpsHosts.Contains(host) || host == "api.openweathermap.org")
                ? (404, "text/plain", Encoding.ASCII.GetBytes("not found"))
                : (502, "text/plain", Encoding.ASCII.GetBytes("no such host behind the replacement"));
        }

        /// <summary>
        /// An 8x8 PNG of one colour taken from the id.
        /// </summary>
        static byte[] Png(string id)
        {
            int hash = id.Aggregate(17, (h, c) => h * 31 + c);
            var raw = new byte[8 * 25];
            for (int i = 0; i < raw.Length; i++)
            {
                raw[i] = i % 25 == 0 ? (byte)0 : (byte)(hash >> (8 * ((i % 25 - 1) % 3)));
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                z.Write(raw);
            }
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, 8);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), 8);
            header[8] = 8;
            header[9] = 2;
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            Chunk(png, "IHDR", header);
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
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
            png.Write(number);
        }
    }
}
