/*
 * Queues orders that wait for an issue platform and gives them out one at a time to the first
 * configured platform whose order number is empty. SetReserve enqueues an order and tries an
 * assignment at once, and the refresh worker calls ClearReserves and RefreshReserves on each tick.
 * All three methods lock on the queue. ClearReserves frees a platform this service reserved once
 * the platform's last-activation time differs from the one recorded when it was reserved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Client.IssueArea.Enums;
using Plugin.App.Extensions;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Services.Configs;
using Plugin.Sdk.Services;
using Serilog;

namespace Plugin.App.Services;

public class ReserveManagementService : IReserveManagementService
{
    private readonly BaseConfigurationService<IssueAreaConfig> _configurationService;
    private readonly ICommunicationService _communicationService;
    private readonly ILogger _logger;
    /// <summary>
    /// Pending orders in arrival order; no order number is held twice at once.
    /// </summary>
    private readonly Queue<PlatformContent> _queue;
    /// <summary>
    /// For each reserved platform, the LastActivation read just before reserving it. Entries are
    /// overwritten and never removed.
    /// </summary>
    private readonly Dictionary<IPAddress, DateTime> _lastActivationTimes;

    public ReserveManagementService(
        BaseConfigurationService<IssueAreaConfig> configurationService,
        ICommunicationService communicationService,
        ILogger logger)
    {
        _configurationService = configurationService;
        _communicationService = communicationService;
        _logger = logger;

        _queue = new Queue<PlatformContent>();
        _lastActivationTimes = new Dictionary<IPAddress, DateTime>();
    }

    public void SetReserve(int orderNumber, string text)
    {
        lock (_queue)
        {
            // A second call with order 42 while 42 is still queued is ignored; once 42 has been
            // dequeued, it can be queued again.
            if (_queue.Any(x => x.OrderNumber == orderNumber))
            {
                _logger.Information("Заказ {OrderNumber} уже находится в очереди", orderNumber);
                return;
            }
                
            _queue.Enqueue(new PlatformContent { OrderNumber = orderNumber, Text = text });
        }
            
        _logger.Information("Заказ {OrderNumber} помещен в очередь", orderNumber);
            
        // Called after the lock is released; RefreshReserves takes the lock itself.
        RefreshReserves();
    }

    public void RefreshReserves()
    {
        lock (_queue)
        {
            if (!_queue.Any())
                return;

            var availableIps = _configurationService.Get().GetParsedIps();
            if (availableIps == null || !availableIps.Any())
            {
                _logger.Error("Установка резерва пропущена, т.к. в конфиге нет доступных IP адресов");
                return;
            }

            // Places at most one order per call: the loop stops at the first free platform whether
            // or not the set succeeds. With three queued orders and three free platforms, it takes
            // three calls to place them all.
            foreach (var ipAddress in availableIps)
            {
                var platformResponse = _communicationService.GetPlatformInfo(ipAddress);

                // A platform counts as free when its reported order number is the empty string; a
                // null response skips it.
                if (platformResponse != null && platformResponse.OrderNumber == string.Empty)
                {
                    // Peek rather than Dequeue, so a failed set leaves the order at the head for
                    // the next refresh.
                    var queueItem = _queue.Peek();
                    if (_communicationService.SetPlatformInfo(ipAddress, queueItem.OrderNumber, queueItem.Text))
                    {
                        // Stores the activation time read before the set call; ClearReserves
                        // compares the platform's later value against it.
                        _lastActivationTimes.Update(ipAddress, platformResponse.LastActivation);
                        _queue.Dequeue();
                        _logger.Information("Платформа {IP} зарезервирована заказом {OrderNumber}. Заказ удален из очереди", ipAddress, queueItem.OrderNumber);
                    }
                    else
                    {
                        _logger.Warning("Платформу {IP} не удалось зарезервировать заказом {OrderNumber}", ipAddress, queueItem.OrderNumber);
                    }
                    break;
                }
            }
        }
    }

    public void ClearReserves()
    {
        // Runs under the queue lock, as RefreshReserves does, so the activation times are not
        // read while a reserve updates them.
        lock (_queue)
        {
            // Only IPs still in the config are checked, and only those with a recorded time.
            var availableIps = _configurationService.Get().GetParsedIps();
            availableIps.ForEach(ip =>
            {
                if (!_lastActivationTimes.ContainsKey(ip))
                    return;

                var platformResponse = _communicationService.GetPlatformInfo(ip);
                if (platformResponse == null)
                    return;

                if (platformResponse.State == PlatformState.None)
                    return;
                
                // If the time equals the stored one, the platform is left alone; any other value
                // clears it.
                if (platformResponse.LastActivation == _lastActivationTimes[ip])
                    return;

                _communicationService.ClearPlatform(ip);
                _logger.Information("С платформы {IP} снят резерв", ip);
            });
        }
    }
}
