using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("SelleZo.Sequence.WindowsServices.ADSS.Data.Sql")]
[assembly: AssemblyDescription("")]

// Setting ComVisible to false makes the types in this assembly not visible
// to COM components.  If you need to access a type in this assembly from
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("75caad8e-41d0-429b-9fa5-f2d16c444280")]

// The background runtime service (part 084) builds the delivery inspector and template provider and reads the internal message members.
[assembly: InternalsVisibleTo("SelleZo.Sequence.WindowsServices.BRS")]
// The system database's stand-in (stubs/SystemDatabase): its redirect store serves the internal redirect-job check, its
// message delivery store builds the delivery inspector.
[assembly: InternalsVisibleTo("SystemDatabase")]
