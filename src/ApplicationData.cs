public static class ApplicationData
{
    /// <summary>
    /// Application name under which uploaded logs are filed.
    /// </summary>
    public static string Name => "RALNOFENScience";
}
