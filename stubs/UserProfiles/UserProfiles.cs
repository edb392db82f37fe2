// Stands in for SharePoint Server 2013's user profiles (Microsoft.Office.Server.UserProfiles): a store of profiles per site, kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;

namespace Microsoft.Office.Server.UserProfiles
{
    public static class PropertyConstants
    {
        public const string AccountName = "AccountName";
        public const string PreferredName = "PreferredName";
        public const string FirstName = "FirstName";
        public const string LastName = "LastName";
        public const string Department = "Department";
        public const string Title = "Title";
        public const string Manager = "Manager";
        public const string PictureURL = "PictureURL";
        public const string CellPhone = "CellPhone";
        public const string WorkPhone = "WorkPhone";
        public const string WorkEmail = "WorkEmail";
        public const string Office = "Office";
    }

    public class UserNotFoundException : Exception
    {
        public UserNotFoundException(string message)
            : base(message)
        {
        }
    }

    /// <summary>The profiles of a site's service context; each read gives a copy that Commit saves back.</summary>
    public class UserProfileManager : IEnumerable
    {
        private static readonly Dictionary<string, Dictionary<string, Dictionary<string, object>>> Stores =
            new Dictionary<string, Dictionary<string, Dictionary<string, object>>>(StringComparer.OrdinalIgnoreCase);

        private readonly Dictionary<string, Dictionary<string, object>> store;
        private readonly string siteUrl;

        public UserProfileManager(SPServiceContext serviceContext)
        {
            siteUrl = serviceContext.SiteUrl;
            lock (Stores)
            {
                if (!Stores.TryGetValue(siteUrl, out store))
                {
                    Stores[siteUrl] = store = new Dictionary<string, Dictionary<string, object>>(StringComparer.OrdinalIgnoreCase);
                }
            }
        }

        public long Count
        {
            get { lock (store) { return store.Count; } }
        }

        public bool UserExists(string accountName)
        {
            lock (store)
            {
                return store.ContainsKey(accountName);
            }
        }

        public UserProfile GetUserProfile(string accountName)
        {
            lock (store)
            {
                if (!store.TryGetValue(accountName, out Dictionary<string, object> values))
                {
                    throw new UserNotFoundException("No user profile for '" + accountName + "'.");
                }
                return new UserProfile(this, values);
            }
        }

        public UserProfile CreateUserProfile(string accountName)
        {
            lock (store)
            {
                if (store.ContainsKey(accountName))
                {
                    throw new ArgumentException("A user profile for '" + accountName + "' already exists.");
                }
                store[accountName] = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { PropertyConstants.AccountName, accountName } };
                return new UserProfile(this, store[accountName]);
            }
        }

        public void RemoveUserProfile(string accountName)
        {
            lock (store)
            {
                if (!store.Remove(accountName))
                {
                    throw new UserNotFoundException("No user profile for '" + accountName + "'.");
                }
            }
        }

        public IEnumerator GetEnumerator()
        {
            lock (store)
            {
                return store.Values.Select(v => new UserProfile(this, v)).ToList().GetEnumerator();
            }
        }

        internal Uri PersonalUrl(string accountName)
        {
            return new Uri(siteUrl + "/Person.aspx?accountname=" + Uri.EscapeDataString(accountName ?? string.Empty));
        }

        internal void Save(string accountName, Dictionary<string, object> values)
        {
            lock (store)
            {
                if (!store.ContainsKey(accountName))
                {
                    throw new UserNotFoundException("No user profile for '" + accountName + "'.");
                }
                store[accountName] = values;
            }
        }
    }

    public class UserProfile
    {
        private readonly UserProfileManager manager;
        private readonly string savedAccountName;
        private readonly Dictionary<string, UserProfileValueCollection> properties = new Dictionary<string, UserProfileValueCollection>(StringComparer.OrdinalIgnoreCase);

        internal UserProfile(UserProfileManager manager, Dictionary<string, object> values)
        {
            this.manager = manager;
            foreach (KeyValuePair<string, object> pair in values)
            {
                properties[pair.Key] = new UserProfileValueCollection { Value = pair.Value };
            }
            savedAccountName = AccountName;
        }

        /// <summary>The property's values; a property never set reads as an empty collection.</summary>
        public UserProfileValueCollection this[string strPropName]
        {
            get
            {
                if (!properties.TryGetValue(strPropName, out UserProfileValueCollection value))
                {
                    properties[strPropName] = value = new UserProfileValueCollection();
                }
                return value;
            }
        }

        public string AccountName
        {
            get { return this[PropertyConstants.AccountName].Value?.ToString(); }
        }

        public Uri PersonalUrl
        {
            get { return manager.PersonalUrl(AccountName); }
        }

        /// <summary>Saves the values so later readers see them.</summary>
        public void Commit()
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, UserProfileValueCollection> pair in properties.Where(p => p.Value.Value != null))
            {
                values[pair.Key] = pair.Value.Value;
            }
            values[PropertyConstants.AccountName] = savedAccountName;
            manager.Save(savedAccountName, values);
        }
    }

    public class UserProfileValueCollection
    {
        public object Value { get; set; }

        public override string ToString()
        {
            return Value?.ToString() ?? string.Empty;
        }
    }
}
