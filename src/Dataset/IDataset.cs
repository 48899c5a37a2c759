namespace Dataset
{
    /// <summary>
    /// A feed screen; dataLength is the number of entries in the feed it loaded last.
    /// </summary>
    public interface IDataset
    {
        int dataLength { get; set; }
    }
}
