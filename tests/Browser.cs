/*
 * Acts as one user against the site at Site. Get and Post share one HttpClient whose cookie
 * container carries the session from call to call, and each sets Url to the path of the final
 * response, so a redirect shows up there. Post rebuilds the previous page's form through Form,
 * lays the test's fields over it, and fails the test on an error page. The static helpers pull
 * names, alerts, rows, check boxes and postback targets out of returned HTML by regular
 * expression, and Sql reads or changes the database directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

// A user's browser on the started site: it keeps the session cookie and posts a page's form back
// as a browser would, with the fields that the test sets on top.
public class Browser
{
    public const string Site = "http://127.0.0.1:8080";
    public const string Master = "/MasterForms/frmTestTypeMaster.aspx";
    readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

    public string Url { get; private set; }

    public async Task<string> Get(string path)
    {
        var response = await client.GetAsync(Site + path);
        // HttpClient follows redirects by default, so this is the path of the page that was
        // finally served, such as /frmLogin.aspx after an unsigned request to Master.
        Url = response.RequestMessage.RequestUri.AbsolutePath;
        return await response.Content.ReadAsStringAsync();
    }

    public async Task<string> Post(string path, string html, params (string Name, string Value)[] fields)
    {
        var form = Form(html);
        // A later field replaces the page's value of the same name, and a name the page lacks is
        // added, which is how a test clicks a button or raises __EVENTTARGET.
        foreach (var field in fields) form[field.Name] = field.Value;
        var response = await client.PostAsync(Site + path, new FormUrlEncodedContent(form));
        Url = response.RequestMessage.RequestUri.AbsolutePath;
        var body = await response.Content.ReadAsStringAsync();
        // A server error would otherwise come back as an ordinary body, and the test would go on
        // to fail later on a misleading assertion.
        Xunit.Assert.DoesNotContain("Error 500", body);
        return body;
    }

    public async Task<string> SignIn()
    {
        var login = await Get("/frmLogin.aspx");
        // These credentials must match a user that sp_tbUserLogin finds; the body returned is the
        // Test Type Master after the redirect.
        return await Post("/frmLogin.aspx", login, ("txtUserName", "admin"), ("txtPassword", "admin123"), ("btnLogin", "Sign in"));
    }

    // What a browser sends without a click: hidden and text inputs, checked boxes, selected options, text areas.
    static Dictionary<string, string> Form(string html)
    {
        var form = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(html, "<input ([^>]*)>"))
        {
            // Only double-quoted attributes are read, and values are decoded so that, for example,
            // &amp; becomes & as a browser would send it.
            var a = Regex.Matches(input.Groups[1].Value, "(\\w+)=\"([^\"]*)\"").ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
            var type = a.GetValueOrDefault("type", "text");
            // Submit buttons and unchecked radio buttons and check boxes are left out, so no
            // button counts as clicked unless the test adds it; a checked box with no value sends
            // "on".
            if (a.ContainsKey("name") && (type == "hidden" || type == "text" || type == "password" || a.ContainsKey("checked")))
                form[a["name"]] = a.GetValueOrDefault("value", "on");
        }
        // This match needs name to be the select's first attribute.
        foreach (Match select in Regex.Matches(html, "<select name=\"([^\"]+)\".*?</select>", RegexOptions.Singleline))
            form[select.Groups[1].Value] = Selected(html, select.Groups[1].Value);
        foreach (Match area in Regex.Matches(html, "<textarea [^>]*name=\"([^\"]+)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
            form[area.Groups[1].Value] = WebUtility.HtmlDecode(area.Groups[2].Value.Trim());
        return form;
    }

    public static string Options(string html, string name) =>
        Regex.Match(html, "<select name=\"" + name + "\".*?</select>", RegexOptions.Singleline).Value;

    public static string Selected(string html, string name)
    {
        var options = Options(html, name);
        var chosen = Regex.Match(options, "<option selected=\"selected\" value=\"([^\"]*)\"");
        // With no selected option, the first option is taken, as a browser does; with no options
        // at all, the failed match gives an empty string.
        return chosen.Success ? chosen.Groups[1].Value : Regex.Match(options, "<option value=\"([^\"]*)\"").Groups[1].Value;
    }

    /// <summary>
    /// Reads the text of each grid link whose id ends in lnkbtnTestTypeName_ and a number, in page
    /// order.
    /// </summary>
    public static List<string> Names(string html) =>
        Regex.Matches(html, "lnkbtnTestTypeName_\\d+\" href=\"[^\"]*\">([^<]*)</a>").Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToList();

    public static List<string> Alerts(string html) =>
        Regex.Matches(html, "alert\\('([^']*)'\\)").Select(m => m.Groups[1].Value.Trim()).ToList();

    // The grid row that shows a test type, for its check box and its name's link.
    public static string Row(string html, string name) =>
        html.Split("<tr>").Single(row => row.Contains(">" + name + "</a>"));

    public static string CheckBox(string row) => Regex.Match(row, "name=\"([^\"]*\\$Chk)\"").Groups[1].Value;

    /// <summary>
    /// The quotes inside __doPostBack are HTML-encoded as &amp;#39; in the markup, so the match
    /// stops at the first &amp;.
    /// </summary>
    public static string Link(string row) => Regex.Match(row, "__doPostBack\\(&#39;([^&]*lnkbtnTestTypeName)&#39;").Groups[1].Value;

    // Runs SQL on the site's database as root, through the mariadb client; gives the rows tab-separated.
    public static string Sql(string sql)
    {
        // -N drops the column-name header, so a single value comes back alone and several rows
        // come back one per line.
        var start = new ProcessStartInfo("mariadb", new[] { "-N", "labdb", "-e", sql }) { RedirectStandardOutput = true };
        using var process = Process.Start(start);
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output.Trim();
    }
}
