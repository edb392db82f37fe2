using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Web.UI;

namespace OrgChartExtensions
{
    internal static class OrgChartNodeExtensions
    {
        /// <summary>
        /// Builds a dot-separated index path from the chart root down. For example, "0.1.2" is root
        /// node 0, its child 1, then that child's child 2.
        /// </summary>
        public static string GetNodePath(this OrgChartNode node)
        {
            OrgChartNode parentNode = node.Parent as OrgChartNode;
            RadOrgChart root = null;

            OrgChartNode childNode = node;
            List<string> path = new List<string>();

            while (parentNode != null)
            {
                // Indexes are gathered leaf-first and reversed at the end.
                path.Add(parentNode.Nodes.IndexOf(childNode).ToString());
                
                childNode = parentNode;
                IOrgChartNodeContainer container = parentNode.Parent;
                parentNode = parentNode.Parent as OrgChartNode;

                // if parent node has no parentNode - try convert to RadOrgChart object
                if(parentNode == null)
                {
                    // Keeps the container above the topmost node so that node's index in the chart
                    // can be added.
                    root = container as RadOrgChart;
                }
            }

            // check again if parent node defined or root node defined
            if (node.Parent is RadOrgChart)
            {
                // A top-level node never enters the loop, so its chart is taken from node.Parent
                // directly.
                root = node.Parent as RadOrgChart;
            }
              
            // add index of last item after full cycle complete (root is null if node hierarchy is invalid)
            if (root != null)
            {
                // Skipped when the top container is not a RadOrgChart, so the root index is then
                // missing from the path.
                path.Add(root.Nodes.IndexOf(childNode).ToString());
            }
            path.Reverse();

            return string.Join(".", path);
        }
    }
}
