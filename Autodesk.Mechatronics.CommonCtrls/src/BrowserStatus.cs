namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// What the status line of the browser shows.
    /// </summary>
    public enum BrowserStatus
    {
        Online,
        LoadingData,
        SyncingData,
        LinkFileReadError
    }
}
