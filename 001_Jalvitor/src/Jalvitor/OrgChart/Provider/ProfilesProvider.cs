using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Server.UserProfiles;
using Microsoft.SharePoint;
using Jalvitor.OrgChart.Exceptions;
using Jalvitor.OrgChart.Extensions;
using Jalvitor.OrgChart.Model;
using OrgChartCaching;
using OrgChartData;
using UserExtensions;
using UserProfileServiceAccess;

namespace Jalvitor.OrgChart.Provider
{
    /// <summary>
    /// The people kept as user profiles in the User Profile Service of the web's site.
    /// </summary>
    internal class ProfilesProvider : OrgChartCache, IOrgChartDataProvider
    {
        private readonly string webUrl;

        public ProfilesProvider(string webUrl, bool isCacheEnabled)
        {
            this.webUrl = webUrl;
            IsCacheEnabled = isCacheEnabled;
        }

        protected override Dictionary<string, PersonInfo> GetPersonsInternal()
        {
            return WithProfiles(profiles => BuildPersons(ReadPersons(profiles)));
        }

        protected override GroupsAndPersons GetGroupsAndPersonsInternal()
        {
            return WithProfiles(profiles => BuildGroupsAndPersons(ReadPersons(profiles)));
        }

        public List<PersonInfo> FindEmployeesInDataSource(string keyword)
        {
            return WithProfiles(profiles => ReadPersons(profiles).Where(x => MatchesQuery(x, keyword)).ToList());
        }

        /// <summary>
        /// Null when there is no profile for this account.
        /// </summary>
        public OrgChartItem GetOrgChartItemById(string id)
        {
            return WithProfiles(profiles => profiles.UserExists(id) ? profiles.GetUserProfile(id).ProfileToOrgChartItem(Configuration.FieldsMapping) : null);
        }

        /// <summary>
        /// The new profile's account is the value mapped as the login name, else the id value.
        /// </summary>
        public void AddNewPerson(OrgChartItem item)
        {
            var login = item.FieldValues.FirstMatchingFieldValue();
            var account = login != null ? login.Value : item.ID;
            if (string.IsNullOrEmpty(account))
            {
                throw new OrgChartDataProviderException("A new profile needs an account name.");
            }
            Change(profiles => CopyFieldValues(profiles.CreateUserProfile(account), item));
        }

        public void UpdatePerson(OrgChartItem item)
        {
            Change(profiles => CopyFieldValues(profiles.GetUserProfile(item.ID), item));
        }

        public void UpdatePersonManager(string manageeId, string managerId)
        {
            Change(profiles =>
            {
                var persons = ReadPersons(profiles);
                persons.GetPersonById(managerId);
                var profile = profiles.GetUserProfile(persons.GetPersonById(manageeId).Id);
                profile[PropertyConstants.Manager].Value = managerId;
                profile.Commit();
            });
        }

        public void DeletePerson(string id)
        {
            Change(profiles => profiles.RemoveUserProfile(id));
        }

        /// <summary>
        /// Only User Profile Service administrators may change profiles.
        /// </summary>
        public bool DoesUserHasEditPermissions()
        {
            return ServiceAdminChecker.UserHasCentralAdminRight(SPContext.Current.Web.GetCurrentUserLogin());
        }

        private T WithProfiles<T>(Func<UserProfileManager, T> action)
        {
            Jalvitor.OrgChart.Utils.LicenseManager.ThrowIfIsInvalid();
            using (var site = new SPSite(webUrl))
            {
                return action(new UserProfileManager(SPServiceContext.GetContext(site)));
            }
        }

        private void Change(Action<UserProfileManager> action)
        {
            WithProfiles(profiles =>
            {
                action(profiles);
                return true;
            });
            ResetCache();
        }

        private static List<PersonInfo> ReadPersons(UserProfileManager profiles)
        {
            return profiles.Cast<UserProfile>().Select(x => x.ProfileToPersonInfo()).ToList();
        }

        /// <summary>
        /// Writes the values of the writable, named mappings and commits the profile.
        /// </summary>
        private static void CopyFieldValues(UserProfile profile, OrgChartItem item)
        {
            foreach (var value in item.FieldValues.Where(x => x.FieldMapping != null && !x.FieldMapping.IsReadOnly && x.FieldMapping.InternalFieldName.Length > 0))
            {
                profile[value.FieldMapping.InternalFieldName].Value = value.Value;
            }
            profile.Commit();
        }
    }
}
