using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Jalvitor.OrgChart.Configuration;
using Jalvitor.OrgChart.Extensions;
using Jalvitor.OrgChart.Model;
using Jalvitor.OrgChart.Properties;
using ListItemExtensions;
using OrgChartCaching;
using OrgChartData;

namespace ListProvisioning
{
    /// <summary>
    /// The people kept in a SharePoint list, one item per person, the manager a lookup to an item
    /// of the same list. Also provisions such a list.
    /// </summary>
    internal class ListProvider : OrgChartCache, IOrgChartDataProvider
    {
        private ListDataSourceSettings Settings
        {
            get { return Configuration.ListDataSourceSettings; }
        }

        protected override Dictionary<string, PersonInfo> GetPersonsInternal()
        {
            return WithList(list => BuildPersons(ReadPersons(list)));
        }

        protected override GroupsAndPersons GetGroupsAndPersonsInternal()
        {
            return WithList(list => BuildGroupsAndPersons(ReadPersons(list)));
        }

        public List<PersonInfo> FindEmployeesInDataSource(string keyword)
        {
            return WithList(list => ReadPersons(list).Where(x => MatchesQuery(x, keyword)).ToList());
        }

        /// <summary>
        /// Null when the list holds no item with this id.
        /// </summary>
        public OrgChartItem GetOrgChartItemById(string id)
        {
            return WithList(list =>
            {
                var item = FindItem(list, id);
                return item != null ? item.ListItemToOrgChartItem(Configuration.FieldsMapping) : null;
            });
        }

        public void AddNewPerson(OrgChartItem item)
        {
            Change(list =>
            {
                var listItem = list.AddItem();
                listItem.CopyFieldValues(item);
                listItem.Update();
            });
        }

        public void UpdatePerson(OrgChartItem item)
        {
            Change(list =>
            {
                var listItem = GetItem(list, item.ID);
                listItem.CopyFieldValues(item);
                listItem.Update();
            });
        }

        public void UpdatePersonManager(string manageeId, string managerId)
        {
            Change(list =>
            {
                var listItem = GetItem(list, manageeId);
                GetItem(list, managerId);
                listItem[Configuration.ItemManagerMapping.InternalFieldName] = managerId;
                listItem.Update();
            });
        }

        public void DeletePerson(string id)
        {
            Change(list => GetItem(list, id).Delete());
        }

        public bool DoesUserHasEditPermissions()
        {
            return WithList(list => list.DoesUserHavePermissions(SPBasePermissions.EditListItems));
        }

        /// <summary>
        /// Creates the list named by NewListName with a field for each mapping it lacks (a lookup
        /// to the list itself for lookup mappings), adds the demo people when FillTestData is set,
        /// and returns the new list's id.
        /// </summary>
        public static string CreateListId(OrgChartConfiguration configuration)
        {
            var settings = configuration.ListDataSourceSettings;
            using (var site = new SPSite(GetWebUrl(settings)))
            using (var web = site.OpenWeb())
            {
                var listId = web.Lists.Add(settings.NewListName, string.Empty, SPListTemplateType.GenericList);
                var list = web.Lists[listId];
                foreach (var mapping in configuration.FieldsMapping.Where(x => x.InternalFieldName.Length > 0 && !list.Fields.ContainsField(x.InternalFieldName)))
                {
                    SPFieldType type;
                    if (!Enum.TryParse(mapping.FieldType.Replace("SPField", string.Empty), true, out type))
                    {
                        type = SPFieldType.Text;
                    }
                    if (type == SPFieldType.Lookup)
                    {
                        list.Fields.AddLookup(mapping.InternalFieldName, listId, false);
                    }
                    else
                    {
                        list.Fields.Add(mapping.InternalFieldName, type, false);
                    }
                }
                list.Update();
                if (settings.FillTestData)
                {
                    AddDemoPeople(list, configuration.ItemManagerMapping.InternalFieldName);
                }
                return listId.ToString();
            }
        }

        /// <summary>
        /// The demo data's first line names the fields; each further line is a person whose
        /// manager column holds the Title of a person above.
        /// </summary>
        private static void AddDemoPeople(SPList list, string managerField)
        {
            var demoData = SPFarm.Local.BuildVersion.Major >= 15 ? Resources.DemoDataSP2013 : Resources.DemoData;
            var lines = demoData.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            var fields = lines[0].Split('|');
            var ids = new Dictionary<string, int>();
            foreach (var values in lines.Skip(1).Select(x => x.Split('|')))
            {
                var item = list.AddItem();
                for (var i = 0; i < fields.Length; i++)
                {
                    if (fields[i] != managerField)
                    {
                        item[fields[i]] = values[i];
                    }
                    else if (values[i].Length > 0)
                    {
                        item[fields[i]] = new SPFieldLookupValue(ids[values[i]], values[i]).ToString();
                    }
                }
                item.Update();
                ids[item.Title] = item.ID;
            }
        }

        private static string GetWebUrl(ListDataSourceSettings settings)
        {
            return string.IsNullOrEmpty(settings.WebUrl) ? SPContext.Current.Web.Url : settings.WebUrl;
        }

        private T WithList<T>(Func<SPList, T> action)
        {
            Jalvitor.OrgChart.Utils.LicenseManager.ThrowIfIsInvalid();
            using (var site = new SPSite(GetWebUrl(Settings)))
            using (var web = site.OpenWeb())
            {
                return action(web.Lists[new Guid(Settings.ListId)]);
            }
        }

        private void Change(Action<SPList> action)
        {
            WithList(list =>
            {
                action(list);
                return true;
            });
            ResetCache();
        }

        /// <summary>
        /// The list's items, or the items of the configured view.
        /// </summary>
        private IEnumerable<PersonInfo> ReadPersons(SPList list)
        {
            var items = string.IsNullOrEmpty(Settings.ViewID) ? list.Items : list.GetItems(list.Views[new Guid(Settings.ViewID)]);
            return items.ToPersonInfos(Configuration.FieldsMapping);
        }

        /// <summary>
        /// Null when the id is no item's; GetItemById throws ArgumentException for a missing item.
        /// </summary>
        private static SPListItem FindItem(SPList list, string id)
        {
            int itemId;
            if (int.TryParse(id, out itemId))
            {
                try
                {
                    return list.GetItemById(itemId);
                }
                catch (ArgumentException)
                {
                }
            }
            return null;
        }

        private static SPListItem GetItem(SPList list, string id)
        {
            var item = FindItem(list, id);
            if (item == null)
            {
                throw new Jalvitor.OrgChart.Exceptions.OrgChartDataProviderException(string.Format(Jalvitor.OrgChart.Utils.Translate.FormatPersonNotFoundInTheDataSource, id));
            }
            return item;
        }
    }
}
