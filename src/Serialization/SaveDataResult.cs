namespace Serialization
{
    public enum SaveDataResult
    {
        None,
        SavedNew,
        Overwritten,
        // A standard (downloaded) or custom item has that name; only a forced save replaces it.
        OverwriteLocked,
        OverwriteQuery
    }
}
