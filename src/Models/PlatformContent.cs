namespace Plugin.App.Models;

/// <summary>
/// Color and Effect are never set by this plug-in.
/// </summary>
public class PlatformContent
{
    public int OrderNumber { get; set; }
    public string Text { get; set; }
    public int Color { get; set; }
    public int Effect { get; set; }
}
