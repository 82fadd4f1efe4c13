/*
 * Builds the plug-in's Autofac container from the host's services and its own services, then
 * starts it by resolving every registered type that carries [Precreation]. PluginContext must
 * already hold the host's services when the constructor runs, since they are registered as
 * instances at that point. Singletons hold the state that callers must share: the configuration
 * service, the reserve service, the dialog service, the config button handler and the refresh
 * worker. Disposing the plug-in disposes the container, and with it the components it created.
 */
using System.Linq;
using System.Reflection;
using Autofac;
using Client.IssueArea;
using Client.IssueArea.Interfaces;
using LazyCache;
using Plugin.App.EventHandlers;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Services;
using Plugin.App.Services.Configs;
using Plugin.App.Workers;
using Plugin.App.Wpf.ViewModels;
using Plugin.App.Wpf.Views;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.Services;
using ReactiveUI;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App;

/// <summary>
/// The class the terminal host creates once it has checked the plug-in's licence. It builds the
/// container and creates every [Precreation] class; disposing it disposes them.
/// </summary>
[PluginLicenseModuleId(GeneralConstantsService.PluginLicense)]
public sealed class IssueAreaPlugin : IFrontPlugin
{
    public IssueAreaPlugin()
    {
        var builder = new ContainerBuilder();
        // These are read only once, here, so a host that sets PluginContext after the plug-in is
        // created leaves the container holding the old values.
        builder.RegisterInstance(PluginContext.Operations);
        builder.RegisterInstance(PluginContext.Integration);
        builder.RegisterInstance<ILogger>(new LoggerConfiguration().WriteTo.Console().CreateLogger());
        builder.RegisterInstance<IAppCache>(new CachingService());
        builder.RegisterType<GeneralConstantsService>().As<IGeneralConstantsService>();
        // It is exposed only as the base class, so callers and tests resolve
        // BaseConfigurationService<IssueAreaConfig>, not the concrete type.
        builder.RegisterType<IssueAreaConfigurationService>().As<BaseConfigurationService<IssueAreaConfig>>().SingleInstance();
        builder.RegisterType<PlatformClient>().As<IPlatformClient>();
        builder.RegisterType<CommunicationService>().As<ICommunicationService>();
        // There is one instance, so orders set through any resolve are the ones that a later
        // refresh or worker tick places.
        builder.RegisterType<ReserveManagementService>().As<IReserveManagementService>().SingleInstance();
        // There is one instance, so the tests can cast it and read back the last dialog or
        // notification it recorded.
        builder.RegisterType<DialogService>().As<IDialogService>().SingleInstance();
        builder.RegisterType<ViewService>().As<IViewService>();
        builder.RegisterType<IssueAreaResourceService>().As<ResourceService>();
        builder.RegisterType<IssueAreaConfiguratorViewModel>();
        builder.RegisterType<ConfigButtonHandler>().SingleInstance();
        builder.RegisterType<RefreshPlatformsWorker>().SingleInstance();
        Container = builder.Build();

        // The view's type loads only when a window shows it.
        Splat.Locator.CurrentMutable.Register(() => new IssueAreaConfiguratorView(), typeof(IViewFor<IssueAreaConfiguratorViewModel>));

        // LimitType covers instance registrations too. Each marked type is resolved once, and the
        // singletons among them stay alive in the container until Dispose.
        foreach (var type in Container.ComponentRegistry.Registrations.Select(r => r.Activator.LimitType)
                     .Where(t => t.GetCustomAttribute<PrecreationAttribute>() != null))
            Container.Resolve(type);
    }

    public IContainer Container { get; }

    public void Dispose()
    {
        Container.Dispose();
    }
}
