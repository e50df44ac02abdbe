/*
 * Builds page markup for a checkbox bound to one property. It reads the shared generation context
 * from the session and asks it for a control ID, then stores that ID back on the context. It then
 * writes a checkbox element and, after it, a binding element that targets the same ID and names
 * the entity property as its data field.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates {
	
	
	/// <summary>
	/// Class to produce the template output
	/// </summary>
	
	#line 1 "C:\Git\Sequence.Build\Source\Forms.Designer\UIGeneration\Templates\CheckBoxTemplate.tt"
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
	public class CheckBoxTemplate : UIGenerator {
		/// <summary>
		/// Create the template output
		/// </summary>
		public override string TransformText() {
			#line 2 "C:\Git\Sequence.Build\Source\Forms.Designer\UIGeneration\Templates\CheckBoxTemplate.tt"
 
	// The context must already be in the session under this key; a stored value of another type
	// makes the cast throw.
	var context = (UIGenerationContext)Session["UIGenerationContext"];

	var cb = context.Property;

	var ctrlID = context.DefineControl(cb.Name);

	// Stored on the context so that the ID used in the markup below can be read from the context
	// afterwards.
	context.GeneratedControlID = ctrlID;

			
			#line 10 "C:\Git\Sequence.Build\Source\Forms.Designer\UIGeneration\Templates\CheckBoxTemplate.tt"
			this.Write("	\r\n<sq8:CheckBox runat=\"server\" ID=\"");
			
			#line 11 "C:\Git\Sequence.Build\Source\Forms.Designer\UIGeneration\Templates\CheckBoxTemplate.tt"
			this.Write(this.ToStringHelper.ToStringWithCulture(ctrlID));
			
			#line default
			#line hidden
			this.Write("\" ");
			
			#line 11 "C:\Git\Sequence.Build\Source\Forms.Designer\UIGeneration\Templates\CheckBoxTemplate.tt"
             // A property that cannot be updated gives a disabled checkbox; otherwise no Enabled
             // attribute is written and the control keeps its default.
             if(!cb.EntityProperty.IsUpdatable) { 
			
			#line default
			#line hidden
			this.Write("Enabled=\"false\"");
			
			#line 11 "C:\Git\Sequence.Build\Source\Forms.Designer\UIGeneration\Templates\CheckBoxTemplate.tt"
             } 
			
			#line default
			#line hidden
			this.Write("></sq8:CheckBox>\r\n<sq:BindableControl runat=\"server\" TargetControlID=\"");
			
			#line 12 "C:\Git\Sequence.Build\Source\Forms.Designer\UIGeneration\Templates\CheckBoxTemplate.tt"
			this.Write(this.ToStringHelper.ToStringWithCulture(ctrlID));
			
			#line default
			#line hidden
			this.Write("\" DataField=\"");
			
			#line 12 "C:\Git\Sequence.Build\Source\Forms.Designer\UIGeneration\Templates\CheckBoxTemplate.tt"
			// Only the property name is attribute-encoded; the control ID is written exactly as
			// DefineControl returned it.
			this.Write(this.ToStringHelper.ToStringWithCulture(HtmlAttributeEncode(cb.EntityProperty.Name)));
			
			#line default
			#line hidden
			this.Write("\"></sq:BindableControl>");
			return this.GenerationEnvironment.ToString();
		}
	}
	
	#line default
	#line hidden
}
