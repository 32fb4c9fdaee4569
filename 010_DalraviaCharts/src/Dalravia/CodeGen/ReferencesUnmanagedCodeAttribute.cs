using System;

namespace Dalravia.CodeGen
{
	/// <summary>
	/// Indicates that the assembly references unmanaged code outside of the core CLR libraries.
	/// </summary>
	/// <remarks>
	/// The presence of this attribute affects how types in the assembly are loaded.
	/// On the .NET framework, the attribute is not required, as the .NET framework supports the LoaderOptimization.MultiDomainHost flag.
	/// Ordinarily, to load and run a managed assembly, the LoaderOptimization.MultiDomain flag is specified.
	/// This flag results in the assembly being loaded as domain-neutral code if an assembly can be loaded as domain-neutral; otherwise, it is loaded as domain-specific code.
	/// However, no performance benefit results from loading an assembly as domain-neutral code if it perform marshal-by-reference calls to an application domain other than the one from which it was loaded.
	/// Furthermore, if the assembly references unmanaged code outside of the core runtime assemblies, it is loaded as domain neutral code.
	/// This option should be used with caution, because there is no way to unload domain-neutral assemblies, not even by calling the AppDomain.Unload method to unload all of the application domains in which it was loaded.
	/// As a result, the application leaks the memory required for the assembly until the process terminates.
	/// </remarks>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	class ReferencesUnmanagedCodeAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ReferencesUnmanagedCodeAttribute"/> class.
		/// </summary>
		public ReferencesUnmanagedCodeAttribute()
		{
		}
	}
}
