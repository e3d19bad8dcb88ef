/// <summary>
/// Exposes the application's name, taken from ApplicationData.Name, as GameName.
/// </summary>
public static class RALNOFENServer
{
    public static string GameName => ApplicationData.Name;
}
