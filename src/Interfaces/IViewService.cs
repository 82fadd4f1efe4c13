/*
 * Shows the issue-area configuration through the terminal view manager it is given.
 */
using Resto.Front.Api.UI;

namespace Plugin.App.Interfaces;

public interface IViewService
{
    void ShowIssueAreaConfiguration(IViewManager viewManager);
}
