namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
	using System.ComponentModel;
	using System.Web.UI.WebControls;

	using SelleZo.Sequence.Messaging;
	using SelleZo.Sequence.Web.Security;

	/// <summary>
	/// The base class for editors of <see cref="Recipient"/> which are readonly, they edit a single recipients field.
	/// </summary>
	public abstract class ReadonlyRecipientEditor : RecipientEditor
	{
		private Label recipientLabel;
		private Label descriptionLabel;

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="Text"/> will be HTML-endcoded.
		/// </summary>
		[DefaultValue(true)]
		public bool HtmlEncode
		{
			get { return ViewState.Get<bool>("HtmlEncode", defaultValue: true); }
			// The setter always stores true whatever value is given.
			set { ViewState.Set("HtmlEncode", true); }
		}

		/// <summary>
		/// Gets or sets the text to show for the <see cref="Recipient"/> this editor is editing.
		/// </summary>
		public string Text
		{
			get
			{
				EnsureChildControls();
				return recipientLabel.Text;
			}

			set
			{
				EnsureChildControls();
				// The ToolTip keeps the raw value while the label text may be encoded.
				recipientLabel.Text = HtmlEncode ? AntiXss.HtmlEncode(value) : value;
				recipientLabel.ToolTip = value;
			}
		}

		/// <summary>
		/// Gets or sets the description to show for the <see cref="Recipient"/> this editor is editing.
		/// </summary>
		public string Description
		{
			get
			{
				EnsureChildControls();
				return descriptionLabel.Text;
			}

			set
			{
				EnsureChildControls();
				descriptionLabel.Text = HtmlEncode ? AntiXss.HtmlEncode(value) : value;
				descriptionLabel.ToolTip = value;
			}
		}

		/// <summary>
		/// Gets or sets the skin ID to use for the <see cref="Text"/> of the <see cref="recipientLabel"/>.
		/// </summary>
		protected string TextSkinID
		{
			// The skin IDs are read when the labels are created, so they must be set before child
			// controls are created.
			get { return ViewState.Get<string>("TextSkinID", defaultValue: "SecondaryInstructionWithTextOverflowNoWrapCustom"); }
			set { ViewState.Set("TextSkinID", value); }
		}

		/// <summary>
		/// Gets or sets the skin ID to use for the <see cref="Description"/> of the <see cref="descriptionLabel"/>.
		/// </summary>
		protected string DescriptionSkinID
		{
			get { return ViewState.Get<string>("DescriptionSkinID", defaultValue: "SecondaryInstructionWithTextOverflowNoWrapDescriptionCustom"); }
			set { ViewState.Set("DescriptionSkinID", value); }
		}

		/// <summary>
		/// No on client focus handler, readonly controls can't receive focus.
		/// </summary>
		public override string OnClientFocus
		{
			get { return string.Empty; }
			set { }
		}

		/// <summary>
		/// Called by the ASP.NET page framework to notify server controls that use composition-based implementation to create any child controls they contain in preparation for posting back or rendering.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			recipientLabel = new Label
			{
				ID = "RecipientLabel",
				SkinID = TextSkinID
			};

			descriptionLabel = new Label
			{
				ID = "DescriptionLabel",
				SkinID = DescriptionSkinID
			};

			Controls.Add(recipientLabel);
			Controls.Add(descriptionLabel);

			ChildControlsCreated = true;
		}

		/// <summary>
		/// Raises the PreRender event.
		/// </summary>
		protected override void OnPreRender(System.EventArgs e)
		{
			base.OnPreRender(e);

			// The description label is hidden when its text is empty or whitespace, so no empty
			// line renders.
			descriptionLabel.Visible = !string.IsNullOrWhiteSpace(descriptionLabel.Text);
		}

		/// <summary>
		/// Updates the supplied <see cref="Recipient"/> from this control state.
		/// </summary>
		/// <param name="recipient">The <see cref="Recipient"/> to save.</param>
		public override void Save(Recipient recipient)
		{
		}
	}
}
