// Stand-in for Microsoft's SharePoint client library (Microsoft.SharePoint.Client), which no registry here serves:
// only what program.cs calls. Calls queue up; ExecuteQuery sends them to the site (stubs/SharePointSite) over HTTP.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Client
{
    public class ClientContext
    {
        readonly Uri site;
        readonly List<XElement> queue = new List<XElement>();
        // What was last loaded of each object, by the object's path on the site.
        internal readonly Dictionary<string, XElement> Loaded = new Dictionary<string, XElement>();

        public ClientContext(string url)
        {
            site = new Uri(url);
            if (site.Scheme != Uri.UriSchemeHttp && site.Scheme != Uri.UriSchemeHttps)
                throw new ArgumentException("Not an http or https URL: " + url);
            Web = new Web { Context = this, Path = "" };
        }

        public ICredentials Credentials { get; set; }
        public Web Web { get; }

        public void Load(ClientObject clientObject) => Queue(clientObject, "Get").AddAnnotation(clientObject);

        // A call names the object that it reaches by its path, and carries the properties of its parameters.
        internal XElement Queue(ClientObject target, string op, object parameters = null)
        {
            var call = new XElement("Call", new XAttribute("Op", op), new XAttribute("Path", target.Path),
                parameters?.GetType().GetProperties().Select(p => new XAttribute(p.Name, (p.GetValue(parameters) as ClientObject)?.Path ?? p.GetValue(parameters))));
            queue.Add(call);
            return call;
        }

        // Sends the queued calls in one request; the queue is emptied whether or not they succeed.
        public void ExecuteQuery()
        {
            var calls = queue.ToList();
            queue.Clear();
            var request = WebRequest.Create(site.AbsoluteUri.TrimEnd('/') + "/_vti_bin/client.svc/ProcessQuery");
            request.Method = "POST";
            request.Credentials = Credentials;
            XElement answer;
            try
            {
                using (var body = request.GetRequestStream())
                    new XElement("Request", calls).Save(body);
                using (var response = request.GetResponse())
                    answer = XElement.Load(response.GetResponseStream());
            }
            catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
            {
                throw new WebException("Cannot contact site at the specified URL " + site + ".", e);
            }
            if (answer.Element("Error") != null)
                throw new InvalidOperationException(answer.Element("Error").Value);
            foreach (var (call, result) in calls.Zip(answer.Elements(), (call, result) => (call, result)))
                if (call.Annotation<ClientObject>() != null)
                    Loaded[call.Annotation<ClientObject>().Path] = result;
        }
    }

    // Stand-in for SharePoint Online's sign-in service: hands name@domain and the password to the site as its account.
    public class SharePointOnlineCredentials : NetworkCredential
    {
        public SharePointOnlineCredentials(string username, SecureString password) : base(username, password)
        {
            if (!Regex.IsMatch(username, @"^[^@\s]+@[^@\s]+$"))
                throw new ArgumentException("The user name must be of the form name@domain.", nameof(username));
        }
    }

    // An object on the site, reached by its path there: steps of child names, or Key=value for a collection's item.
    public class ClientObject
    {
        internal ClientContext Context;
        internal string Path;

        internal XElement Loaded => Context.Loaded[Path];
        internal T At<T>(string path) where T : ClientObject, new() => new T { Context = Context, Path = path };
        internal string Item(string key, string value) => Path + "/" + key + "=" + Uri.EscapeDataString(value);
    }

    public class ClientObjectCollection<T> : ClientObject, IEnumerable<T> where T : ClientObject, new()
    {
        internal virtual string Key => "Title";

        // As in the real library, getting an item sends nothing: only a Load or a call that uses it reaches the site.
        internal T Get(string value) => At<T>(Item(Key, value));

        public IEnumerator<T> GetEnumerator() => Loaded.Elements().Select(e =>
        {
            var item = At<T>(Item(Key, (string)e.Attribute(Key)));
            Context.Loaded[item.Path] = e;
            return item;
        }).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Web : ClientObject
    {
        public ListCollection Lists => At<ListCollection>("Lists");
        public FieldCollection Fields => At<FieldCollection>("Fields");
        public ContentTypeCollection ContentTypes => At<ContentTypeCollection>("ContentTypes");
        /// <summary>
        /// This stub returns the same collection as ContentTypes; in the library it also holds
        /// content types inherited from parent sites.
        /// </summary>
        public ContentTypeCollection AvailableContentTypes => ContentTypes;
        public void Update() => Context.Queue(this, "Update");
    }

    public class ListCollection : ClientObjectCollection<List>
    {
        public List GetByTitle(string title) => Get(title);

        public List Add(ListCreationInformation parameters)
        {
            Context.Queue(this, "AddList", parameters);
            return At<List>(Item("Title", parameters.Title));
        }
    }

    public class List : ClientObject
    {
        public FieldCollection Fields => At<FieldCollection>(Path + "/Fields");
        public ViewCollection Views => At<ViewCollection>(Path + "/Views");
        public void Update() => Context.Queue(this, "Update");
    }

    public class ListCreationInformation
    {
        public string Title { get; set; }
        public string Url { get; set; }
        public int TemplateType { get; set; }
    }

    public enum ListTemplateType { GenericList = 100 }

    public enum AddFieldOptions { DefaultValue = 0 }

    public class FieldCollection : ClientObjectCollection<Field>
    {
        /// <summary>
        /// This stub ignores addToDefaultView and options and sends only the schema; the library
        /// adds the field to the default view when addToDefaultView is true.
        /// </summary>
        public void AddFieldAsXml(string schemaXml, bool addToDefaultView, AddFieldOptions options) =>
            Context.Queue(this, "AddField", new { SchemaXml = schemaXml });

        public Field GetByInternalNameOrTitle(string strName) => Get(strName);
    }

    public class Field : ClientObject
    {
        public string Title => (string)Loaded.Attribute("Title");
    }

    public class ViewCollection : ClientObject
    {
        public void Add(ViewCreationInformation parameters) => Context.Queue(this, "AddView", parameters);
    }

    public class ViewCreationInformation
    {
        public bool SetAsDefaultView { get; set; }
        public string Title { get; set; }
        public string Query { get; set; }
    }

    public class ContentTypeCollection : ClientObjectCollection<ContentType>
    {
        internal override string Key => "Id";

        public ContentType GetById(string contentTypeId) => Get(contentTypeId);

        public ContentType Add(ContentTypeCreationInformation parameters)
        {
            Context.Queue(this, "AddContentType", parameters);
            return At<ContentType>(Item("Name", parameters.Name));
        }
    }

    public class ContentType : ClientObject
    {
        public string Name => (string)Loaded.Attribute("Name");
        public FieldCollection Fields => At<FieldCollection>(Path + "/Fields");
        public FieldLinkCollection FieldLinks => At<FieldLinkCollection>(Path + "/Fields");
        /// <summary>
        /// updateChildren is ignored in this stub; in the library, true pushes the change down to
        /// content types and lists that inherit from this one.
        /// </summary>
        public void Update(bool updateChildren) => Context.Queue(this, "Update");
    }

    public class ContentTypeCreationInformation
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public ContentType ParentContentType { get; set; }
    }

    public class FieldLinkCollection : ClientObject
    {
        public void Add(FieldLinkCreationInformation parameters) => Context.Queue(this, "AddLink", parameters);
    }

    public class FieldLinkCreationInformation
    {
        public Field Field { get; set; }
    }
}
