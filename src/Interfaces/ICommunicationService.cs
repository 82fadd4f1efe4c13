/*
 * Reads what the pickup platform at an IP address shows, shows an order there with a text, or
 * clears it.
 */
using System.Net;
using Client.IssueArea.Models;

namespace Plugin.App.Interfaces;

public interface ICommunicationService
{
    PlatformResponse GetPlatformInfo(IPAddress ipAddress);

    bool SetPlatformInfo(IPAddress ipAddress, int orderNumber, string text);

    void ClearPlatform(IPAddress ipAddress);
}
