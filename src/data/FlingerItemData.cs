namespace data
{
    /// <summary>
    /// A shop or inventory entry: where its preview picture is downloaded from and saved to, and
    /// when it was released.
    /// </summary>
    public interface FlingerItemData
    {
        string Url { get; set; }
        string Path { get; set; }
        long ReleaseDate { get; set; }
    }
}
