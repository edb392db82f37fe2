/*
 * Describes a chart group by string id and parent id, with two collapse flags that both start
 * true. The hash properties turn the ids into non-negative integers that ignore letter case.
 */
using System;

namespace Jalvitor.OrgChart.Model
{
    public class OrgChartGroup
    {
        private bool isCollapsed = true;
        private bool isGroupCollapsed = true;
        private string id;
        private string parentId;

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public string ParentId
        {
            get { return parentId; }
            set { parentId = value; }
        }

        public bool IsCollapsed
        {
            get { return isCollapsed; }
            set { isCollapsed = value; }
        }

        public bool IsGroupCollapsed
        {
            get { return isGroupCollapsed; }
            set { isGroupCollapsed = value; }
        }

        /// <summary>
        /// Lowercasing first makes "Sales" and "SALES" yield the same value; a null Id throws, and
        /// Math.Abs throws OverflowException if the hash equals int.MinValue.
        /// </summary>
        public int IdHashCode
        {
            get
            {
                return Math.Abs(this.Id.ToLower().GetHashCode());
            }
        }

        /// <summary>
        /// A null or empty ParentId returns 0 instead of hashing.
        /// </summary>
        public int ParentHashCode
        {
            get
            {
                if (!string.IsNullOrEmpty(this.ParentId))
                {
                    return Math.Abs(this.ParentId.ToLower().GetHashCode());
                }
                return 0;
            }
        }
    }
}
