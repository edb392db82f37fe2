/*
 * Turns SharePoint list items and user profiles into the org chart's PersonInfo and OrgChartItem
 * models, and offers lookups over those models. List items are read through FieldMapping entries.
 * A mapping's org chart name picks the entry, its internal field name picks the column, and
 * GetItemValue turns the raw column value into a string according to the field's type. Profiles
 * are read either by fixed property names or through the same mappings. Null values and absent
 * mappings come out as empty strings, and login and manager ids taken from profiles are
 * lower-cased.
 */
using Microsoft.Office.Server.UserProfiles;
using Microsoft.SharePoint;
using Jalvitor.OrgChart.Configuration;
using Jalvitor.OrgChart.Model;
using Jalvitor.OrgChart.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Jalvitor.OrgChart.Extensions
{
    internal static class ModelExtensions
    {
       
        public static string EscapeBackslashes(this string value)
        {
            return value.Replace('\\', '_');
        }

        /// <summary>
        /// Swaps every underscore back to a backslash. Any underscore that was in the value before
        /// escaping is turned into a backslash as well.
        /// </summary>
        public static string UnescapeUnderscores(this string value)
        {
            return value.Replace('_', '\\');
        }

        /// <summary>
        /// Matches ids ordinal and case-insensitively, so "DOMAIN\Ann" finds "domain\ann". Unlike
        /// FirstOrDefault, a miss throws an Exception with the formatted not-found message instead
        /// of returning null.
        /// </summary>
        public static PersonInfo GetPersonById(this IEnumerable<PersonInfo> source, string personId)
        {
            PersonInfo outputResult = source.FirstOrDefault((x) => x.Id.Equals(personId, StringComparison.OrdinalIgnoreCase));
            if (outputResult == null)
            {
                throw new Exception(string.Format(Translate.FormatPersonNotFoundInTheDataSource, personId));
            }
            return outputResult;
        }
        /// <summary>
        /// Returns the first value whose mapping is named "LoginName" in any case, or null when
        /// there is none.
        /// </summary>
        public static OrgChartFieldValue FirstMatchingFieldValue(this IEnumerable<OrgChartFieldValue> source)
        {
            return source.FirstOrDefault(HasLoginName);
        }

        #region PersonInfo

        /// <summary>
        /// Fills each property by looking up the mapping for a fixed org chart field name and
        /// reading that column. A name with no mapping yields an empty string, not an error.
        /// </summary>
        public static PersonInfo ListItemToPersonInfo(this SPListItem spListItem, List<FieldMapping> fieldsMapping)
        {
            PersonInfo output = new PersonInfo();

            output.Id = GetItemValueByOrgChartName(spListItem, fieldsMapping, FieldConstants.Login);
            output.FullName = GetItemValueByOrgChartName(spListItem, fieldsMapping, FieldConstants.FullName);
            output.Manager = GetItemValueByOrgChartName(spListItem, fieldsMapping, FieldConstants.Manager);
            output.Title = GetItemValueByOrgChartName(spListItem, fieldsMapping, FieldConstants.JobTitle);
            output.Department = GetItemValueByOrgChartName(spListItem, fieldsMapping, FieldConstants.Department);             

            output.ImageUrl = GetItemValueByOrgChartName(spListItem, fieldsMapping, FieldConstants.PhotoUrl);
            output.ProfileUrl = GetItemValueByOrgChartName(spListItem, fieldsMapping, FieldConstants.ProfileUrl);
            output.WorkEmail = GetItemValueByOrgChartName(spListItem, fieldsMapping, FieldConstants.Email);

            output.CellPhone = GetItemValueByOrgChartName(spListItem, fieldsMapping, FieldConstants.WorkPhone);
            output.Office = GetItemValueByOrgChartName(spListItem, fieldsMapping, FieldConstants.Office);
            return output;
        }

        #region LookupFields

        /// <summary>
        /// Overwrites the person's fields with the item's string values, looked up by the internal
        /// names held in Translate.
        /// </summary>
        public static void ApplyItemValues(this PersonInfo person, OrgChartItem item)
        {
            person.FullName = item.GetStringValueByInternalName(Translate.Person);
            person.FirstName = item.GetStringValueByInternalName(Translate.First_x0020_name);
            person.LastName = item.GetStringValueByInternalName(Translate.Last_x0020_name);
            person.Title = item.GetStringValueByInternalName(Translate.Title);
            person.Department = item.GetStringValueByInternalName(Translate.Position);
            person.WorkEmail = item.GetStringValueByInternalName(Translate.Work_x0020_email);
            person.CellPhone = item.GetStringValueByInternalName(Translate.Cellular_x0020_phone);
            person.WorkPhone = item.GetStringValueByInternalName(Translate.Work_x0020_phone);
            person.Office = item.GetStringValueByInternalName(Translate.Location);
        }

        #endregion

        /// <summary>
        /// Reads fixed profile properties and uses an empty string wherever a property value is
        /// null. Id and Manager are lower-cased so that a person's Id and another person's Manager
        /// can be compared directly. "thumb_" in the picture URL becomes "MThumb_".
        /// </summary>
        public static PersonInfo ProfileToPersonInfo(this UserProfile userProfile)
        {
            PersonInfo output = new PersonInfo();

            output.FullName = userProfile[PropertyConstants.PreferredName].ToStringOrEmpty();
            output.FirstName = userProfile[PropertyConstants.FirstName].ToStringOrEmpty();
            output.LastName = userProfile[PropertyConstants.LastName].ToStringOrEmpty();
            output.Department = userProfile[PropertyConstants.Department].ToStringOrEmpty();
            output.Title = userProfile[PropertyConstants.Title].ToStringOrEmpty();
            output.Id = userProfile[PropertyConstants.AccountName].ToStringOrEmpty().ToLower();
            output.Manager = userProfile[PropertyConstants.Manager].ToStringOrEmpty().ToLower();
            output.ImageUrl = userProfile[PropertyConstants.PictureURL].ToStringOrEmpty().Replace("thumb_", "MThumb_");
            output.ProfileUrl = (userProfile.PersonalUrl != null) ? userProfile.PersonalUrl.ToString() : string.Empty;
            output.CellPhone = userProfile[PropertyConstants.CellPhone].ToStringOrEmpty();
            output.WorkPhone = userProfile[PropertyConstants.WorkPhone].ToStringOrEmpty();
            output.WorkEmail = userProfile[PropertyConstants.WorkEmail].ToStringOrEmpty();
            output.Office = userProfile[PropertyConstants.Office].ToStringOrEmpty();
            return output;
        }

        #endregion

        #region OrgChartItem

        /// <summary>
        /// Builds an item whose field values follow the mappings in the order they are given.
        /// </summary>
        public static OrgChartItem ProfileToOrgChartItem(this UserProfile userProfile, IEnumerable<FieldMapping> fieldsMapping)
        {
            OrgChartItem output = new OrgChartItem();
            output.FieldValues = ProfileFieldValues(userProfile, fieldsMapping);
            return output;
        }

        public static OrgChartItem ListItemToOrgChartItem(this SPListItem spListItem, IEnumerable<FieldMapping> fieldsMapping)
        {
            OrgChartItem output = new OrgChartItem();
            output.FieldValues = ListItemFieldValues(spListItem, fieldsMapping);
            return output;
        }

        /// <summary>
        /// Adds one value per mapping, in mapping order, reading the profile property named by the
        /// mapping's internal field name.
        /// </summary>
        public static List<OrgChartFieldValue> ProfileFieldValues(this UserProfile userProfile, IEnumerable<FieldMapping> fieldsMapping)
        {
            List<OrgChartFieldValue> values = new List<OrgChartFieldValue>();

            foreach (FieldMapping mapping in fieldsMapping)
            {
                var value = new OrgChartFieldValue()
                {
                    Value = userProfile[mapping.InternalFieldName].ToStringOrEmpty(),
                    FieldMapping = mapping
                };

                // This is an exact, case-sensitive match on the org chart name, and only the login
                // value is lower-cased.
                if (mapping.OrgChartFieldName.Equals(FieldConstants.Login))
                {
                    value.Value = value.Value.ToLower();
                }

                values.Add(value);
            }
            return values;
        }

        /// <summary>
        /// Adds one value per mapping, in mapping order, each converted by GetItemValue.
        /// </summary>
        public static List<OrgChartFieldValue> ListItemFieldValues(this SPListItem spListItem, IEnumerable<FieldMapping> fieldsMapping)
        {
            List<OrgChartFieldValue> values = new List<OrgChartFieldValue>();
            foreach (FieldMapping mapping in fieldsMapping)
            {
                var value = new OrgChartFieldValue()
                {
                    FieldMapping = mapping,
                    Value = GetItemValue(spListItem, mapping)
                };
                values.Add(value);
            }
            return values;
        }

        #endregion

        /// <summary>
        /// A null mapping, a null internal name or a null column value each give an empty string.
        /// Otherwise the field's type decides how the raw value becomes text.
        /// </summary>
        private static string GetItemValue(SPListItem spListItem, FieldMapping mapping)
        {
            if (mapping == null || mapping.InternalFieldName == null)
            {
                return string.Empty;
            }

            var value = spListItem[mapping.InternalFieldName];

            if (value == null)
            {
                return string.Empty;
            }

            var field = spListItem.Fields.GetFieldByInternalName(mapping.InternalFieldName);

            var type = field.Type;

            switch (type)
            {
                case SPFieldType.Lookup:
                    // A lookup value is stored as "id;#text", so "3;#Sales" returns "3", the id
                    // and not the display text.
                    var lookupValue = new SPFieldLookupValue(value.ToString());
                    return lookupValue.LookupId.ToString();

                case SPFieldType.URL:
                    // Keeps only the URL part of a hyperlink value and drops its description.
                    var linkValue = new SPFieldUrlValue(value.ToString());
                    return linkValue.Url;

                case SPFieldType.Calculated:
                    // Lets the calculated field itself turn the stored raw value into its
                    // edit-form text.
                    var calculatedField = ((SPFieldCalculated)spListItem.Fields[mapping.InternalFieldName]);
                    return calculatedField.GetFieldValueForEdit(value);
            }

            // All other field types use the value's own ToString.
            return value.ToString();

        }

        private static string GetItemValueByOrgChartName(SPListItem spListItem, List<FieldMapping> fieldsMapping, string orgChartFieldName)
        {
            FieldMapping mapping = GetFieldMappingByOrgChartName(fieldsMapping, orgChartFieldName);
            return GetItemValue(spListItem, mapping);
        }

        private static FieldMapping GetFieldMappingByOrgChartName(List<FieldMapping> fieldsMapping, string orgChartFieldName)
        {
            // Returns the first mapping whose org chart name matches, ignoring case, or null when
            // none does. A null result becomes an empty string in GetItemValue.
            return fieldsMapping.FirstOrDefault(x => x.OrgChartFieldName.Equals(orgChartFieldName, StringComparison.OrdinalIgnoreCase));
        }


        /// <summary>
        /// Produces one PersonInfo per item, in the collection's order.
        /// </summary>
        public static List<PersonInfo> ToPersonInfos(this SPListItemCollection spListItemCollection, List<FieldMapping> fieldsMapping)
        {
            List<PersonInfo> list = new List<PersonInfo>();
            foreach (SPListItem spListItem in spListItemCollection)
            {
                list.Add(spListItem.ListItemToPersonInfo(fieldsMapping));
            }
            return list;
        }

        /// <summary>
        /// Gives an empty string when the property holds no value.
        /// </summary>
        private static string ToStringOrEmpty(this UserProfileValueCollection value)
        {
            return (value.Value != null) ? value.Value.ToString() : string.Empty;
        }
        /// <summary>
        /// Checks for an empty name first, so a mapping without an org chart name never matches.
        /// </summary>
        private static bool HasLoginName(OrgChartFieldValue field)
        {
            return !string.IsNullOrEmpty(field.FieldMapping.OrgChartFieldName) && field.FieldMapping.OrgChartFieldName.Equals("LoginName", StringComparison.OrdinalIgnoreCase);
        }
    }
}
