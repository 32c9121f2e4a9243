// Stand-in for MFC, BCGControlBar and ATL on the native side: the layouts the module reads, and the
// framework calls it makes, done on the window stand-in in Windows.cs. No dialog manager, drawing
// or grid engine is reproduced.
using System;
using System.Runtime.InteropServices;
using ATL;

namespace ATL
{
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct CComBSTR
	{
	}

	internal struct COleDateTime
	{
		public double m_dt;
		public int m_status;
	}
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct CWnd
{
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct CDialog
{
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct CBCGPDialog
{
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct CButton
{
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct CComboBox
{
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct CListCtrl
{
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct CBCGPButton
{
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct CBCGPEdit
{
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct CBCGPListCtrl
{
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct CBCGPGridCtrl
{
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct CBCGPReportCtrl
{
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct CBCGPProgressDlg
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CBCGPGridItem
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CBCGPGridRow
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CBCGPVisualManager2013
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CObject
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CDumpContext
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CPlex
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct __POSITION
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CSimpleStringT
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct _variant_t
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct COleVariant
{
}

internal struct CRect
{
	public int left;
	public int top;
	public int right;
	public int bottom;
}

// The device context keeps what it was filled with.
internal struct CDC
{
	public uint m_fillColour;
	public tagRECT m_fillRect;
}

internal unsafe struct CDataExchange
{
	public int m_bSaveAndValidate;
	public CWnd* m_pDlgWnd;
}

internal unsafe struct CRuntimeClass
{
	public sbyte* m_lpszClassName;
}

internal unsafe struct AFX_MSGMAP
{
	// A delegate*<AFX_MSGMAP*>, kept as void*: Mono cannot load a struct whose own field names it.
	public void* pfnGetBaseMap;
	public void* lpEntries;
}

// The archive's own buffer: what was written, how far it was read, and the mode word at +24.
[StructLayout(LayoutKind.Explicit, Size = 28)]
internal unsafe struct CArchive
{
	[FieldOffset(0)]
	public byte* m_lpBuf;
	[FieldOffset(8)]
	public int m_nLength;
	[FieldOffset(12)]
	public int m_nPosition;
	[FieldOffset(24)]
	public int m_nMode;
}

internal class CArchiveException : Exception
{
	public readonly int m_cause;

	public CArchiveException(int cause)
	{
		m_cause = cause;
	}
}

internal class CInvalidArgException : Exception
{
}

internal class CMemoryException : Exception
{
}

internal class COleException : Exception
{
	public readonly int m_sc;

	public COleException(int sc)
	{
		m_sc = sc;
	}
}

internal partial class Module1
{
	internal unsafe static CRuntimeClass* wndClass = NewRuntimeClass("CWnd");
	internal unsafe static CRuntimeClass* gridItemClass = NewRuntimeClass("CBCGPGridItem");
	internal unsafe static CRuntimeClass* visualManagerClass = NewRuntimeClass("CBCGPVisualManager2013");
	internal unsafe static AFX_MSGMAP* dialogBaseMessageMap = NewMessageMap(null);

	// operator new: a zeroed host allocation that delete frees.
	internal unsafe static void* AllocObject(int size)
	{
		// Unlike C++ operator new, which leaves new bytes as they were, this zeroes every byte, so
		// objects start with null handles and empty fields.
		byte* p = (byte*)Marshal.AllocHGlobal(size);
		for (int i = 0; i < size; i++)
		{
			p[i] = 0;
		}
		return p;
	}

	internal unsafe static void delete(void* p)
	{
		Marshal.FreeHGlobal((IntPtr)p);
	}

	internal unsafe static CRuntimeClass* NewRuntimeClass(string name)
	{
		CRuntimeClass* p = (CRuntimeClass*)AllocObject(sizeof(CRuntimeClass));
		p->m_lpszClassName = (sbyte*)Marshal.StringToHGlobalAnsi(name);
		return p;
	}

	// A message map linked to its base's, whose entries end at once (a zeroed entry ends them).
	internal unsafe static AFX_MSGMAP* NewMessageMap(void* getBaseMap)
	{
		AFX_MSGMAP* p = (AFX_MSGMAP*)AllocObject(sizeof(AFX_MSGMAP));
		p->pfnGetBaseMap = getBaseMap;
		p->lpEntries = AllocObject(32);
		return p;
	}

	// CBCGPDialog's message map, the base of every dialog's.
	internal unsafe static AFX_MSGMAP* GetDialogBaseMessageMap()
	{
		return dialogBaseMessageMap;
	}

	public static unsafe partial CRuntimeClass* GetWndRuntimeClass()
	{
		return wndClass;
	}

	public static unsafe partial CRuntimeClass* GetGridItemRuntimeClass()
	{
		return gridItemClass;
	}

	public static unsafe partial CRuntimeClass* GetVisualManagerRuntimeClass()
	{
		return visualManagerClass;
	}

	public static unsafe partial void DDX_Control(CDataExchange* pDX, int nIDC, CWnd* rControl)
	{
		HostWindow child = Host.Child(pDX->m_pDlgWnd, nIDC);
		*(HWND__**)((byte*)rControl + 32) = (HWND__*)Host.Windows.IndexOf(child);
		child.Object = (byte*)rControl;
	}

	// CWnd::GetDlgItem.
	internal unsafe static CWnd* GetDlgItem(CWnd* p, int nID)
	{
		HostWindow child = Host.Child(p, nID);
		return child == null ? null : (CWnd*)child.Object;
	}

	// CWnd::EnableWindow.
	internal unsafe static int EnableWindow(CWnd* p, int bEnable)
	{
		return EnableWindow(*(HWND__**)((byte*)p + 32), bEnable);
	}

	// CListCtrl::SetCheck.
	internal unsafe static int SetCheck(CListCtrl* p, int nItem, int fCheck)
	{
		// Stores a check for any index, even one past ItemCount, and always returns 1, where a
		// Windows list control fails for an item it lacks.
		Host.Window(p).ItemChecks[nItem] = fCheck;
		return 1;
	}

	// CWnd::MoveWindow.
	internal unsafe static void MoveWindow(CWnd* p, int x, int y, int nWidth, int nHeight, int bRepaint)
	{
		HostWindow window = Host.Window(p);
		window.X = x;
		window.Y = y;
		window.Width = nWidth;
		window.Height = nHeight;
		if (bRepaint != 0)
		{
			window.Repaints++;
		}
	}

	// CWnd::UpdateWindow.
	internal unsafe static void UpdateWindow(CWnd* p)
	{
		Host.Window(p).Repaints++;
	}

	public static unsafe partial void RefreshGridCtrl(CBCGPGridCtrl* p)
	{
		Host.Window(p).Repaints++;
	}

	// CBCGPButton::IsChecked.
	internal unsafe static int IsChecked(CBCGPButton* p)
	{
		return Host.Window(p).Check != 0 ? 1 : 0;
	}

	// CDC::FillSolidRect.
	internal unsafe static void FillSolidRect(CDC* pDC, tagRECT* lpRect, uint clr)
	{
		// Only records the last colour and rectangle; MFC's FillSolidRect paints the rectangle,
		// and nothing is drawn here.
		pDC->m_fillColour = clr;
		pDC->m_fillRect = *lpRect;
	}

	// ATL string copy: p gets its own handle to t's text.
	internal unsafe static void CopyString(CStringT* p, CStringT* t)
	{
		Host.SetString(p, Host.GetString(t));
	}

	// ATL string release.
	internal unsafe static void ReleaseString(CStringT* p)
	{
		if (*(int*)p != 0)
		{
			GCHandle.FromIntPtr(new IntPtr(*(int*)p)).Free();
			*(int*)p = 0;
		}
	}

	// ATL string text pointer.
	internal unsafe static char* GetString(CSimpleStringT* p)
	{
		if (*(int*)p == 0)
		{
			return null;
		}
		return (char*)GCHandle.FromIntPtr(new IntPtr(*(int*)p)).AddrOfPinnedObject();
	}

	// ATL string ordinal compare.
	internal unsafe static int Compare(CStringT* p, char* psz)
	{
		return string.CompareOrdinal(Host.GetString(p), psz == null ? "" : new string(psz));
	}

	public static unsafe partial int PreTranslateDialogMessage(CBCGPDialog* p, tagMSG* pMsg)
	{
		return 0;
	}

	public static unsafe partial int OnCreateDialog(CBCGPDialog* p, tagCREATESTRUCTW* lpCreateStruct)
	{
		return 0;
	}

	// CDialog::OnInitDialog.
	internal unsafe static int OnInitDialog(CBCGPDialog* p)
	{
		return 1;
	}

	public static unsafe partial void OnInitDialog(CDialog* p)
	{
	}

	/// <summary>
	/// Unlike MFC's CDialog::EndDialog, which takes a result code and ends the modal loop, this
	/// takes no result and destroys the window at once.
	/// </summary>
	public static unsafe partial void EndDialog(CDialog* p)
	{
		DestroyWindow(*(HWND__**)((byte*)p + 32));
	}

	public static unsafe partial void OnSysCommandHandler(CBCGPDialog* p, uint nID, int lParam)
	{
		// Only 0xF060, the close command, is acted on, by destroying the window; other system
		// commands do nothing here, where MFC's default handling carries them out.
		if (nID == 0xF060)
		{
			DestroyWindow(*(HWND__**)((byte*)p + 32));
		}
	}

	internal unsafe static void DestroyButton(CBCGPButton* p)
	{
		DestroyWindow(*(HWND__**)((byte*)p + 32));
	}

	internal unsafe static void DestroyEdit(CBCGPEdit* p)
	{
		DestroyWindow(*(HWND__**)((byte*)p + 32));
	}

	internal unsafe static void DestroyProgressDlg(CBCGPProgressDlg* p)
	{
		DestroyWindow(*(HWND__**)((byte*)p + 32));
	}

	internal unsafe static void DestroyWnd(CWnd* p)
	{
		DestroyWindow(*(HWND__**)((byte*)p + 32));
	}

	internal unsafe static void DestroyReportCtrl(CBCGPReportCtrl* p)
	{
		DestroyWindow(*(HWND__**)((byte*)p + 32));
	}

	public static unsafe partial void DestroyListCtrl(CBCGPListCtrl* p)
	{
		DestroyWindow(*(HWND__**)((byte*)p + 32));
	}

	public static unsafe partial void ResetGridItem(CBCGPGridItem* p)
	{
	}

	public static unsafe partial void DestroyVisualManager2013(CBCGPVisualManager2013* p)
	{
	}

	public static unsafe partial void PrepareGridLayout(CBCGPGridCtrl* p)
	{
	}

	public static unsafe partial void WriteArchiveBytes(CArchive* ar, void* lpBuf, uint nMax)
	{
		IntPtr size = (IntPtr)(ar->m_nLength + nMax);
		ar->m_lpBuf = (byte*)(ar->m_lpBuf == null ? Marshal.AllocHGlobal(size) : Marshal.ReAllocHGlobal((IntPtr)ar->m_lpBuf, size));
		Buffer.MemoryCopy(lpBuf, ar->m_lpBuf + ar->m_nLength, nMax, nMax);
		ar->m_nLength += (int)nMax;
	}

	public static unsafe partial uint ReadArchiveBytes(CArchive* ar, void* lpBuf, uint nMax)
	{
		uint count = Math.Min(nMax, (uint)(ar->m_nLength - ar->m_nPosition));
		Buffer.MemoryCopy(ar->m_lpBuf + ar->m_nPosition, lpBuf, nMax, count);
		ar->m_nPosition += (int)count;
		return count;
	}

	public static unsafe partial void AfxThrowArchiveException(int cause, char* lpszArchiveName)
	{
		throw new CArchiveException(cause);
	}

	public static partial void AfxThrowInvalidArgException()
	{
		throw new CInvalidArgException();
	}

	internal static void AfxThrowMemoryException()
	{
		throw new CMemoryException();
	}

	internal static void AfxThrowOleException(int sc)
	{
		throw new COleException(sc);
	}

	// Frees the list block that the value names.
	public static unsafe partial void FreePlex(CPlex* p)
	{
		if (p != null)
		{
			delete((void*)Host.Blocks[(int)p]);
			Host.Blocks[(int)p] = IntPtr.Zero;
		}
	}

	// COleVariant::SetString.
	internal unsafe static void SetString(COleVariant* p, char* lpszSrc)
	{
		VariantClear((tagVARIANT*)p);
		*(short*)p = 8;
		*(char**)((byte*)p + 8) = SysAllocString(lpszSrc);
	}
}
