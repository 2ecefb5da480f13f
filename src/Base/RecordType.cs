namespace Base
{
    /// <summary>
    /// Kind of an interaction record, kept as the number the server sends; no code tells the
    /// kinds apart, so none is named.
    /// </summary>
    public enum RecordType
    {
    }
}
