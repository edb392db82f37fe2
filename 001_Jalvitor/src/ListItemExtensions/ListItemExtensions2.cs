/*
 * Copies an org chart item's field values onto a SharePoint list item by each mapping's internal
 * field name, skipping read-only mappings. The item is not saved here.
 */
using Microsoft.SharePoint;
using Jalvitor.OrgChart.Model;
using System.Linq;

namespace ListItemExtensions
{
    internal static class ListItemExtensions2
    {
        internal static void CopyFieldValues(this SPListItem item, OrgChartItem orgChartItem )
        {
            var itemFieldValues = orgChartItem.FieldValues.Where(x => !x.FieldMapping.IsReadOnly);
            foreach (var fieldValue in itemFieldValues)
            {
                item[fieldValue.FieldMapping.InternalFieldName] = fieldValue.Value;
            }
        }
    }
}
