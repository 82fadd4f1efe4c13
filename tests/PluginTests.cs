using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using Autofac;
using Platform;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Workers;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.Services;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Xunit;

namespace Plugin.App.Tests;

/// <summary>The plug-in as the terminal host creates it once its licence is checked.</summary>
public sealed class PluginTests : IDisposable
{
    private const string ConfigButton = "Конфигурация плагина зон выдачи";
    /// <summary>
    /// Field initialisers run before the constructor body, so PluginContext is already set when
    /// IssueAreaPlugin reads it.
    /// </summary>
    private readonly TerminalHost _host = new TerminalHost(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()))
    {
        Users = { ["1111"] = true, ["2222"] = false }
    };
    private readonly IssueAreaPlugin _plugin;
    private readonly RefreshPlatformsWorker _worker;

    /// <summary>
    /// PlatformClient.Port reads the variable on every request, so setting it once before any
    /// instance is enough.
    /// </summary>
    static PluginTests() => Environment.SetEnvironmentVariable("ISSUE_AREA_PLATFORM_PORT", "18080");

    public PluginTests()
    {
        _plugin = new IssueAreaPlugin();
        // The tests tick the worker themselves: its timer is stopped before its first tick.
        _worker = _plugin.Container.Resolve<RefreshPlatformsWorker>();
        _worker.Dispose();
    }

    public void Dispose() => _plugin.Dispose();

    /// <summary>
    /// The cast works only because DialogService is registered as the single IDialogService.
    /// </summary>
    private DialogService Dialogs => (DialogService)_plugin.Container.Resolve<IDialogService>();

    private void SaveIps(params string[] ips) =>
        _plugin.Container.Resolve<BaseConfigurationService<IssueAreaConfig>>().Save(new IssueAreaConfig { Ips = ips.ToList() });

    [Fact]
    public void StartAddsTheConfigButtonAndDisposeRemovesIt()
    {
        // The button is added while the plug-in is being constructed. Disposing the plug-in runs
        // the disposable that AddButtonToPluginsMenu returned, which removes the button.
        Assert.Equal(new[] { ConfigButton }, _host.PluginsMenu.Keys);
        _plugin.Dispose();
        Assert.Empty(_host.PluginsMenu);
    }

    [Fact]
    public void ConfigButtonWithoutAdminPinShowsAnErrorAndNoDialog()
    {
        // The keypad answers 2222, a user without admin rights, so the handler shows the error and
        // opens no dialog.
        _host.PluginsMenu[ConfigButton]((new ViewManager(_ => "2222"), null));
        Assert.Equal(("Ошибка", "Для сохранения данных необходимо использовать пин код пользователя с правами администратора."), Dialogs.Notification);
        Assert.Null(Dialogs.Screen);
    }

    [Fact]
    public void ConfigButtonWithAdminPinOpensTheConfiguratorOnTheSavedConfig()
    {
        SaveIps("127.0.0.2");
        var viewManager = new ViewManager(_ => "1111");
        // With the admin PIN a dialog opens, and its view model holds the view manager that
        // pressed the button.
        _host.PluginsMenu[ConfigButton]((viewManager, null));

        var viewModel = (IssueAreaConfiguratorViewModel)Dialogs.Screen.Router.GetCurrentViewModel();
        Assert.Same(viewManager, viewModel.ViewManager);
        viewModel.LoadConfigCommand.Execute().Wait();
        Assert.Equal(new[] { "127.0.0.2" }, viewModel.ManualIpCollection);
    }

    [Fact]
    public void OrdersGoToFreePlatformsAndEachTickMovesTheQueueOn()
    {
        using var first = new PlatformStandIn("127.0.0.2");
        using var second = new PlatformStandIn("127.0.0.3");
        // Orders 1 and 2 fill the two answering platforms, so order 3 waits. The second
        // SetReserve(3) adds no second copy.
        SaveIps("127.0.0.9", "127.0.0.2", "127.0.0.3"); // nothing answers at 127.0.0.9
        var reserves = _plugin.Container.Resolve<IReserveManagementService>();

        reserves.SetReserve(1, "Первый");
        reserves.SetReserve(2, "Второй");
        reserves.SetReserve(3, "Третий");
        reserves.SetReserve(3, "Третий");
        Assert.Equal(("1", "2"), (first.Shown.OrderNumber, second.Shown.OrderNumber));

        first.Take();
        // Take marks the first platform Activated, and the tick then clears it and places the
        // waiting order 3 there.
        _worker.Elapsed();
        Assert.Equal(("3", "Третий"), (first.Shown.OrderNumber, first.Text));

        // The third order was queued once: nothing is left for the second platform once it is cleared.
        second.Take();
        _worker.Elapsed();
        // The second platform is cleared and stays empty, because order 3 was queued only once and
        // is already on the first.
        Assert.Equal(("3", ""), (first.Shown.OrderNumber, second.Shown.OrderNumber));
    }

    [Fact]
    public void AnOrderNotPlacedStaysAtTheHeadOfTheQueue()
    {
        using var platform = new PlatformStandIn("127.0.0.2") { Faulty = true };
        var reserves = _plugin.Container.Resolve<IReserveManagementService>();

        // With no addresses configured, order 7 cannot be placed and waits.
        SaveIps();
        reserves.SetReserve(7, "Седьмой");

        SaveIps("127.0.0.2");
        // The faulty platform answers 500, which SetPlatformInfo reports as false.
        Assert.False(_plugin.Container.Resolve<ICommunicationService>().SetPlatformInfo(IPAddress.Parse("127.0.0.2"), 7, "Седьмой"));
        // The refresh fails on the faulty platform, so order 7 stays waiting and the platform
        // still shows nothing.
        reserves.RefreshReserves();
        Assert.Equal("", platform.Shown.OrderNumber);

        platform.Faulty = false;
        // Once the fault is gone, the same waiting order is placed.
        reserves.RefreshReserves();
        Assert.Equal("7", platform.Shown.OrderNumber);
    }
}
