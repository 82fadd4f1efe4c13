/*
 * Supplies fixed identity, release and logging settings as constant getters behind
 * IGeneralConstantsService.
 */
using Plugin.Sdk.Interfaces;

namespace Plugin.App.Services;

/// <summary>
/// Constants read through IGeneralConstantsService. PluginLicenseModuleId and ReleaseVersion come
/// from its const fields.
/// </summary>
public sealed class GeneralConstantsService : IGeneralConstantsService
{
    /// <summary>
    /// Changing either const also changes the matching property, because each getter just returns
    /// it.
    /// </summary>
    public const int PluginLicense = 21016318;
    public const string Version = "0.3.0.12";
        
    public int PluginLicenseModuleId => PluginLicense;
    public string IikoUserPin => "<USER_PIN>";
        
    public string ReleaseVersion => Version;
    public string SentryDsn => "https://<SENTRY_KEY>@sentry.vendor.example/<SENTRY_PROJECT_ID>";
    public string ElkUrl => "https://logs.vendor.example";
    public string ProjectName => "iiko-issue-area";
    public string ReleaseType => "dev";
}
