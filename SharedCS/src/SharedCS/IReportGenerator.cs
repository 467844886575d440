namespace SharedCS
{
    public interface IReportGenerator
    {
        void Generate();
    }

    /// <summary>
    /// A block of structured settings data that locations can be read into.
    /// </summary>
    public interface IStructuredMessage
    {
    }
}
