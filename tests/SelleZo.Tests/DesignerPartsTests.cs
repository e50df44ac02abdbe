using System;
using System.ComponentModel;
using System.Linq;
using System.Web.UI.WebControls;
using SelleZo.Sequence;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.HotOperations;
using SelleZo.Sequence.HotOperations.Activities;
using SelleZo.Sequence.HotOperations.Design.Web.UI.Editors;
using SelleZo.Sequence.HotOperations.Design.Web.UI.Solutions;
using SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The designers of the hot operations (005) and of the SAP connector (075): the editors the
	/// property grid opens for a dynamic task, the solution wizard's container page, the SAP
	/// connection editor's connection test.
	/// </summary>
	public class DesignerPartsTests
	{
		sealed class Context : ITypeDescriptorContext
		{
			public Context(object instance, PropertyDescriptor property)
			{
				Instance = instance;
				PropertyDescriptor = property;
			}

			public IContainer Container { get { return null; } }
			public object Instance { get; private set; }
			public PropertyDescriptor PropertyDescriptor { get; private set; }
			public object GetService(Type serviceType) { return null; }
			public bool OnComponentChanging() { return true; }
			public void OnComponentChanged() { }
		}

		[Fact]
		public void DynamicTaskPropertyOpensTheDynamicTaskWizardOfItsActivity()
		{
			var workflow = new Workflow { Name = "Orders" };
			var activity = new DynamicTaskActivity { Name = "Check order" };
			workflow.Activities.Add(activity);

			// The property grid finds the editor the activity's property names (010) by its type name.
			PropertyDescriptor subject = TypeDescriptor.GetProperties(activity)["Subject"];
			var editor = (IWebUITypeEditor)subject.GetEditor(typeof(IWebUITypeEditor));
			Assert.IsType<DynamicTaskActivityWebUITypeEditor>(editor);

			var item = (PropertyGridWindowOpenItem)editor.CreateValueControl(new Context(activity, subject));
			Assert.Equal("~/Web/UI/HotOperations/Activities/DynamicTask/DynamicTaskActivityWizard.aspx?workflowId="
				+ workflow.Id + "&activityId=" + activity.Id, item.OpenWindowOptions.Url);
		}

		sealed class ContainerPage : ContainerEditor
		{
			public ContainerPage(params string[] items)
			{
				ContainersDropDownList = new DropDownList();
				foreach (string item in items)
					ContainersDropDownList.Items.Add(item);
			}

			public DropDownList List { get { return ContainersDropDownList; } }
		}

		[Fact]
		public void ContainerPageSavesTheChosenContainerButNotOneMarkedMissing()
		{
			var solution = new HotOperationSolution();
			Assert.Equal("HotOperations", solution.Container);

			var page = new ContainerPage("Sales", "?Retired?");
			page.List.SelectedValue = "?Retired?";
			page.SaveTo(solution);
			Assert.Equal("HotOperations", solution.Container);

			page.List.SelectedValue = "Sales";
			page.SaveTo(solution);
			Assert.Equal("Sales", solution.Container);
		}

		sealed class ConnectionEditor : SAPConnectionStringEditor
		{
			public ConnectionEditor()
			{
				ClientTextBox = new TextBox();
				UsernameTextBox = new TextBox();
				PasswordTextBox = new TextBox();
				NewPasswordPlaceHolder = new PlaceHolder();
				NewPasswordTextBox = new TextBox();
				LanguageTextBox = new TextBox();
				ExtensionsTextBox = new TextBox();
				SingleAppServerRadioButton = new RadioButton();
				HostTextBox = new TextBox();
				SystemNumberTextBox = new TextBox();
				LoadBalancingRadioButton = new RadioButton();
				MessageServerTextBox = new TextBox();
				LogonGroupTextBox = new TextBox();
				SIDTextBox = new TextBox();
				HttpUrlRadioButton = new RadioButton();
				HttpUrlTextBox = new TextBox();
			}

			public void Fill(string host, string password)
			{
				ClientTextBox.Text = "800";
				LanguageTextBox.Text = "EN";
				UsernameTextBox.Text = "ann";
				SingleAppServerRadioButton.Checked = true;
				HostTextBox.Text = host;
				SystemNumberTextBox.Text = "00";
				PasswordTextBox.Text = password;
				OnPasswordTextBoxTextChanged(PasswordTextBox, EventArgs.Empty);
			}
		}

		[Fact]
		public void ConnectionEditorTestsTheEnteredConnectionAgainstTheSapSystem()
		{
			var editor = new ConnectionEditor();
			editor.Fill("127.0.0.1", "secret");
			string message;
			Assert.True(editor.TestConnection(out message), message);
			Assert.StartsWith("The application connected successfully", message);

			var incomplete = new ConnectionEditor();
			incomplete.Fill("", "secret");
			Assert.False(incomplete.TestConnection(out message));
			Assert.Equal("Not all parameters were filled.", message);
		}
	}
}
