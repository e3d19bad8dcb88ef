/// <summary>
/// Holds the application's fixed name as a read-only static property.
/// </summary>
public static class ApplicationData
{
    public static string Name => "RALNOFENScience";
}
