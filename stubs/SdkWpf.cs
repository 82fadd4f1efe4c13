// Replacement of the plug-in SDK's WPF part (Plugin.Sdk.Wpf), which no registry serves. Its
// DialogService is a plain stand-in: the real one shows the view registered for the view model in
// a window; this one draws nothing, it creates the view model and routes the screen to it.
using System;
using System.Linq;
using System.Windows.Threading;
using Autofac;
using Autofac.Core;
using Plugin.Sdk.Wpf.Enums;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.Sdk.Wpf.Enums
{
    public enum ProcessAttachingType
    {
        Synchronously
    }
}

namespace Plugin.Sdk.Wpf.Helpers
{
    public static class ScreenHelper
    {
        /// <summary>The number of the terminal's primary screen.</summary>
        public static int GetPrimaryScreen() => 0;
    }
}

namespace Plugin.Sdk.Wpf.Extensions
{
    public static class ViewManagerExtensions
    {
        /// <summary>Asks for a PIN on the keypad; true only for a user with admin rights.</summary>
        public static bool CheckAdminPermission(this IViewManager viewManager) =>
            PluginContext.Operations.IsAdminPin(viewManager.ShowKeypad("Введите пин-код администратора"));
    }
}

namespace Plugin.Sdk.Wpf.ViewModels
{
    /// <summary>The window that shows a dialog.</summary>
    public interface IDialogWindow
    {
        Dispatcher Dispatcher { get; }

        void Close();
    }

    /// <summary>The router of a dialog, and the window that shows it once one does.</summary>
    public class AppRouterScreen : ReactiveObject, IScreen
    {
        public RoutingState Router { get; } = new RoutingState();

        public IDialogWindow View { get; set; }
    }
}

namespace Plugin.Sdk.Wpf.Interfaces
{
    public interface IDialogService
    {
        void ShowDialog<TViewModel>(ProcessAttachingType attachingType, int screen, params Parameter[] parameters)
            where TViewModel : IRoutableViewModel;

        void ShowNotification(string title, string message, string buttonText);
    }
}

namespace Plugin.Sdk.Wpf.Services
{
    public abstract class ResourceService
    {
        protected abstract bool IsDarkTheme { get; }
    }

    public sealed class DialogService : IDialogService
    {
        private readonly ILifetimeScope _scope;
        private readonly ILogger _logger;

        public DialogService(ILifetimeScope scope, ILogger logger)
        {
            _scope = scope;
            _logger = logger;
        }

        /// <summary>The screen of the last dialog shown.</summary>
        public AppRouterScreen Screen { get; private set; }

        /// <summary>The title and message of the last notification shown.</summary>
        public (string Title, string Message) Notification { get; private set; }

        public void ShowDialog<TViewModel>(ProcessAttachingType attachingType, int screen, params Parameter[] parameters)
            where TViewModel : IRoutableViewModel
        {
            var appRouterScreen = new AppRouterScreen();
            var viewModel = _scope.Resolve<TViewModel>(parameters.Append(new TypedParameter(typeof(IScreen), appRouterScreen)));
            appRouterScreen.Router.Navigate.Execute(viewModel).Subscribe();
            Screen = appRouterScreen;
            _logger.Information("Открыт диалог {ViewModel}", typeof(TViewModel).Name);
        }

        public void ShowNotification(string title, string message, string buttonText)
        {
            Notification = (title, message);
            _logger.Warning("{Title}: {Message}", title, message);
        }
    }
}
