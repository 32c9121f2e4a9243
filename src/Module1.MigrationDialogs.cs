/*
 * Connects several dialog classes, a report grid, an app object and a visual manager to native
 * routines declared at the top. Every routine reaches into native objects by fixed byte offsets,
 * so each offset must match the native class layout. Per dialog, the routines bind control IDs to
 * member controls, return a shared message map, filter key messages before the base dialog, and
 * destroy windows. The module's global objects and message maps are built as static fields when
 * the class starts. Cleanup routines registered through _atexit_m later tear those globals down. A
 * chunked archive routine writes or reads arrays of grid item pointers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using ATL;
using Microsoft.VisualC;

internal partial class Module1
{
	/// <summary>
	/// These methods have no managed body; SuppressUnmanagedCodeSecurity skips the runtime's
	/// security stack walk on each call into them.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe partial int PreTranslateDialogMessage(CBCGPDialog* p, tagMSG* pMsg);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe partial void DDX_Control(CDataExchange* pDX, int nIDC, CWnd* rControl);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe partial CRuntimeClass* GetWndRuntimeClass();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe partial void PrepareGridLayout(CBCGPGridCtrl* p);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe partial void OnInitDialog(CDialog* p);

	/// <summary>
	/// Unlike the others, this declaration also has PreserveSig and gets a managed body further
	/// down that forwards to ThrowComError.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static partial void _com_issue_error(int hr);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe partial void RefreshGridCtrl(CBCGPGridCtrl* p);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe partial void WriteArchiveBytes(CArchive* ar, void* lpBuf, uint nMax);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe partial uint ReadArchiveBytes(CArchive* ar, void* lpBuf, uint nMax);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe partial void AfxThrowArchiveException(int cause, char* lpszArchiveName);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe partial void FreePlex(CPlex* p);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static partial void AfxThrowInvalidArgException();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe partial void EndDialog(CDialog* p);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe partial void DestroyListCtrl(CBCGPListCtrl* p);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe partial void OnSysCommandHandler(CBCGPDialog* p, uint nID, int lParam);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe partial int OnCreateDialog(CBCGPDialog* p, tagCREATESTRUCTW* lpCreateStruct);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe partial char* SysAllocString(char* psz);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe partial void ResetGridItem(CBCGPGridItem* p);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe partial CRuntimeClass* GetGridItemRuntimeClass();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe partial CRuntimeClass* GetVisualManagerRuntimeClass();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe partial void DestroyVisualManager2013(CBCGPVisualManager2013* p);

	/// <summary>
	/// Pairs each dialog control ID with the address of its member control inside the dialog
	/// object, so DDX_Control can attach the control to that member. IDs are not in numeric order,
	/// and the pairing must follow the native layout rather than ID order.
	/// </summary>
	internal unsafe static void BindMigrationControls(CDlgPstTo365Migration* p, CDataExchange* pDX)
	{
		DDX_Control(pDX, 1024, (CWnd*)((nint)p + 17888));
		DDX_Control(pDX, 1025, (CWnd*)((nint)p + 18272));
		DDX_Control(pDX, 1026, (CWnd*)((nint)p + 18356));
		DDX_Control(pDX, 1027, (CWnd*)((nint)p + 18440));
		DDX_Control(pDX, 1028, (CWnd*)((nint)p + 18544));
		DDX_Control(pDX, 1029, (CWnd*)((nint)p + 18648));
		DDX_Control(pDX, 1032, (CWnd*)((nint)p + 18752));
		// From here on the members sit 1928 bytes apart, for example 33136 + 1928 = 35064;
		// inserting a member in the native class shifts every offset after it.
		DDX_Control(pDX, 1036, (CWnd*)((nint)p + 33136));
		DDX_Control(pDX, 1040, (CWnd*)((nint)p + 35064));
		DDX_Control(pDX, 1041, (CWnd*)((nint)p + 36992));
		DDX_Control(pDX, 1042, (CWnd*)((nint)p + 38920));
		DDX_Control(pDX, 1043, (CWnd*)((nint)p + 40848));
		DDX_Control(pDX, 1001, (CWnd*)((nint)p + 42776));
		DDX_Control(pDX, 1002, (CWnd*)((nint)p + 44704));
		DDX_Control(pDX, 1003, (CWnd*)((nint)p + 46632));
		DDX_Control(pDX, 1004, (CWnd*)((nint)p + 48560));
		DDX_Control(pDX, 1005, (CWnd*)((nint)p + 50488));
		DDX_Control(pDX, 1006, (CWnd*)((nint)p + 52416));
		DDX_Control(pDX, 1011, (CWnd*)((nint)p + 54344));
		DDX_Control(pDX, 1012, (CWnd*)((nint)p + 56272));
		DDX_Control(pDX, 1013, (CWnd*)((nint)p + 58200));
		DDX_Control(pDX, 1008, (CWnd*)((nint)p + 60128));
		DDX_Control(pDX, 1009, (CWnd*)((nint)p + 62056));
		DDX_Control(pDX, 1007, (CWnd*)((nint)p + 63984));
	}

	/// <summary>
	/// The instance is ignored: every migration dialog gets the same static map, so a change to
	/// that map affects all of them.
	/// </summary>
	internal unsafe static AFX_MSGMAP* GetMigrationMessageMap(CDlgPstTo365Migration* p)
	{
		return migrationMessageMap;
	}

	/// <summary>
	/// The cast relies on the combo item starting with the plain grid item layout, so the base
	/// reset works on it directly.
	/// </summary>
	internal unsafe static void ResetComboItem(CBCGPGridItemExCombo* p)
	{
		ResetGridItem((CBCGPGridItem*)p);
	}

	/// <summary>
	/// Passes the dialog object itself, whose window handle DestroyDialog reads at offset 32; a
	/// null pointer does nothing.
	/// </summary>
	internal unsafe static void CleanupMigrationDialog(CDlgPstTo365Migration* p)
	{
		DestroyDialog(p);
	}

	internal unsafe static int PreTranslateMigrationMessage(CDlgPstTo365Migration* p, tagMSG* pMsg)
	{
		// Reads wParam at byte offset 8 of the MSG record. Values 27 and 13 are returned
		// as handled (1) before the base dialog sees them, so they never reach the dialog's
		// default processing.
		int key = *(int*)((nint)pMsg + 8);
		if (key == 27 || key == 13)
		{
			return 1;
		}
		return PreTranslateDialogMessage((CBCGPDialog*)p, pMsg);
	}

	/// <summary>
	/// Maps the base result onto -1 or 0. If OnCreateDialog returns -1, -1 is passed on. Any other
	/// value, such as 0 or 5, makes ~(-1) = 0, which is returned.
	/// </summary>
	internal unsafe static int OnCreateMigration(CDlgPstTo365Migration* p, tagCREATESTRUCTW* lpCreateStruct)
	{
		int result = -1;
		if (OnCreateDialog((CBCGPDialog*)p, lpCreateStruct) != -1)
		{
			result = ~result;
		}
		return result;
	}

	internal unsafe static void OnSysCommandMigration(CDlgPstTo365Migration* p, uint nID, int lParam)
	{
		OnSysCommandHandler((CBCGPDialog*)p, nID, lParam);
	}

	/// <summary>
	/// Copies the raw pointer values in pElements to or from the archive, with no per-item
	/// serialization. The direction comes from a flag inside the archive object.
	/// </summary>
	internal unsafe static void SerializeGridItems(CArchive* ar, CBCGPGridItem** pElements, int nCount)
	{
		// A zero count with a null array is allowed and the loops below do nothing. A non-zero
		// count with a null array raises an exception before any transfer.
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		// When bit 0 of the int at offset 24 of the archive is clear, the pointers are written;
		// when it is set, they are read back into the same array.
		if ((*(int*)((nint)ar + 24) & 1) == 0)
		{
			uint remaining = (uint)nCount;
			CBCGPGridItem** cursor = pElements;
			while (remaining > 0u)
			{
				// Each chunk is capped at 536870911 elements so that the byte count (count times
				// the pointer size) still fits in a uint. For example, 600000000 items go out as
				// 536870911 and then 63129089.
				uint chunk = (remaining < 536870911u) ? remaining : 536870911u;
				WriteArchiveBytes(ar, cursor, chunk * (uint)sizeof(CBCGPGridItem*));
				remaining -= chunk;
				// Advances by bytes rather than elements, matching the size passed to the write.
				cursor = (CBCGPGridItem**)((byte*)cursor + chunk * (uint)sizeof(CBCGPGridItem*));
			}
		}
		else
		{
			uint remaining = (uint)nCount;
			CBCGPGridItem** cursor = pElements;
			while (remaining > 0u)
			{
				uint chunk = (remaining < 536870911u) ? remaining : 536870911u;
				uint chunkBytes = chunk * (uint)sizeof(CBCGPGridItem*);
				// A short read counts as failure: if, say, 40 bytes were asked for and 32 came
				// back, an archive exception with cause 3 is raised.
				if (ReadArchiveBytes(ar, cursor, chunkBytes) != chunkBytes)
				{
					AfxThrowArchiveException(3, null);
					// The break is reached only if the exception routine returns, and it stops
					// further reads into the array.
					break;
				}
				remaining -= chunk;
				cursor = (CBCGPGridItem**)((byte*)cursor + chunkBytes);
			}
		}
	}

	/// <summary>
	/// Fills a variant in place: a type tag at offset 0 and a newly allocated string copy at offset
	/// 8. It returns the same pointer so calls can be chained.
	/// </summary>
	internal unsafe static _variant_t* SetVariantFromString(_variant_t* p, char* pSrc)
	{
		*(short*)p = 8;
		// The tag is set before allocation, so on failure the variant still carries tag 8 with a
		// null string stored at offset 8.
		char* bstr = SysAllocString(pSrc);
		*(char**)((nint)p + 8) = bstr;
		// A null source leaves a null string with no error; only a failed copy of a non-null
		// source raises the COM error.
		if (bstr == null && pSrc != null)
		{
			_com_issue_error(-2147024882);
		}
		return p;
	}

	internal unsafe static CRuntimeClass* GetDialogRuntimeClass()
	{
		return GetWndRuntimeClass();
	}

	/// <summary>
	/// Same binding scheme as the migration dialog: each control ID goes with the byte offset of
	/// its member inside the welcome screen object.
	/// </summary>
	internal unsafe static void BindWelcomeControls(CDlgPstTo365WelcomeScreen* p, CDataExchange* pDX)
	{
		DDX_Control(pDX, 1038, (CWnd*)((nint)p + 448));
		DDX_Control(pDX, 1001, (CWnd*)((nint)p + 552));
		DDX_Control(pDX, 1002, (CWnd*)((nint)p + 2480));
	}

	internal unsafe static AFX_MSGMAP* GetWelcomeMessageMap(CDlgPstTo365WelcomeScreen* p)
	{
		return welcomeMessageMap;
	}

	internal unsafe static int PreTranslateWelcomeMessage(CDlgPstTo365WelcomeScreen* p, tagMSG* pMsg)
	{
		int key = *(int*)((nint)pMsg + 8);
		if (key == 27 || key == 13)
		{
			return 1;
		}
		return PreTranslateDialogMessage((CBCGPDialog*)p, pMsg);
	}

	/// <summary>
	/// Destroys the window of the object whose pointer is stored at offset 4408, not the welcome
	/// screen itself; a null stored pointer is skipped by DestroyDialog.
	/// </summary>
	internal unsafe static void ResetWelcomeState(CDlgPstTo365WelcomeScreen* p)
	{
		DestroyDialog(*(void**)((nint)p + 4408));
	}

	internal unsafe static CRuntimeClass* GetRecoveryRuntimeClass()
	{
		return GetWndRuntimeClass();
	}

	internal unsafe static void DestroyListCtrlEx(CBCGPListCtrlEx* p)
	{
		DestroyListCtrl((CBCGPListCtrl*)p);
	}

	internal unsafe static void BindRecoveryControls(CDlgRecoveryProgress* p, CDataExchange* pDX)
	{
		DDX_Control(pDX, 1003, (CWnd*)((nint)p + 448));
		DDX_Control(pDX, 1, (CWnd*)((nint)p + 712));
		DDX_Control(pDX, 1001, (CWnd*)((nint)p + 2640));
		DDX_Control(pDX, 1023, (CWnd*)((nint)p + 4592));
		DDX_Control(pDX, 1002, (CWnd*)((nint)p + 4752));
	}

	internal unsafe static AFX_MSGMAP* GetRecoveryMessageMap(CDlgRecoveryProgress* p)
	{
		return recoveryMessageMap;
	}

	internal unsafe static int PreTranslateRecoveryMessage(CDlgRecoveryProgress* p, tagMSG* pMsg)
	{
		int key = *(int*)((nint)pMsg + 8);
		if (key == 27 || key == 13)
		{
			return 1;
		}
		return PreTranslateDialogMessage((CBCGPDialog*)p, pMsg);
	}

	/// <summary>
	/// Sets column 1 of the list control at offset 448 to a width of 44 through SetListColumnWidth.
	/// </summary>
	internal unsafe static void InitRecoveryList(CDlgRecoveryProgress* p)
	{
		SetListColumnWidth(p, (CListCtrl*)((nint)p + 448), 1, 44);
	}

	/// <summary>
	/// Clears two string lists at offsets 748 and 804 and two list structures at 776 and 832 that
	/// share one layout. For each structure, the fields at +4, +8, +12 and +16 are zeroed and the
	/// block chain at +20 is freed.
	/// </summary>
	internal unsafe static void ResetPasswordAppState(CKernelForPstPasswordApp* p)
	{
		DestroyStringList((CStringList*)((nint)p + 748));
		CList.CNode* pNode = *(CList.CNode**)((nint)p + 776 + 4);
		while (pNode != null)
		{
			pNode = *(CList.CNode**)pNode;
		}
		*(int*)((nint)p + 776 + 12) = 0;
		*(int*)((nint)p + 776 + 16) = 0;
		*(int*)((nint)p + 776 + 8) = 0;
		*(int*)((nint)p + 776 + 4) = 0;
		// The block pointer is read and handed to FreePlex before the field is zeroed; zeroing
		// first would lose the chain.
		FreePlex(*(CPlex**)((nint)p + 776 + 20));
		*(int*)((nint)p + 776 + 20) = 0;
		// Same steps for the second pair, at 804 and 832, with identical field offsets.
		DestroyStringList((CStringList*)((nint)p + 804));
		CList.CNode* pNode2 = *(CList.CNode**)((nint)p + 832 + 4);
		while (pNode2 != null)
		{
			pNode2 = *(CList.CNode**)pNode2;
		}
		*(int*)((nint)p + 832 + 12) = 0;
		*(int*)((nint)p + 832 + 16) = 0;
		*(int*)((nint)p + 832 + 8) = 0;
		*(int*)((nint)p + 832 + 4) = 0;
		FreePlex(*(CPlex**)((nint)p + 832 + 20));
		*(int*)((nint)p + 832 + 20) = 0;
	}

	/// <summary>
	/// Runs the grid's layout preparation first, then adjusts the values it left behind. The flag
	/// at offset 2544 decides which pair of fields changes.
	/// </summary>
	internal unsafe static void ResizeReportColumns(CBCGPReportCtrlEX1* p)
	{
		PrepareGridLayout((CBCGPGridCtrl*)p);
		// Non-zero flag: both fields at 2592 and 2596 are tripled, for example 20 becomes 60. Zero
		// flag: the field at 1376 is fixed at 30 and the one at 1380 is tripled.
		if (*(int*)((nint)p + 2544) != 0)
		{
			*(int*)((nint)p + 2592) = *(int*)((nint)p + 2592) * 3;
			*(int*)((nint)p + 2596) = *(int*)((nint)p + 2596) * 3;
		}
		else
		{
			*(int*)((nint)p + 1376) = 30;
			*(int*)((nint)p + 1380) = *(int*)((nint)p + 1380) * 3;
		}
	}

	internal unsafe static CRuntimeClass* GetReportRuntimeClass()
	{
		return GetWndRuntimeClass();
	}

	internal unsafe static void RefreshReportCtrl(CBCGPReportCtrlEX1* p)
	{
		RefreshGridCtrl((CBCGPGridCtrl*)p);
	}

	internal unsafe static void BindSourceTargetControls(CDlgSourceTargetMapping* p, CDataExchange* pDX)
	{
		DDX_Control(pDX, 2, (CWnd*)((nint)p + 448));
		DDX_Control(pDX, 1, (CWnd*)((nint)p + 2376));
		DDX_Control(pDX, 1053, (CWnd*)((nint)p + 4304));
	}

	internal unsafe static AFX_MSGMAP* GetSourceTargetMessageMap(CDlgSourceTargetMapping* p)
	{
		return sourceTargetMessageMap;
	}

	internal unsafe static void ResetComboItemEx(CBCGPGridItemExCombo1* p)
	{
		ResetGridItem((CBCGPGridItem*)p);
	}

	/// <summary>
	/// Unlike the other dialogs, this one filters no keys; every message goes straight to the base
	/// dialog.
	/// </summary>
	internal unsafe static int PreTranslateSourceTargetMessage(CDlgSourceTargetMapping* p, tagMSG* pMsg)
	{
		return PreTranslateDialogMessage((CBCGPDialog*)p, pMsg);
	}

	internal unsafe static CRuntimeClass* GetComboRuntimeClass()
	{
		return GetGridItemRuntimeClass();
	}

	internal unsafe static CRuntimeClass* GetNewRegRuntimeClass()
	{
		return GetWndRuntimeClass();
	}

	internal unsafe static void BindRegistrationControls(CNewRegistrationOnline* p, CDataExchange* pDX)
	{
		DDX_Control(pDX, 3, (CWnd*)((nint)p + 448));
		DDX_Control(pDX, 1, (CWnd*)((nint)p + 2368));
		DDX_Control(pDX, 1048, (CWnd*)((nint)p + 4296));
	}

	internal unsafe static AFX_MSGMAP* GetRegistrationMessageMap(CNewRegistrationOnline* p)
	{
		return registrationMessageMap;
	}

	internal unsafe static int PreTranslateRegistrationMessage(CNewRegistrationOnline* p, tagMSG* pMsg)
	{
		int key = *(int*)((nint)pMsg + 8);
		if (key == 27 || key == 13)
		{
			return 1;
		}
		return PreTranslateDialogMessage((CBCGPDialog*)p, pMsg);
	}

	internal unsafe static void InitRegistrationDialogHandler(CNewRegistrationOnline* p)
	{
		OnInitDialog((CDialog*)p);
	}

	internal unsafe static void DestroyRegistrationDialogHandler(CNewRegistrationOnline* p)
	{
		EndDialog((CDialog*)p);
	}

	internal unsafe static void OnRegistrationIdle(CNewRegistrationOnline* p)
	{
	}

	/// <summary>
	/// Each of these three routines registers one teardown function with _atexit_m, so the matching
	/// global is destroyed at process exit.
	/// </summary>
	internal unsafe static void RegisterCleanupOne()
	{
		_atexit_m((delegate*<void>)(&DestroyTheApp));
	}

	internal unsafe static void RegisterCleanupTwo()
	{
		_atexit_m((delegate*<void>)(&DestroyAsposeRoot));
	}

	internal unsafe static void RegisterCleanupThree()
	{
		_atexit_m((delegate*<void>)(&DestroyVisualManager));
	}

	internal unsafe static void DestroyCaptionIconVisualManager(CVisualManager2013WithCaptionIcon* p)
	{
		DestroyVisualManager2013((CBCGPVisualManager2013*)p);
	}

	internal unsafe static CRuntimeClass* GetVisualRuntimeClass()
	{
		return GetVisualManagerRuntimeClass();
	}

	// The module's three global objects, in static native storage made when the module starts.
	internal unsafe static CKernelForPstPasswordApp* theApp = (CKernelForPstPasswordApp*)AllocObject(sizeof(CKernelForPstPasswordApp));
	/// <summary>
	/// A native block holding a GC handle to a new CCommonAsposeManager, so native code can keep
	/// the managed manager alive through a plain pointer.
	/// </summary>
	internal unsafe static GCHandleRef* asposeRoot = NewAsposeRoot();
	internal unsafe static CVisualManager2013WithCaptionIcon* visualManager = (CVisualManager2013WithCaptionIcon*)AllocObject(sizeof(CVisualManager2013WithCaptionIcon));

	/// <summary>
	/// The handle from GCHandle.Alloc keeps the manager from being collected until it is freed. Its
	/// IntPtr form is stored as an int in the first four bytes of the block.
	/// </summary>
	internal unsafe static GCHandleRef* NewAsposeRoot()
	{
		GCHandleRef* p = (GCHandleRef*)AllocObject(sizeof(GCHandleRef));
		*(int*)p = (int)GCHandle.ToIntPtr(GCHandle.Alloc(new CCommonAsposeManager()));
		return p;
	}

	internal unsafe static void DestroyTheApp()
	{
		ResetPasswordAppState(theApp);
	}

	/// <summary>
	/// The manager is fetched through the handle and uninitialized before the handle is freed;
	/// reversing the order would leave nothing to reach the manager through.
	/// </summary>
	internal unsafe static void DestroyAsposeRoot()
	{
		GetAsposeManager(asposeRoot).UnInitlizeClass();
		FreeHandleRef(asposeRoot);
	}

	internal unsafe static void DestroyVisualManager()
	{
		DestroyCaptionIconVisualManager(visualManager);
	}

	/// <summary>
	/// Empties the list through RemoveAll; the list object itself stays in place.
	/// </summary>
	internal unsafe static void DestroyStringList(CStringList* p)
	{
		RemoveAll(p);
	}

	/// <summary>
	/// The dialog pointer is not used; the window handle comes from offset 32 of the list control.
	/// </summary>
	internal unsafe static void SetListColumnWidth(CDlgRecoveryProgress* p, CListCtrl* pList, int nCol, int cx)
	{
		// LVM_SETCOLUMNWIDTH
		SendMessageW(*(HWND__**)((nint)pList + 32), 4126u, (uint)nCol, cx);
	}

	/// <summary>
	/// Reads the window handle at offset 32 of the given object and destroys that window. A null
	/// object is skipped, but a null handle is still passed to DestroyWindow.
	/// </summary>
	internal unsafe static void DestroyDialog(void* p)
	{
		if (p != null)
		{
			DestroyWindow(*(HWND__**)((nint)p + 32));
		}
	}

	/// <summary>
	/// Every HRESULT passed here goes to ThrowComError, which is how SetVariantFromString reports a
	/// failed string allocation.
	/// </summary>
	public static partial void _com_issue_error(int hr)
	{
		ThrowComError(hr);
	}

	// Each dialog's own message map, linked to the dialog base's.
	internal unsafe static AFX_MSGMAP* migrationMessageMap = NewMessageMap((delegate*<AFX_MSGMAP*>)&GetDialogBaseMessageMap);
	internal unsafe static AFX_MSGMAP* welcomeMessageMap = NewMessageMap((delegate*<AFX_MSGMAP*>)&GetDialogBaseMessageMap);
	internal unsafe static AFX_MSGMAP* recoveryMessageMap = NewMessageMap((delegate*<AFX_MSGMAP*>)&GetDialogBaseMessageMap);
	internal unsafe static AFX_MSGMAP* registrationMessageMap = NewMessageMap((delegate*<AFX_MSGMAP*>)&GetDialogBaseMessageMap);
	internal unsafe static AFX_MSGMAP* sourceTargetMessageMap = NewMessageMap((delegate*<AFX_MSGMAP*>)&GetDialogBaseMessageMap);
	internal unsafe static AFX_MSGMAP* filtersMessageMap = NewMessageMap((delegate*<AFX_MSGMAP*>)&GetDialogBaseMessageMap);
	internal unsafe static AFX_MSGMAP* aboutMessageMap = NewMessageMap((delegate*<AFX_MSGMAP*>)&GetDialogBaseMessageMap);
	internal unsafe static AFX_MSGMAP* mailBoxMessageMap = NewMessageMap((delegate*<AFX_MSGMAP*>)&GetDialogBaseMessageMap);
	internal unsafe static AFX_MSGMAP* registrationUrlMessageMap = NewMessageMap((delegate*<AFX_MSGMAP*>)&GetDialogBaseMessageMap);
	internal unsafe static AFX_MSGMAP* pleaseWaitMessageMap = NewMessageMap((delegate*<AFX_MSGMAP*>)&GetDialogBaseMessageMap);
}
