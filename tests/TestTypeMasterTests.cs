/*
 * Checks the Test Type Master page end to end. xUnit makes a new instance for each test, so each
 * test has its own Browser and session. A test signs in, posts the page's own form back with the
 * fields a user would change, and asserts both on the returned HTML and on the database rows read
 * through Browser.Sql.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Each test drives the started site over HTTP as a user does in a browser. Tests that change
// data do so on rows of their own, so the seeded rows stay for the others.
public class TestTypeMasterTests
{
    readonly Browser browser = new Browser();

    [Fact]
    public async Task SignInRefusesStrangers()
    {
        // Without UserId in the session, the master page sends the user to the login page.
        await browser.Get(Browser.Master);
        Assert.Equal("/frmLogin.aspx", browser.Url);

        var login = await browser.Get("/frmLogin.aspx");
        var refused = await browser.Post("/frmLogin.aspx", login, ("txtUserName", "admin"), ("txtPassword", "wrong"), ("btnLogin", "Sign in"));
        Assert.Equal("/frmLogin.aspx", browser.Url);
        Assert.Contains("Invalid user name or password.", refused);
        // A refused sign-in must not leave the session signed in.
        await browser.Get(Browser.Master);
        Assert.Equal("/frmLogin.aspx", browser.Url);
    }

    [Fact]
    public async Task SignedInUserSeesSeededTypesAndCategories()
    {
        var page = await browser.SignIn();
        Assert.Equal(Browser.Master, browser.Url);
        Assert.Matches(">Complete Blood Count</a>\\s*</td><td>Haematology</td>", page);
        Assert.Matches(">Lipid Profile</a>\\s*</td><td>Biochemistry</td>", page);
        Assert.Matches(">Urine Culture</a>\\s*</td><td>Microbiology</td>", page);
        // The three lists are the grid's filter, the add form and the edit form, and each must
        // offer Select besides the categories.
        foreach (var list in new[] { "ddltestcategory", "ddladdtestCategory", "ddledittestcategory" })
        {
            var options = Browser.Options(page, list);
            Assert.Contains(">Select</option>", options);
            Assert.Contains(">Biochemistry</option>", options);
            Assert.Contains(">Microbiology</option>", options);
        }
        Assert.DoesNotContain("No records found.", page);
    }

    [Fact]
    public async Task EmptyTableShowsNoRecordsMessage()
    {
        // Swaps in an empty copy of the table; the finally block drops that copy and puts the
        // original back, so the seeded rows return even when an assertion fails.
        Browser.Sql("CREATE TABLE tbEmpty LIKE tbTestTypeMaster; RENAME TABLE tbTestTypeMaster TO tbKept, tbEmpty TO tbTestTypeMaster");
        try
        {
            var page = await browser.SignIn();
            Assert.Contains("No records found.", page);
            Assert.Empty(Browser.Names(page));
        }
        finally
        {
            Browser.Sql("DROP TABLE tbTestTypeMaster; RENAME TABLE tbKept TO tbTestTypeMaster");
        }
    }

    [Fact]
    public async Task FilterByCategory()
    {
        var page = await browser.SignIn();
        // Naming the list in __EVENTTARGET raises its change event, as picking an item does.
        // Category 2 is Biochemistry, the category of Lipid Profile.
        var filtered = await browser.Post(Browser.Master, page, ("ddltestcategory", "2"), ("__EVENTTARGET", "ddltestcategory"));
        Assert.Contains("Lipid Profile", Browser.Names(filtered));
        Assert.DoesNotContain("Complete Blood Count", Browser.Names(filtered));
        // Every category cell left in the grid must read Biochemistry.
        Assert.All(Regex.Matches(filtered, "</a>\\s*</td><td>([^<]*)</td>").Select(m => m.Groups[1].Value), category => Assert.Equal("Biochemistry", category));

        // Choosing Select again removes the filter.
        var all = await browser.Post(Browser.Master, filtered, ("ddltestcategory", "Select"), ("__EVENTTARGET", "ddltestcategory"));
        Assert.Contains("Complete Blood Count", Browser.Names(all));
        Assert.Contains("Lipid Profile", Browser.Names(all));
    }

    [Fact]
    public async Task SortByHeaderThenReverse()
    {
        var page = await browser.SignIn();
        // The second post is built from the first response, so it carries the view state that
        // records the first sort.
        var first = await browser.Post(Browser.Master, page, ("__EVENTTARGET", "gdvTestTypes"), ("__EVENTARGUMENT", "Sort$TestTypeNm"));
        var second = await browser.Post(Browser.Master, first, ("__EVENTTARGET", "gdvTestTypes"), ("__EVENTARGUMENT", "Sort$TestTypeNm"));
        var names = Browser.Names(first);
        // More than two names make the order checks meaningful. The first sort comes out
        // descending, and the second one reverses it.
        Assert.True(names.Count > 2);
        Assert.Equal(names.OrderByDescending(n => n, StringComparer.OrdinalIgnoreCase), names);
        Assert.Equal(names.AsEnumerable().Reverse(), Browser.Names(second));
    }

    [Fact]
    public async Task PageThroughGrid()
    {
        // Enumerable.Range(10, 10) yields 10 to 19, giving ten rows "Paged Type 10" to "Paged Type
        // 19". With the seeded rows there are more than ten, so page 2 exists.
        Browser.Sql(string.Concat(Enumerable.Range(10, 10).Select(n => "INSERT INTO tbTestTypeMaster (TestCatID, TestTypeNm, Observation, Remark) VALUES (3, 'Paged Type " + n + "', 0, 0);")));
        try
        {
            var page = await browser.SignIn();
            var next = await browser.Post(Browser.Master, page, ("__EVENTTARGET", "gdvTestTypes"), ("__EVENTARGUMENT", "Page$2"));
            Assert.Equal(10, Browser.Names(page).Count);
            Assert.NotEmpty(Browser.Names(next));
            Assert.Contains("Paged Type 19", Browser.Names(next));
            // No name may appear on both pages.
            Assert.Empty(Browser.Names(next).Intersect(Browser.Names(page)));
        }
        finally
        {
            Browser.Sql("DELETE FROM tbTestTypeMaster WHERE TestTypeNm LIKE 'Paged Type%'");
        }
    }

    [Fact]
    public async Task AddTestType()
    {
        var page = await browser.SignIn();
        // Observation and Remark are the radio groups' names, and a radio's value is its id.
        // rdbtnYes and rdBtnRemarkYes are stored as 1.
        var saved = await browser.Post(Browser.Master, page, ("ddladdtestCategory", "2"), ("txtTestType", "Thyroid Panel"), ("txtDescription", "T3, T4 and TSH"),
            ("Observation", "rdbtnYes"), ("Remark", "rdBtnRemarkYes"), ("btnSaveTestType", "Save"));
        Assert.Equal(new[] { "Record Saved Successfully." }, Browser.Alerts(saved));
        Assert.Contains("Thyroid Panel", Browser.Names(saved));
        var id = Browser.Sql("SELECT TestTypeId FROM tbTestTypeMaster WHERE TestTypeNm = 'Thyroid Panel' AND TestCatID = 2 AND TestTypeDescription = 'T3, T4 and TSH' AND Observation = 1 AND Remark = 1");
        // ActionCategory 0 and ActionComment 0 are the first members of clsFunction's enums, the
        // insert entries.
        var audit = Browser.Sql("SELECT ActionDate FROM tbAuditTrail WHERE ActionCategory = 0 AND ActionComment = 0 AND TableName = 'tbTestTypeMaster' AND RecordId = " + id);
        // ActionDate is stored as text to the minute, so a fresh row lies between 0 and 2 minutes
        // behind now.
        var when = DateTime.ParseExact(audit, "MM/dd/yy HH:mm", CultureInfo.InvariantCulture);
        Assert.InRange((DateTime.Now - when).TotalMinutes, 0, 2);

        // The same name under another category is still refused, and only one row with that name
        // exists.
        var again = await browser.Post(Browser.Master, saved, ("ddladdtestCategory", "1"), ("txtTestType", "Thyroid Panel"), ("btnSaveTestType", "Save"));
        Assert.Equal(new[] { "TestType Already Exist!" }, Browser.Alerts(again));
        Assert.Equal("1", Browser.Sql("SELECT COUNT(*) FROM tbTestTypeMaster WHERE TestTypeNm = 'Thyroid Panel'"));

        // With no category chosen, the save adds no row and shows no alert.
        var noCategory = await browser.Post(Browser.Master, again, ("ddladdtestCategory", "Select"), ("txtTestType", "Uncategorised Type"), ("btnSaveTestType", "Save"));
        Assert.Empty(Browser.Alerts(noCategory));
        Assert.Equal("0", Browser.Sql("SELECT COUNT(*) FROM tbTestTypeMaster WHERE TestTypeNm = 'Uncategorised Type'"));

        // A 501-character description makes the save fail with this message.
        var tooLong = await browser.Post(Browser.Master, noCategory, ("ddladdtestCategory", "2"), ("txtTestType", "Long Type"), ("txtDescription", new string('x', 501)), ("btnSaveTestType", "Save"));
        Assert.Equal(new[] { "Record Not Saved." }, Browser.Alerts(tooLong));
    }

    [Fact]
    public async Task EditTestType()
    {
        Browser.Sql("INSERT INTO tbTestTypeMaster (TestCatID, TestTypeNm, TestTypeDescription, Observation, Remark) VALUES (2, 'Edit Me', 'Before', 1, 0)");
        var id = Browser.Sql("SELECT TestTypeId FROM tbTestTypeMaster WHERE TestTypeNm = 'Edit Me'");
        var page = await browser.SignIn();
        var opened = await browser.Post(Browser.Master, page, ("__EVENTTARGET", Browser.Link(Browser.Row(page, "Edit Me"))));
        // This script comes from Show() on the edit popup, so the panel opens as soon as the page
        // loads.
        Assert.Contains("getElementById('pnlUpdateTestType');p.style.display='block';", opened);
        Assert.Contains("value=\"Edit Me\" name=\"txtUpdateTestType\"", opened);
        Assert.Matches("name=\"txtUpdateDesc\"[^>]*>\\s*Before</textarea>", opened);
        Assert.Equal("2", Browser.Selected(opened, "ddledittestcategory"));
        Assert.Contains("value=\"rdbtnedityes\" checked=\"checked\"", opened);
        Assert.Contains("value=\"rdBtnEditRemarkNo\" checked=\"checked\"", opened);

        // Category 1 is Haematology, and rdbtneditno and rdBtnEditRemarkYes are stored as 0 and 1,
        // as the next two assertions check.
        var updated = await browser.Post(Browser.Master, opened, ("ddledittestcategory", "1"), ("txtUpdateTestType", "Edited Type"), ("txtUpdateDesc", "After"),
            ("EditObservation", "rdbtneditno"), ("EditRemark", "rdBtnEditRemarkYes"), ("btnUpdateTestType", "Update"));
        Assert.Equal(new[] { "Record Updated Successfully." }, Browser.Alerts(updated));
        Assert.Matches(">Edited Type</a>\\s*</td><td>Haematology</td><td>After</td><td>0</td><td>1</td>", updated);
        Assert.Equal("1\tEdited Type\tAfter\t0\t1", Browser.Sql("SELECT TestCatID, TestTypeNm, TestTypeDescription, Observation, Remark FROM tbTestTypeMaster WHERE TestTypeId = " + id));
        // The update must write exactly one audit row, with category and comment 1.
        Assert.Equal("1", Browser.Sql("SELECT COUNT(*) FROM tbAuditTrail WHERE ActionCategory = 1 AND ActionComment = 1 AND TableName = 'tbTestTypeMaster' AND RecordId = " + id));

        var reopened = await browser.Post(Browser.Master, updated, ("__EVENTTARGET", Browser.Link(Browser.Row(updated, "Edited Type"))));
        // The reopened edit form supplies the rest of the fields, so only the too-long description
        // changes.
        var tooLong = await browser.Post(Browser.Master, reopened, ("txtUpdateDesc", new string('x', 501)), ("btnUpdateTestType", "Update"));
        Assert.Equal(new[] { "Record Not Updated." }, Browser.Alerts(tooLong));
    }

    [Fact]
    public async Task DeleteCheckedTestTypes()
    {
        Browser.Sql("INSERT INTO tbTestTypeMaster (TestCatID, TestTypeNm, Observation, Remark) VALUES (2, 'Delete Me', 0, 0), (2, 'Delete Me Too', 0, 0)");
        // The ids come in insertion order, one per line.
        var ids = Browser.Sql("SELECT TestTypeId FROM tbTestTypeMaster WHERE TestTypeNm LIKE 'Delete Me%' ORDER BY TestTypeId").Split('\n');
        var page = await browser.SignIn();
        var deleted = await browser.Post(Browser.Master, page, (Browser.CheckBox(Browser.Row(page, "Delete Me")), "on"), ("btnDeleteTestType", "Delete"));
        Assert.Equal(new[] { "Record Deleted Successfully." }, Browser.Alerts(deleted));
        Assert.DoesNotContain("Delete Me", Browser.Names(deleted));

        // Complete Blood Count is seeded and in use, so its delete is refused while Delete Me Too,
        // checked in the same post, is still deleted.
        var refused = await browser.Post(Browser.Master, deleted, (Browser.CheckBox(Browser.Row(deleted, "Complete Blood Count")), "on"),
            (Browser.CheckBox(Browser.Row(deleted, "Delete Me Too")), "on"), ("btnDeleteTestType", "Delete"));
        Assert.Equal(new[] { "Cannot Delete Complete Blood Count Because It is in used" }, Browser.Alerts(refused));
        Assert.Contains("Complete Blood Count", Browser.Names(refused));
        Assert.DoesNotContain("Delete Me Too", Browser.Names(refused));
        Assert.Equal("0", Browser.Sql("SELECT COUNT(*) FROM tbTestTypeMaster WHERE TestTypeNm LIKE 'Delete Me%'"));
        // Each of the two deleted rows, from both posts, writes one audit row with category and
        // comment 2.
        Assert.Equal("2", Browser.Sql("SELECT COUNT(*) FROM tbAuditTrail WHERE ActionCategory = 2 AND ActionComment = 2 AND TableName = 'tbTestTypeMaster' AND RecordId IN (" + string.Join(",", ids) + ")"));
    }
}
