/*
 * Answers a request for a user or group description with a small XML document. The request values
 * __memberInfoType and __memberInfoId are parsed into a private arguments object. Type 1 selects a
 * user lookup and any other value a group lookup, both through the engine's OBS service. The
 * output is a memberInfo element holding id, displayName and fullName children, or an empty
 * memberInfo element when nothing is found.
 */
using System.Web;
using System.Xml;

using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;


namespace SelleZo.Sequence.Web
{
    public class MemberInfoDetailsHttpHandler : BaseHttpHandler
    {
        public override void ProcessRequest(HttpContext context)
        {
            base.ProcessRequest(context);

            Response.ContentType = "text/xml";

            MemberInfoDetailsHttpHandlerArguments arguments = MemberInfoDetailsHttpHandlerArguments.Create(context);
            using (XmlTextWriter xmlWriter = new XmlTextWriter(context.Response.Output))
            {
                xmlWriter.WriteStartDocument(true);

                xmlWriter.WriteStartElement("memberInfo");
                // A missing or unparsable type becomes 0 and so falls through to the group branch.
                switch (arguments.MemberInfoType)
                {
                    case 1:

                        ProcessUser(arguments.MemberInfoId, xmlWriter);
                        break;

                    default:

                        ProcessGroup(arguments.MemberInfoId, xmlWriter);
                        break;

                }
                xmlWriter.WriteEndElement();
            }
        }

        private void ProcessUser(int userId, XmlTextWriter writer)
        {
            var obsService = WorkflowEngineHttpModule.Engine.GetService<IObsService>();
            User user = obsService.GetUserByUserId(userId);
            // An id that matches no user writes no child elements.
            if(user != null)
            {
                writer.WriteElementString("id", user.UserId.ToString());
                writer.WriteElementString("displayName", user.DisplayName);
                writer.WriteElementString("fullName", GetUserFullname(user));
            }
        }

        private void ProcessGroup(int groupId, XmlTextWriter writer)
        {
            var obsService = WorkflowEngineHttpModule.Engine.GetService<IObsService>();
            Group group = obsService.GetGroupById(groupId);
            if (group != null)
            {
                writer.WriteElementString("id", group.GroupId.ToString());
                writer.WriteElementString("displayName", group.DisplayName);
                // Example: display name Sales with path /Org/Sales gives Sales (/Org/Sales).
                writer.WriteElementString("fullName", string.Format("{0} ({1})", group.DisplayName, group.Path));
            }
        }

        /// <summary>
        /// Example: display name Admin, domain CORP and user name admin give Admin (CORP\admin);
        /// without a domain the result is Admin (admin), and a null user gives an empty string.
        /// </summary>
        private string GetUserFullname(User user)
        {
            var fullName = string.Empty;

            if(user != null)
            {
                if (!string.IsNullOrEmpty(user.Domain))
                {
                    fullName = string.Format("{0} ({1}\\{2})", user.DisplayName, user.Domain, user.UserName);
                }
                else
                {
                    fullName = string.Format("{0} ({1})", user.DisplayName, user.UserName);
                }
            }

            return fullName;
        }

        /// <summary>
        /// Reads the handler's input through the request indexer, so each value may come from the
        /// query string or from the form.
        /// </summary>
        private class MemberInfoDetailsHttpHandlerArguments
        {
            private int memberInfoType;
            private int memberInfoId;

            private MemberInfoDetailsHttpHandlerArguments()
            {

            }
            internal int MemberInfoType
            {
                get { return memberInfoType; }
            }

            internal int MemberInfoId
            {
                get { return memberInfoId; }
            }

            internal static MemberInfoDetailsHttpHandlerArguments Create(HttpContext context)
            {
                var arguments = new MemberInfoDetailsHttpHandlerArguments();
                arguments.memberInfoType = GetInt32(context, "__memberInfoType");
                arguments.memberInfoId = GetInt32(context, "__memberInfoId");
                return arguments;
            }

            /// <summary>
            /// TryParse sets value to 0 on failure, so a missing or non-numeric value yields 0
            /// instead of throwing.
            /// </summary>
            private static int GetInt32(HttpContext context, string key)
            {
                int value;
                int.TryParse(GetString(context, key), out value);
                return value;
            }

            private static System.Guid GetGuid(HttpContext context, string key)
            {
                System.Guid value;
                SelleZo.Sequence.Utility.GuidUtil.TryParse(GetString(context, key), out value);
                return value;
            }

            private static string GetString(HttpContext context, string key)
            {
                return context.Request[key];
            }
        }
    }
}
