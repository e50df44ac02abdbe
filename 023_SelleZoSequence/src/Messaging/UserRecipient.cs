using System;
using System.Collections.Generic;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Resources;
using SelleZo.Sequence.Resources.Expressions;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Utility.Constants;
using SelleZo.Sequence.Utility.Options;

namespace SelleZo.Sequence.Messaging {
	[Serializable]
	[RecipientEditor("SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators.UserRecipientEditorFactory, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
	public sealed class UserRecipient : UserRecipientBase {
		#region Public Properties

		[ObsRecipientValidation]
		public int UserId {
			get { return Get<int>("UserId"); }
			set { Set("UserId", value); }
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public override string Name {
			get {
				// Falls back to the stored name when there is no context or the user lookup
				// returns null.
				var value = base.Name;
				if (this.Context != null) {
					IUserInfo result = (this.Context.Provider.GetService<IObsService>()).GetUserByUserId(this.UserId);
					if (result != null) {
						// Inactive users are shown with question marks around the display name,
						// for example "?Jane?".
						value = result.IsActive ? result.DisplayName : string.Concat("?", result.DisplayName, "?");
					}
				}

				if (string.IsNullOrEmpty(value)) {
					// When no name is available, the user id is wrapped in question marks, for
					// example "?42?".
					value = String.Format("?{0}?", UserId);
				}

				return value;
			}
			set {
				base.Name = value;
			}
		}

		public string Email {
			get {
				string email = null;
				if (this.Context != null) {
					// Null when there is no context or the user is not found.
					IUserInfo result = (this.Context.Provider.GetService<IObsService>()).GetUserByUserId(this.UserId);
					if (result != null) {
						email = result.Email;
					}
				}

				return email;
			}
		}

		/// <summary>
		/// Gets the type of the recipient.
		/// </summary>
		/// <value>The type of the recipient.</value>
		public override string RecipientTypeDisplayName {
			get { return "User"; }
		}

		#endregion


		#region Public Methods

		public override string ToString() {
			string name = this.Name;
			if (!String.IsNullOrEmpty(name)) {
				return name;
			}

			return "?";
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Gets the user ids.
		/// </summary>
		/// <param name="workflowInstance">The workflow instance.</param>
		/// <param name="activityInstance">The activity instance.</param>
		/// <param name="engine">The engine.</param>
		/// <returns></returns>
		protected override IEnumerable<int> GetUserIds(WorkflowInstance workflowInstance, ActivityInstance activityInstance, IWorkflowEngine engine) {
			// Always resolves to exactly this one user id.
			return new int[] { this.UserId };
		}

		#endregion
		#region IEquatable<Recipient> Members

		/// <summary>
		/// IEquatable way of getting distinct recipients when no security services are available
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public override bool Equals(Recipient other) {
			var user = (other as UserRecipient);
			// The as cast gives null for non-user recipients; base.Equals is checked first, before
			// UserId is read.
			return base.Equals(user) && this.UserId == user.UserId;
		}

		#endregion
	}
}
