using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Makes the editor's built-in dialogs customizable: copies the dialog files the editor's
    /// assembly embeds (resources under SelleZo.Rad.Web.UI.Editor.Dialogs.) into the given folder
    /// of the project, overwriting what is there, and points the editor's ExternalDialogsPath at
    /// that folder (as an application-relative path).
    /// </summary>
    internal class EnableBuiltinDialogsCustomizationAction
    {
        private const string DialogsResourcePrefix = "SelleZo.Rad.Web.UI.Editor.Dialogs.";
        private const string DialogsFolderPath = "~/RadEditorDialogs/";

        private readonly RadEditor editor;
        private readonly string dialogsFolder;
        private readonly IServiceProvider provider;

        public EnableBuiltinDialogsCustomizationAction(RadEditor editor, string dialogsFolder, IServiceProvider provider)
        {
            this.editor = editor;
            this.dialogsFolder = dialogsFolder;
            this.provider = provider;
        }

        public void EnableBuiltinDialogsCustomization()
        {
            Directory.CreateDirectory(dialogsFolder);
            Assembly assembly = typeof(RadEditor).Assembly;
            foreach (string resource in assembly.GetManifestResourceNames())
            {
                if (!resource.StartsWith(DialogsResourcePrefix, StringComparison.Ordinal))
                {
                    continue;
                }
                string fileName = resource.Substring(DialogsResourcePrefix.Length);
                using (Stream source = assembly.GetManifestResourceStream(resource))
                using (FileStream target = File.Create(Path.Combine(dialogsFolder, fileName)))
                {
                    source.CopyTo(target);
                }
            }
            PropertyDescriptor pathProperty = TypeDescriptor.GetProperties(editor)["ExternalDialogsPath"];
            pathProperty.SetValue(editor, DialogsFolderPath);
        }
    }
}
