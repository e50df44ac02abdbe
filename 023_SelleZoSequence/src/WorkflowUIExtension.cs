namespace SelleZo.Sequence
{
    /// <summary>
    /// How a workflow shows to its users: its icon, and whether users may start instances of it
    /// from the portal. Kept on the workflow itself. (The extension's id is chosen here: the code
    /// names none.)
    /// </summary>
    [WorkflowElementExtension("5a1f0c6e-8d3b-4f27-b1c2-9e4d7a2c6f10", DisplayName = "User Interface")]
    public sealed class WorkflowUIExtension : WorkflowElementExtension<Workflow>, INativeWorkflowElementExtension
    {
        public WorkflowUIExtension()
        {
        }

        public string Icon
        {
            get { return Get<string>("Icon"); }
            set { Set("Icon", value); }
        }

        public bool CanBeInstantiated
        {
            get { return Get<bool>("CanBeInstantiated", true); }
            set { Set("CanBeInstantiated", value); }
        }
    }
}
