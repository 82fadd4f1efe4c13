/*
 * Adds an entry to the plugins menu at construction and, when it is pressed, opens the issue-area
 * configuration dialog through the view service. The menu subscription is held in a composite
 * disposable, so disposing the handler removes the entry.
 */
using System;
using System.Reactive.Disposables;
using Plugin.App.Interfaces;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.App.EventHandlers;

[Precreation]
public sealed class ConfigButtonHandler : IEventsHandler
{
    private readonly IDisposable _subscription;
    private readonly IOperationService _operations;
    private readonly ILogger _logger;
    private readonly IViewService _viewService;

    public ConfigButtonHandler(IOperationService operations, ILogger logger, IViewService viewService)
    {
        _operations = operations;
        _logger = logger;
        _viewService = viewService;
        _subscription = new CompositeDisposable
        {
            _operations.AddButtonToPluginsMenu("Конфигурация плагина зон выдачи", OpenConfigurator)
        };
    }

    /// <summary>
    /// Only the view manager from the tuple is used; exceptions from the dialog are logged, not
    /// rethrown, so they do not escape the menu callback.
    /// </summary>
    private void OpenConfigurator((IViewManager, IReceiptPrinter) arg)
    {
        try
        {
            _viewService.ShowIssueAreaConfiguration(arg.Item1);
        }
        catch (Exception ex)
        {
            _logger.Error(ex, ex.Message);
        }
    }

    public void Dispose()
    {
        _subscription.Dispose();
        GC.SuppressFinalize(this);
    }
}
