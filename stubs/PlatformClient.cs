// Replacement of the platform client (Client.IssueArea), which no registry serves: reads and sets
// what a pickup platform shows over HTTP through RestSharp. The port is ISSUE_AREA_PLATFORM_PORT,
// else the platforms' own port 80.
using System;
using System.Net;
using Client.IssueArea.Enums;
using Client.IssueArea.Interfaces;
using Client.IssueArea.Models;
using RestSharp;

namespace Client.IssueArea.Enums
{
    public enum PlatformState
    {
        None,
        Activated
    }
}

namespace Client.IssueArea.Models
{
    /// <summary>What the platform shows: OrderNumber is empty while it is free.</summary>
    public class PlatformResponse
    {
        public string OrderNumber { get; set; }
        public DateTime LastActivation { get; set; }
        public PlatformState State { get; set; }
    }

    public class PlatformParam
    {
        public string OrderNumber { get; set; }
        public string Text { get; set; }
    }
}

namespace Client.IssueArea.Interfaces
{
    public interface IPlatformClient
    {
        IRestResponse<PlatformResponse> GetInfo(IPAddress ipAddress);

        IRestResponse SetInfo(IPAddress ipAddress, PlatformParam platformParam);
    }
}

namespace Client.IssueArea
{
    public class PlatformClient : IPlatformClient
    {
        public static int Port => int.TryParse(Environment.GetEnvironmentVariable("ISSUE_AREA_PLATFORM_PORT"), out var port) ? port : 80;

        private static RestClient ClientOf(IPAddress ipAddress) => new RestClient($"http://{ipAddress}:{Port}") { Timeout = 5000 };

        public IRestResponse<PlatformResponse> GetInfo(IPAddress ipAddress) =>
            ClientOf(ipAddress).Get<PlatformResponse>(new RestRequest("info"));

        public IRestResponse SetInfo(IPAddress ipAddress, PlatformParam platformParam) =>
            ClientOf(ipAddress).Post(new RestRequest("info").AddJsonBody(platformParam));
    }
}
