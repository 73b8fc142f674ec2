// Stand-in SharePoint site: there is no SharePoint server here. It keeps one site in memory as an XML document and
// carries out the calls that the client-library stand-in (stubs/Microsoft.SharePoint.Client) sends to ProcessQuery.
// Start: mono SharePointSite.exe <site URL> [<user> <password>]; without an account it lets every caller in.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

public class SharePointSite : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly string url, processQuery, authorization;

    public readonly XElement Web = new XElement("Web", new XElement("Fields", Field("Title")), new XElement("Lists"),
        new XElement("ContentTypes", ContentType("0x01", "Item"), ContentType("0x0101", "Document")));

    public SharePointSite(string url, string user = null, string password = null)
    {
        var site = new Uri(url);
        if (!site.IsLoopback)
            throw new ArgumentException("The stand-in site listens on loopback only: " + url);
        this.url = site.AbsoluteUri;
        processQuery = site.AbsolutePath.TrimEnd('/') + "/_vti_bin/client.svc/ProcessQuery";
        if (user != null)
            authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
        listener.Prefixes.Add(site.GetLeftPart(UriPartial.Authority) + "/");
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public static void Main(string[] args)
    {
        new SharePointSite(args[0], args.ElementAtOrDefault(1), args.ElementAtOrDefault(2));
        Console.WriteLine("Stand-in SharePoint site at " + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }

    public void Dispose() => listener.Close();

    static XElement Field(string title) => new XElement("Field", new XAttribute("Title", title));

    static XElement ContentType(string id, string name) =>
        new XElement("ContentType", new XAttribute("Id", id), new XAttribute("Name", name), new XElement("Fields", Field("Title")));

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { return; }
            var response = context.Response;
            if (!string.Equals(context.Request.Url.AbsolutePath, processQuery, StringComparison.OrdinalIgnoreCase))
                response.StatusCode = 404;
            else if (authorization != null && context.Request.Headers["Authorization"] != authorization)
            {
                response.StatusCode = 401;
                response.AddHeader("WWW-Authenticate", "Basic realm=\"SharePoint\"");
            }
            else
                Process(context.Request).Save(response.OutputStream);
            response.Close();
        }
    }

    // Carries out the calls in order; stops at the first that fails and answers with its error alone.
    XElement Process(HttpListenerRequest request)
    {
        try
        {
            return new XElement("Response", XElement.Load(request.InputStream).Elements().Select(call => new XElement(Run(call))).ToList());
        }
        catch (Exception e)
        {
            return new XElement("Response", new XElement("Error", e.Message));
        }
    }

    XElement Run(XElement call)
    {
        var target = Find((string)call.Attribute("Path"));
        var parameters = call.Attributes().Skip(2);
        switch ((string)call.Attribute("Op"))
        {
            case "AddField":
                var schema = XElement.Parse((string)call.Attribute("SchemaXml"));
                // The field is found only by its DisplayName here, so GetByInternalNameOrTitle
                // misses a differing internal name, which SharePoint also matches.
                return Add(target, "Title", new XElement("Field", new XAttribute("Title", (string)schema.Attribute("DisplayName")), schema.Attributes()));
            case "AddList":
                return Add(target, "Title", new XElement("List", parameters, new XElement("Fields", Field("Title")), new XElement("Views")));
            case "AddView":
                return Add(target, "Title", new XElement("View", parameters));
            case "AddContentType":
                var parent = Find((string)call.Attribute("ParentContentType"));
                return Add(target, "Name", new XElement("ContentType", new XAttribute("Id", parent.Attribute("Id").Value + "00" + Guid.NewGuid().ToString("N").ToUpper()),
                    call.Attributes("Name"), call.Attributes("Description"), new XElement(parent.Element("Fields"))));
            case "AddLink":
                return Add(target, "Title", new XElement(Find((string)call.Attribute("Field"))));
            default: // Get, Update: program.cs changes no property before Update, so there is nothing more to save
                return target;
        }
    }

    static XElement Add(XElement collection, string key, XElement item)
    {
        if (collection.Elements().Any(e => (string)e.Attribute(key) == (string)item.Attribute(key)))
            throw new InvalidOperationException("'" + item.Attribute(key).Value + "' already exists in " + collection.Name + ".");
        collection.Add(item);
        return item;
    }

    // A path is a list of steps: a child's name, or Key=value for the item of a collection whose Key attribute is value.
    XElement Find(string path)
    {
        var found = Web;
        foreach (var step in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Split('=')))
        {
            var value = Uri.UnescapeDataString(step.Last());
            found = (step.Length == 1 ? found.Element(value) : found.Elements().FirstOrDefault(e => (string)e.Attribute(step[0]) == value))
                ?? throw new InvalidOperationException(found.Name.LocalName.TrimEnd('s') + " '" + value + "' does not exist at site with URL '" + url + "'.");
        }
        return found;
    }
}
