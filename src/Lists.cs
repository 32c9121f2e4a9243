using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// A string list: head at +4, tail at +8, count at +12, free nodes at +16, block chain at +20.
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 28)]
internal struct CStringList
{
	// A node: the next node at 0, its string at +8.
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct CNode
	{
	}
}

// The same list of plain values.
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 28)]
internal struct CList
{
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct CNode
	{
	}
}
