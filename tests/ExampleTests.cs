using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using ProtectionHost;
using Xunit;

namespace Jalvitor.OrgChart.Tests
{
    /// <summary>
    /// The example host (example/start.sh: the views in SharePoint's URL layout behind nginx and
    /// fastcgi-mono-server4), started once for these tests on its own port.
    /// </summary>
    public class ExampleHost : IDisposable
    {
        public const string Url = "http://127.0.0.1:18090";
        public const string Service = Url + "/_vti_bin/Jalvitor.OrgChart/OrgChartService.svc";
        public static string Root;
        public readonly HttpClient Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() });

        public ExampleHost()
        {
            Run(string.Empty);
        }

        public void Dispose()
        {
            Run("stop");
        }

        private static void Run(string argument)
        {
            Root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(Root, "example", "start.sh")))
            {
                Root = Path.GetDirectoryName(Root.TrimEnd('/'));
            }
            var start = new ProcessStartInfo("bash", Path.Combine(Root, "example", "start.sh") + " " + argument) { UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["ORGCHART_PORT"] = "18090";
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, output);
            }
        }
    }

    [Collection("Licence")]
    public class ExampleTests : IClassFixture<ExampleHost>
    {
        private const string Page = ExampleHost.Url + "/default.aspx";
        private const string Chart = "orgchart$plum-org-chart-wp-control$OrganizationChart";
        private readonly HttpClient client;

        public ExampleTests(ExampleHost host)
        {
            client = host.Client;
        }

        private string Send(HttpMethod method, string url, string body = null)
        {
            var request = new HttpRequestMessage(method, url);
            if (body != null)
            {
                request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            }
            var response = client.SendAsync(request).Result;
            return response.StatusCode == HttpStatusCode.Found ? "302 " + response.Headers.Location : response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Saves the chart's configuration through the service; a new list takes a name of its own.
        /// </summary>
        private void Configure(string configuration)
        {
            Send(HttpMethod.Put, ExampleHost.Service + "/UpdateConfiguration/orgchart", "{\"configuration\":" + configuration.Replace("NEW", "People" + Guid.NewGuid().ToString("N")) + "}");
        }

        /// <summary>
        /// Opens the page, then posts the form back with these fields, as the page's script does.
        /// </summary>
        private string Post(string url, params string[] fields)
        {
            var form = Regex.Matches(Send(HttpMethod.Get, url), "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
                .Cast<Match>().ToDictionary(x => x.Groups[1].Value, x => WebUtility.HtmlDecode(x.Groups[2].Value));
            foreach (var field in fields.Select(x => x.Split(new[] { '=' }, 2)))
            {
                form[field[0]] = field[1];
            }
            var response = client.PostAsync(url, new FormUrlEncodedContent(form)).Result;
            return response.StatusCode == HttpStatusCode.Found ? "302 " + response.Headers.Location : response.Content.ReadAsStringAsync().Result;
        }

        private string PostBack(string argument, string target = "")
        {
            return Post(Page, "__EVENTTARGET=" + target, "__EVENTARGUMENT=" + argument);
        }

        /// <summary>
        /// The names in the drawn chart, each with its node's path.
        /// </summary>
        private static Dictionary<string, string> People(string html)
        {
            return Regex.Matches(html, "data-path=\"([^\"]*)\">\\s*<div class=\"rocGroup\">((?:\\s*<div class=\"rocItem\">[^<]*</div>)*)")
                .Cast<Match>().SelectMany(x => Regex.Matches(x.Groups[2].Value, "rocItem\">\\s*([^<]*?)\\s*<").Cast<Match>().Select(y => new { Name = y.Groups[1].Value, Path = x.Groups[1].Value }))
                .ToDictionary(x => x.Name, x => x.Path);
        }

        [Fact]
        public void PageShowsTheListChartWithItsVisualSettings()
        {
            Configure("{\"DataProviderType\":0,\"ListDataSourceSettings\":{\"NewListName\":\"NEW\",\"FillTestData\":true},\"VisualConfiguration\":{\"Skin\":\"Silk\",\"IsZoomEnabled\":false,\"NumberOfVisibleLevels\":3,\"CustomCss\":\".roc{color:red}\"}}");
            var html = PostBack("replaceState#");

            var people = People(html);
            Assert.Equal(8, people.Count);
            Assert.Equal(people["Clara Jensen"] + ".2", people["Henry Walsh"]);
            Assert.Contains("RadOrgChart_Silk", html);
            Assert.Contains("disableMouseWheel();", html);
            Assert.Contains("maxVisibleLevels = 3;", html);
            Assert.Contains(".roc{color:red}", html);
            Assert.Contains("Trial version will expire in", html);
        }

        [Fact]
        public void PageGathersPeopleInGroupsAndDrillsDown()
        {
            Configure("{\"DataProviderType\":0,\"ListDataSourceSettings\":{\"NewListName\":\"NEW\",\"FillTestData\":true},\"VisualConfiguration\":{\"GatherInGroups\":true}}");

            Assert.Equal(8, People(PostBack("replaceState#")).Count);
            Assert.Contains("varGroupParent = []", PostBack("drillDown:0", Chart));
        }

        [Fact]
        public void PageShowsTheUserProfilesOnceTheCacheIsCleared()
        {
            Configure("{\"DataProviderType\":1}");
            Assert.StartsWith("302 ", PostBack("clearCache"));

            var html = PostBack("replaceState#");
            Assert.Contains("EditModeOnOff\">Edit mode</a>", html);
            var people = People(html);
            Assert.Equal(6, people.Count);
            Assert.Equal(people["Samuel Price"] + ".1", people["Mia Chen"]);
        }

        [Fact]
        public void EditModeMovesAndDeletesPeople()
        {
            Configure("{\"DataProviderType\":0,\"ListDataSourceSettings\":{\"NewListName\":\"NEW\",\"FillTestData\":true}}");
            Assert.Contains("editModeOn()", PostBack("editModeOn"));

            var people = People(PostBack("replace#6#2"));
            Assert.StartsWith(people["Brian Hughes"] + ".", people["Frank Osei"]);
            Assert.DoesNotContain("Henry Walsh", People(PostBack("deleteId#8")).Keys);
        }

        [Fact]
        public void AddPersonPageAddsANewPersonOrRefusesATakenIdOrAMissingEmployee()
        {
            Configure("{\"DataProviderType\":0,\"ListDataSourceSettings\":{\"NewListName\":\"NEW\",\"FillTestData\":true}}");
            var add = ExampleHost.Url + "/_layouts/Jalvitor/OrgChart/Pages/AddPerson.aspx?ConfigKey=orgchart&ParentID=1&IsDlg=1";

            Assert.Contains("window.close()", Post(add, "PersonSource=CreateNew", "FieldsRepeater$ctl00$FieldTextbox=Ivy Nakamura", "SaveButton=Save"));
            Assert.Equal("0.2", People(PostBack("replaceState#"))["Ivy Nakamura"]);
            Assert.Contains("Select existing person", Post(add, "PersonSource=Existing", "ExistingEmployeeId=", "SaveButton=Save"));

            Configure("{\"DataProviderType\":1,\"FieldsMapping\":[{\"InternalFieldName\":\"AccountName\",\"OrgChartFieldName\":\"{text11-id}\",\"ShowInNewForm\":true},{\"InternalFieldName\":\"PreferredName\",\"OrgChartFieldName\":\"{text11-name}\",\"ShowInNewForm\":true},{\"InternalFieldName\":\"Manager\",\"OrgChartFieldName\":\"{text11-manager}\"}]}");
            var account = "FieldsRepeater$ctl00$FieldTextbox=example\\jack";
            Assert.Contains("window.close()", Post(add, "PersonSource=CreateNew", account, "FieldsRepeater$ctl01$FieldTextbox=Jack Reed", "SaveButton=Save"));
            Assert.Contains("An employee with the same ID already exists", Post(add, "PersonSource=CreateNew", account, "SaveButton=Save"));
            Assert.DoesNotContain("Jack Reed", People(PostBack("deleteId#example\\jack")).Keys);
        }

        [Fact]
        public void EditPersonPageSavesTheFieldsOrSaysTheIdIsUnknown()
        {
            Configure("{\"DataProviderType\":0,\"ListDataSourceSettings\":{\"NewListName\":\"NEW\",\"FillTestData\":true}}");
            var edit = ExampleHost.Url + "/_layouts/Jalvitor/OrgChart/Pages/EditPerson.aspx?ConfigKey=orgchart&ID=";

            Assert.Contains("closePopup();", Post(edit + "2", "FieldsRepeater$ctl00$FieldControl=Brian T. Hughes", "UpdateButton=Save"));
            Assert.Equal("0.0", People(PostBack("replaceState#"))["Brian T. Hughes"]);
            Assert.Contains("Specified item with ID=&#39;99&#39; was not found in orgchart.", Send(HttpMethod.Get, edit + "99"));
        }

        [Fact]
        public void WizardPageWritesItsScriptValues()
        {
            var html = Send(HttpMethod.Get, ExampleHost.Url + "/_layouts/Jalvitor/OrgChart/Pages/Configuration/ConfigurationSettings.aspx?ConfigKey=orgchart");

            Assert.Contains("var siteUrl = '" + ExampleHost.Url + "';var webUrl = '" + ExampleHost.Url + "';var isSharePointOnline = false;window.configKey = 'orgchart';", html);
        }

        [Fact]
        public void ServiceFindsEmployeesAndGetsAndResetsTheConfiguration()
        {
            Configure("{\"DataProviderType\":0,\"ListDataSourceSettings\":{\"NewListName\":\"NEW\",\"FillTestData\":true}}");
            PostBack("replaceState#");

            Assert.Contains("\"ListId\":\"", Send(HttpMethod.Get, ExampleHost.Service + "/GetConfiguration/orgchart"));
            Assert.Contains("\"FullName\":\"Brian Hughes\"", Send(HttpMethod.Get, ExampleHost.Service + "/FindEmployeesInDataSource/orgchart?keyword=hughes"));
            Assert.Contains("\"HierarchicalId\":\"0.1.1\"", Send(HttpMethod.Get, ExampleHost.Service + "/FindEmployeesInTree/orgchart?keyword=grace"));
            Send(HttpMethod.Put, ExampleHost.Service + "/ResetConfiguration/orgchart", "{}");
            Assert.Contains("{\"GetConfigurationResult\":null}", Send(HttpMethod.Get, ExampleHost.Service + "/GetConfiguration/orgchart"));
        }

        [Fact]
        public void ChartErrorsAreLoggedAndShownAsTheGeneralMessage()
        {
            Configure("{\"DataProviderType\":0,\"ListDataSourceSettings\":{\"ListId\":\"" + Guid.NewGuid() + "\"}}");

            Assert.Contains("An error occurred while loading the organization chart.", PostBack(string.Empty));
            Assert.Contains("InitOrgChart | System.ArgumentException: No list with ID", File.ReadAllText(Path.Combine(ExampleHost.Root, "example", "site", "sharepoint-uls.log")));
        }

        [Fact]
        public void ExpiredTrialShowsItsMessageInsteadOfTheChart()
        {
            Configure("{\"DataProviderType\":0,\"ListDataSourceSettings\":{\"NewListName\":\"NEW\",\"FillTestData\":true}}");
            PostBack(string.Empty);
            var saved = File.ReadAllText(LicenseStore.RecordPath);
            File.WriteAllText(LicenseStore.RecordPath, DateTime.Today.AddDays(-40).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            try
            {
                var html = PostBack(string.Empty);
                Assert.Contains("The trial period of the organization chart has expired.", html);
                Assert.Empty(People(html));
            }
            finally
            {
                File.WriteAllText(LicenseStore.RecordPath, saved);
            }
        }
    }
}
