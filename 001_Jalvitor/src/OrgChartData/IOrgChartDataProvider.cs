using System;
using System.Collections.Generic;
using Jalvitor.OrgChart.Configuration;
using Jalvitor.OrgChart.Model;
using Telerik.Web.UI;

namespace OrgChartData
{
    /// <summary>
    /// A source of org chart people: a SharePoint list or the user profiles.
    /// </summary>
    internal interface IOrgChartDataProvider : IDisposable
    {
        OrgChartConfiguration Configuration { get; set; }

        bool IsCacheEnabled { get; set; }

        Dictionary<string, PersonInfo> GetPersons(bool forceRefresh);

        GroupsAndPersons GetGroupsAndPersons(bool forceRefresh);

        List<PersonInfo> FindEmployeesInTree(string query);

        List<PersonInfo> FindEmployeesInDataSource(string keyword);

        void PushTreeSearchData(IEnumerable<OrgChartNode> orgChartNodes);

        void EraseCache();

        OrgChartItem GetOrgChartItemById(string id);

        void AddNewPerson(OrgChartItem item);

        void UpdatePerson(OrgChartItem item);

        void UpdatePersonManager(string manageeId, string managerId);

        void DeletePerson(string id);

        bool DoesUserHasEditPermissions();
    }
}
