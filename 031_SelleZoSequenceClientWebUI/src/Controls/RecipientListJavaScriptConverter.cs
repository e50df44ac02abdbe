/*
 * Converts lists of recipients to and from the dictionary shape that JavaScriptSerializer works
 * with. Serialize writes one dictionary per recipient, keyed by a numeric "type" plus fields for
 * that kind, and puts them all under a "List" key. Deserialize reads the same shape back and
 * builds the matching recipient objects. Organization-role entries carry only an id, so
 * Deserialize looks up the role name through the OBS service held by WorkflowRuntime.Engine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web.Script.Serialization;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Client.Web.UI.Controls
{
    public class RecipientListJavaScriptConverter : JavaScriptConverter
    {
        public override object Deserialize(IDictionary<string, object> dictionary, Type type,
                                            JavaScriptSerializer serializer)
        {
            if (dictionary == null)
                throw new ArgumentNullException("dictionary");

            // Any type that implements IEnumerable<Recipient> gets a List<Recipient>; every other
            // type gets null.
            if (typeof(IEnumerable<Recipient>).IsAssignableFrom(type))
            {
                List<Recipient> recipients = new List<Recipient>();
                // The input must hold a "List" key whose value is an ArrayList of dictionaries. A
                // missing key or any other shape throws here.
                ArrayList list = (ArrayList)dictionary["List"];
                IObsService obsSvc = WorkflowRuntime.Engine.GetService<IObsService>();

                foreach (Dictionary<string,object> item in list)
                {
                    // The int casts need each numeric field to arrive as an int. Entries whose
                    // type matches none of the four cases are left out of the result without an
                    // error.
                    switch ((int)item["type"])
                    {
                        case (int)RecipientType.User:
                            var ur = new UserRecipient { Name = (string) item["name"], UserId = (int) item["id"] };
                            recipients.Add(ur);
                            break;
                        case (int)RecipientType.Department:
                            var dr = new DepartmentRecipient { Name = (string)item["name"], OrgId = (int)item["id"] };
                            recipients.Add(dr);
                            break;
                        case (int)RecipientType.OrganizationRole:
                            var or = new ObsRoleRecipient();
                            var name = (string) item["name"];
                            var id = (int) item["id"];
                            // Only the role id is sent, so the role name comes from the OBS
                            // service here.
                            var role = obsSvc.GetOrganizationRoleById(id);
                            or.Name = name;
                              or.RecipientOrganizationRoleName = role.RoleName;
                            recipients.Add(or);
                            break;
                        case (int)RecipientType.MessageInstance:
                            var name2 = (string)item["name"];
                            int organizationId = (int)item["organizationId"];
                            // ConvertToType is used because a small id arrives as a boxed int, and
                            // unboxing a boxed int straight to long would throw.
                            long messageInstanceId = serializer.ConvertToType<long>(item["messageInstanceId"]);

                            var ir = new MessageInstanceRecipient(name2, messageInstanceId, organizationId);
                            recipients.Add(ir);
                            break;
                    }
                }

                return recipients;
            }

            return null;
        }

        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            IEnumerable<Recipient> list = obj as IEnumerable<Recipient>;
            if (list != null)
            {
                var result = new Dictionary<string, object>();
                var serialized = new ArrayList();
                foreach (var recipient in list)
                {
                    var item = new Dictionary<string, object>();

                    // A recipient of none of these four types is still added, as an empty
                    // dictionary.
                    if (recipient is UserRecipient)
                    {
                        item["type"] = (int)RecipientType.User;
                        item["name"] = FixJsString(recipient.Name);
                        item["id"] = ((UserRecipient)recipient).UserId;
                    }
                    else if (recipient is DepartmentRecipient)
                    {
                        item["type"] = (int)RecipientType.Department;
                        item["name"] = FixJsString(recipient.Name);
                        item["id"] = ((DepartmentRecipient)recipient).OrgId;
                    }
                    else if (recipient is ObsRoleRecipient)
                    {
                        item["type"] = (int)RecipientType.OrganizationRole;
                        item["name"] = FixJsString(recipient.Name);
                        item["id"] = ((ObsRoleRecipient)recipient).GetRecipientOrganizationRoleId();
                    }
                    else if (recipient is MessageInstanceRecipient)
                    {
                        var instRecipient = recipient as MessageInstanceRecipient;
                        item["type"] = (int)RecipientType.MessageInstance;
                        item["name"] = FixJsString(instRecipient.Name);
                        item["messageInstanceId"] = instRecipient.MessageInstanceId;
                        item["organizationId"] = instRecipient.OrganizationId;
                        // Path goes only to the client; Deserialize does not read it back.
                        item["path"] = instRecipient.Path;
                    }

                    serialized.Add(item);
                }  
                result["List"] = serialized;
                return result;
            }

            // Anything that is not a recipient sequence becomes an empty dictionary with no "List"
            // key.
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// These are the declared types for which the serializer calls this converter.
        /// </summary>
        public override IEnumerable<Type> SupportedTypes
        {
            get
            {
                return new ReadOnlyCollection<Type>(
                    new List<Type>(new[] { typeof(List<Recipient>), typeof(IList<Recipient>), typeof(IEnumerable<Recipient>) })
                    );
            }
        }

        /// <summary>
        /// Backslashes are doubled first so that the backslashes later added before quotes are not
        /// doubled again. For example, a backslash followed by a quote becomes two backslashes,
        /// then a backslash and a quote. A null name throws.
        /// </summary>
        public static string FixJsString(string name)
        {
            return name.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }
}
