/*
 * Stores the issue-area settings; GetParsedIps turns the stored IP strings into addresses, keeping
 * their order and silently dropping any that fail to parse.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Plugin.App.Models;

public class IssueAreaConfig
{
    public bool AutoIpsEnabled { get; set; }
        
    public List<string> Ips { get; set; }

    public List<IPAddress> GetParsedIps()
    {
        return Ips
            .Where(ip => IPAddress.TryParse(ip, out _))
            .Select(ip => IPAddress.Parse(ip))
            .ToList();
    }
}
