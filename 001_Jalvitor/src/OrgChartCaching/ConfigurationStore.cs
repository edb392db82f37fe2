/*
 * Reads and writes org chart settings as XML strings in the current web's property bag. Loading
 * builds the property key and serves repeat lookups from a dictionary. Otherwise it deserializes
 * the stored XML with DTDs prohibited, stamps the config key, adds default visual settings and
 * caches the result. Saving runs with elevated privileges on a freshly opened copy of the same
 * web. Before it serializes, it fills default field mappings, applies field restrictions and may
 * create a list id. It then writes and updates the property bag and evicts the cache entry.
 * Clearing saves an empty string, which loading treats the same as no settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.SharePoint;
using ListProvisioning;
using Jalvitor.OrgChart.Configuration;
using Jalvitor.OrgChart.Styling;
using Jalvitor.OrgChart.Utils;


namespace OrgChartCaching
{
    /// <summary>
    /// Holds each web part's settings in the current web's property bag, under "JalvitorOrgChart"
    /// plus the config key. Loaded entries stay in a per-instance cache until SaveConfiguration
    /// writes the property bag.
    /// </summary>
    class ConfigurationStore
    {
        const string KeyFormat = "JalvitorOrgChart{0}";

        /// <summary>
        /// The cache is keyed by the full property key, not the bare config key. Entries live as
        /// long as this store instance, and only SaveConfiguration on the same instance removes
        /// them.
        /// </summary>
        Dictionary<string, OrgChartConfiguration> configurationCache;

        public OrgChartConfiguration LoadConfiguration(string configKey)
        {
            try
            {
                // Example: config key "Chart1" gives property key "JalvitorOrgChartChart1".
                var key = string.Format(KeyFormat, configKey);

                // A cache hit returns the stored object itself, so the property bag is not read
                // again for this key on this instance.
                if (configurationCache.ContainsKey(key))
                {
                    return configurationCache[key];
                }

                var web = SPContext.Current.Web;

                var serialized = web.Properties[key];

                // A missing value, or an empty one written by ClearConfiguration, returns null and
                // is not cached. The next call therefore reads the property bag again.
                if (string.IsNullOrEmpty(serialized))
                {
                    return null;
                }

                var serializer = new XmlSerializer(typeof(OrgChartConfiguration));

                var reader = new StringReader(serialized);

                // With DTD processing prohibited and no resolver, the stored XML cannot pull in
                // DTDs or external resources during deserialization.
                var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });

                var configuration = (OrgChartConfiguration)serializer.Deserialize(xmlReader);

                // The key comes from the argument rather than from the stored XML, so the returned
                // configuration always carries the key it was looked up with.
                configuration.ConfigKey = configKey;

                EnsureVisualConfiguration(ref configuration);

                configurationCache.Add(key, configuration);

                return configuration;


            }
            catch (Exception ex)
            {
                // Any failure, whether SPContext, deserialization or a duplicate cache add, is
                // logged and returns null. Callers see the same result as for missing settings.
                Logger.LogError(String.Format("Error on loading setting using key {0}.", configKey), ex);

                return null;
            }
        }

        /// <summary>
        /// Returns false whenever LoadConfiguration gives null: for missing settings, empty
        /// settings, or a load error.
        /// </summary>
        public bool TryLoadConfiguration(out OrgChartConfiguration configuration, string configKey)
        {
            configuration = LoadConfiguration(configKey);

            if (configuration == null)
            {
                return false;
            }

            return true;
        }

        public void SaveConfiguration(OrgChartConfiguration configuration, string configKey)
        {
            // The URL is read from SPContext before elevating. The web is then reopened inside the
            // delegate, so the write runs under the elevated identity rather than the current
            // user's objects.
            var webUrl = SPContext.Current.Web.Url;

            SPSecurity.RunWithElevatedPrivileges(delegate ()
            {
                using (SPSite site = new SPSite(webUrl))
                {
                    using (SPWeb web = site.OpenWeb())
                    {
                        try
                        {
                            // AllowUnsafeUpdates allows the property write. The finally block
                            // resets it even when preparing or serializing throws.
                            web.AllowUnsafeUpdates = true;

                            var key = String.Format(KeyFormat, configKey);

                            var serialized = string.Empty;

                            if (configuration != null)
                            {
                                // PrepareForSave changes the caller's configuration object in
                                // place, for example by filling mappings or setting a list id,
                                // before it is serialized.
                                PrepareForSave(configuration);

                                var serializer = new XmlSerializer(typeof(OrgChartConfiguration));

                                var writer = new StringWriter();

                                serializer.Serialize(writer, configuration);

                                serialized = writer.ToString();
                            }

                            web.Properties[key] = serialized;

                            web.Properties.Update();

                            // Removing the entry makes the next LoadConfiguration on this instance
                            // reread and deserialize the saved XML. Other store instances keep
                            // whatever they cached.
                            configurationCache.Remove(key);
                        }
                        finally
                        {
                            web.AllowUnsafeUpdates = false;
                        }
                    }
                }

            });
        }

        public void ClearConfiguration(string configKey)
        {
            SaveConfiguration(null, configKey);
        }

        /// <summary>
        /// Mappings must be ensured first, because ApplyFieldRestrictions iterates FieldsMapping.
        /// An empty list is fine there, but a null list would not be.
        /// </summary>
        void PrepareForSave(OrgChartConfiguration configuration)
        {
            EnsureFieldsMapping(configuration);

            ApplyFieldRestrictions(configuration);

            // A list is created only when list settings exist, have no ListId and do have a
            // NewListName. For example, ListId "" with NewListName "Staff" gets a new id, while an
            // existing ListId is left untouched.
            var needsList = configuration.ListDataSourceSettings != null && string.IsNullOrEmpty(configuration.ListDataSourceSettings.ListId) && !string.IsNullOrEmpty(configuration.ListDataSourceSettings.NewListName);

            if (needsList)
            {
                configuration.ListDataSourceSettings.ListId = ListProvider.CreateListId(configuration);
            }
        }

        void EnsureFieldsMapping(OrgChartConfiguration configuration)
        {
            // Null and empty mappings are treated alike: both get the defaults chosen by the data
            // provider type.
            var hasMapping = configuration.FieldsMapping != null && configuration.FieldsMapping.Count != 0;

            if (!hasMapping)
            {
                configuration.FieldsMapping = CreateDefaultFieldsMapping(configuration);
            }
        }

        void ApplyFieldRestrictions(OrgChartConfiguration configuration)
        {
            var fieldMappings = configuration.FieldsMapping;

            // The id field is hidden from the edit form, and its validation mask and message are
            // cleared on every save. This happens whatever the defaults or the stored settings had
            // set.
            var fieldMapping = fieldMappings.FirstOrDefault(x => x.OrgChartFieldName.Equals("{text11-id}"));
            if (fieldMapping != null)
            {
                fieldMapping.ShowInEditForm = false;
                fieldMapping.ValidationMask = "";
                fieldMapping.ValidationMessageTemplate = "";
            }

            // Name, job and email also lose any validation mask and message. The manager mapping
            // is not in this set, so its validation survives saving.
            var fieldName = fieldMappings.FirstOrDefault(x => x.OrgChartFieldName.Equals("{text11-name}"));
            if (fieldName != null)
            {
                fieldName.ValidationMask = "";
                fieldName.ValidationMessageTemplate = "";
            }

            var fieldJob = fieldMappings.FirstOrDefault(x => x.OrgChartFieldName.Equals("{text11-job}"));
            if (fieldJob != null)
            {
                fieldJob.ValidationMask = "";
                fieldJob.ValidationMessageTemplate = "";
            }

            var fieldEmail = fieldMappings.FirstOrDefault(x => x.OrgChartFieldName.Equals("{text11-email}"));
            if (fieldEmail != null)
            {
                fieldEmail.ValidationMask = "";
                fieldEmail.ValidationMessageTemplate = "";
            }

            // Every mapping whose FieldType is exactly "Lookup" is forced read-only and hidden
            // from both the new and edit forms.
            var fieldsLookup = fieldMappings.Where(x => x.FieldType == "Lookup");
            foreach (var field in fieldsLookup)
            {
                field.IsReadOnly = true;
                field.ShowInEditForm = false;
                field.ShowInNewForm = false;
            }

            // Mappings whose FieldType is exactly "URL" are hidden from both forms but keep their
            // read-only setting.
            var fieldsLink = fieldMappings.Where(x => x.FieldType == "URL");
            foreach (var field in fieldsLink)
            {
                field.ShowInEditForm = false;
                field.ShowInNewForm = false;
            }
        }


        public List<FieldMapping> CreateDefaultFieldsMapping(OrgChartConfiguration configuration)
        {
            switch (configuration.DataProviderType)
            {
                case DataProviderType.SPProfiles:
                    {
                        return CreateProfileFieldsMapping();
                    }

                case DataProviderType.SPList:
                    {
                        return CreateListFieldsMapping();
                    }

                default:
                    {
                        // An unknown provider type gives an empty list. The next save will
                        // therefore find no mapping and call this again.
                        return new List<FieldMapping>();
                    }
            }
        }

        /// <summary>
        /// Builds nine profile mappings. They are added in the order id, job, email, name, image,
        /// three blank entries, then manager, which differs from the order they are declared in.
        /// </summary>
        public List<FieldMapping> CreateProfileFieldsMapping()
        {
            var mappings = new List<FieldMapping>();

            var idMapping = new FieldMapping
            {
                InternalFieldName = "AccountName",
                OrgChartFieldName = "{text11-id}",
                ShowInEditForm = false,
                IsReadOnly = true
            };

            var nameMapping = new FieldMapping
            {
                OrgChartFieldName = "{text11-name}",
                InternalFieldName = "PreferredName"
            };

            var jobMapping = new FieldMapping
            {
                OrgChartFieldName = "{text11-job}",
                InternalFieldName = "SPS-Department"
            };

            var emailMapping = new FieldMapping
            {
                OrgChartFieldName = "{text11-email}",
                InternalFieldName = "WorkEmail"
            };

            var imageMapping = new FieldMapping
            {
                OrgChartFieldName = "{text11-image}",
                InternalFieldName = "PictureURL"
            };

            // The three blank entries have empty field names, so the FirstOrDefault lookups in
            // ApplyFieldRestrictions never match them.
            var sixthMapping = new FieldMapping
            {
                OrgChartFieldName = "",
                InternalFieldName = ""
            };

            var seventhMapping = new FieldMapping
            {
                OrgChartFieldName = "",
                InternalFieldName = ""
            };

            var eighthMapping = new FieldMapping
            {
                OrgChartFieldName = "",
                InternalFieldName = ""
            };

            // Manager is the only default profile mapping with a validation mask and message,
            // stored exactly as written here.
            var managerMapping = new FieldMapping
            {
                OrgChartFieldName = "{text11-manager}",
                InternalFieldName = "Manager",
                ValidationMask = " | [a-zA-Z0-9_\\.+-]+@[a-zA-Z0-9-]+\\.[a-zA-Z0-9-.] | ",
                ValidationMessageTemplate = " | Manager Login Name can only contain Latin letters, numbers, dots, pluses and dashes and should match in pattern name@mail.domain. (For Example: support@mail.example) "
            };

            mappings.Add(idMapping);
            mappings.Add(jobMapping);
            mappings.Add(emailMapping);
            mappings.Add(nameMapping);
            mappings.Add(imageMapping);
            mappings.Add(sixthMapping);
            mappings.Add(seventhMapping);
            mappings.Add(eighthMapping);
            mappings.Add(managerMapping);

            return mappings;
        }

        /// <summary>
        /// Builds ten list mappings, with FieldType values in SPField class-name form, in the order
        /// they are added below.
        /// </summary>
        List<FieldMapping> CreateListFieldsMapping()
        {
            var mappings = new List<FieldMapping>();

            var idMapping = new FieldMapping
            {
                FieldType = "SPFieldText",
                InternalFieldName = "ID",
                OrgChartFieldName = "{text11-id}",
                IsReadOnly = true,
                ShowInEditForm = false
            };

            // The manager lookup is hidden from both forms. The id mapping, by contrast, is
            // read-only and hidden only from the edit form.
            var managerMapping = new FieldMapping
            {
                FieldType = "SPFieldLookup",
                InternalFieldName = "OrgChartManager",
                OrgChartFieldName = "{text11-manager}",
                ShowInEditForm = false,
                ShowInNewForm = false
            };

            var nameMapping = new FieldMapping
            {
                FieldType = "SPFieldText",
                InternalFieldName = "Title",
                OrgChartFieldName = "{text11-name}",
                ShowInEditForm = true,
                ShowInNewForm = true
            };

            var jobMapping = new FieldMapping
            {
                FieldType = "SPFieldText",
                InternalFieldName = "JobTitle",
                OrgChartFieldName = "{text11-job}",
                ShowInEditForm = true,
                ShowInNewForm = true
            };

            var emailMapping = new FieldMapping
            {
                FieldType = "SPFieldText",
                InternalFieldName = "UserEmail",
                OrgChartFieldName = "{text11-email}",
                ShowInEditForm = true,
                ShowInNewForm = true
            };

            var linkMapping = new FieldMapping
            {
                FieldType = "SPFieldURL",
                InternalFieldName = "UserLink",
                OrgChartFieldName = "{link11-link}",
                ShowInEditForm = true,
                ShowInNewForm = true
            };

            var photoMapping = new FieldMapping
            {
                FieldType = "SPFieldNote",
                InternalFieldName = "UserPhoto",
                OrgChartFieldName = "{text11-image}",
                ShowInEditForm = true,
                ShowInNewForm = true
            };

            var openingMapping = new FieldMapping
            {
                FieldType = "SPFieldNote",
                InternalFieldName = "Opening",
                OrgChartFieldName = "{text11-opening}",
                ShowInEditForm = true,
                ShowInNewForm = true
            };

            var locationMapping = new FieldMapping
            {
                FieldType = "SPFieldLookup",
                OrgChartFieldName = "{text11-location}",
                InternalFieldName = "Location",
                ShowInEditForm = true,
                ShowInNewForm = true
            };

            var customMapping = new FieldMapping
            {
                FieldType = "SPFieldComputed",
                OrgChartFieldName = "{text11-custom}",
                InternalFieldName = "Custom",
                ShowInEditForm = true,
                ShowInNewForm = true
            };

            mappings.Add(idMapping);
            mappings.Add(managerMapping);
            mappings.Add(nameMapping);
            mappings.Add(jobMapping);
            mappings.Add(emailMapping);
            mappings.Add(linkMapping);
            mappings.Add(photoMapping);
            mappings.Add(openingMapping);
            mappings.Add(locationMapping);
            mappings.Add(customMapping);

            return mappings;
        }

        /// <summary>
        /// Defaults are applied only when VisualConfiguration is null: Metro skin, zoom enabled,
        /// two visible levels and empty custom CSS. A stored visual configuration is left as it is,
        /// even if some of its values are missing.
        /// </summary>
        void EnsureVisualConfiguration(ref OrgChartConfiguration configuration)
        {
            if (configuration.VisualConfiguration == null)
            {
                configuration.VisualConfiguration =
                    new VisualConfiguration { CustomCss = string.Empty, Skin = Skins.Metro.ToString(), IsZoomEnabled = true, NumberOfVisibleLevels = 2 };
            }
        }

        public ConfigurationStore()
        {
            // Each new store starts with an empty cache, so its first load of any key reads the
            // property bag.
            configurationCache = new Dictionary<string, OrgChartConfiguration>();
        }
    }
}
