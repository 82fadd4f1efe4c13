/*
 * On a three-second interval given to the worker base, each tick first clears stale reserves and
 * then places the next queued order.
 */
using System;
using Awesome.Worker.Base;
using Plugin.App.Interfaces;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Serilog;

namespace Plugin.App.Workers;

[Precreation]
public class RefreshPlatformsWorker : BaseWorker, IWorker
{
    private readonly IReserveManagementService _reserveManagementService;
        
    public RefreshPlatformsWorker(ILogger logger, IReserveManagementService reserveManagementService)
        : base("RefreshPlatformsWorker", TimeSpan.FromSeconds(3), true, logger)
    {
        _reserveManagementService = reserveManagementService;
    }

    /// <summary>
    /// Clearing comes before refreshing, so a platform freed in this tick can take a queued order
    /// in the same tick.
    /// </summary>
    public override void Elapsed()
    {
        Logger.Information("Запуск очистки резерва");
        _reserveManagementService.ClearReserves();
            
        Logger.Information("Запуск обновления резерва");
        _reserveManagementService.RefreshReserves();
    }
}
