namespace Serialization
{
    public enum SaveDataResult
    {
        /// <summary>Nothing was saved.</summary>
        None,
        SavedNew,
        Overwritten,
        /// <summary>A standard (downloaded) item has that name; only a forced save replaces it.</summary>
        OverwriteLocked,
        /// <summary>A custom item has that name; only a forced save replaces it.</summary>
        OverwriteQuery
    }
}
