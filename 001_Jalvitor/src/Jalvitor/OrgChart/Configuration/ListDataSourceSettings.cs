/*
 * Describes a list data source as a data contract, so exactly these five properties are
 * serialized; the class holds no logic or validation.
 */
using System.Runtime.Serialization;

namespace Jalvitor.OrgChart.Configuration
{
    [DataContract]
    public class ListDataSourceSettings
    {
        [DataMember]
        public string WebUrl { get; set; }

        [DataMember]
        public string ListId { get; set; }

        [DataMember]
        public string NewListName { get; set; }

        [DataMember]
        public bool FillTestData { get; set; }

        [DataMember]
        public string ViewID { get; set; }
    }
}
