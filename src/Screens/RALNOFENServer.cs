/// <summary>
/// The name under which the study server knows this app.
/// </summary>
public static class RALNOFENServer
{
    public static string GameName => ApplicationData.Name;
}
