using System;

namespace vc.cppcli.attributes.ab
{
	/// <summary>
	/// An attribute which specifies the inline C++ namespace for a .NET namespace defined in an assembly.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute : Attribute
	{
		/// <summary>
		/// Creates an instance of <seealso cref="CppInlineNamespaceAttribute"/> that specifies the inline C++ namespace for a .NET namespace defined in an assembly.
		/// </summary>
		/// <param name="inlineNamespace">The inline C++ namespace for a .NET namespace defined in an assembly.</param>
		public CppInlineNamespaceAttribute(string inlineNamespace)
		{
		}
	}
}
