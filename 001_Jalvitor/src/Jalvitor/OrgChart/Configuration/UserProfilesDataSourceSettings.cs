/*
 * Serializable settings for a user profiles data source, holding only an audience identifier
 * string.
 */
using Jalvitor.OrgChart.Styling;
using System.Runtime.Serialization;
using Jalvitor.OrgChart.Utils;

namespace Jalvitor.OrgChart.Configuration
{
    public class UserProfilesDataSourceSettings
    {
        [DataMember]
        public string AudienceID { get; set; }
    }
}
