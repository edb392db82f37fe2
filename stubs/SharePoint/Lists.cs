// Stands in for SharePoint 2013's lists (Microsoft.SharePoint): lists, fields, views, items and field values kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint
{
    public enum SPListTemplateType
    {
        InvalidType = -1,
        GenericList = 100
    }

    public enum SPFieldType
    {
        Invalid = 0,
        Integer = 1,
        Text = 2,
        Note = 3,
        DateTime = 4,
        Counter = 5,
        Choice = 6,
        Lookup = 7,
        Boolean = 8,
        Number = 9,
        Currency = 10,
        URL = 11,
        Computed = 12,
        Calculated = 17,
        User = 20
    }

    public class SPListCollection : IEnumerable
    {
        private readonly SPWeb web;
        private readonly List<SPList> lists;

        internal SPListCollection(SPWeb web)
        {
            this.web = web;
            lists = web.Site.Data.Lists;
        }

        public int Count
        {
            get { lock (lists) { return lists.Count; } }
        }

        public SPList this[Guid uniqueID]
        {
            get { return Find(l => l.ID == uniqueID) ?? throw new ArgumentException("No list with ID " + uniqueID + "."); }
        }

        public SPList this[string title]
        {
            get { return TryGetList(title) ?? throw new ArgumentException("No list titled '" + title + "'."); }
        }

        public SPList TryGetList(string listTitle)
        {
            return Find(l => string.Equals(l.Title, listTitle, StringComparison.OrdinalIgnoreCase));
        }

        public Guid Add(string title, string description, SPListTemplateType templateType)
        {
            lock (lists)
            {
                if (TryGetList(title) != null)
                {
                    throw new ArgumentException("A list titled '" + title + "' already exists.");
                }
                var list = new SPList(web, title, description);
                lists.Add(list);
                return list.ID;
            }
        }

        public IEnumerator GetEnumerator()
        {
            lock (lists)
            {
                return lists.ToList().GetEnumerator();
            }
        }

        private SPList Find(Func<SPList, bool> match)
        {
            lock (lists)
            {
                return lists.FirstOrDefault(match);
            }
        }
    }

    public class SPList
    {
        private readonly SortedDictionary<int, Dictionary<string, object>> rows = new SortedDictionary<int, Dictionary<string, object>>();
        private int lastItemId;

        internal SPList(SPWeb parentWeb, string title, string description)
        {
            ID = Guid.NewGuid();
            ParentWeb = parentWeb;
            Title = title;
            Description = description;
            Fields = new SPFieldCollection();
            Fields.Add("ID", SPFieldType.Counter, false);
            Fields.Add("Title", SPFieldType.Text, false);
            Views = new SPViewCollection(this);
        }

        public Guid ID { get; private set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public SPWeb ParentWeb { get; private set; }

        public SPFieldCollection Fields { get; private set; }

        public SPViewCollection Views { get; private set; }

        /// <summary>A fresh copy of every saved item, ordered by ID.</summary>
        public SPListItemCollection Items
        {
            get
            {
                lock (rows)
                {
                    return new SPListItemCollection(rows.Select(r => new SPListItem(this, r.Key, r.Value)).ToList());
                }
            }
        }

        public SPListItemCollection GetItems(SPView view)
        {
            var items = Items.Cast<SPListItem>();
            return new SPListItemCollection((view.RowLimit == 0 ? items : items.Take((int)view.RowLimit)).ToList());
        }

        public SPListItem AddItem()
        {
            return new SPListItem(this, 0, new Dictionary<string, object>());
        }

        public SPListItem GetItemById(int id)
        {
            lock (rows)
            {
                if (!rows.TryGetValue(id, out Dictionary<string, object> values))
                {
                    throw new ArgumentException("Item does not exist: " + id + ".");
                }
                return new SPListItem(this, id, values);
            }
        }

        public bool DoesUserHavePermissions(SPBasePermissions permissionMask)
        {
            return ParentWeb.DoesUserHavePermissions(permissionMask);
        }

        public void Update()
        {
            // Title, fields and views are kept as they are set.
        }

        /// <summary>Saves the item's values, giving a new item the next ID; returns that ID.</summary>
        internal int Save(int id, Dictionary<string, object> values)
        {
            lock (rows)
            {
                if (id == 0)
                {
                    id = ++lastItemId;
                }
                else if (!rows.ContainsKey(id))
                {
                    throw new ArgumentException("Item does not exist: " + id + ". It may have been deleted.");
                }
                rows[id] = new Dictionary<string, object>(values);
                return id;
            }
        }

        internal void Remove(int id)
        {
            lock (rows)
            {
                if (!rows.Remove(id))
                {
                    throw new ArgumentException("Item does not exist: " + id + ".");
                }
            }
        }
    }

    public class SPListItem
    {
        private readonly Dictionary<string, object> values;

        internal SPListItem(SPList list, int id, Dictionary<string, object> values)
        {
            ParentList = list;
            ID = id;
            this.values = new Dictionary<string, object>(values);
        }

        public int ID { get; private set; }

        public string Title
        {
            get { return this["Title"]?.ToString(); }
        }

        public SPList ParentList { get; private set; }

        public SPFieldCollection Fields
        {
            get { return ParentList.Fields; }
        }

        /// <summary>A field's value by internal name or title; unsaved until Update.</summary>
        public object this[string fieldName]
        {
            get
            {
                SPField field = Fields[fieldName];
                if (field.Type == SPFieldType.Counter)
                {
                    return ID;
                }
                return values.TryGetValue(field.InternalName, out object value) ? value : null;
            }
            set
            {
                SPField field = Fields[fieldName];
                if (field.Type == SPFieldType.Counter)
                {
                    throw new ArgumentException("Field '" + fieldName + "' is read-only.");
                }
                // As SharePoint does, an empty text is kept as no value.
                values[field.InternalName] = "".Equals(value) ? null : value;
            }
        }

        public void Update()
        {
            ID = ParentList.Save(ID, values);
        }

        public void Delete()
        {
            ParentList.Remove(ID);
        }
    }

    public class SPListItemCollection : IEnumerable
    {
        private readonly List<SPListItem> items;

        internal SPListItemCollection(List<SPListItem> items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public SPListItem this[int index]
        {
            get { return items[index]; }
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class SPView
    {
        internal SPView(SPList list, string title, uint rowLimit)
        {
            ID = Guid.NewGuid();
            ParentList = list;
            Title = title;
            RowLimit = rowLimit;
        }

        public Guid ID { get; private set; }

        public string Title { get; set; }

        public SPList ParentList { get; private set; }

        /// <summary>How many items the view returns; 0 returns all.</summary>
        public uint RowLimit { get; set; }
    }

    public class SPViewCollection : IEnumerable
    {
        private readonly SPList list;
        private readonly List<SPView> views = new List<SPView>();

        internal SPViewCollection(SPList list)
        {
            this.list = list;
        }

        public SPView this[Guid guid]
        {
            get
            {
                lock (views)
                {
                    return views.FirstOrDefault(v => v.ID == guid) ?? throw new ArgumentException("No view with ID " + guid + ".");
                }
            }
        }

        public SPView Add(string strViewName, uint iRowLimit)
        {
            var view = new SPView(list, strViewName, iRowLimit);
            lock (views)
            {
                views.Add(view);
            }
            return view;
        }

        public IEnumerator GetEnumerator()
        {
            lock (views)
            {
                return views.ToList().GetEnumerator();
            }
        }
    }

    public class SPFieldCollection : IEnumerable
    {
        private readonly List<SPField> fields = new List<SPField>();

        internal SPFieldCollection()
        {
        }

        public int Count
        {
            get { lock (fields) { return fields.Count; } }
        }

        /// <summary>The field with this internal name or, failing that, this title.</summary>
        public SPField this[string strDisplayName]
        {
            get { return Find(strDisplayName) ?? throw new ArgumentException("No field named '" + strDisplayName + "'."); }
        }

        public SPField GetFieldByInternalName(string strName)
        {
            lock (fields)
            {
                return fields.FirstOrDefault(f => f.InternalName == strName) ?? throw new ArgumentException("No field with internal name '" + strName + "'.");
            }
        }

        public bool ContainsField(string fieldName)
        {
            return Find(fieldName) != null;
        }

        /// <summary>Adds a field whose internal name is its display name; returns that name.</summary>
        public string Add(string strDisplayName, SPFieldType type, bool bRequired)
        {
            SPField field;
            switch (type)
            {
                case SPFieldType.Text: field = new SPFieldText(); break;
                case SPFieldType.Note: field = new SPFieldMultiLineText(); break;
                case SPFieldType.Lookup: field = new SPFieldLookup(); break;
                case SPFieldType.URL: field = new SPFieldUrl(); break;
                case SPFieldType.Computed: field = new SPFieldComputed(); break;
                case SPFieldType.Calculated: field = new SPFieldCalculated(); break;
                default: field = new SPField(); break;
            }
            field.InternalName = field.Title = strDisplayName;
            field.Type = type;
            field.Required = bRequired;
            lock (fields)
            {
                if (Find(strDisplayName) != null)
                {
                    throw new ArgumentException("A field named '" + strDisplayName + "' already exists.");
                }
                fields.Add(field);
            }
            return strDisplayName;
        }

        public string AddLookup(string displayName, Guid lookupListId, bool bRequired)
        {
            string name = Add(displayName, SPFieldType.Lookup, bRequired);
            ((SPFieldLookup)GetFieldByInternalName(name)).LookupList = lookupListId.ToString("B");
            return name;
        }

        public IEnumerator GetEnumerator()
        {
            lock (fields)
            {
                return fields.ToList().GetEnumerator();
            }
        }

        private SPField Find(string name)
        {
            lock (fields)
            {
                return fields.FirstOrDefault(f => f.InternalName == name)
                    ?? fields.FirstOrDefault(f => string.Equals(f.Title, name, StringComparison.OrdinalIgnoreCase));
            }
        }
    }

    public class SPField
    {
        public string InternalName { get; internal set; }

        public string Title { get; set; }

        public SPFieldType Type { get; internal set; }

        public string TypeAsString
        {
            get { return Type.ToString(); }
        }

        public bool Required { get; set; }

        public bool ReadOnlyField
        {
            get { return Type == SPFieldType.Counter; }
        }

        public void Update()
        {
            // Field settings are kept as they are set.
        }
    }

    public class SPFieldText : SPField
    {
    }

    public class SPFieldMultiLineText : SPField
    {
    }

    public class SPFieldUrl : SPField
    {
    }

    public class SPFieldComputed : SPField
    {
    }

    public class SPFieldLookup : SPField
    {
        /// <summary>The looked-up list's ID as a braced Guid string.</summary>
        public string LookupList { get; set; }

        public string LookupField { get; set; } = "Title";
    }

    public class SPFieldCalculated : SPField
    {
        public string Formula { get; set; }

        /// <summary>A stored calculated value "type;#value" gives "value"; any other text is returned whole.</summary>
        public string GetFieldValueForEdit(object value)
        {
            string text = value?.ToString();
            int mark = text == null ? -1 : text.IndexOf(";#", StringComparison.Ordinal);
            return mark < 0 ? text : text.Substring(mark + 2);
        }
    }

    /// <summary>A lookup value "id;#text" or a plain "id".</summary>
    public class SPFieldLookupValue
    {
        public SPFieldLookupValue(int lookupId, string lookupValue)
        {
            LookupId = lookupId;
            LookupValue = lookupValue;
        }

        public SPFieldLookupValue(string fieldValue)
        {
            if (string.IsNullOrEmpty(fieldValue))
            {
                return;
            }
            int mark = fieldValue.IndexOf(";#", StringComparison.Ordinal);
            if (!int.TryParse(mark < 0 ? fieldValue : fieldValue.Substring(0, mark), out int id))
            {
                throw new ArgumentException("Not a lookup value: '" + fieldValue + "'.");
            }
            LookupId = id;
            LookupValue = mark < 0 ? null : fieldValue.Substring(mark + 2);
        }

        public int LookupId { get; set; }

        public string LookupValue { get; private set; }

        public override string ToString()
        {
            return LookupId + ";#" + LookupValue;
        }
    }

    /// <summary>A link value "url, description".</summary>
    public class SPFieldUrlValue
    {
        public SPFieldUrlValue()
        {
        }

        public SPFieldUrlValue(string fieldValue)
        {
            if (fieldValue == null)
            {
                return;
            }
            int mark = fieldValue.IndexOf(", ", StringComparison.Ordinal);
            Url = mark < 0 ? fieldValue : fieldValue.Substring(0, mark);
            Description = mark < 0 ? null : fieldValue.Substring(mark + 2);
        }

        public string Url { get; set; }

        public string Description { get; set; }

        public override string ToString()
        {
            return Description == null ? Url : Url + ", " + Description;
        }
    }
}
