/*
 * Serializable display options for the org chart, such as visible levels, zoom, collapsing,
 * grouping, skin and custom CSS. GetSkin turns the stored skin name into a Skins value.
 */
using System.Runtime.Serialization;

using Jalvitor.OrgChart.Styling;

namespace Jalvitor.OrgChart.Configuration
{
    [DataContract]
    public class VisualConfiguration
    {
        [DataMember]
        public int NumberOfVisibleLevels { get; set; }

        [DataMember]
        public bool IsZoomEnabled { get; set; }

        [DataMember]
        public string Skin { get; set; }

        [DataMember]
        public string CustomCss { get; set; }

        [DataMember]
        public bool GatherInGroups { get; set; }

        [DataMember]
        public string DrillDownKeyword { get; set; }

        [DataMember]
        public bool IsCollapsingEnabled { get; set; }

        [DataMember]
        public string DrillDownToCurrentUser { get; set; }

        /// <summary>
        /// Enum.Parse matches names case-sensitively, so "metro" fails where "Metro" succeeds. A
        /// null, unknown or empty Skin throws, and the empty catch turns that into the Metro
        /// default.
        /// </summary>
        public Skins GetSkin()
        {
            try
            {
                return (Skins)System.Enum.Parse(typeof(Skins), this.Skin);
            }
            catch { }

            return Skins.Metro;
        }
    }
}
