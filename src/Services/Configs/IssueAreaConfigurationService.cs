/*
 * Supplies the issue-area configuration through the shared configuration base class by naming its
 * base and working XML files and by providing a default config.
 */
using System.Collections.Generic;
using LazyCache;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App.Services.Configs;

public sealed class IssueAreaConfigurationService : BaseConfigurationService<IssueAreaConfig>
{
    public IssueAreaConfigurationService(IPluginIntegrationService integrationService, IAppCache appCache, ILogger logger)
        : base(integrationService, appCache, logger)
    {
    }

    protected override string BaseConfigFileName => "base.issue_area_config.xml";
    protected override string ConfigFileName => "issue_area_config.xml";
        
    /// <summary>
    /// The default turns automatic lookup on and starts with an empty manual list, so GetParsedIps
    /// on it returns an empty list.
    /// </summary>
    protected override IssueAreaConfig GetDefaultConfig()
    {
        return new IssueAreaConfig
        {
            AutoIpsEnabled = true,
            Ips = new List<string>()
        };
    }
}
