/*
 * Takes orders for the pickup platforms, places the waiting ones on a refresh, and clears them.
 */
namespace Plugin.App.Interfaces;

public interface IReserveManagementService
{
    void SetReserve(int orderNumber, string text);

    void RefreshReserves();

    void ClearReserves();
}
