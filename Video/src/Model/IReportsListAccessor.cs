/*
 * Exposes the current list of report items through a single property.
 */
using System.Collections.Generic;

namespace Video.Model
{
    public interface IReportsListAccessor
    {
        List<ReportListItem> ReportsList { get; }

    }
}
