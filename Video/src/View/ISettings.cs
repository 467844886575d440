/*
 * Gets and sets the selected performance option as an index.
 */
namespace Video.View
{
    public interface ISettings
    {
        int getPerformanceIndex();
        void setPerformanceIndex(int index);
    }
}
