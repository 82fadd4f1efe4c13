// Plain stand-in of the pickup platforms (devices, not rebuilt): serves one platform on each
// loopback address given on the command line, on the platform client's port, over HTTP.
// GET /info answers what the platform shows, POST /info sets it; a typed address marks that
// platform's order as taken, as a customer at the platform would.
using System;
using System.IO;
using System.Linq;
using System.Net;
using Client.IssueArea;
using Client.IssueArea.Enums;
using Client.IssueArea.Models;
using RestSharp;
using RestSharp.Serialization.Json;

namespace Platform
{
    public sealed class PlatformStandIn : IDisposable
    {
        private readonly JsonSerializer _json = new JsonSerializer();
        private readonly HttpListener _listener = new HttpListener();

        public PlatformStandIn(string address)
        {
            Address = address;
            _listener.Prefixes.Add($"http://{address}:{PlatformClient.Port}/");
            _listener.Start();
            _listener.BeginGetContext(OnRequest, null);
        }

        public string Address { get; }

        public PlatformResponse Shown { get; } = new PlatformResponse { OrderNumber = string.Empty, LastActivation = DateTime.Now };

        public string Text { get; private set; } = string.Empty;

        /// <summary>While true the platform answers every POST with 500, as a faulty device does.</summary>
        public bool Faulty { get; set; }

        /// <summary>The customer has taken the order shown.</summary>
        public void Take()
        {
            Shown.LastActivation = DateTime.Now;
            Shown.State = PlatformState.Activated;
            Console.WriteLine($"{Address}: заказ {Shown.OrderNumber} выдан");
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception ex) when (ex is ObjectDisposedException || ex is HttpListenerException)
            {
                return;
            }

            var response = context.Response;
            if (context.Request.HttpMethod == "POST" && Faulty)
                response.StatusCode = 500;
            else if (context.Request.HttpMethod == "POST")
            {
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    var param = _json.Deserialize<PlatformParam>(new RestResponse { Content = reader.ReadToEnd() });
                    Shown.OrderNumber = param.OrderNumber;
                    Shown.State = PlatformState.None;
                    Text = param.Text;
                }
                Console.WriteLine($"{Address}: [{Shown.OrderNumber}] {Text}");
            }
            else
            {
                response.ContentType = "application/json";
                using (var writer = new StreamWriter(response.OutputStream))
                    writer.Write(_json.Serialize(Shown));
            }
            response.Close();
        }

        public void Dispose() => _listener.Close();

        public static void Main(string[] addresses)
        {
            var platforms = addresses.Select(address => new PlatformStandIn(address)).ToList();
            Console.WriteLine($"Платформы на порту {PlatformClient.Port}: {string.Join(", ", addresses)}. Введите адрес, чтобы выдать заказ; пустая строка - выход.");
            string line;
            while (!string.IsNullOrEmpty(line = Console.ReadLine()))
                platforms.FirstOrDefault(platform => platform.Address == line.Trim())?.Take();
            platforms.ForEach(platform => platform.Dispose());
        }
    }
}
