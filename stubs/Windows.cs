// Stand-in for the Windows user interface and OLE calls of the native side: a table of windows by
// small integer handle, as Windows hands them out, with the state the module's calls read and set,
// and what the host needs to create a dialog object with its template's children.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using ATL;

[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct HWND__
{
}

[StructLayout(LayoutKind.Explicit, Size = 28)]
internal struct tagMSG
{
	[FieldOffset(8)]
	public int wParam;
}

[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct tagCREATESTRUCTW
{
}

internal struct tagRECT
{
	public int left;
	public int top;
	public int right;
	public int bottom;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct tagVARIANT
{
}

internal unsafe class HostWindow
{
	public int Parent;
	public int Id;
	public bool Enabled = true;
	public int Check;
	public int ItemCount;
	public readonly Dictionary<int, int> ItemChecks = new Dictionary<int, int>();
	public int Selection = -1;
	public int Position;
	public readonly Dictionary<uint, uint> Timers = new Dictionary<uint, uint>();
	public int X;
	public int Y;
	public int Width;
	public int Height;
	public int Repaints;
	public bool Destroyed;
	// The last message that none of the above answers, with its arguments.
	public uint LastMessage;
	public uint LastWParam;
	public int LastLParam;
	// The object whose handle at +32 names this window: the one it was made with, then the member
	// that DDX attached to it.
	public byte* Object;
}

internal unsafe static class Host
{
	// Handle 0 is no window.
	internal static readonly List<HostWindow> Windows = new List<HostWindow> { null };

	internal static HostWindow Window(HWND__* hWnd)
	{
		return Windows[(int)hWnd];
	}

	internal static HostWindow Window(void* p)
	{
		return Window(*(HWND__**)((byte*)p + 32));
	}

	// A zeroed object of size bytes with a new window whose handle sits at +32.
	internal static byte* CreateWindow(int size, int parent = 0, int id = 0)
	{
		byte* p = (byte*)Module1.AllocObject(size);
		Windows.Add(new HostWindow { Parent = parent, Id = id, Object = p });
		*(HWND__**)(p + 32) = (HWND__*)(Windows.Count - 1);
		return p;
	}

	// A dialog object of size bytes and a child window for each id of its template.
	internal static byte* CreateDialog(int size, int[] template)
	{
		byte* p = CreateWindow(size);
		foreach (int id in template)
		{
			CreateWindow(sizeof(CWnd), (int)*(HWND__**)(p + 32), id);
		}
		return p;
	}

	internal static HostWindow Child(void* dialog, int id)
	{
		int parent = (int)*(HWND__**)((byte*)dialog + 32);
		return Windows.Find(w => w != null && w.Parent == parent && w.Id == id);
	}

	// Puts a copy of text in the 4 bytes of an ATL string: a pinned handle to it.
	internal static void SetString(CStringT* p, string text)
	{
		*(int*)p = (int)GCHandle.ToIntPtr(GCHandle.Alloc(text, GCHandleType.Pinned));
	}

	internal static string GetString(CStringT* p)
	{
		return *(int*)p == 0 ? "" : (string)GCHandle.FromIntPtr(new IntPtr(*(int*)p)).Target;
	}

	// Lays out a string list as the native side does: its nodes in one block, each linked to the
	// next, the head at +4, the count at +12 and the block's number at +20. On 64-bit the head's
	// upper half takes the place of the tail at +8.
	internal static void FillList(CStringList* list, params string[] items)
	{
		int size = sizeof(CStringList.CNode);
		byte* block = (byte*)Module1.AllocObject(size * items.Length);
		for (int i = 0; i < items.Length; i++)
		{
			*(byte**)(block + i * size) = i + 1 < items.Length ? block + (i + 1) * size : null;
			SetString((CStringT*)(block + i * size + 8), items[i]);
		}
		*(byte**)((byte*)list + 4) = block;
		*(int*)((byte*)list + 12) = items.Length;
		Blocks.Add((IntPtr)block);
		*(int*)((byte*)list + 20) = Blocks.Count - 1;
	}

	// List blocks by number; 0 is none.
	internal static readonly List<IntPtr> Blocks = new List<IntPtr> { IntPtr.Zero };
}

internal partial class Module1
{
	internal unsafe static int SendMessageW(HWND__* hWnd, uint Msg, uint wParam, int lParam)
	{
		HostWindow window = Host.Window(hWnd);
		switch (Msg)
		{
		case 240:
			return window.Check;
		case 241:
			window.Check = (int)wParam;
			return 0;
		case 334:
			window.Selection = wParam < (uint)window.ItemCount ? (int)wParam : -1;
			return window.Selection;
		case 4100:
			return window.ItemCount;
		case 1029:
			int position = window.Position;
			window.Position = position + 10 > 100 ? 0 : position + 10;
			return position;
		default:
			window.LastMessage = Msg;
			window.LastWParam = wParam;
			window.LastLParam = lParam;
			return 0;
		}
	}

	internal unsafe static int EnableWindow(HWND__* hWnd, int bEnable)
	{
		HostWindow window = Host.Window(hWnd);
		int wasDisabled = window.Enabled ? 0 : 1;
		window.Enabled = bEnable != 0;
		return wasDisabled;
	}

	internal unsafe static uint SetTimer(HWND__* hWnd, uint nIDEvent, uint uElapse, void* lpTimerFunc)
	{
		Host.Window(hWnd).Timers[nIDEvent] = uElapse;
		return nIDEvent;
	}

	internal unsafe static int DestroyWindow(HWND__* hWnd)
	{
		if (hWnd == null)
		{
			return 0;
		}
		Host.Window(hWnd).Destroyed = true;
		return 1;
	}

	internal unsafe static uint FormatMessageW(uint dwFlags, void* lpSource, uint dwMessageId, uint dwLanguageId, char* lpBuffer, uint nSize, sbyte** Arguments)
	{
		string text = new Win32Exception((int)dwMessageId).Message;
		if (text.Length >= nSize)
		{
			return 0;
		}
		for (int i = 0; i < text.Length; i++)
		{
			lpBuffer[i] = text[i];
		}
		lpBuffer[text.Length] = '\0';
		return (uint)text.Length;
	}

	public static unsafe partial char* SysAllocString(char* psz)
	{
		return psz == null ? null : (char*)Marshal.StringToBSTR(new string(psz));
	}

	internal unsafe static void SysFreeString(char* bstrString)
	{
		if (bstrString != null)
		{
			Marshal.FreeBSTR((IntPtr)bstrString);
		}
	}

	internal unsafe static void VariantInit(tagVARIANT* pvarg)
	{
		*(short*)pvarg = 0;
	}

	internal unsafe static int VariantClear(tagVARIANT* pvarg)
	{
		if (*(short*)pvarg == 8)
		{
			SysFreeString(*(char**)((byte*)pvarg + 8));
		}
		*(short*)pvarg = 0;
		return 0;
	}

	internal unsafe static int VariantCopy(tagVARIANT* pvargDest, tagVARIANT* pvargSrc)
	{
		VariantClear(pvargDest);
		Buffer.MemoryCopy(pvargSrc, pvargDest, sizeof(tagVARIANT), sizeof(tagVARIANT));
		if (*(short*)pvargSrc == 8)
		{
			*(char**)((byte*)pvargDest + 8) = SysAllocString(*(char**)((byte*)pvargSrc + 8));
		}
		return 0;
	}
}
