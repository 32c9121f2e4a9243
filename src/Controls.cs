/*
 * Declares native C++ controls, the app class and other classes as opaque structs. Each has no
 * fields, only a fixed StructLayout size, so sizeof gives the native object size and their data is
 * reached by byte offsets from a pointer.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// 860 bytes: the tests fill string lists at +748, +776, +804 and +832, 28 bytes apart, and the
/// last one ends at exactly 860.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 860)]
internal struct CKernelForPstPasswordApp
{
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 1928)]
internal struct CButtonFullColour
{
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct CBCGPEditEx
{
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct CBCGPEditEx1
{
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct CExplorer1
{
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 2600)]
internal struct CBCGPGridCtrlEX
{
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 2600)]
internal struct CBCGPReportCtrlEX
{
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 2600)]
internal struct CBCGPReportCtrlEX1
{
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct CBCGPListCtrlEx
{
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 2772)]
internal struct CBCGPProgressDlgEx
{
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CBCGPGridItemExCombo
{
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CBCGPGridItemExCombo1
{
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CVisualManager2013WithCaptionIcon
{
}
