/*
 * Returns one page of a category's children as a JSON array. It parses the parent id, count and
 * start index from the request. It then asks the administration service for that slice of the sub
 * tree under the current user's id. Each row is copied into a CategoryChild, and the list is
 * serialized.
 */
using System;
using System.Collections.Generic;
using System.Web;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Studio.Administration
{
    public class LoadMoreItems : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "application/json";

            // new Guid and int.Parse throw when a parameter is missing or malformed, so a bad
            // request fails before any data access. parentType must also parse as a Guid.
            var parentId = new Guid(context.Request["parentId"]);
            var parentType = new Guid(context.Request["parentType"]);
            var count = int.Parse(context.Request["count"]);
            var startIndex = int.Parse(context.Request["startIndex"]);

            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();

            var result = new List<CategoryChild>();
            var administrationService = WorkflowRuntime.Engine.GetServiceWithCheck<IAdministrationService>();
            var currentUserName = WorkflowEngineHttpModule.Engine.GetCurrentUser().UserId;
            // The slice is fetched for the current user's id, with startIndex and count passed
            // through unchanged and an empty string as the last argument.
            using (var reader = administrationService.GetCategorySubTree(currentUserName, parentId, startIndex, count, string.Empty))
            {
                while (reader.Read())
                {
                    var item = new CategoryChild(
                    reader.Get<Guid>("Id"),
                    reader.Get<string>("fldName"),
                    reader.Get<int>("fldType"),
                    reader.Get<DateTime?>("fldUpdatedAt"),
                    reader.Get<DateTime?>("fldCreatedAt")
                    );

                    result.Add(item);
                }
            }

            // A reader with no rows yields the empty array "[]".
            context.Response.Write(serializer.Serialize(result));
        }

        /// <summary>
        /// JavaScriptSerializer writes the public read-only properties, so each row becomes an
        /// object with Id, Name, Type, UpdatedAt and CreatedAt. Null dates are written as null.
        /// </summary>
        private class CategoryChild
        {
            private Guid id;
            public Guid Id
            {
                get { return id; }
            }

            private string name;
            public string Name
            {
                get { return name; }
            }

            private int type;
            public int Type
            {
                get { return type; }
            }

            private DateTime? updatedAt;
            public DateTime? UpdatedAt
            {
                get { return updatedAt; }
            }

            private DateTime? createdAt;
            public DateTime? CreatedAt
            {
                get { return createdAt; }
            }

            public CategoryChild(Guid id, string name, int type, DateTime? updatedAt, DateTime? createdAt)
            {
                this.id = id;
                this.name = name;
                this.type = type;
                this.updatedAt = updatedAt;
                this.createdAt = createdAt;
            }
        }

        public bool IsReusable
        {
            // Returning false makes ASP.NET create a new handler instance for each request.
            get { return false; }
        }
    }
}
