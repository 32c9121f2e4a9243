/*
 * A four-byte native string value whose copy and dispose hooks pass the work straight to
 * Module1.CopyString and Module1.ReleaseString; it keeps no managed state.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace ATL;

[NativeCppClass]
[Microsoft.VisualC.MiscellaneousBits(64)]
[DebugInfoInPDB]
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CStringT
{
	[SpecialName]
	public unsafe static void CopyFrom(CStringT* p, CStringT* t)
	{
		Module1.CopyString(p, t);
	}

	[SpecialName]
	public unsafe static void DisposeNative(CStringT* p)
	{
		Module1.ReleaseString(p);
	}
}
