namespace SharedCS.Configuration
{
    /// <summary>
    /// The program's configuration, as the licence dialog may take it; this product passes none.
    /// </summary>
    public interface IConfigWrapper
    {
    }
}
