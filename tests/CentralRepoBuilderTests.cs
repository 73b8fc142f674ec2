using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using WindowsFormsApplication1;
using Xunit;

// Each test starts a stand-in site and presses the main window's buttons, as a user does.
public class CentralRepoBuilderTests
{
    /// <summary>
    /// Each site takes the next port, starting at 18081, so no two sites started in one run share a
    /// port.
    /// </summary>
    static int port = 18080;
    static readonly string[] ListFields = { "Title", "Location", "TargetUsers", "Background Sync", "Parent Folders",
        "Include In Training", "Header Download Type", "Temporary Repository", "Required Repository" };
    static readonly string[] EmailFields = { "Subject", "To", "From", "CC", "BCC", "Date Sent", "Date Received",
        "Conversation ID", "Conversation Topic", "Fingerprint", "Has Attachments" };

    static readonly Func<Form1, Button> List = form => form.createListButton, ContentType = form => form.createContentTypeButton;

    static string NewSiteUrl() => "http://localhost:" + Interlocked.Increment(ref port) + "/sites/team";

    static string Press(Func<Form1, Button> button, string url, string title = "Repo", string user = "admin", string password = "secret",
        bool spOnline = false, bool useDefault = false)
    {
        using (var form = new Form1())
        {
            // PerformClick raises Click only while the button can be selected, and that needs the
            // form shown.
            form.Show();
            form.urlTextBox.Text = url;
            form.titleTextBox.Text = title;
            form.userNameTextBox.Text = user;
            form.passwordTextBox.Text = password;
            form.spOnlineCheckBox.Checked = spOnline;
            form.defaultCredentialsCheckBox.Checked = useDefault;
            button(form).PerformClick();
            return form.resultLabel.Text;
        }
    }

    static string[] Titles(XElement fields) => fields.Elements().Select(f => (string)f.Attribute("Title")).ToArray();

    [Fact]
    public void CreatesListThenAddsItsMissingFields()
    {
        var url = NewSiteUrl();
        using (var site = new SharePointSite(url, "admin", "secret"))
        {
            Assert.Equal("List Created Successfully", Press(List, url));
            var list = site.Web.Element("Lists").Element("List");
            Assert.Equal("Repo Lists/Repo 100 true Central Repository List Default <GroupBy><FieldRef Name='Parent_x0020_Folders'></FieldRef></GroupBy>",
                string.Join(" ", list.DescendantsAndSelf().Where(e => e.Name != "Field").Attributes().Select(a => a.Value)));
            Assert.Equal(ListFields, Titles(list.Element("Fields")));

            // Dropping two fields makes the second press find an existing list that lacks them.
            list.Element("Fields").Elements().Where(f => new[] { "TargetUsers", "Required Repository" }.Contains((string)f.Attribute("Title"))).Remove();
            Assert.Equal("List already exists. Any fields needed for a central repository have been added", Press(List, url));
            // Compared sorted because the re-added fields come after the kept ones.
            Assert.Equal(ListFields.OrderBy(t => t), Titles(list.Element("Fields")).OrderBy(t => t));
        }
    }

    [Fact]
    public void CreatesEmailContentTypeThenLinksItsMissingFields()
    {
        var url = NewSiteUrl();
        using (var site = new SharePointSite(url, "admin", "secret"))
        {
            Assert.Equal("Email content type created successfully. The following fields have been added to the site: '"
                + string.Join("', '", EmailFields) + "'", Press(ContentType, url, "Email"));
            var contentType = site.Web.Element("ContentTypes").Elements().Last();
            Assert.Matches("^0x010100[0-9A-F]{32} Email ", string.Join(" ", contentType.Attributes().Select(a => a.Value)));
            Assert.Equal(new[] { "Title" }.Concat(EmailFields), Titles(contentType.Element("Fields")));

            // CC goes from both the site columns and the content type, so the press must add it in
            // both places.
            site.Web.Element("Fields").Elements().Concat(contentType.Element("Fields").Elements()).Where(f => (string)f.Attribute("Title") == "CC").Remove();
            Assert.Equal("Content type with this name already exists. The following fields have been added to the existing content type: 'CC'. "
                + "The following fields have been added to the site: 'CC'", Press(ContentType, url, "Email"));
            Assert.Contains("CC", Titles(contentType.Element("Fields")));
        }
    }

    [Fact]
    public void SignsInWithSharePointOnlineOrDefaultCredentials()
    {
        var url = NewSiteUrl();
        // SharePoint Online credentials need a user name of the form name@domain.
        using (new SharePointSite(url, "admin@contoso.com", "secret"))
            Assert.Equal("List Created Successfully", Press(List, url, user: "admin@contoso.com", spOnline: true));
        url = NewSiteUrl();
        // Without an account the site lets every caller in, so empty fields pass with default
        // credentials.
        using (new SharePointSite(url))
            Assert.Equal("List Created Successfully", Press(List, url, user: "", password: "", useDefault: true));
    }

    [Fact]
    public void SaysWhatIsWrong()
    {
        var url = NewSiteUrl();
        using (new SharePointSite(url, "admin", "secret"))
        {
            Assert.Equal("Please fill in all feilds", Press(List, url, user: "", spOnline: true, useDefault: true));
            Assert.StartsWith("Please fill in all feilds. Creating a content type", Press(ContentType, ""));
            Assert.Equal("URL is not valid, please input a SharePoint URL.", Press(List, "not a url"));
            Assert.StartsWith("Invalid URL, make sure that the URL only contains the site", Press(List, url + "/Shared Documents"));
            Assert.StartsWith("Login unsuccessful.", Press(List, url, password: "wrong"));
            Assert.StartsWith("Login unsuccessful.", Press(ContentType, url, user: "", useDefault: true));
            // admin has no @domain, which SharePoint Online credentials reject.
            Assert.Equal("Invalid Username", Press(List, url, spOnline: true));
        }
    }
}
