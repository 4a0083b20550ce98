namespace Storage
{
    /// <summary>
    /// One entry of a RecordBook.
    /// </summary>
    internal class Record
    {
    }
}
