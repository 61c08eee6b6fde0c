// Stand-in for the product's server and the other outside hosts the program talks to: one HttpListener on
// 127.0.0.1. A request for scheme://host/path?query arrives as /host/path?query (the program's StandInRoot
// setting); the first path segment picks the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using APICommon;

namespace StubServer
{
    public class Server
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Func<Request, bool>> _hosts = new Dictionary<string, Func<Request, bool>>(StringComparer.OrdinalIgnoreCase);

        public string Root { get; private set; }
        public TextWriter Log { get; private set; }
        public Catalogue Catalogue { get; private set; }
        public ProductApi ProductApi { get; private set; }
        public Services Services { get; private set; }
        public Stores Stores { get; private set; }

        public static void Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("Usage: StubServer.exe PORT");
                Environment.Exit(2);
                return;
            }

            var server = new Server(port, Console.Out);
            server.Start();
            Console.WriteLine("Stand-in listening on " + server.Root);
            Thread.Sleep(Timeout.Infinite);
        }

        public Server(int port, TextWriter log)
        {
            Root = "http://127.0.0.1:" + port;
            Log = TextWriter.Synchronized(log);
            Catalogue = Catalogue.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "catalogue.tsv"));
            ProductApi = new ProductApi(this);
            Services = new Services(this);
            Stores = new Stores(this);
            _hosts[new Uri(ProductApiRoot).Host] = ProductApi.Handle;
            _hosts["standin.local"] = HandleControl;
            Services.Register(_hosts);
            Stores.Register(_hosts);
            _listener.Prefixes.Add(Root + "/");
        }

        /// <summary>The product API's root as the program addresses it.</summary>
        public static string ProductApiRoot
        {
            get { return "https://api.sollavan.example"; }
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "Stand-in listener" }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var request = new Request(context);
            try
            {
                Func<Request, bool> handler = null;
                for (var host = request.Host; handler == null && host.Contains("."); host = host.Substring(host.IndexOf('.') + 1))
                {
                    _hosts.TryGetValue(host, out handler);
                }

                if (handler == null || !handler(request))
                {
                    request.Reply(404, "text/plain", "Not found");
                }
            }
            catch (Exception e)
            {
                Log.WriteLine("{0} {1}: {2}", request.Method, request.Url, e);
                request.Reply(500, "text/plain", e.Message);
            }
        }

        /// <summary>
        /// What a run sets up on the stand-in (the support side, the operator): POST /standin.local/{what}.
        /// </summary>
        private bool HandleControl(Request request)
        {
            switch (request.Path)
            {
                case "/account":
                    ProductApi.SetAccountFlags(request.Query["email"], request.Query["premium"] == "true", request.Query["extended"] == "true");
                    break;
                case "/inappmessage":
                    ProductApi.QueueInAppMessage(request.Query["instance"], request.Query["url"], request.Query.GetValues("button"));
                    break;
                case "/datasourceconfig":
                    ProductApi.AddDatasourceConfig(request.BodyText());
                    break;
                case "/fix":
                    ProductApi.AddFix(request.Query["code"], request.Body);
                    break;
                case "/chatreply":
                    Services.PostSupportReply(request.Query["user"], request.BodyText());
                    break;
                case "/soundeoaccount":
                    Stores.AddSoundeoAccount(request.Query["login"], request.Query["password"]);
                    break;
                case "/update":
                    Services.PublishUpdate(request.Query["version"], request.Body);
                    break;
                case "/facebooktoken":
                    Services.AddFacebookToken(request.Query["token"], request.Query["id"], request.Query["name"], request.Query["email"]);
                    break;
                case "/spotifytoken":
                    Services.AddSpotifyToken(request.Query["token"], request.Query["user"]);
                    break;
                default:
                    return false;
            }

            request.Reply(200, "text/plain", "OK");
            return true;
        }
    }

    /// <summary>One request as the stand-in sees it, with the host it was meant for split off the path.</summary>
    public class Request
    {
        private readonly HttpListenerContext _context;
        private byte[] _body;

        public Request(HttpListenerContext context)
        {
            _context = context;
            var rawPath = context.Request.Url.AbsolutePath;
            var slash = rawPath.IndexOf('/', 1);
            Host = slash < 0 ? rawPath.Substring(1) : rawPath.Substring(1, slash - 1);
            Path = slash < 0 ? "/" : Uri.UnescapeDataString(rawPath.Substring(slash));
            Query = System.Web.HttpUtility.ParseQueryString(context.Request.Url.Query);
            // The scheme is always given as https here, even when the program asked for http, so a
            // real host's http address shows up in the log with https.
            Url = "https://" + Host + rawPath.Substring(Host.Length + 1) + context.Request.Url.Query;
        }

        public string Host { get; private set; }
        public string Path { get; private set; }
        /// <summary>The URL the program asked for, as on the real host.</summary>
        public string Url { get; private set; }
        public System.Collections.Specialized.NameValueCollection Query { get; private set; }
        public string Method { get { return _context.Request.HttpMethod; } }
        public HttpListenerRequest Raw { get { return _context.Request; } }

        public byte[] Body
        {
            get
            {
                if (_body == null)
                {
                    var memory = new MemoryStream();
                    _context.Request.InputStream.CopyTo(memory);
                    _body = memory.ToArray();
                }

                return _body;
            }
        }

        public string BodyText()
        {
            return Encoding.UTF8.GetString(Body);
        }

        /// <summary>
        /// The request body as ApiUtils sends it: XmlSerializer XML, zipped by CompressionHelper when
        /// the call compresses.
        /// </summary>
        public T ReadXml<T>()
        {
            var body = Body;
            var xml = body.Length > 1 && body[0] == 0x1f && body[1] == 0x8b
                ? CompressionHelper.Unzip(body)
                : Encoding.UTF8.GetString(body);
            return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml.TrimStart('\uFEFF')));
        }

        public void ReplyXml<T>(T value)
        {
            var xml = new MemoryStream();
            var writer = new StreamWriter(xml, new UTF8Encoding(false));
            new XmlSerializer(typeof(T)).Serialize(writer, value);
            writer.Flush();
            Reply(200, "text/xml; charset=utf-8", xml.ToArray());
        }

        public void Reply(int status, string contentType, string text)
        {
            Reply(status, contentType, Encoding.UTF8.GetBytes(text));
        }

        public void Reply(int status, string contentType, byte[] data, Dictionary<string, string> headers = null)
        {
            try
            {
                var response = _context.Response;
                response.StatusCode = status;
                response.ContentType = contentType;
                response.KeepAlive = false;
                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        response.Headers[header.Key] = header.Value;
                    }
                }

                response.ContentLength64 = data.Length;
                response.OutputStream.Write(data, 0, data.Length);
                response.OutputStream.Close();
            }
            catch (Exception)
            {
                // the program went away before the answer was written
            }
        }
    }
}
