/*
 * Drives the web interface over HTTP with `WebSession` objects against one shared
 * `WebServerFixture`, and checks the returned HTML with regular expressions. It covers sign-in,
 * live-view cells and snapshots, camera choice, archive navigation, profile buttons versus the
 * profile list, the LPR owner list and owner editing, and sign-out. Some tests change the
 * fixture's XML `Data` to reach a case, then undo the change in a `finally` block, because later
 * tests see the same data.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Mivolor.VMS.Tests
{
    /// <summary>
    /// xUnit creates one `WebServerFixture` for every class in the "web" collection and does not
    /// run that collection's tests in parallel, so edits to the shared data are not seen
    /// concurrently.
    /// </summary>
    [CollectionDefinition("web")]
    public class WebCollection : ICollectionFixture<WebServerFixture>
    {
    }

    /// <summary>
    /// The web interface's jobs, through the pages as the stand-in VMS server serves them.
    /// </summary>
    [Collection("web")]
    public class WebTests
    {
        /// <summary>
        /// Ids from the fixture's data: `Quad` and `Yard` are passed as `ProfileID`, and `Parking`
        /// is a camera id whose caption is "Parking".
        /// </summary>
        private const string Quad = "5d2b7a10-0002-4a8e-8c11-000000000002";
        private const string Yard = "5d2b7a10-0003-4a8e-8c11-000000000003";
        private const string Parking = "a1f0c5e2-0002-4c1e-9d3a-5b7e2c000002";
        /// <summary>
        /// Name prefix of the owner form's posted fields.
        /// </summary>
        private const string Owner = "ctl00$MainContent$";

        private readonly WebServerFixture _server;

        public WebTests(WebServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Finds the first `&lt;input&gt;` whose `id` matches exactly and returns its `value`
        /// attribute. A null from `Attribute` becomes the empty string, so tests that compare with
        /// empty treat an absent value and an empty one the same way.
        /// </summary>
        private static string Value(string page, string id)
        {
            Match input = Regex.Match(page, "<input[^>]* id=\"" + id + "\"[^>]*>");
            return WebSession.Attribute(input.Value, "value") ?? String.Empty;
        }

        /// <summary>
        /// Returns the text of the element with id "labelCaption" plus the cell number, up to the
        /// first `&lt;`; for example, cell 4 reads `labelCaption4`. It returns empty if there is no
        /// match.
        /// </summary>
        private static string Caption(string page, int cell)
        {
            return Regex.Match(page, "id=\"labelCaption" + cell + "\"[^>]*>([^<]*)<").Groups[1].Value;
        }

        /// <summary>
        /// Collects the link texts of grid rows whose postback script ends in `Navigate$n')`, in
        /// page order; `&amp;#39;` is the HTML-encoded apostrophe.
        /// </summary>
        private static string[] Plates(string page)
        {
            return Regex.Matches(page, "Navigate\\$\\d+&#39;\\)\">([^<]*)<").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        /// <summary>
        /// The accounts used here have a password equal to the user name.
        /// </summary>
        private WebSession SignedIn(string userName = "admin")
        {
            var session = new WebSession(_server);
            session.SignIn(userName, userName);
            return session;
        }

        [Fact]
        public void SignInLeadsToLiveViewOnlyWithTheRightPassword()
        {
            // One session is reused on purpose, so each failed attempt must leave it on the login
            // page before the next attempt.
            var session = new WebSession(_server);

            session.SignIn("admin", "wrong");
            Assert.EndsWith("/Login.aspx", session.Url);
            Assert.Contains("Invalid user name or password.", session.Page);

            session.SignIn(String.Empty, "admin");
            Assert.EndsWith("/Login.aspx", session.Url);
            Assert.Contains("title=\"Enter the user name.\"", session.Page);

            session.SignIn("admin", "admin");
            Assert.EndsWith("/Default.aspx", session.Url);
        }

        [Fact]
        public void LiveViewShowsTheProfilesCellsAndTheirSnapshots()
        {
            WebSession session = SignedIn();
            string page = session.Get("/Default.aspx?ProfileID=" + Yard);

            // In the Yard profile, cell 1 spans two columns and two rows, six cells are reported,
            // and cell 4 has no snapshot URL.
            Assert.Contains("<td id=\"tableCell1\" colspan=\"2\" rowspan=\"2\"", page);
            Assert.Equal("6", Value(page, "hiddenCellCount"));
            Assert.Equal("Parking", Caption(page, 1));
            Assert.Equal(String.Empty, Value(page, "hiddenField4"));
            // `hiddenField1` holds the cell's snapshot URL; the response is disposed to release
            // the connection.
            using (HttpWebResponse snapshot = session.Request(Value(page, "hiddenField1")))
            {
                Assert.Equal("image/jpeg", snapshot.ContentType);
            }
            Assert.Contains("onload = function ()", page);
        }

        [Fact]
        public void ChoosingACameraShowsItInTheCellAndNoCameraClearsIt()
        {
            WebSession session = SignedIn();
            session.Get("/Default.aspx?ProfileID=" + Quad);

            // The list name is both the postback source and the posted field, and its value is the
            // chosen camera id.
            string page = session.Post("ctl00$MainContent$listCameras4", "ctl00$MainContent$listCameras4", Parking);
            Assert.Equal("Parking", Caption(page, 4));
            Assert.Contains("/rsapi/snapshot?id=" + Parking, Value(page, "hiddenField4"));
            // Loading the page again confirms that the choice was stored for the profile and not
            // only echoed back.
            Assert.Equal("Parking", Caption(session.Get("/Default.aspx?ProfileID=" + Quad), 4));

            // `Guid.Empty` is the "no camera" choice.
            page = session.Post("ctl00$MainContent$listCameras4", "ctl00$MainContent$listCameras4", Guid.Empty.ToString());
            Assert.Equal("Camera not selected", Caption(page, 4));
            Assert.Equal(String.Empty, Value(page, "hiddenField4"));
        }

        [Fact]
        public void ArchiveShowsTheChosenCamerasFrameAtTheTimeGoneToAndRefusesABadDate()
        {
            WebSession session = SignedIn();
            session.Get("/Archive.aspx");
            // The camera must be chosen before "Go to", because the frame URL is built from it.
            session.Post("ctl00$MainContent$listCameras1", "ctl00$MainContent$listCameras1", Parking);

            string page = session.Post(String.Empty, "ctl00$MainContent$textDateTime", "2026-12-13 10:00:00", "ctl00$MainContent$buttonGoTo", "Go to");
            string position = Value(page, "hiddenPosition");
            Assert.Equal("Parking", Caption(page, 1));
            // `hiddenPosition` counts milliseconds since the Unix epoch, so adding it back to the
            // epoch must give the posted time.
            Assert.Equal(new DateTime(2026, 12, 13, 10, 0, 0), new DateTime(1970, 1, 1).AddMilliseconds(long.Parse(position)));
            // The `time` parameter is appended with `&`, which requires the snapshot URL to
            // already carry a query string.
            using (HttpWebResponse frame = session.Request(new Uri(Value(page, "hiddenField1")).PathAndQuery + "&time=" + position))
            {
                Assert.Equal("image/jpeg", frame.ContentType);
            }

            // Month 13 does not parse, so the page alerts and keeps the previous position.
            page = session.Post(String.Empty, "ctl00$MainContent$textDateTime", "2026-13-45 10:00", "ctl00$MainContent$buttonGoTo", "Go to");
            Assert.Contains("alert('Invalid date and time format.')", page);
            Assert.Equal(position, Value(page, "hiddenPosition"));

            // Removing the camera from the shared data makes archive setup fail. The `finally`
            // block puts the camera back, at the end of the list, so other tests still find it.
            XElement camera = _server.Data.Element("Cameras").Elements().Single(c => (string)c.Element("ID") == Parking);
            camera.Remove();
            try
            {
                page = session.Post(String.Empty, "ctl00$MainContent$textDateTime", "2026-12-13 11:00:00", "ctl00$MainContent$buttonGoTo", "Go to");
                Assert.Contains("alert('Cannot initialize the archive.", page);
                Assert.Equal(String.Empty, Value(page, "hiddenField1"));
            }
            finally
            {
                _server.Data.Element("Cameras").Add(camera);
            }
        }

        [Fact]
        public void ProfilesAreButtonsUpTo25AndAListAbove()
        {
            // The first profile is used as a template; the assertions assume the data starts with
            // three profiles.
            XElement profiles = _server.Data.Element("ViewProfiles");
            XElement template = profiles.Elements().First();
            try
            {
                string page = SignedIn().Page;
                Assert.Equal(3, Regex.Matches(page, "<input type=\"image\"").Count);
                Assert.Contains("src=\"/Images/5+1.png\"", page);

                // Copies get fresh ids so that each one counts as a separate profile; with 25
                // profiles there are still 25 image buttons.
                while (profiles.Elements().Count() < 25)
                {
                    var copy = new XElement(template);
                    copy.Element("ID").Value = Guid.NewGuid().ToString();
                    profiles.Add(copy);
                }
                page = SignedIn().Page;
                Assert.Equal(25, Regex.Matches(page, "<input type=\"image\"").Count);
                Assert.DoesNotContain("<option value=\"" + Yard, page);

                // The 26th profile switches the page from buttons to a drop-down list.
                var last = new XElement(template);
                last.Element("ID").Value = Guid.NewGuid().ToString();
                profiles.Add(last);
                WebSession session = SignedIn();
                Assert.Equal(0, Regex.Matches(session.Page, "<input type=\"image\"").Count);
                Assert.Contains("<option value=\"" + Yard + "\">Yard</option>", session.Page);

                session.Post("ctl00$listProfiles", "ctl00$listProfiles", Yard);
                Assert.EndsWith("/Default.aspx?ProfileID=" + Yard, session.Url);
                Assert.Contains("<option selected=\"selected\" value=\"" + Yard, session.Page);
            }
            finally
            {
                // `Add` appends, so skipping the first three removes only the copies this test
                // made.
                profiles.Elements().Skip(3).Remove();
            }
        }

        [Fact]
        public void ProfileButtonLeadsToItsLiveView()
        {
            WebSession session = SignedIn();

            // An image button posts its click coordinates as `.x` and `.y` fields.
            session.Post(String.Empty, "ctl00$ImageButton_2.x", "3", "ctl00$ImageButton_2.y", "3");

            Assert.EndsWith("/Default.aspx?ProfileID=" + Yard, session.Url);
        }

        [Fact]
        public void OwnersAreListedByPlateForUsersWithTheLPRModule()
        {
            WebSession admin = SignedIn();
            Assert.Contains("id=\"ctl00_linkLPROwners\"", admin.Page);

            string page = admin.Get("/LPROwnersPage.aspx");
            // Plates must appear in ordinal sort order.
            Assert.Equal(Plates(page).OrderBy(p => p, StringComparer.Ordinal), Plates(page));
            Assert.Contains("K777OP", Plates(page));

            // The operator account gets no LPR owners link.
            Assert.DoesNotContain("linkLPROwners", SignedIn("operator").Page);
        }

        [Fact]
        public void NextSignInInTheSameSessionSeesOnlyItsOwnUsersData()
        {
            WebSession session = SignedIn();
            Assert.Contains("id=\"ctl00_linkLPROwners\"", session.Page);

            // A second sign-in on the same session must replace the admin's view rather than keep
            // it.
            session.SignIn("operator", "operator");

            Assert.EndsWith("/Default.aspx", session.Url);
            Assert.DoesNotContain("linkLPROwners", session.Page);
        }

        [Fact]
        public void OwnerIsAddedChangedAndDeleted()
        {
            WebSession session = SignedIn();
            session.Get("/LPROwnerPage.aspx");
            Assert.DoesNotContain("buttonDelete", session.Page);

            // `listGroups$1` is the second checkbox of the group list, set to the group's id.
            session.Post(String.Empty, Owner + "textFamilyName", "Green", Owner + "textPlate", "T001TT", Owner + "listGroups$1", "c3e1d7b4-0002-4f0a-b6c2-000000000002", Owner + "buttonOk", "Save");
            Assert.EndsWith("/LPROwnersPage.aspx", session.Url);
            // The row index in the plate list doubles as the grid's `Navigate` argument, so plate
            // order must match row order.
            int row = Array.IndexOf(Plates(session.Page), "T001TT");
            Assert.True(row >= 0);

            session.Post(Owner + "gridView", "__EVENTARGUMENT", "Navigate$" + row);
            Assert.Contains("Change owner", session.Page);
            Assert.Contains("checked=\"checked\" value=\"c3e1d7b4-0002-4f0a-b6c2-000000000002\"", session.Page);
            // The owner page URL is kept so the page can be reopened after saving leaves it.
            string ownerUrl = session.Url;
            session.Post(String.Empty, Owner + "textPlate", "T002TT", Owner + "buttonOk", "Save");
            Assert.Contains("T002TT", Plates(session.Page));
            Assert.DoesNotContain("T001TT", Plates(session.Page));

            session.Get(new Uri(ownerUrl).PathAndQuery);
            session.Post(String.Empty, Owner + "buttonDelete", "Delete");
            Assert.EndsWith("/LPROwnersPage.aspx", session.Url);
            Assert.DoesNotContain("T002TT", Plates(session.Page));
        }

        [Fact]
        public void OwnerWithAnEmptyPlateIsNotSaved()
        {
            WebSession session = SignedIn();
            int before = Plates(session.Get("/LPROwnersPage.aspx")).Length;
            session.Get("/LPROwnerPage.aspx");

            // A plate of only spaces counts as empty, so nothing is saved and the form stays open.
            session.Post(String.Empty, Owner + "textFamilyName", "Nobody", Owner + "textPlate", "  ", Owner + "buttonOk", "Save");

            Assert.EndsWith("/LPROwnerPage.aspx", session.Url);
            Assert.Contains("alert('Enter the plate number.')", session.Page);
            Assert.Equal(before, Plates(session.Get("/LPROwnersPage.aspx")).Length);
        }

        [Fact]
        public void SignOutLeadsToTheLoginPageAndEndsTheSession()
        {
            WebSession session = SignedIn();

            // After sign-out, a protected page redirects to login with a `ReturnUrl`, which shows
            // the session has ended.
            session.Post("ctl00$linkSignOut");
            Assert.Contains("/Login.aspx", session.Url);

            session.Get("/Default.aspx");
            Assert.Contains("/Login.aspx?ReturnUrl=", session.Url);
        }
    }
}
