/*
 * Opens the issue-area configurator as a synchronous dialog on the primary screen when the view
 * manager reports admin permission. Otherwise it shows a notification that an administrator pin is
 * required.
 */
using Autofac;
using Plugin.App.Interfaces;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Wpf.Enums;
using Plugin.Sdk.Wpf.Extensions;
using Plugin.Sdk.Wpf.Helpers;
using Plugin.Sdk.Wpf.Interfaces;
using Resto.Front.Api.UI;

namespace Plugin.App.Services;

public class ViewService : IViewService
{
    private readonly IDialogService _dialogService;

    public ViewService(IDialogService dialogService)
    {
        _dialogService = dialogService;
    }

    public void ShowIssueAreaConfiguration(IViewManager viewManager)
    {
        if (viewManager.CheckAdminPermission())
            _dialogService
                .ShowDialog<IssueAreaConfiguratorViewModel>(
                    ProcessAttachingType.Synchronously,
                    ScreenHelper.GetPrimaryScreen(),
                    new NamedParameter("viewManager", viewManager));
        else
            _dialogService.ShowNotification("Ошибка", "Для сохранения данных необходимо использовать пин код пользователя с правами администратора.", "Назад");
    }
}
