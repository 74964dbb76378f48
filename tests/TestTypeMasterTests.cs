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
        await browser.Get(Browser.Master);
        Assert.Equal("/frmLogin.aspx", browser.Url);

        var login = await browser.Get("/frmLogin.aspx");
        var refused = await browser.Post("/frmLogin.aspx", login, ("txtUserName", "admin"), ("txtPassword", "wrong"), ("btnLogin", "Sign in"));
        Assert.Equal("/frmLogin.aspx", browser.Url);
        Assert.Contains("Invalid user name or password.", refused);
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
        foreach (var list in new[] { "ddltestcategory", "ddladdtestCategory", "ddledittestcategory" })
        {
            var options = Regex.Match(page, "<select name=\"" + list + "\".*?</select>", RegexOptions.Singleline).Value;
            Assert.Contains(">Select</option>", options);
            Assert.Contains(">Biochemistry</option>", options);
            Assert.Contains(">Microbiology</option>", options);
        }
        Assert.DoesNotContain("No records found.", page);
    }

    [Fact]
    public async Task EmptyTableShowsNoRecordsMessage()
    {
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
}
