/*
 * xUnit tests of the issue-area configuration service and the configurator view model, each test
 * against its own temporary config folder. Test parallelisation is off for the whole assembly,
 * since TerminalHost's constructor sets PluginContext statics and PluginTests sets a process-wide
 * environment variable.
 */
using System.Collections.Generic;
using System.IO;
using System.Reactive.Linq;
using System.Windows.Input;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Plugin.App.Models;
using Plugin.App.Services.Configs;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Wpf.ViewModels;
using Resto.Front.Api;
using Serilog;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.App.Tests;

public class ConfiguratorTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets a new random folder, and the
    /// folder stays absent until Save creates it.
    /// </summary>
    private readonly TerminalHost _host = new TerminalHost(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));

    /// <summary>A service with a cache of its own, so that Get reads the file.</summary>
    private IssueAreaConfigurationService NewConfigurationService() =>
        new IssueAreaConfigurationService(_host, new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions()))), Log.Logger);

    [Fact]
    public void ConfigIsTheDefaultWithoutAFileAndIsReadBackAfterSave()
    {
        // With no file in the folder, Get falls back to the default config: automatic IPs on and
        // no addresses.
        var config = NewConfigurationService().Get();
        Assert.True(config.AutoIpsEnabled);
        Assert.Empty(config.Ips);

        // The file is saved by one service and read by another that has an empty cache, so the
        // later asserts prove the file round-trip.
        NewConfigurationService().Save(new IssueAreaConfig { AutoIpsEnabled = false, Ips = new List<string> { "127.0.0.2", "127.0.0.3" } });

        config = NewConfigurationService().Get();
        Assert.False(config.AutoIpsEnabled);
        Assert.Equal(new[] { "127.0.0.2", "127.0.0.3" }, config.Ips);
    }

    [Fact]
    public void ConfiguratorAddsOnlyFullIpv4AddressesAndDeletesThem()
    {
        var configurationService = NewConfigurationService();
        configurationService.Save(new IssueAreaConfig { AutoIpsEnabled = false, Ips = new List<string> { "127.0.0.2" } });
        var viewModel = new IssueAreaConfiguratorViewModel(Log.Logger, configurationService, new AppRouterScreen(), null, null);
        // Loading copies the saved Ips into ManualIpCollection.
        viewModel.LoadConfigCommand.Execute().Wait();
        Assert.Equal(new[] { "127.0.0.2" }, viewModel.ManualIpCollection);

        // The command is used through ICommand so that CanExecute can be read synchronously after
        // each change to ManualIp.
        ICommand addManualIp = viewModel.AddManualIpCommand;
        // The empty text, the partial address "10.1" and the IPv6 "::1" are all refused.
        foreach (var text in new[] { "", "10.1", "::1" })
        {
            viewModel.ManualIp = text;
            Assert.False(addManualIp.CanExecute(null), text);
        }

        viewModel.ManualIp = "127.0.0.03";
        Assert.True(addManualIp.CanExecute(null));
        viewModel.AddManualIpCommand.Execute().Wait();
        Assert.Equal(new[] { "127.0.0.2", "127.0.0.3" }, viewModel.ManualIpCollection);
        Assert.Empty(viewModel.ManualIp);

        // Delete takes the address to remove as its parameter.
        viewModel.DeleteManualIpCommand.Execute("127.0.0.2").Wait();
        Assert.Equal(new[] { "127.0.0.3" }, viewModel.ManualIpCollection);
    }
}
