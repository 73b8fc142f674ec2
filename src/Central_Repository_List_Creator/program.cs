/*
 * Both static methods connect to a SharePoint site through the client object model and report the
 * outcome as a user-facing string, returning a message rather than throwing for the URL and
 * sign-in failures they catch. Each builds its own ClientContext, chooses SharePoint Online,
 * explicit network or process default credentials, then queues Load and Add calls that only reach
 * the server when ExecuteQuery runs. BuildCentralRepository makes sure a list with the given title
 * exists and carries a fixed set of fields, creating the list with a grouped default view when it
 * is absent. CreateEmailContentType first makes sure a fixed set of site columns exists, then
 * either creates a content type with that title or links any missing columns into the existing
 * one. No state is kept between calls.
 */
using System;
using Microsoft.SharePoint.Client;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// Holds only static methods, so callers need no instance and each call works with a fresh
    /// context.
    /// </summary>
    class CentralRepoBuilder
    {
        //makes a central repository list with the specified title on the specified url site
        public static String BuildCentralRepository(string url, string title, String username, String password, Boolean SPOnline, Boolean useDefault)
        {
            ClientContext context;
            String message = "No Message Received";
            // Credentials are required when targeting SharePoint Online or when default
            // credentials are turned off; with default credentials an empty username is accepted
            // and the URL is not checked here.
            if((SPOnline) || (!useDefault))
            {
                // Only the username and URL are checked, so an empty password passes through to
                // the credential objects below.
                if (username == ("") || url == "")
                {
                    return "Please fill in all feilds";
                }
            }
            try
            {
                // Building the context does not contact the server; only an exception from the
                // constructor itself is turned into this message.
                context = new ClientContext(url);
            }
            catch(Exception e)
            {
                return "URL is not valid, please input a SharePoint URL.";
            }
            //if checkbox is checked, override credentals with client credentals.
            if ((SPOnline) || (!useDefault))
            {
                // The password is copied character by character because both credential
                // constructors used below take a SecureString; an empty password gives an empty
                // SecureString.
                System.Security.SecureString passWordSecure = new System.Security.SecureString();
                foreach (char c in password)
                {
                    passWordSecure.AppendChar(c);
                }
                try
                {
                    // Any exception while building either credential object is reported as an
                    // invalid username, whatever its actual cause.
                    if (SPOnline)
                    {
                        context.Credentials = new SharePointOnlineCredentials(username, passWordSecure);
                    }
                    else
                    {
                        context.Credentials = new System.Net.NetworkCredential(username, passWordSecure);
                    }
                }
                catch (Exception e)
                {

                    return "Invalid Username";
                }
            }
            else
            {
                try
                {
                    context = new ClientContext(url);
                }
                catch (Exception e)
                {
                    return "URL is not valid, please input a SharePoint URL.";
                }
                // DefaultCredentials are those of the account running the application, so no
                // username or password is needed on this path.
                context.Credentials = System.Net.CredentialCache.DefaultCredentials;
            }
            var web = context.Web;
            //get the lists collection
            ListCollection lists = web.Lists;
            // This first round trip is where a bad URL or bad credentials surface; a failure whose
            // message starts with "Cannot contact site" is reported as a URL problem and every
            // other failure as a login or permission problem.
            context.Load(web);
            context.Load(lists);
            try
            {
                context.ExecuteQuery();
            }
            catch (Exception e)
            {
                if (e.Message.StartsWith("Cannot contact site"))
                {
                    return "Invalid URL, make sure that the URL only contains the site, and not any folders or directories";
                }
                return "Login unsuccessful. Ensure that your user name and password are correct, and that you have permission to create lists on the given site.";
            }
            //see if list exists
            List workspaceList = lists.GetByTitle(title);
            context.Load(workspaceList);
            context.Load(workspaceList.Fields);
            context.Load(workspaceList.Views);
            // GetByTitle only fails when the query runs, so any failure of this second round trip
            // is treated as the list not existing and sends the code to the creation branch.
            try
            {
                context.ExecuteQuery();
            }
            catch (Exception e)
            {
                workspaceList = null;
            }
            //fields to be added. They will be added regardless of if a central repository already exists or not
            String[][] fieldsToBeAdded = {
                new String[] {"Location", "<Field DisplayName='Location' Type='Text' />" },
                new String[] {"TargetUsers",  "<Field DisplayName='TargetUsers' Type='UserMulti' UserSelectionMode='1' Indexed='TRUE' />" },
                new String[] {"Background Sync", "<Field DisplayName='Background Sync' Type='Boolean' />" },
                new String[] {"Parent Folders", "<Field DisplayName='Parent Folders' Type='Text' />" },
                new String[] {"Include In Training", "<Field DisplayName='Include In Training' Type='Boolean' />" } ,
                new String[] {"Header Download Type", "<Field DisplayName='Header Download Type' Type='Number' />" },
                new String[] {"Temporary Repository", "<Field DisplayName='Temporary Repository' Type='Boolean' />" },
                new String[] {"Required Repository", "<Field DisplayName='Required Repository' Type='Boolean' />" }
            };
          
            //if exists, just add missing fields
            if (workspaceList != null)
            {
                //adding missing fields
                foreach(String[] field in fieldsToBeAdded)
                {
                    // Matching is an exact, case-sensitive comparison of each field's Title with
                    // the first entry of the pair; the second entry is the field XML whose
                    // DisplayName carries the same text.
                    Boolean fieldExists = false;
                    foreach(Field f in workspaceList.Fields)
                    {
                        if(field[0]==f.Title)
                        {
                            fieldExists = true;
                            break;
                        }
                    }
                    if(!fieldExists)
                    {
                        // Passing true also adds the field to the default view; these additions
                        // are only queued and are sent by the ExecuteQuery at the end.
                        workspaceList.Fields.AddFieldAsXml(field[1], true, AddFieldOptions.DefaultValue);
                    }
                }
                message = "List already exists. Any fields needed for a central repository have been added";
            }
            else
            {
                //make the list if it does not exist
                ListCreationInformation list_inf = new ListCreationInformation();
                list_inf.Title = title;
                // The title is used verbatim in the list path, so a title of "Repos" gives the URL
                // Lists/Repos.
                list_inf.Url = "Lists/" + title;
                list_inf.TemplateType = (int)ListTemplateType.GenericList;
                workspaceList = lists.Add(list_inf);

                //Add Fields//
                foreach (String[] field in fieldsToBeAdded)
                {
                    // All fields are queued in the same batch as the list creation, so they exist
                    // by the time the view below is created.
                    workspaceList.Fields.AddFieldAsXml(field[1], true, AddFieldOptions.DefaultValue);
                }

                //update sorting
                ViewCreationInformation viewCreateInfo = new ViewCreationInformation();
                viewCreateInfo.SetAsDefaultView = true;
                viewCreateInfo.Title = "Central Repository List Default";
                // Parent_x0020_Folders is the internal name SharePoint derives from the display
                // name "Parent Folders", whose space becomes _x0020_; the grouping relies on that
                // field being added just above.
                viewCreateInfo.Query = "<GroupBy><FieldRef Name='Parent_x0020_Folders'></FieldRef></GroupBy>";
                workspaceList.Views.Add(viewCreateInfo);

                message = "List Created Successfully";
            }

            // This single round trip commits every queued field, list and view operation; unlike
            // the earlier queries, a failure here is not caught and propagates to the caller.
            workspaceList.Update();
            web.Update();
            context.ExecuteQuery();

            return message;
        }

        /// <summary>
        /// Connects and picks credentials exactly as BuildCentralRepository does, differing only in
        /// the wording of the empty-field message.
        /// </summary>
        public static String CreateEmailContentType(string url, string title, String username, String password, Boolean SPOnline, Boolean useDefault)
        {
            if ((SPOnline)||(!useDefault)) 
            {
                if (username == ("") || url == "")
                {
                    return "Please fill in all feilds. Creating a content type requires the Url field, as well as the username and password fields when not using default credentials";
                }
            }
            ClientContext context;
            try
            {
                context = new ClientContext(url);
            }
            catch (Exception e)
            {
                return "URL is not valid, please input a SharePoint URL.";
            }
            //if checkbox is checked, override credentals with client credentals
            if ((SPOnline) || (!useDefault))
            {
                System.Security.SecureString passWordSecure = new System.Security.SecureString();
                foreach (char c in password)
                {
                    passWordSecure.AppendChar(c);
                }
                try
                {
                    if (SPOnline)
                    {
                        context.Credentials = new SharePointOnlineCredentials(username, passWordSecure);
                    }
                    else
                    {
                        context.Credentials = new System.Net.NetworkCredential(username, passWordSecure);
                    }
                }
                catch (Exception e)
                {
                    return "Invalid Username";
                }
            }
            else
            {
                try
                {
                    context = new ClientContext(url);
                }
                catch (Exception e)
                {
                    return "URL is not valid, please input a SharePoint URL.";
                }
                context.Credentials = System.Net.CredentialCache.DefaultCredentials;
            }
            
            Web rootWebsite = context.Web;
            ContentTypeCollection contentTypes = context.Web.ContentTypes;
            context.Load(rootWebsite);
            context.Load(contentTypes);
            // AvailableContentTypes is loaded for the parent lookup further down, while
            // contentTypes holds the web's own content types, used to find an existing type by
            // name.
            context.Load(rootWebsite.AvailableContentTypes);
            try
            {
                context.ExecuteQuery();
            }
            catch (Exception e)
            {
                if (e.Message.StartsWith("Cannot contact site"))
                {
                    return "Invalid URL, make sure that the URL only contains the site, and not any folders or directories";
                }
                return "Login unsuccessful. Ensure that your user name and password are correct, and that you have permission to create lists on the given site.";
            }
            String[][] fieldsToBeAdded = {
                    new String[] {"Subject", "<Field DisplayName='Subject' Type='Text' />" },
                    new String[] {"To", "<Field DisplayName='To' Type='Note' />"},
                    new String[] {"From",  "<Field DisplayName='From' Type='Text' />" },
                    new String[] {"CC", "<Field DisplayName='CC' Type='Note' />" },
                    new String[] {"BCC", "<Field DisplayName='BCC' Type='Note' />" },
                    new String[] {"Date Sent", "<Field DisplayName='Date Sent' Type='DateTime' Format='DateTime' />" },
                    new String[] {"Date Received", "<Field DisplayName='Date Received' Type='DateTime' Format='DateTime' />" },
                    new String[] {"Conversation ID", "<Field DisplayName='Conversation ID' Type='Text' />" },
                    new String[] {"Conversation Topic", "<Field DisplayName='Conversation Topic' Type='Text' />" },
                    new String[] {"Fingerprint", "<Field DisplayName='Fingerprint' Type='Text' Hidden='True' />" },
                    new String[] {"Has Attachments", "<Field DisplayName='Has Attachments' Type='Boolean' />" },
                };
            //String for telling the user which fields had to be added to make the content type internally consistent
            String fieldsAdded = "";
            //setting up the default fields
            foreach (String[] field in fieldsToBeAdded)
            {
                // Each field costs one round trip: GetByInternalNameOrTitle throws on ExecuteQuery
                // when the site has no field with that name or title, and the catch then creates
                // it as a site column, passing false so it is not added to a default view.
                try
                {
                    context.Load(rootWebsite.Fields.GetByInternalNameOrTitle(field[0]));
                    context.ExecuteQuery();
                }
                catch
                {
                    rootWebsite.Fields.AddFieldAsXml(field[1], false, AddFieldOptions.DefaultValue);
                    // An exception from this creation is not caught and ends the method.
                    context.ExecuteQuery();
                    //track which fields have been added
                    if (fieldsAdded == "")
                    {
                        // If only Subject and To were missing, fieldsAdded ends as "The following
                        // fields have been added to the site: 'Subject', 'To'"; it stays empty
                        // when nothing was added.
                        fieldsAdded = "The following fields have been added to the site: '" + field[0] + "'";
                    }
                    else
                    {
                        fieldsAdded = fieldsAdded + ", '" + field[0] + "'";
                    }
                }

            }
            //checking to see if content type exists
            ContentType existingContentType = null;
            // The collection was enumerated from the first load, so a type is found only by an
            // exact match between its Name and the title, among the web's own content types.
            foreach (ContentType contentType in contentTypes)
            {
                if (contentType.Name == title)
                {
                    existingContentType = contentType;
                    break;
                }
            }
            //if it doesn't exist, create one
            if (existingContentType == null)
            {
                // The parent must be loaded before it is used in the creation information, hence
                // its own round trip.
                var parentContentType = rootWebsite.AvailableContentTypes.GetById("0x0101");
                context.Load(parentContentType);
                context.ExecuteQuery();

                ContentTypeCreationInformation contentTypeCreationInfo = new ContentTypeCreationInformation()
                {
                    Name = title,
                    Description = "Lantavex email content type",
                    ParentContentType = parentContentType,
                };
                existingContentType = contentTypes.Add(contentTypeCreationInfo);
                // Each field link is added and committed in its own round trip; Update(true) also
                // pushes the change to content types that inherit from this one.
                foreach (String[] field in fieldsToBeAdded)
                {
                    FieldLinkCreationInformation fieldLinkInfo = new FieldLinkCreationInformation();
                    fieldLinkInfo.Field = rootWebsite.Fields.GetByInternalNameOrTitle(field[0]);
                    existingContentType.FieldLinks.Add(fieldLinkInfo);
                    existingContentType.Update(true);
                    rootWebsite.Update();
                    context.ExecuteQuery();
                }
                // fieldsAdded is appended after a space, so the reply reads "Email content type
                // created successfully. " followed by any site columns that had to be created.
                return "Email content type created successfully. " + fieldsAdded;
            }

            //otherwise look for missing fields, update
            context.Load(existingContentType);
            // The existing type's fields are loaded so their titles can be compared with the
            // required names, using the same exact-match rule as above.
            context.Load(existingContentType.Fields);
          
            context.ExecuteQuery();
            String missingFields = "";
            foreach (String[] requiredField in fieldsToBeAdded)
            {
                Boolean fieldInList = false;
                foreach (Field contentTypeField in existingContentType.Fields)
                {
                    if (contentTypeField.Title == requiredField[0])
                    {
                        fieldInList = true;
                        break;
                    }
                }
                if (!fieldInList)
                {
                    FieldLinkCreationInformation field = new FieldLinkCreationInformation();
                    // The site column looked up here is guaranteed to exist because the loop above
                    // created any that were missing.
                    field.Field = (rootWebsite.Fields.GetByInternalNameOrTitle(requiredField[0]));
                    existingContentType.FieldLinks.Add(field);
                    existingContentType.Update(true);
                    rootWebsite.Update();
                    context.ExecuteQuery();
                    //add to the list of responses
                    if (missingFields == "")
                    {
                        // missingFields starts with ". " so it can sit right after the fixed
                        // sentence; with CC missing the reply reads "Content type with this name
                        // already exists. The following fields have been added to the existing
                        // content type: 'CC'. " followed by fieldsAdded.
                        missingFields = ". The following fields have been added to the existing content type: '" + requiredField[0] + "'";
                    }
                    else
                    {
                        missingFields = missingFields + ", '" + requiredField[0] + "'";
                    }
                }
            }
            // When nothing was missing, missingFields is empty and the reply is the fixed
            // sentence, ". " and any site-column text.
            return "Content type with this name already exists" + missingFields + ". " + fieldsAdded;
        }
        
    }
}
