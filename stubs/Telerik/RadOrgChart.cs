// Stands in for Telerik.Web.UI's RadOrgChart: flat and group binding, nodes, group items, drill-down postback, plain HTML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public interface IOrgChartNodeContainer
    {
        OrgChartNodeCollection Nodes { get; }
    }

    public class OrgChartNodeCollection : Collection<OrgChartNode>
    {
        private readonly IOrgChartNodeContainer _owner;

        public OrgChartNodeCollection(IOrgChartNodeContainer owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, OrgChartNode item)
        {
            item.Parent = _owner;
            base.InsertItem(index, item);
        }
    }

    public class OrgChartGroupItemCollection : Collection<OrgChartGroupItem>
    {
        private readonly OrgChartNode _owner;

        public OrgChartGroupItemCollection(OrgChartNode owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, OrgChartGroupItem item)
        {
            item.Node = _owner;
            base.InsertItem(index, item);
        }
    }

    public class OrgChartGroupItem
    {
        public object DataItem { get; set; }
        public string Text { get; set; }
        public OrgChartNode Node { get; internal set; }
    }

    public class OrgChartNode : IOrgChartNodeContainer
    {
        public OrgChartNode()
        {
            Nodes = new OrgChartNodeCollection(this);
            GroupItems = new OrgChartGroupItemCollection(this);
        }

        public IOrgChartNodeContainer Parent { get; internal set; }
        public OrgChartNodeCollection Nodes { get; private set; }
        public OrgChartGroupItemCollection GroupItems { get; private set; }
        public object DataItem { get; set; }
        public bool Collapsed { get; set; }
        public bool GroupCollapsed { get; set; }

        public int Level
        {
            get
            {
                var parent = Parent as OrgChartNode;
                return parent == null ? 0 : parent.Level + 1;
            }
        }
    }

    public class OrgChartDrillDownEventArguments : EventArgs
    {
        public OrgChartNode SourceNode { get; set; }
    }

    public class OrgChartNodeDropEventArguments : EventArgs
    {
        public OrgChartNode SourceNode { get; set; }
        public OrgChartNode DestinationNode { get; set; }
    }

    public class OrgChartGroupItemDropEventArguments : EventArgs
    {
        public IList<OrgChartGroupItem> SourceGroupItems { get; set; }
        public OrgChartNode DestinationNode { get; set; }
    }

    public class OrgChartNodeBindingSettings
    {
        public string DataFieldID { get; set; }
        public string DataFieldParentID { get; set; }
        public string DataCollapsedField { get; set; }
        public string DataGroupCollapsedField { get; set; }
        public IEnumerable DataSource { get; set; }
    }

    public class OrgChartGroupItemBindingSettings
    {
        public string DataFieldID { get; set; }
        public string DataFieldNodeID { get; set; }
        public string DataTextField { get; set; }
        public IEnumerable DataSource { get; set; }
    }

    public class OrgChartGroupEnabledBinding
    {
        public OrgChartGroupEnabledBinding()
        {
            NodeBindingSettings = new OrgChartNodeBindingSettings();
            GroupItemBindingSettings = new OrgChartGroupItemBindingSettings();
        }

        public OrgChartNodeBindingSettings NodeBindingSettings { get; private set; }
        public OrgChartGroupItemBindingSettings GroupItemBindingSettings { get; private set; }
    }

    public class RadOrgChart : WebControl, IOrgChartNodeContainer, IPostBackEventHandler
    {
        private const string DrillDownPrefix = "drillDown:";

        public delegate bool OrgChartExpandCollapseNodeCriteria(OrgChartNode node);

        public RadOrgChart()
        {
            Nodes = new OrgChartNodeCollection(this);
            GroupEnabledBinding = new OrgChartGroupEnabledBinding();
        }

        public OrgChartNodeCollection Nodes { get; private set; }
        public OrgChartGroupEnabledBinding GroupEnabledBinding { get; private set; }
        public string DataFieldID { get; set; }
        public string DataFieldParentID { get; set; }
        public string DataTextField { get; set; }
        public string DataCollapsedField { get; set; }
        public IEnumerable DataSource { get; set; }
        public string Skin { get; set; }
        public bool EnableCollapsing { get; set; }
        public bool PersistExpandCollapseState { get; set; }
        public bool EnableDragAndDrop { get; set; }
        public bool EnableDrillDown { get; set; }

        public event EventHandler<OrgChartDrillDownEventArguments> DrillDown;
#pragma warning disable 67
        public event EventHandler<OrgChartNodeDropEventArguments> NodeDrop;
        public event EventHandler<OrgChartGroupItemDropEventArguments> GroupItemDrop;
#pragma warning restore 67

        /// <summary>
        /// Rebuilds the nodes from the group binding when its node data is set, else from the flat binding.
        /// </summary>
        public override void DataBind()
        {
            base.DataBind();
            Nodes.Clear();
            OrgChartNodeBindingSettings nodeSettings = GroupEnabledBinding.NodeBindingSettings;
            if (nodeSettings.DataSource == null)
            {
                if (DataSource != null)
                    BuildNodes(DataSource, DataFieldID, DataFieldParentID, DataCollapsedField, null, DataTextField);
                return;
            }
            Dictionary<object, OrgChartNode> byId = BuildNodes(nodeSettings.DataSource, nodeSettings.DataFieldID,
                nodeSettings.DataFieldParentID, nodeSettings.DataCollapsedField, nodeSettings.DataGroupCollapsedField, null);
            OrgChartGroupItemBindingSettings itemSettings = GroupEnabledBinding.GroupItemBindingSettings;
            if (itemSettings.DataSource == null)
                return;
            foreach (object item in itemSettings.DataSource)
            {
                object nodeId = Eval(item, itemSettings.DataFieldNodeID);
                OrgChartNode node;
                if (nodeId != null && byId.TryGetValue(nodeId, out node))
                    node.GroupItems.Add(new OrgChartGroupItem { DataItem = item, Text = Convert.ToString(Eval(item, itemSettings.DataTextField)) });
            }
        }

        public void ExpandNodes(OrgChartExpandCollapseNodeCriteria criteria)
        {
            foreach (OrgChartNode node in GetAllNodes())
            {
                if (criteria(node))
                    node.Collapsed = false;
            }
        }

        /// <summary>
        /// Every node, depth-first in tree order.
        /// </summary>
        public List<OrgChartNode> GetAllNodes()
        {
            var result = new List<OrgChartNode>();
            AddAll(Nodes, result);
            return result;
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument == null || !eventArgument.StartsWith(DrillDownPrefix, StringComparison.Ordinal))
                return;
            OrgChartNode node = null;
            IOrgChartNodeContainer container = this;
            foreach (string segment in eventArgument.Substring(DrillDownPrefix.Length).Split('.'))
            {
                int index;
                if (container == null || !int.TryParse(segment, out index) || index < 0 || index >= container.Nodes.Count)
                    return;
                node = container.Nodes[index];
                container = node;
            }
            if (node != null && DrillDown != null)
                DrillDown(this, new OrgChartDrillDownEventArguments { SourceNode = node });
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, ("RadOrgChart RadOrgChart_" + Skin + " " + CssClass).Trim());
            Attributes.AddAttributes(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            RenderNodes(writer, Nodes, string.Empty);
            writer.RenderEndTag();
        }

        private void RenderNodes(HtmlTextWriter writer, OrgChartNodeCollection nodes, string pathPrefix)
        {
            if (nodes.Count == 0)
                return;
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            for (int i = 0; i < nodes.Count; i++)
            {
                OrgChartNode node = nodes[i];
                string path = pathPrefix + i;
                writer.AddAttribute(HtmlTextWriterAttribute.Class, EnableCollapsing && node.Collapsed ? "rocNode rocCollapsed" : "rocNode");
                writer.AddAttribute("data-path", path);
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "rocGroup");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                foreach (OrgChartGroupItem item in node.GroupItems)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "rocItem");
                    writer.RenderBeginTag(HtmlTextWriterTag.Div);
                    writer.WriteEncodedText(item.Text ?? string.Empty);
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
                RenderNodes(writer, node.Nodes, path + ".");
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        /// <summary>
        /// One node per data item, under the node whose ID equals its parent ID (a root when that value is
        /// null, 0, empty or not found); with textField set, each node gets one group item for its data item.
        /// Returns the nodes by ID.
        /// </summary>
        private Dictionary<object, OrgChartNode> BuildNodes(IEnumerable data, string idField, string parentField,
            string collapsedField, string groupCollapsedField, string textField)
        {
            var byId = new Dictionary<object, OrgChartNode>();
            var parentIds = new List<KeyValuePair<OrgChartNode, object>>();
            foreach (object item in data)
            {
                var node = new OrgChartNode { DataItem = item, Collapsed = Flag(item, collapsedField), GroupCollapsed = Flag(item, groupCollapsedField) };
                if (textField != null)
                    node.GroupItems.Add(new OrgChartGroupItem { DataItem = item, Text = Convert.ToString(Eval(item, textField)) });
                object id = Eval(item, idField);
                if (id != null && !byId.ContainsKey(id))
                    byId.Add(id, node);
                parentIds.Add(new KeyValuePair<OrgChartNode, object>(node, Eval(item, parentField)));
            }
            foreach (KeyValuePair<OrgChartNode, object> pair in parentIds)
            {
                OrgChartNode parent;
                object parentId = pair.Value;
                bool empty = parentId == null || parentId.Equals(0) || parentId.Equals(string.Empty);
                if (!empty && byId.TryGetValue(parentId, out parent) && parent != pair.Key)
                    parent.Nodes.Add(pair.Key);
                else
                    Nodes.Add(pair.Key);
            }
            return byId;
        }

        private static object Eval(object item, string field)
        {
            return string.IsNullOrEmpty(field) || item == null ? null : DataBinder.GetPropertyValue(item, field);
        }

        private static bool Flag(object item, string field)
        {
            object value = Eval(item, field);
            return value != null && Convert.ToBoolean(value);
        }

        private static void AddAll(OrgChartNodeCollection nodes, List<OrgChartNode> result)
        {
            foreach (OrgChartNode node in nodes)
            {
                result.Add(node);
                AddAll(node.Nodes, result);
            }
        }
    }
}
