using SelleZo.Sequence.ComponentModel;
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Expressions;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.ComponentModel;
using System.Drawing;
using SelleZo.Sequence.Design.Web.UI.Editors;

namespace SelleZo.Sequence.Design.Web
{
	/// <summary>
	/// Override this class to get web ui type editor support.
	/// </summary>
	public abstract class WebUITypeEditor : IWebUITypeEditor
	{
		/// <summary>
		/// Runs once per AppDomain before any member of this class is used, so the default editors
		/// are registered with TypeDescriptor before any editor lookup through this class.
		/// </summary>
		static WebUITypeEditor()
		{
			Initialize();
		}

		private static object lockObject = new object();

		private static bool initialized;

		/// <summary>
		/// Initializes the type editors defined on Sequence assemblies.
		/// </summary>
		internal static void Initialize()
		{
			// The outer test skips the lock once registration is done. The inner test stops a
			// thread that waited on the lock from adding the table a second time.
			if (!initialized)
			{
				lock (lockObject)
				{
					if (!initialized)
					{
						// Keys are property types and values are editor type names, which
						// TypeDescriptor resolves only when an editor is requested. Nullable
						// DateTime needs its own entry next to DateTime.
						Hashtable defaultTable = new Hashtable();
						defaultTable[typeof(bool)] = typeof(BoolWebUITypeEditor).AssemblyQualifiedName;
						defaultTable[typeof(Enum)] = typeof(EnumWebUITypeEditor).AssemblyQualifiedName;
						defaultTable[typeof(CultureInfo)] = typeof(CultureInfoWebUITypeEditor).AssemblyQualifiedName;
						defaultTable[typeof(Message)] = typeof(MessageActivityMessageWebUITypeEditor).AssemblyQualifiedName;
						defaultTable[typeof(SqExpression)] = typeof(WorkflowExpressionWebUITypeEditor).AssemblyQualifiedName;
						defaultTable[typeof(Unit)] = typeof(UnitWebUITypeEditor).AssemblyQualifiedName;
						defaultTable[typeof(Color)] = typeof(ColorWebUITypeEditor).AssemblyQualifiedName;
						defaultTable[typeof(FontInfo)] = typeof(FontInfoWebUITypeEditor).AssemblyQualifiedName;
						defaultTable[typeof(DateTime)] = typeof(DateTimeWebUITypeEditor).AssemblyQualifiedName;
						defaultTable[typeof(DateTime?)] = typeof(DateTimeWebUITypeEditor).AssemblyQualifiedName;

						TypeDescriptor.AddEditorTable(typeof(IWebUITypeEditor), defaultTable);
						// Set only after the table is added, so if registration throws the flag
						// stays false and the next call tries again.
						initialized = true;
					}
				}
			}
		}

		#region IWebUITypeEditor Members

		/// <summary>
		/// Constructs a value control bound to the context
		/// </summary>
		/// <remarks>
		/// Note the control created is also a <see cref="IWebUITypeEditor"/> and must be configured accordingly. 
		/// For convenience we type the return value so it's easier to test if a design 
		/// conforms to our default design time support.
		/// </remarks>
		/// <param name="context"></param>
		/// <returns></returns>
		public abstract object CreateValueControl(ITypeDescriptorContext context);

		#endregion
	}
}
