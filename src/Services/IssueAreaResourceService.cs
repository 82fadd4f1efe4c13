/*
 * Uses the SDK resource service with the dark theme switched off.
 */
using Plugin.Sdk.Wpf.Helpers;
using Plugin.Sdk.Wpf.Services;

namespace Plugin.App.Services;

public class IssueAreaResourceService : ResourceService
{
    protected override bool IsDarkTheme => false;
}
