/*
 * Exposes whether processed files should replace their originals.
 */
namespace VideoShared
{
    public interface IRegistrySettings
    {
        bool ReplaceOriginals { get; }
    }
}
