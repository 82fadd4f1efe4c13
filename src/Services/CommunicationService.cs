/*
 * Wraps the platform client's read and write calls for one IP address, logging any transport
 * exception together with the response's error message instead of throwing. Reading returns the
 * response payload. Writing an order number and text reports success only as HTTP 200. Clearing
 * writes empty strings to both fields and only warns when the status is not 200.
 */
using System.Net;
using Client.IssueArea.Interfaces;
using Client.IssueArea.Models;
using Plugin.App.Interfaces;
using Serilog;

namespace Plugin.App.Services;

public class CommunicationService : ICommunicationService
{
    private readonly IPlatformClient _client;
    private readonly ILogger _logger;

    public CommunicationService(IPlatformClient client, ILogger logger)
    {
        _client = client;
        _logger = logger;
    }
        
    public PlatformResponse GetPlatformInfo(IPAddress ipAddress)
    {
        var platformResponse = _client.GetInfo(ipAddress);

        if (platformResponse.ErrorException != null)
            _logger.Error(platformResponse.ErrorException, "Запрос на получение статуса платформы {IPAddress} вернул ошибку. ErrorMessage: {ErrorMessage}", ipAddress, platformResponse.ErrorMessage);

        // Returned whether or not an error was logged; the reserve manager skips a platform whose
        // result is null.
        return platformResponse.Data;
    }

    public bool SetPlatformInfo(IPAddress ipAddress, int orderNumber, string text)
    {
        var platformParam = new PlatformParam
        {
            OrderNumber = orderNumber.ToString(),
            Text = text
        };
            
        var response = _client.SetInfo(ipAddress, platformParam);
        if (response.ErrorException != null)
            _logger.Error(response.ErrorException, "Запрос на установку данных на платформе {IPAddress} вернул ошибку. ErrorMessage: {ErrorMessage}", ipAddress, response.ErrorMessage);

        // Any status other than 200, such as 201 or 204, counts as failure.
        if (response.StatusCode != HttpStatusCode.OK)
            return false;

        return true;
    }

    public void ClearPlatform(IPAddress ipAddress)
    {
        var platformParam = new PlatformParam
        {
            OrderNumber = string.Empty,
            Text = string.Empty
        };
            
        var response = _client.SetInfo(ipAddress, platformParam);
        if (response.ErrorException != null)
            _logger.Error(response.ErrorException, "Запрос на установку данных на платформе {IPAddress} вернул ошибку. ErrorMessage: {ErrorMessage}", ipAddress, response.ErrorMessage);

        if (response.StatusCode != HttpStatusCode.OK)
            _logger.Warning("Не удалось очистить платформу {IP} от резерва", ipAddress);
    }
}
