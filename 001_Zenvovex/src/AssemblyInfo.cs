using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("Zenvovex")]
[assembly: AssemblyDescription("Zenvovex")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Zenvovex")]
[assembly: AssemblyProduct("Zenvovex")]
[assembly: AssemblyCopyright("Copyright ©  2017")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]
[assembly: InternalsVisibleTo("Zenvovex.Tests")]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("737d848b-5017-4447-942c-a78fac67d0b5")]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
[assembly: AssemblyVersion("4.0.0.0")]
