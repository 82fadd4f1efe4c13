/*
 * Backs the issue-area configuration dialog. It loads the stored config into a manual IP list and
 * an auto-lookup flag, lets the user add and remove IPv4 addresses, fills an automatic list
 * whenever auto lookup turns on, and saves the result after an admin check. Work runs on the main
 * thread scheduler or in a separate task, and every UI change from a task goes through the view's
 * dispatcher. Exceptions from the commands are only logged, through subscriptions kept in a
 * composite disposable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Autofac;
using DynamicData.Binding;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Enums;
using Plugin.Sdk.Wpf.Extensions;
using Plugin.Sdk.Wpf.Helpers;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api.UI;
using Serilog;
using IEnableLogger = Splat.IEnableLogger;

namespace Plugin.App.Wpf.ViewModels;

public class IssueAreaConfiguratorViewModel : ReactiveObject, IRoutableViewModel, IEnableLogger
{
    private readonly CompositeDisposable _disposables;
    private readonly ILogger _logger;
    private readonly BaseConfigurationService<IssueAreaConfig> _configurationService;
    private readonly IDialogService _dialogService;

    /// <summary>
    /// Holds the config last read by LoadConfig; SaveConfig builds a new object from the dialog
    /// state instead of reusing it.
    /// </summary>
    private IssueAreaConfig _config;

    [Reactive] public string ManualIp { get; set; }

    [Reactive] public ObservableCollection<string> ManualIpCollection { get; set; }

    [Reactive] public ObservableCollection<string> AutoIpCollection { get; set; }

    [Reactive] public bool IsAutoIpsEnabled { get; set; }

    public IObservable<bool> CanAddManualIpObservable { get; }

    public IssueAreaConfiguratorViewModel(
        ILogger logger,
        BaseConfigurationService<IssueAreaConfig> configurationService,
        IScreen screen,
        IViewManager viewManager,
        IDialogService dialogService)
    {
        HostScreen = screen;
        _configurationService = configurationService;
        ViewManager = viewManager;
        _dialogService = dialogService;
        _logger = logger;

        CanAddManualIpObservable = this.WhenAnyValue(x => x.ManualIp, manualIp =>
        {
            if (string.IsNullOrEmpty(manualIp))
                return false;

            if (!IPAddress.TryParse(manualIp, out _))
                return false;

            if (manualIp.Count(c => c == '.') != 3)
                return false;

            return true;
        });

        LoadConfigCommand = ReactiveCommand.CreateFromObservable(LoadConfig);
        SaveConfigCommand = ReactiveCommand.CreateFromObservable(SaveConfig);
        AddManualIpCommand = ReactiveCommand.Create(() =>
        {
            // Stores the parsed address in its ToString form and clears the box, which disables
            // the command until new valid text is entered.
            ManualIpCollection.Add(IPAddress.Parse(ManualIp).ToString());
            ManualIp = string.Empty;
        }, CanAddManualIpObservable);

        // Removes the first entry equal to the given string; a value that is not in the list
        // changes nothing.
        DeleteManualIpCommand = ReactiveCommand.Create<string>(ip => ManualIpCollection.Remove(ip));

        FindAvailableIpsCommand = ReactiveCommand.CreateFromObservable(FindAvailableIps);

        _disposables = new CompositeDisposable
        {
            LoadConfigCommand.ThrownExceptions.Subscribe(ex => _logger.Error(ex, ex.Message)),
            SaveConfigCommand.ThrownExceptions.Subscribe(ex => _logger.Error(ex, ex.Message)),
            AddManualIpCommand.ThrownExceptions.Subscribe(ex => _logger.Error(ex, ex.Message)),
            DeleteManualIpCommand.ThrownExceptions.Subscribe(ex => _logger.Error(ex, ex.Message)),
            FindAvailableIpsCommand.ThrownExceptions.Subscribe(ex => _logger.Error(ex, ex.Message))
        };

        // The automatic list is refreshed whenever the flag becomes true, including when
        // LoadConfig sets it from a saved true; turning the flag off leaves the list as it is.
        this.WhenValueChanged(x => x.IsAutoIpsEnabled)
            .Subscribe(enabled =>
            {
                if (enabled)
                {
                    // RunAsync starts the command without awaiting the returned task.
                    FindAvailableIpsCommand.Execute().RunAsync(CancellationToken.None);
                }
            });
    }

    /// <summary>
    /// Used to send UI work from task threads back to the window's thread.
    /// </summary>
    public Dispatcher Dispatcher => ((AppRouterScreen)HostScreen).View.Dispatcher;

    public string UrlPathSegment => "IssueAreaConfiguratorView";

    public IScreen HostScreen { get; }

    public IViewManager ViewManager { get; }

    public ReactiveCommand<Unit, Unit> LoadConfigCommand { get; }

    public ReactiveCommand<Unit, Unit> SaveConfigCommand { get; }

    /// <summary>
    /// Builds a new command every time the property is read.
    /// </summary>
    public ReactiveCommand<Unit, Unit> CloseCommand => ReactiveCommand.Create(((AppRouterScreen)HostScreen).View.Close);

    public ReactiveCommand<Unit, Unit> AddManualIpCommand { get; }

    public ReactiveCommand<string, Unit> DeleteManualIpCommand { get; }

    public ReactiveCommand<Unit, Unit> FindAvailableIpsCommand { get; }

    public IObservable<Unit> FindAvailableIps()
    {
        // The body runs in a separate task, so the three-second wait does not block the UI thread.
        return Observable.StartAsync(() => Task.Factory.StartNew(() =>
            {
                Thread.Sleep(3000);
                var autoIpList = new List<string>()
                {
                    "192.168.10.14",
                    "192.168.10.16",
                    "192.168.10.18",
                    "192.168.10.20",
                    "192.168.10.22",
                    "192.168.10.24",
                    "192.168.10.26",
                    "192.168.10.28",
                    "192.168.10.30",
                    "192.168.10.32",
                    "192.168.10.34",
                };

                if (autoIpList == null || !autoIpList.Any())
                {
                    Dispatcher.Invoke(() => _dialogService.ShowNotification("ОШИБКА",
                        "Не удалось обнаружить доступные IP адреса, проверьте подключение к интернету", "НАЗАД"));
                    autoIpList = new List<string>();
                }

                // The collection is replaced rather than edited, and the change happens on the
                // dispatcher thread.
                Dispatcher.Invoke(() => AutoIpCollection = new ObservableCollection<string>(autoIpList));
            }), RxApp.MainThreadScheduler);
    }

    public IObservable<Unit> LoadConfig()
    {
        return Observable.Start(() =>
        {
            // Runs on the main thread scheduler, so the properties below can be set directly.
            _config = _configurationService.Get();

            IsAutoIpsEnabled = _config.AutoIpsEnabled;
            // A copy of the stored list; changes reach the config only through SaveConfig.
            ManualIpCollection = new ObservableCollection<string>(_config.Ips);
        }, RxApp.MainThreadScheduler);
    }

    public IObservable<Unit> SaveConfig()
    {
        return Observable.StartAsync(() => Task.Factory.StartNew(() =>
        {
            // Permission is checked again at save time, separately from the check that opened the
            // dialog.
            if (ViewManager.CheckAdminPermission())
            {
                try
                {
                    // Only the manual list and the flag are saved; the automatic list is not
                    // stored.
                    _configurationService.Save(new IssueAreaConfig
                    {
                        Ips = ManualIpCollection.ToList(),
                        AutoIpsEnabled = IsAutoIpsEnabled
                    });
                }
                catch (Exception ex)
                {
                    _logger?.Error(ex, "При сохранении настроек плагина произошел сбой: {exMessage}", ex.Message);
                    Dispatcher.Invoke(() =>
                        _dialogService.ShowNotification("ОШИБКА", "Не удалось активировать плагин", "НАЗАД"));
                    // Returning here keeps the dialog open after a failed save.
                    return;
                }

                Dispatcher.Invoke(() =>
                    _dialogService.ShowNotification("ПЛАГИН УСПЕШНО АКТИВИРОВАН",
                        "Теперь вы можете использовать плагин", "ХОРОШО"));

                // The dialog closes only after a successful save, once the success notification
                // call has returned.
                Dispatcher.Invoke(Close);
            }
            else
            {
                Dispatcher.Invoke(() => _dialogService.ShowNotification("ОШИБКА",
                    "Для сохранения данных необходимо использовать пин код пользователя с правами администратора.",
                    "НАЗАД"));
            }
        }), RxApp.MainThreadScheduler);
    }

    private void Close()
    {
        ((AppRouterScreen)HostScreen)?.View.Close();
    }
}
