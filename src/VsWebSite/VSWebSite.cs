/*
 * Embedded COM interop interface for a web site project; Project.IsWebsite tests a project's
 * automation object against it.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace VsWebSite
{
	[ComImport]
	[Guid("70758CA4-91F8-46AD-80A7-73BC21BAE68B")]
	[TypeIdentifier]
	[DefaultMember("URL")]
	public interface VSWebSite
	{
		[DispId(0)]
		string URL
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
	}
}
