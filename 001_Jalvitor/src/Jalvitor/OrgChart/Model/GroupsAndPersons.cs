/*
 * Container pairing org chart groups with a string-keyed dictionary of person details.
 */
using System.Collections.Generic;

namespace Jalvitor.OrgChart.Model
{
    public class GroupsAndPersons
    {
        public IEnumerable<OrgChartGroup> Groups { get; set; }
        public Dictionary<string, PersonInfo> Persons { get; set; }
    }
}
