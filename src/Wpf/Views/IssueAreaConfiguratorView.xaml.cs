/*
 * Code-behind for the configurator view, whose DataContext serves as its view model, typed here
 * and untyped through ReactiveUI's IViewFor. Loading the view starts the view model's
 * LoadConfigCommand.
 */
using System;
using System.Windows;
using Plugin.App.Wpf.ViewModels;
using ReactiveUI;

namespace Plugin.App.Wpf.Views;

public partial class IssueAreaConfiguratorView : IViewFor<IssueAreaConfiguratorViewModel>
{
    public IssueAreaConfiguratorView()
    {
        InitializeComponent();
    }

    public IssueAreaConfiguratorViewModel ViewModel
    {
        get => (IssueAreaConfiguratorViewModel)DataContext;
        set => DataContext = value;
    }

    object IViewFor.ViewModel
    {
        get => ViewModel;
        // Assigning a view model of any other type throws InvalidCastException.
        set => ViewModel = (IssueAreaConfiguratorViewModel)value;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // ReactiveCommand.Execute is cold, so without Subscribe the config would never load.
        ViewModel.LoadConfigCommand.Execute().Subscribe();
    }
}
