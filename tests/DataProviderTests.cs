using System;
using System.Collections.Generic;
using System.Linq;
using DataProviders;
using Jalvitor.OrgChart.Configuration;
using Jalvitor.OrgChart.Model;
using Jalvitor.OrgChart.Service;
using Microsoft.Office.Server.UserProfiles;
using Microsoft.SharePoint;
using OrgChartData;
using Telerik.Web.UI;
using Xunit;

namespace Jalvitor.OrgChart.Tests
{
    [Collection("Licence")]
    public class DataProviderTests
    {
        /// <summary>
        /// Saves a list configuration through the service, which provisions the list with the
        /// demo people, and creates its provider as the control does.
        /// </summary>
        private static IOrgChartDataProvider NewList(string filtrationRule = null, string rootNodeRule = null)
        {
            TestSite.Open();
            var service = new OrgChartService();
            service.UpdateConfiguration(new OrgChartConfiguration
            {
                DataProviderType = DataProviderType.SPList,
                ListDataSourceSettings = new ListDataSourceSettings { NewListName = "People", FillTestData = true },
                FiltrationRule = filtrationRule,
                RootNodeRule = rootNodeRule
            }, "chart");
            return DataProviderFactory.Create(service.GetConfiguration("chart"));
        }

        private static IOrgChartDataProvider NewProfiles(params string[] people)
        {
            var url = TestSite.Open();
            using (var site = new SPSite(url))
            {
                var profiles = new UserProfileManager(SPServiceContext.GetContext(site));
                foreach (var person in people.Select(x => x.Split('|')))
                {
                    var profile = profiles.CreateUserProfile(person[0]);
                    profile[PropertyConstants.PreferredName].Value = person[1];
                    profile[PropertyConstants.Manager].Value = person[2];
                    profile.Commit();
                }
            }
            new OrgChartService().UpdateConfiguration(new OrgChartConfiguration { DataProviderType = DataProviderType.SPProfiles }, "profiles");
            return DataProviderFactory.Create(new OrgChartService().GetConfiguration("profiles"));
        }

        private static PersonInfo Named(Dictionary<string, PersonInfo> persons, string name)
        {
            return persons.Values.Single(x => x.FullName == name);
        }

        [Fact]
        public void ListChartShowsTheDemoPeopleUnderTheirManagers()
        {
            var provider = NewList();
            var persons = provider.GetPersons(true);

            Assert.Equal(8, persons.Count);
            Assert.Equal("", Named(persons, "Alice Carter").Manager);
            Assert.Equal(Named(persons, "Clara Jensen").Id, Named(persons, "Grace Kim").Manager);
            Assert.Equal("Software Engineer", Named(persons, "Grace Kim").Title);

            provider.Configuration.ListDataSourceSettings.ViewID = SPContext.Current.Web.Lists["People"].Views.Add("Top three", 3).ID.ToString();
            Assert.Equal(3, DataProviderFactory.Create(provider.Configuration).GetPersons(true).Count);
        }

        [Fact]
        public void ListChartGathersThreeOrMoreLeavesInOneGroup()
        {
            var groups = NewList().GetGroupsAndPersons(true);
            var persons = groups.Persons;

            Assert.Equal(8, persons.Count);
            Assert.All(persons.Values, x => Assert.Contains(groups.Groups, g => g.Id == x.GroupID));
            var engineers = new[] { "Frank Osei", "Grace Kim", "Henry Walsh" }.Select(x => Named(persons, x).GroupID).Distinct().ToList();
            Assert.Single(engineers);
            Assert.NotEqual(Named(persons, "Clara Jensen").GroupID, engineers[0]);
            Assert.NotEqual(Named(persons, "David Moreno").GroupID, engineers[0]);
        }

        [Fact]
        public void ListProviderAddsChangesMovesAndDeletesPeople()
        {
            var provider = NewList();
            var persons = provider.GetPersons(true);
            var alice = Named(persons, "Alice Carter").Id;
            var henry = Named(persons, "Henry Walsh").Id;

            var item = new OrgChartItem();
            item.FieldValues.Add(new OrgChartFieldValue { FieldMapping = provider.Configuration.GetFieldMappingByInternalName("Title"), Value = "Ivy Novak" });
            item.FieldValues.Add(new OrgChartFieldValue { FieldMapping = provider.Configuration.ItemManagerMapping, Value = alice });
            provider.AddNewPerson(item);
            var edited = provider.GetOrgChartItemById(henry);
            edited["JobTitle"].Value = "Test Lead";
            provider.UpdatePerson(edited);
            provider.UpdatePersonManager(henry, alice);
            provider.DeletePerson(Named(persons, "Emma Lindqvist").Id);

            persons = provider.GetPersons(true);
            Assert.Equal(alice, Named(persons, "Ivy Novak").Manager);
            Assert.Equal(alice, Named(persons, "Henry Walsh").Manager);
            Assert.Equal("Test Lead", Named(persons, "Henry Walsh").Title);
            Assert.DoesNotContain(persons.Values, x => x.FullName == "Emma Lindqvist");
            Assert.Null(provider.GetOrgChartItemById("999"));
            Assert.Throws<Exceptions.OrgChartDataProviderException>(() => provider.UpdatePersonManager(henry, "999"));
        }

        [Fact]
        public void ProfilesChartShowsAndChangesTheProfiles()
        {
            var provider = NewProfiles("EXAMPLE\\ceo|Olivia Stone|", "example\\cto|Paul Grant|example\\ceo", "example\\dev|Rita Hall|example\\cto");

            var persons = provider.GetPersons(true);
            Assert.Equal(3, persons.Count);
            Assert.Equal("example\\ceo", Named(persons, "Paul Grant").Manager);
            Assert.Equal("Rita Hall", provider.GetOrgChartItemById("example\\dev")["PreferredName"].Value);
            Assert.Null(provider.GetOrgChartItemById("example\\nobody"));

            provider.UpdatePersonManager("example\\dev", "example\\ceo");
            provider.DeletePerson("example\\cto");
            persons = provider.GetPersons(true);
            Assert.Equal(2, persons.Count);
            Assert.Equal("example\\ceo", Named(persons, "Rita Hall").Manager);
        }

        [Fact]
        public void ProfilesComeFromTheCacheUntilARefreshIsForcedOrCachingIsOff()
        {
            var configuration = NewProfiles("example\\ceo|Olivia Stone|").Configuration;
            configuration.IsCacheEnabled = true;
            Assert.Single(DataProviderFactory.Create(configuration).GetPersons(false));
            AddProfile("example\\new");

            Assert.Single(DataProviderFactory.Create(configuration).GetPersons(false));
            configuration.IsCacheEnabled = false;
            Assert.Equal(2, DataProviderFactory.Create(configuration).GetPersons(false).Count);
            AddProfile("example\\newer");
            configuration.IsCacheEnabled = true;
            Assert.Equal(3, DataProviderFactory.Create(configuration).GetPersons(true).Count);
        }

        private static void AddProfile(string account)
        {
            using (var site = new SPSite(SPContext.Current.Web.Url))
            {
                new UserProfileManager(SPServiceContext.GetContext(site)).CreateUserProfile(account).Commit();
            }
        }

        [Fact]
        public void SearchFindsPeopleInTheDataSourceAndInTheDrawnTree()
        {
            var provider = NewList();
            Assert.Equal(4, provider.FindEmployeesInDataSource("ENGINEER").Count);

            var chart = new RadOrgChart { DataFieldID = "IdHashCode", DataFieldParentID = "ManagerHashCode", DataTextField = "FullName" };
            chart.DataSource = provider.GetPersons(true).Values;
            chart.DataBind();
            provider.PushTreeSearchData(chart.GetAllNodes());

            var found = new OrgChartService().FindEmployeesInTree("chart", "grace");
            Assert.Equal("Grace Kim", Assert.Single(found).FullName);
            Assert.Equal("0.1.1", found[0].HierarchicalId);
        }

        [Fact]
        public void FiltrationRuleKeepsMatchingPeopleAndTheirSubordinatesMoveUp()
        {
            var persons = NewList("Title != 'Director of Engineering'").GetPersons(true);

            Assert.Equal(7, persons.Count);
            Assert.Equal(Named(persons, "Grace Kim").Manager, Named(persons, "Frank Osei").Manager);
        }

        [Fact]
        public void RootRulePicksTheRootAndTheWalkStopsOnAManagerCycle()
        {
            var provider = NewList(rootNodeRule: "Title = 'Director of Engineering'");
            Assert.Equal(4, provider.GetPersons(true).Count);

            var persons = NewList(rootNodeRule: "Id = '1'").GetPersons(true);
            var alice = SPContext.Current.Web.Lists["People"].GetItemById(1);
            alice["OrgChartManager"] = Named(persons, "Henry Walsh").Id;
            alice.Update();
            Assert.Equal(8, DataProviderFactory.Create(new OrgChartService().GetConfiguration("chart")).GetPersons(true).Count);

            Assert.Throws<NotSupportedException>(() => NewList(rootNodeRule: "Title > 'a'").GetPersons(true));
        }
    }
}
