/*
 * Declares each dialog as an opaque struct of its native object size, paired with a static list of
 * its template's control ids. Program hands both to Host.CreateDialog, which allocates that many
 * zeroed bytes and makes one child window per id, in list order, so each DDX binding can find its
 * control. An id absent from a list gets no window, and a binding for it finds none.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 64024)]
internal struct CDlgPstTo365Migration
{
	// The ids of the child controls in the dialog's template.
	internal static readonly int[] Template = { 1024, 1025, 1026, 1027, 1028, 1029, 1032, 1036, 1040, 1041, 1042, 1043, 1001, 1002, 1003, 1004, 1005, 1006, 1011, 1012, 1013, 1008, 1009, 1007 };
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 4416)]
internal struct CDlgPstTo365WelcomeScreen
{
	/// <summary>
	/// The list is a static field, so it adds no bytes to the struct and sizeof still gives the
	/// StructLayout size.
	/// </summary>
	internal static readonly int[] Template = { 1038, 1001, 1002 };
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 4792)]
internal struct CDlgRecoveryProgress
{
	internal static readonly int[] Template = { 1003, 1, 1001, 1023, 1002 };
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 4344)]
internal struct CDlgSourceTargetMapping
{
	/// <summary>
	/// Ids 1 and 2 are the Windows IDOK and IDCANCEL values.
	/// </summary>
	internal static readonly int[] Template = { 2, 1, 1053 };
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 4336)]
internal struct CNewRegistrationOnline
{
	internal static readonly int[] Template = { 3, 1, 1048 };
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 16848)]
internal struct CDlg365Filters
{
	internal static readonly int[] Template = { 1011, 1012, 1013, 1014, 1015, 1016, 1017, 1018, 1019, 1020, 1021, 1033, 1034, 1001, 1002, 1003, 1, 2, 1044, 1045 };
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 4392)]
internal struct CDlgAbout365
{
	internal static readonly int[] Template = { 1001, 1002, 1003 };
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 4096)]
internal struct CDlgMailBoxSelection
{
	internal static readonly int[] Template = { 1030, 1012, 1032, 1052, 1045, 1049, 1001, 1004, 1005, 1006 };
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 4360)]
internal struct CDlgNewRegistrationURL
{
	internal static readonly int[] Template = { 1001, 1002, 1 };
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 540)]
internal struct CDlgPleaseWaitDlg
{
	internal static readonly int[] Template = { 1035 };
}
