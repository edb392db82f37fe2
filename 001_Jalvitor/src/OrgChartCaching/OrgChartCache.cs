/*
 * Caches an org chart's people, and optionally their groups, for each configuration and current
 * user in two layers: fields on the instance and an entry in the ASP.NET cache. GetPersons and
 * GetGroupsAndPersons return the instance copy when one is set. Otherwise LoadPersons or
 * LoadGroupsAndPersons read the shared entry, and on a miss call the virtual GetPersonsInternal or
 * GetGroupsAndPersonsInternal and save what they return. BuildPersons and BuildGroupsAndPersons
 * turn a flat list into the filtered people reached from each root, and the second also assigns
 * group ids. A second entry, filled by PushTreeSearchData from rendered nodes, is what
 * FindEmployeesInTree searches. Every key needs SPContext.Current, HttpContext.Current and a set
 * Configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvitor.OrgChart.Model;
using Jalvitor.OrgChart.Configuration;
using Jalvitor.OrgChart.Evaluation;
using Jalvitor.OrgChart.Resources2;
using Microsoft.SharePoint;
using System.Web;
using Telerik.Web.UI;
using System.Web.Caching;
using Jalvitor.OrgChart.Utils;
using UserExtensions;
using OrgChartExtensions;
using StringExtensions;

namespace OrgChartCaching
{
    /// <summary>
    /// Derived classes supply data through the two virtual Internal methods, since the base
    /// versions return empty results.
    /// </summary>
    class OrgChartCache
    {
        protected const string TreeSearchCachePrefix = "OrgChartTreeSearchCache";

        private const string WithoutSubordinateMarker = "#without subordinate#";

        private const string RootMarker = "#root#";

        /// <summary>
        /// Leaf children whose sibling-leaf count is above this value share one group keyed by
        /// their parent, so the chart bunches them instead of drawing each alone.
        /// </summary>
        private const int GroupingLevelThreshold = 2;

        private const string UsersCachePrefix = "OrgChartUsers";

        /// <summary>
        /// Evaluates the configuration's filtration rule per person and parses the root node rule
        /// into conditions.
        /// </summary>
        protected EvaluationClient Client;

        /// <summary>
        /// Instance copy of the last loaded persons; null until the first load and again after
        /// ResetCache.
        /// </summary>
        protected Dictionary<string, PersonInfo> CachedPersons;

        /// <summary>
        /// Instance copy of the last loaded groups and persons, kept and cleared the same way as
        /// CachedPersons.
        /// </summary>
        protected GroupsAndPersons CachedGroupsAndPersons;

        private OrgChartConfiguration configuration;

        public OrgChartConfiguration Configuration
        {
            get
            {
                return configuration;
            }
            set
            {
                configuration = value;
            }
        }

        private bool? isCacheEnabled;

        /// <summary>
        /// Follows the configuration's setting until set. When off, every load reads the data
        /// source again.
        /// </summary>
        public bool IsCacheEnabled
        {
            // With no explicit value and no Configuration, caching counts as off.
            get { return isCacheEnabled ?? (Configuration != null && Configuration.IsCacheEnabled); }
            set { isCacheEnabled = value; }
        }

        public OrgChartCache()
        {
            Client = new EvaluationClient();
        }

        /// <summary>
        /// Store data which required to build tree using
        /// Telerik.Web.UI.OrgChartNode.CreateNodes(products, Page);
        /// Data contains only nodes which are in the root
        /// </summary>
        private string GetTreeSearchCacheKey()
        {
            var userLogin = WebUserExtensions.GetCurrentUserLogin(SPContext.Current.Web).Replace('\\', '_');

            return string.Format(NativeMemoryHelper.DecodePayloadString(3434), NativeMemoryHelper.DecodePayloadString(3460), Configuration.ConfigKey, userLogin);
        }

        /// <summary>
        /// Store complete users data
        /// </summary>
        private string GetUsersCacheKey()
        {
            var userLogin = WebUserExtensions.GetCurrentUserLogin(SPContext.Current.Web).Replace('\\', '_');

            // One key serves both the persons dictionary and the GroupsAndPersons object, so
            // whichever was saved last occupies it.
            return String.Format(NativeMemoryHelper.DecodePayloadString(3510), NativeMemoryHelper.DecodePayloadString(3536), Configuration.ConfigKey, userLogin);
        }

        /// <summary>
        /// Flattens the group items of each given node into one list, stamping every person with
        /// the path of the node it sits in, and stores that list for FindEmployeesInTree.
        /// </summary>
        public void PushTreeSearchData(IEnumerable<OrgChartNode> orgChartNodes)
        {
            // The whole body runs only when VerifyPayloadHeader(40) returns true; otherwise the
            // existing entry is left as it is.
            if (NativeMemoryHelper.VerifyPayloadHeader(40))
            {
                var persons = new List<PersonInfo>();

                foreach (var root in orgChartNodes)
                {
                    foreach (var groupItem in root.GroupItems)
                    {
                        var person = (PersonInfo)groupItem.DataItem;

                        person.HierarchicalId = OrgChartNodeExtensions.GetNodePath(root);

                        persons.Add(person);
                    }
                }

                // Cache.Add does not replace an item already under the key, so the old entry is
                // removed first.
                HttpContext.Current.Cache.Remove(GetTreeSearchCacheKey());

                HttpContext.Current.Cache.Add(GetTreeSearchCacheKey(), persons, null, GetCacheExpiration(), Cache.NoSlidingExpiration, CacheItemPriority.Normal, null);
            }
        }

        /// <summary>
        /// Returns the stored tree people whose fields contain the query, in stored order; if the
        /// entry is missing or expired it logs a warning and returns an empty list.
        /// </summary>
        public List<PersonInfo> FindEmployeesInTree(string query)
        {
            var result = new List<PersonInfo>();

            var cachedData = HttpContext.Current.Cache.Get(GetTreeSearchCacheKey());

            if (cachedData == null)
                Logger.LogWarning(NativeMemoryHelper.DecodePayloadString(3566));

            var persons = cachedData != null ? (IEnumerable<PersonInfo>)cachedData :
                new List<PersonInfo>();

            foreach (var person in persons)
            {
                if (MatchesQuery(person, query))
                {
                    result.Add(person);
                }
            }

            return result;
        }

        /// <summary>
        /// A person matches when any one of seven fields contains the query, ignoring case.
        /// </summary>
        protected static bool MatchesQuery(PersonInfo person, string query)
        {
            return StringExtensions2.ContainsIgnoreCase(person.FullName, query)
                    || StringExtensions2.ContainsIgnoreCase(person.Department, query)
                    || StringExtensions2.ContainsIgnoreCase(person.Title, query)
                    || StringExtensions2.ContainsIgnoreCase(person.Office, query)
                    || StringExtensions2.ContainsIgnoreCase(person.WorkEmail, query)
                    || StringExtensions2.ContainsIgnoreCase(person.WorkPhone, query)
                    || StringExtensions2.ContainsIgnoreCase(person.CellPhone, query);
        }

        /// <summary>
        /// Recursive function which finds all subordinates of user with userId
        /// </summary>
        /// <param name="userId"></param>
        protected void AddSubordinateUsers(Dictionary<string, PersonInfo> usersToInit, ILookup<string, PersonInfo> usersLookup, string userId)
        {
            // The lookup is keyed by manager, and a key with no entries yields an empty sequence,
            // so recursion ends at leaves. The ContainsKey check also ends cycles: if A manages B
            // and B manages A, starting from root A adds B, then finds A already present and
            // stops.
            foreach (var x in usersLookup[userId])
            {
                if (!usersToInit.ContainsKey(x.Id))
                {
                    usersToInit.Add(x.Id, x);

                    AddSubordinateUsers(usersToInit, usersLookup, x.Id);
                }
            }
        }

        /// <summary>
        /// Assigns person to a group, then recurses into each child not already placed. A child
        /// with subordinates gets level 0; a leaf child gets the number of its leaf siblings. With
        /// two leaf children and one manager child, each leaf gets level 2, which is not above the
        /// threshold, so each keeps its own group; with three leaves the level is 3 and they share
        /// their parent's group.
        /// </summary>
        protected void InitializeGroupHierarchy(Dictionary<string, PersonInfo> usersToInit, Dictionary<string, OrgChartGroup> groupsToInit, ILookup<string, PersonInfo> personsLookup,
            PersonInfo person, PersonInfo parentPerson, IEnumerable<PersonInfo> childPersons, int hierarchyLevel)
        {
            if (NativeMemoryHelper.VerifyPayloadHeader(44))
            {
                // Deferred query: it is enumerated again for each child, and the count below
                // re-enumerates it for every leaf child.
                var childrenWithSubordinates = childPersons.Select(x => new KeyValuePair<PersonInfo, IEnumerable<PersonInfo>>(x, personsLookup[x.Id]));

                var group = GetOrCreateGroup(groupsToInit,
                    childPersons.Count(), person, parentPerson, hierarchyLevel);

                // Set even when the group already existed, which is how leaf siblings end up
                // sharing one id.
                person.GroupID = group.Id;

                foreach (var child in childrenWithSubordinates)
                {
                    var childPerson = child.Key;

                    var childSubordinates = child.Value;

                    if (!usersToInit.ContainsKey(childPerson.Id))
                    {
                        usersToInit.Add(childPerson.Id, childPerson);

                        var subordinatesCount = childSubordinates.Count();

                        var childLevel = 0;

                        if (subordinatesCount == 0)
                        {
                            childLevel = childrenWithSubordinates.Where(x => x.Value.Count() == 0).Count();
                        }

                        InitializeGroupHierarchy(usersToInit, groupsToInit, personsLookup,
                            childPerson, person, childSubordinates, childLevel);
                    }
                }
            }
        }

        /// <summary>
        /// Beyond the threshold, a non-root leaf gets an id built from its parent's Id and Manager
        /// plus a marker, identical for all such siblings; every other person gets an id from its
        /// own Id and Manager.
        /// </summary>
        protected string BuildGroupId(bool hasChilds, PersonInfo person, PersonInfo parentPerson, int hierarchyLevel)
        {
            var isRoot = parentPerson == null;

            if (!hasChilds && !isRoot && hierarchyLevel > GroupingLevelThreshold)
            {
                return string.Format(NativeMemoryHelper.DecodePayloadString(3616), parentPerson.Id, parentPerson.Manager, NativeMemoryHelper.DecodePayloadString(3642));
            }

            return string.Format(NativeMemoryHelper.DecodePayloadString(3688), person.Id, person.Manager);
        }

        /// <summary>
        /// A root's parent group id is the empty string; any other person's is built from its
        /// parent's Id and Manager.
        /// </summary>
        private string BuildParentGroupId(PersonInfo person, PersonInfo parentPerson)
        {
            var isRoot = parentPerson == null;

            if (!isRoot)
            {
                return String.Format(NativeMemoryHelper.DecodePayloadString(3706), parentPerson.Id, parentPerson.Manager);
            }

            return String.Empty;
        }

        /// <summary>
        /// Check if such group is already exists, otherwise create new group
        /// </summary>
        /// <param name="groupsToInit"></param>
        /// <param name="childs"></param>
        /// <param name="person"></param>
        /// <param name="parentPerson"></param>
        protected OrgChartGroup GetOrCreateGroup(Dictionary<string, OrgChartGroup> groupsToInit, int childs, PersonInfo person, PersonInfo parentPerson, int hierarchyLevel)
        {
            // An existing group is returned unchanged, so the ParentId set when it was first
            // created is kept.
            var hasChilds = childs != 0;

            var groupId = BuildGroupId(hasChilds, person, parentPerson, hierarchyLevel);

            if (groupsToInit.ContainsKey(groupId))
            {
                return groupsToInit[groupId];
            }

            var parentGroupId = BuildParentGroupId(person, parentPerson);

            var group = new OrgChartGroup
            {
                Id = groupId,
                ParentId = parentGroupId
            };

            groupsToInit.Add(groupId, group);

            return group;
        }

        /// <summary>
        /// Always 02:00 local time on the next calendar day: a call at 23:30 expires after two and
        /// a half hours, a call at 00:10 after nearly twenty-six.
        /// </summary>
        protected DateTime GetCacheExpiration()
        {
            var tomorrow = DateTime.Now.AddDays(1);

            return new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 2, 0, 0);
        }

        /// <summary>
        /// Every condition must hold, ignoring case, against Id, Title or Department, chosen by the
        /// decoded key; an unknown key throws NotSupportedException, and an empty set of conditions
        /// matches everyone.
        /// </summary>
        protected bool MatchesConditions(PersonInfo person, Dictionary<string, string> conditions)
        {
            foreach (var condition in conditions)
            {
                var key = condition.Key;

                if (key == NativeMemoryHelper.DecodePayloadString(3724))
                {
                    if (!person.Id.Equals(condition.Value, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
                else if (key == NativeMemoryHelper.DecodePayloadString(3732))
                {
                    if (!person.Title.Equals(condition.Value, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
                else if (key == NativeMemoryHelper.DecodePayloadString(3752))
                {
                    if (!person.Department.Equals(condition.Value, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
                else
                {
                    throw new NotSupportedException(NativeMemoryHelper.DecodePayloadString(3776));
                }
            }

            return true;
        }

        /// <summary>
        /// Base source of persons; returns an empty dictionary, which LoadPersons would still
        /// cache.
        /// </summary>
        protected virtual Dictionary<string, PersonInfo> GetPersonsInternal()
        {
            return new Dictionary<string, PersonInfo>();
        }

        protected virtual GroupsAndPersons GetGroupsAndPersonsInternal()
        {
            return new GroupsAndPersons();
        }

        public Dictionary<string, PersonInfo> GetPersons()
        {
            return GetPersons(false);
        }

        public Dictionary<string, PersonInfo> GetPersons(bool forceRefresh)
        {
            // The license check runs before the instance copy is returned, so every call pays it.
            LicenseManager.ThrowIfIsInvalid();

            // Once the instance copy is set, it is returned unless forceRefresh is true.
            if (CachedPersons != null && !forceRefresh)
            {
                return CachedPersons;
            }

            CachedPersons = LoadPersons(forceRefresh);
            return CachedPersons;
        }

        public GroupsAndPersons GetGroupsAndPersons()
        {
            return GetGroupsAndPersons(false);
        }

        public GroupsAndPersons GetGroupsAndPersons(bool forceRefresh)
        {
            LicenseManager.ThrowIfIsInvalid();

            if (CachedGroupsAndPersons != null && !forceRefresh)
            {
                return CachedGroupsAndPersons;
            }

            CachedGroupsAndPersons = LoadGroupsAndPersons(forceRefresh);
            return CachedGroupsAndPersons;
        }

        /// <summary>
        /// When caching is off, this acts as a forced refresh. A null or wrong-typed shared entry
        /// counts as empty, while an empty dictionary counts as a hit. Freshly loaded data is saved
        /// to the shared cache even when caching is off.
        /// </summary>
        protected Dictionary<string, PersonInfo> LoadPersons(bool forceRefresh)
        {
            var persons  = new Dictionary<string, PersonInfo>();
            var emptyCache = false;
            forceRefresh = forceRefresh || !IsCacheEnabled;

            if (!forceRefresh)
            {
                persons = GetPersonsFromCache(GetUsersCacheKey());
                emptyCache = persons == null;
            }

            if (forceRefresh || emptyCache)
            {
                persons = GetPersonsInternal();
                SaveToCache(persons);
            }

            return persons;
        }

        /// <summary>
        /// A bare persons dictionary under the shared key is a miss here, so loading groups
        /// replaces it with a GroupsAndPersons object, which GetPersonsFromCache can still serve.
        /// </summary>
        protected GroupsAndPersons LoadGroupsAndPersons(bool forceRefresh)
        {
            var groupsAndUsers = new GroupsAndPersons();
            var emptyCache = false;
            forceRefresh = forceRefresh || !IsCacheEnabled;

            if (!forceRefresh)
            {
                groupsAndUsers = GetGroupsAndPersonsFromCache(GetUsersCacheKey());
                emptyCache = groupsAndUsers == null;
            }

            if (forceRefresh || emptyCache)
            {
                groupsAndUsers = GetGroupsAndPersonsInternal();

                SaveToCache(groupsAndUsers);
            }

            return groupsAndUsers;
        }

        /// <summary>
        /// Returns null for a missing entry so LoadPersons reloads from the source.
        /// </summary>
        protected Dictionary<string, PersonInfo> GetPersonsFromCache(string cacheKey)
        {
            var cachedData = HttpContext.Current.Cache.Get(cacheKey);

            if (cachedData == null)
            {
                return null;
            }

            var isPersons = cachedData is Dictionary<string, PersonInfo>;
            var isGroupsAndPersons = cachedData is GroupsAndPersons;

            // A GroupsAndPersons entry under the shared key gives its persons; anything else is
            // a miss.
            if (!isPersons && !isGroupsAndPersons)
            {
                return null;
            }

            return !isPersons ? ((GroupsAndPersons)cachedData).Persons : (Dictionary<string, PersonInfo>)cachedData;
        }

        protected GroupsAndPersons GetGroupsAndPersonsFromCache(string cacheKey)
        {
            var cachedData = HttpContext.Current.Cache.Get(cacheKey);

            // Any object other than GroupsAndPersons, including a persons dictionary, reads as
            // null.
            return (cachedData is GroupsAndPersons) ? (GroupsAndPersons)cachedData : null;
        }

        /// <summary>
        /// Removes then adds, because Cache.Add keeps an existing item; the entry expires at 02:00
        /// the next day with no sliding renewal.
        /// </summary>
        protected void SaveToCache(object data)
        {
            HttpContext.Current.Cache.Remove(GetUsersCacheKey());

            HttpContext.Current.Cache.Add(GetUsersCacheKey(), data, null, GetCacheExpiration(), Cache.NoSlidingExpiration, CacheItemPriority.Normal, null);
        }

        /// <summary>
        /// Keeps the people that pass the filtration rule and walks down from each root the root
        /// rule picks; with no root rule, the people whose manager is not among them are roots.
        /// </summary>
        protected Dictionary<string, PersonInfo> BuildPersons(IEnumerable<PersonInfo> source)
        {
            var persons = new Dictionary<string, PersonInfo>();
            // Each root is already in persons before the walk starts, so AddSubordinateUsers only
            // adds people below it.
            WalkFromRoots(source, persons, (root, lookup) => AddSubordinateUsers(persons, lookup, root.Id));
            return persons;
        }

        /// <summary>
        /// The same people as BuildPersons, gathered in groups from each root down.
        /// </summary>
        protected GroupsAndPersons BuildGroupsAndPersons(IEnumerable<PersonInfo> source)
        {
            var persons = new Dictionary<string, PersonInfo>();
            var groups = new Dictionary<string, OrgChartGroup>();
            // Roots start with no parent, level 0, and their direct reports taken from the lookup.
            WalkFromRoots(source, persons, (root, lookup) => InitializeGroupHierarchy(persons, groups, lookup, root, null, lookup[root.Id], 0));
            return new GroupsAndPersons { Groups = groups.Values.ToList(), Persons = persons };
        }

        /// <summary>
        /// Filters the source by the filtration rule, indexes it by manager and runs walk from each
        /// root. Roots already reached from an earlier root are skipped, so each person is placed
        /// once.
        /// </summary>
        private void WalkFromRoots(IEnumerable<PersonInfo> source, Dictionary<string, PersonInfo> persons, Action<PersonInfo, ILookup<string, PersonInfo>> walk)
        {
            var filtered = source.Where(x => Client.Matches(Configuration.FiltrationRule, x)).ToList();
            // A null manager is indexed under the empty string, and managers match ids ignoring
            // case.
            var lookup = filtered.ToLookup(x => x.Manager ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            // The Where is evaluated lazily during iteration, so a root that an earlier walk
            // already added is seen and skipped.
            foreach (var root in GetRoots(filtered).Where(x => !persons.ContainsKey(x.Id)))
            {
                persons.Add(root.Id, root);
                walk(root, lookup);
            }
        }

        private IEnumerable<PersonInfo> GetRoots(List<PersonInfo> persons)
        {
            if (!string.IsNullOrEmpty(Configuration.RootNodeRule))
            {
                var conditions = Client.GetConditions(Configuration.RootNodeRule);
                return persons.Where(x => MatchesConditions(x, conditions));
            }
            // Without a root rule, roots are people with no manager or whose manager was filtered
            // out; if the filter drops a vice president, that person's direct reports become
            // roots.
            var ids = new HashSet<string>(persons.Select(x => x.Id), StringComparer.OrdinalIgnoreCase);
            return persons.Where(x => string.IsNullOrEmpty(x.Manager) || !ids.Contains(x.Manager));
        }

        /// <summary>
        /// After a change to the data source: drops the shared entry and this instance's copies.
        /// </summary>
        protected void ResetCache()
        {
            // Only the current user's persons entry for this configuration is erased; the
            // tree-search entry stays until it expires.
            EraseCache();
            CachedPersons = null;
            CachedGroupsAndPersons = null;
        }

        /// <summary>
        /// Each call opens and disposes its own SharePoint objects, so nothing is held here.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Removes the shared persons entry for the current user but leaves this instance's copies
        /// set, so GetPersons keeps returning them until ResetCache or a forced refresh.
        /// </summary>
        public void EraseCache()
        {
            HttpContext.Current.Cache.Remove(GetUsersCacheKey());
        }
    }
}
