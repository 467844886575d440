namespace SharedCS
{
    /// <summary>
    /// Opens the product's help at a topic. The product ships no help, so there is none to open.
    /// </summary>
    public class HelpDocProvider
    {
        public void ShowHelp(string topic)
        {
        }
    }
}
