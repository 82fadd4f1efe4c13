// Plain stand-in of the terminal host and its API (Resto.Front.Api, Resto.Front.Api.UI), which is
// not rebuilt: it holds the plugins menu, the plug-in's config folder and the users known by PIN.
// It does no licence work, draws nothing and prints no receipts.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>The class the host creates for a plug-in; disposing it unloads the plug-in.</summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>The licence module the host checks before it creates the plug-in.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) => ModuleId = moduleId;

        public int ModuleId { get; }
    }

    public interface IOperationService
    {
        IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager, IReceiptPrinter)> callback);

        bool IsAdminPin(string pin);
    }

    public interface IPluginIntegrationService
    {
        string ConfigsDirectory { get; }
    }

    /// <summary>The host's services as a plug-in finds them once the host has started.</summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; set; }

        public static IPluginIntegrationService Integration { get; set; }
    }

    public sealed class TerminalHost : IOperationService, IPluginIntegrationService
    {
        public TerminalHost(string configsDirectory)
        {
            ConfigsDirectory = configsDirectory;
            PluginContext.Operations = this;
            PluginContext.Integration = this;
        }

        public string ConfigsDirectory { get; }

        /// <summary>Users by PIN: true for a user with admin rights.</summary>
        public Dictionary<string, bool> Users { get; } = new Dictionary<string, bool>();

        /// <summary>The plugins menu: each button's caption and what pressing it calls.</summary>
        public Dictionary<string, Action<(IViewManager, IReceiptPrinter)>> PluginsMenu { get; } = new Dictionary<string, Action<(IViewManager, IReceiptPrinter)>>();

        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager, IReceiptPrinter)> callback)
        {
            PluginsMenu.Add(caption, callback);
            return Disposable.Create(() => PluginsMenu.Remove(caption));
        }

        public bool IsAdminPin(string pin) => pin != null && Users.TryGetValue(pin, out var isAdmin) && isAdmin;
    }
}

namespace Resto.Front.Api.UI
{
    public interface IReceiptPrinter
    {
    }

    public interface IViewManager
    {
        /// <summary>Shows the PIN keypad and returns what was typed on it.</summary>
        string ShowKeypad(string title);
    }

    /// <summary>A terminal screen whose keypad answers what its driver types.</summary>
    public sealed class ViewManager : IViewManager
    {
        private readonly Func<string, string> _keypad;

        public ViewManager(Func<string, string> keypad) => _keypad = keypad;

        public string ShowKeypad(string title) => _keypad(title);
    }
}
