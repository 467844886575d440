using System;

namespace SharedCS
{
    /// <summary>
    /// Supplies the time that is written against jobs, files and events.
    /// </summary>
    public class NowProvider
    {
        public virtual DateTime Now => DateTime.Now;
    }
}
