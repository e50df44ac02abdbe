/*
 * Extends ScriptManager so the composite script is built from control types declared in markup.
 * Each ControlType added to ControlTypes is turned into a type name, and ScriptRegistrar supplies
 * that type's script references. Any references not already in CompositeScript.Scripts are
 * appended, matched by assembly and name. When the composite reference is resolved, a page
 * compatibility value of "V7" replaces the whole list with three fixed scripts before the base
 * handling runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
    {
    /// <summary>
    /// With ParseChildren(true), inner markup elements such as ControlTypes are parsed as
    /// properties rather than as child controls.
    /// </summary>
    [ParseChildren(true)]
    public class CompositeScriptManager: ScriptManager
        {
        private const string FormControlCompatibilityLevel = "SelleZo.Sequence.Forms.Web.UI.FormControl.CompatibilityLevel";

        private ControlTypesCollection controlTypes;

        private string AssemblyVersion
            {
            get
                {
                    return "2016.1.113.0";
                }
            }

        private string AssemblyNameSuffix
            {
            get
                {
                return ".v8";
                }
            }

        [DefaultValue((string)null)]
        [MergableProperty(false)]
        [NotifyParentProperty(true)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ControlTypesCollection ControlTypes
            {
            get
                {
                // The collection is created on first access and subscribed at once, so every item
                // added afterwards, including items parsed from markup, reaches
                // OnControlTypeAdded.
                if (controlTypes == null)
                    {
                    controlTypes = new ControlTypesCollection();
                    controlTypes.ItemAdded += OnControlTypeAdded;
                    }
                return controlTypes;
                }
            }

        protected override void OnResolveCompositeScriptReference(CompositeScriptReferenceEventArgs e)
            {
            if (GetRadControlsVersion() == 7)
                {
                // Clearing first discards any references appended by OnControlTypeAdded, so V7
                // pages get only the three fixed scripts.
                CompositeScript.Scripts.Clear();
                CompositeScript.Scripts.Add(new ScriptReference("SelleZo.Rad.Web.UI.Common.Core.js","SelleZo.Rad.Web.UI, Version=2012.03.1017.0, Culture=neutral, PublicKeyToken=29ac1a93ec063d92"));
                CompositeScript.Scripts.Add(new ScriptReference("SelleZo.Rad.Web.UI.Common.jQuery.js","SelleZo.Rad.Web.UI, Version=2012.03.1017.0, Culture=neutral, PublicKeyToken=29ac1a93ec063d92"));
                CompositeScript.Scripts.Add(new ScriptReference("~/Shared Resources/js/jQuery/jQueryInclude.js"));
                }
            base.OnResolveCompositeScriptReference(e);
            }

        private void OnControlTypeAdded(ControlType controlType)
            {
            var scriptReferences = ScriptRegistrar.GetScriptReferences(Type.GetType(FormatControlTypeName(controlType.Name)));
            var currentScriptReferences = CompositeScript.Scripts;

            // Except yields each distinct reference not already present, so a repeated control
            // type or duplicate registrar entries are added once. It reads the current list into a
            // set before yielding, so adding inside the loop does not disturb enumeration.
            foreach (var item in
              scriptReferences.Except(currentScriptReferences, ScriptReferenceEqualityComparer.Instance)
              )
                {
                currentScriptReferences.Add(item);
                }
            }

        private string FormatControlTypeName(string controlTypeName)
            {
            // For a Name of "A.B" this yields "A.B.v8 , Version=2016.1.113.0, Culture=neutral,
            // PublicKeyToken=…", with the suffix and version taken from the two properties above.
            controlTypeName += string.Format("{0} , Version={1}, Culture=neutral, PublicKeyToken=29ac1a93ec063d92",
                                        AssemblyNameSuffix, AssemblyVersion);

            return controlTypeName;
            }

        private sealed class ScriptReferenceEqualityComparer: IEqualityComparer<ScriptReference>
            {
            private ScriptReferenceEqualityComparer()
                {
                }

            public static ScriptReferenceEqualityComparer Instance
                {
                get;
                } = new ScriptReferenceEqualityComparer();

            #region IEqualityComparer<ScriptReference> Members

            public bool Equals(ScriptReference x, ScriptReference y)
                {
                // Two references match when both Assembly and Name are equal by ordinal
                // comparison, and their other properties are ignored.
                return string.Equals(x.Assembly, y.Assembly) && string.Equals(x.Name, y.Name);
                }

            public int GetHashCode(ScriptReference obj)
                {
                // XOR of both hashes gives equal references equal hash codes, as Equals requires.
                return obj.Assembly.GetHashCode() ^ obj.Name.GetHashCode();
                }

            #endregion
            }

        private int GetRadControlsVersion()
            {
            var page = this.Page;
            // Only an exact "V7" selects 7. "V8", any other value, a missing item or no page gives
            // 8. The item must be a string, or the cast throws.
            if (page != null && page.Items.Contains(FormControlCompatibilityLevel))
                {
                var value=(string)page.Items[FormControlCompatibilityLevel];

                if (value == "V8")
                    {
                    return 8;
                    }
                else if (value == "V7")
                    {
                    return 7;
                    }
                }
            return 8;
            }
        }
    }
