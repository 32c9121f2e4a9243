/*
 * Runs managed startup and shutdown for the module and adds thin helpers for its dialogs and
 * controls. Initialize counts the domain and stores a failure text in a GC-handle slot before
 * running module setup. If setup fails, Cleanup undoes the count and that text becomes the
 * load-exception message. DomainUnload, Cleanup and NativeExitCallback share domainCount,
 * exitCalledFlag and the initialized flags, so ShouldInitializeModule can report true again after
 * teardown. A reference-counted lock object gates the exit-list setup. The remaining helpers read
 * native objects at fixed byte offsets, for example a window handle at offset 32, and forward to
 * window messages, data exchange or archive I/O.
 */
using ATL;
using CrtImplementationDetails;
using System;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Threading;

internal partial class Module1
{
	/// <summary>
	/// Returns true while no reason has been recorded (the field still holds uint.MaxValue), or
	/// once the other reason field has been set. Otherwise the result is false only for the reason
	/// values 0 and 1.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsDllMainReasonSafe()
	{
		if (__native_dllmain_reason == uint.MaxValue)
		{
			return true;
		}
		if (__native_vcclrit_reason != uint.MaxValue)
		{
			return true;
		}
		return __native_dllmain_reason != 1 && __native_dllmain_reason != 0;
	}

	/// <summary>
	/// Ignores the cookie and always returns 0. The GC.KeepAlive call on a boxed constant has no
	/// other effect here.
	/// </summary>
	internal unsafe static int KeepAliveNoOp(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ShouldInitializeModule()
	{
		// The module initializes either on the first path while initializedPerProcess is clear, or on
		// the second path while initializedNative is clear and native startup has not begun.
		return (HasPerProcess() && !initializedPerProcess) || (HasNative() && !initializedNative && __native_startup_state == __enative_startup_state.__uninitialized);
	}

	/// <summary>
	/// These Reset methods each return one flag or progress field to its starting value, so a later
	/// startup pass begins from a clean state.
	/// </summary>
	internal static void ResetExitCallbackFlag()
	{
		exitCallbackFlag = 0;
	}

	internal static void ResetExitCalledFlag()
	{
		exitCalledFlag = 0;
	}

	internal static void ResetEnteredFlag()
	{
		enteredFlag = false;
	}

	internal static void ResetDefaultDomainProgress()
	{
		defaultDomainProgress = Progress.State.Uninitialized;
	}

	internal static void ResetNativeProgress()
	{
		nativeProgress = Progress.State.Uninitialized;
	}

	internal static void ResetPerProcessProgress()
	{
		perProcessProgress = Progress.State.Uninitialized;
	}

	internal static void ResetPerAppDomainProgress()
	{
		perAppDomainProgress = Progress.State.Uninitialized;
	}

	/// <summary>
	/// The slot text is set before the step runs. If SetUpDefaultDomain throws, the catch blocks in
	/// Initialize read this text back through GetHandleSlotText and use it as the load-exception
	/// message.
	/// </summary>
	internal unsafe static void InitializeDefaultAppDomain(LanguageSupport* p)
	{
		SetHandleSlotText((GCHandleSlot*)p, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		SetUpDefaultDomain();
	}

	/// <summary>
	/// As in InitializeDefaultAppDomain, the failure text is stored first so that a throw during
	/// registration is reported with this message. After registration, DomainUnload runs when the
	/// domain unloads.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void RegisterDomainUnload(LanguageSupport* p)
	{
		SetHandleSlotText((GCHandleSlot*)p, "The C++ module failed to load during registration for the unload events.\n");
		AddUnloadHandler(new EventHandler(DomainUnload));
	}

	internal static void InvokeAppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// This resets the entered and startup flags so that ShouldInitializeModule can report true
	/// again. _cexit runs only when initializedNativeFromCctor shows native startup was done here.
	/// </summary>
	internal unsafe static int NativeExitCallback(void* cookie)
	{
		_exit_callback();
		initializedPerProcess = false;
		if (initializedNativeFromCctor)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			initializedNativeFromCctor = false;
		}
		initializedNative = false;
		return 0;
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[PrePrepareMethod]
	internal static void DomainUnload(object source, EventArgs arguments)
	{
		// exitCallbackFlag must be set first, and the exchange on exitCalledFlag lets only the first
		// unload run the exit callbacks. The handler that takes domainCount to zero also runs
		// TearDownDefaultDomain.
		if (exitCallbackFlag != 0 && Interlocked.Exchange(ref exitCalledFlag, 1) == 0)
		{
			bool lastDomain = Interlocked.Decrement(ref domainCount) == 0;
			_app_exit_callback();
			if (lastDomain)
			{
				TearDownDefaultDomain();
			}
		}
	}

	/// <summary>
	/// Any exception raised during cleanup is passed to ThrowCleanupException together with the
	/// exception that caused the cleanup. A non-CLS exception is passed as null.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal unsafe static void Cleanup(LanguageSupport* p, Exception innerException)
	{
		try
		{
			// This balances the increment made in Initialize. Only the call that reaches zero runs
			// TearDownDefaultDomain.
			bool lastDomain = Interlocked.Decrement(ref domainCount) == 0;
			InvokeAppExitCallback();
			if (lastDomain)
			{
				TearDownDefaultDomain();
			}
		}
		catch (Exception ex)
		{
			ThrowCleanupException(innerException, ex);
		}
		catch
		{
			ThrowCleanupException(innerException, null);
		}
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal unsafe static void Initialize(LanguageSupport* p)
	{
		bool domainCounted = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetHandleSlotText((GCHandleSlot*)p, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			// The increment sits in an empty try's finally so it cannot be cut short part way.
			// Once it has run, domainCounted tells the catch blocks that Cleanup must undo it.
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref domainCount);
				domainCounted = true;
			}
			InitializeModule(p);
		}
		catch (Exception innerException)
		{
			if (domainCounted)
			{
				Cleanup(p, innerException);
			}
			ThrowModuleLoadException(GetHandleSlotText((GCHandleSlot*)p), innerException);
		}
		catch
		{
			if (domainCounted)
			{
				Cleanup(p, null);
			}
			ThrowModuleLoadException(GetHandleSlotText((GCHandleSlot*)p), null);
		}
	}

	/// <summary>
	/// AllocHandleSlot must run before any SetHandleSlotText or GetHandleSlotText on the same
	/// pointer, and DestroyLanguageSupport frees the slot afterwards.
	/// </summary>
	internal unsafe static LanguageSupport* CreateLanguageSupport(LanguageSupport* p)
	{
		AllocHandleSlot((GCHandleSlot*)p);
		return p;
	}

	internal unsafe static void DestroyLanguageSupport(LanguageSupport* p)
	{
		FreeHandleSlot((GCHandleSlot*)p);
	}

	/// <summary>
	/// Stores a new GCHandle with a null target as a 32-bit integer in the first four bytes of the
	/// slot.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static GCHandleSlot* AllocHandleSlot(GCHandleSlot* p)
	{
		*(int*)p = (int)(IntPtr)GCHandle.Alloc(null);
		return p;
	}

	/// <summary>
	/// Zeroing the slot after Free leaves no stale handle value behind in native memory.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void FreeHandleSlot(GCHandleSlot* p)
	{
		((GCHandle)new IntPtr(*(int*)p)).Free();
		*(int*)p = 0;
	}

	/// <summary>
	/// Replaces the handle's target with the string and keeps the same handle value in the slot.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static GCHandleSlot* SetHandleSlotText(GCHandleSlot* p, string t)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(int*)p);
		gCHandle.Target = t;
		return p;
	}

	internal unsafe static string GetHandleSlotText(GCHandleSlot* p)
	{
		return (string)((GCHandle)new IntPtr(*(int*)p)).Target;
	}

	/// <summary>
	/// Returns the boxed GCHandle rebuilt from lockHandle, or null when lockHandle is null.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static ValueType GetLockHandle()
	{
		if (lockHandle != null)
		{
			return GCHandle.FromIntPtr(new IntPtr(lockHandle));
		}
		return null;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsLockInitialized()
	{
		return GetLockObject() != null;
	}

	/// <summary>
	/// The first call creates the lock object and resets the count to 0. Every call then adds one
	/// reference, so the first call leaves the count at 1 and a second call leaves it at 2.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void InitializeLock()
	{
		if (!IsLockInitialized())
		{
			object obj = new object();
			lockHandle = null;
			SetLockObject(obj);
			lockReferenceCount = 0;
		}
		lockReferenceCount++;
	}

	/// <summary>
	/// Returns false without blocking when no lock object exists. Callers must pair a true result
	/// with ExitLock.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnterLock()
	{
		bool result = false;
		if (IsLockInitialized())
		{
			Monitor.Enter(GetLockObject());
			result = true;
		}
		return result;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ExitLock()
	{
		bool result = false;
		if (IsLockInitialized())
		{
			Monitor.Exit(GetLockObject());
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Each call adds a reference through InitializeLock. It returns whether a lock object exists
	/// afterwards.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnsureLock()
	{
		InitializeLock();
		return IsLockInitialized();
	}

	/// <summary>
	/// Each EnsureLock or InitializeLock call needs one matching release.
	/// </summary>
	[DebuggerStepThrough]
	internal static void ReleaseLockReference()
	{
		lockReferenceCount--;
		// When the last reference is released, FreeLockHandle runs.
		if (lockReferenceCount == 0)
		{
			FreeLockHandle();
		}
	}

	/// <summary>
	/// The 128-byte block holds 32 entries, so each entry is four bytes. Begin and end start out
	/// equal, which marks the list as empty. The result is 1 only when a lock object is available.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		int result = 0;
		if (EnsureLock())
		{
			IntPtr ptr = Marshal.AllocHGlobal(128);
			__onexitbegin_m = (delegate*<void>*)_encode_pointer(ptr.ToPointer());
			__onexitend_m = __onexitbegin_m;
			__exit_list_size = 32u;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Same layout as _initatexit_m, but it returns 1 even when the lock is unavailable and nothing
	/// is allocated.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		if (EnsureLock())
		{
			IntPtr ptr = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(ptr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the pointer's value as a metadata token, resolves it to a method in this module and
	/// returns that method's native entry point.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = GetThisModuleHandle();
		RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
		return (delegate*<void*>)methodHandle.GetFunctionPointer().ToPointer();
	}

	internal unsafe static void DestroyButtonFullColour(CButtonFullColour* p)
	{
		DestroyButton((CBCGPButton*)p);
	}

	/// <summary>
	/// Left empty, so no border is drawn.
	/// </summary>
	internal unsafe static void DrawBorder(CButtonFullColour* p, CDC* pDC, CRect* rectClient, uint uiState)
	{
	}

	/// <summary>
	/// Fills the whole client rectangle with a single colour: the value at offset 1924 when the
	/// button reports checked, otherwise the value at offset 1920.
	/// </summary>
	internal unsafe static void DrawButtonContent(CButtonFullColour* p, CDC* pDC, CRect* rectClient)
	{
		if (IsChecked((CBCGPButton*)p) != 0)
		{
			FillSolidRect(pDC, (tagRECT*)rectClient, (uint)(*(int*)((byte*)p + 1924)));
		}
		else
		{
			FillSolidRect(pDC, (tagRECT*)rectClient, (uint)(*(int*)((byte*)p + 1920)));
		}
	}

	/// <summary>
	/// Converts the rectangle's left, top, right and bottom fields into a position and size. For
	/// example, {10, 20, 110, 70} becomes x 10, y 20, width 100 and height 50.
	/// </summary>
	internal unsafe static void MoveWindow(CWnd* p, tagRECT* lpRect, int bRepaint)
	{
		int top = *(int*)((byte*)lpRect + 4);
		int left = *(int*)lpRect;
		MoveWindow(p, left, top, *(int*)((byte*)lpRect + 8) - left, *(int*)((byte*)lpRect + 12) - top, bRepaint);
	}

	internal unsafe static void DoDataExchange(CWnd* p, CDataExchange* pDX)
	{
	}

	/// <summary>
	/// Reads the window handle at offset 32 and passes it straight to EnableWindow with 0.
	/// EnableControl does the same with 1.
	/// </summary>
	internal unsafe static void DisableControl(CWnd* p)
	{
		EnableWindow(*(HWND__**)((byte*)p + 32), 0);
	}

	internal unsafe static void EnableControl(CWnd* p)
	{
		EnableWindow(*(HWND__**)((byte*)p + 32), 1);
	}

	internal unsafe static void FreeObject(void* p)
	{
		delete(p);
	}

	internal unsafe static void Serialize(CObject* p, CArchive* ar)
	{
	}

	internal unsafe static void AssertValid(CObject* p)
	{
	}

	internal unsafe static void Dump(CObject* p, CDumpContext* dc)
	{
	}

	internal unsafe static CRuntimeClass* GetEditExBaseClass()
	{
		return GetWndRuntimeClass();
	}

	internal unsafe static void DestroyEditEx(CBCGPEditEx* p)
	{
		DestroyEdit((CBCGPEdit*)p);
	}

	/// <summary>
	/// Links each dialog item ID to the control object embedded in the dialog at the given byte
	/// offset. The offsets must match the dialog's memory layout, or the controls are bound to the
	/// wrong memory.
	/// </summary>
	internal unsafe static void DoDataExchange(CDlg365Filters* p, CDataExchange* pDX)
	{
		DDX_Control(pDX, 1011, (CWnd*)((byte*)p + 6568));
		DDX_Control(pDX, 1013, (CWnd*)((byte*)p + 6764));
		DDX_Control(pDX, 1014, (CWnd*)((byte*)p + 6848));
		DDX_Control(pDX, 1001, (CWnd*)((byte*)p + 7088));
		DDX_Control(pDX, 1002, (CWnd*)((byte*)p + 9016));
		DDX_Control(pDX, 1, (CWnd*)((byte*)p + 10944));
		DDX_Control(pDX, 2, (CWnd*)((byte*)p + 12872));
		DDX_Control(pDX, 1044, (CWnd*)((byte*)p + 14800));
		DDX_Control(pDX, 1045, (CWnd*)((byte*)p + 16724));
		DDX_Control(pDX, 1003, (CWnd*)((byte*)p + 16808));
	}

	internal unsafe static AFX_MSGMAP* GetMessageMap(CDlg365Filters* p)
	{
		return filtersMessageMap;
	}

	internal unsafe static void DestroyProgressDlgEx(CBCGPProgressDlgEx* p)
	{
		DestroyProgressDlg((CBCGPProgressDlg*)p);
	}

	/// <summary>
	/// Sends message 240 to the window of item 1012. A nonzero reply enables items 1013 and 1014,
	/// and zero disables them. The next two methods follow the same pattern for their own item
	/// groups.
	/// </summary>
	internal unsafe static void UpdateFirstFilterGroup(CDlg365Filters* p)
	{
		if (SendMessageW(*(HWND__**)((byte*)GetDlgItem((CWnd*)p, 1012) + 32), 240u, 0u, 0) != 0)
		{
			EnableWindow(GetDlgItem((CWnd*)p, 1013), 1);
			EnableWindow(GetDlgItem((CWnd*)p, 1014), 1);
		}
		else
		{
			EnableWindow(GetDlgItem((CWnd*)p, 1013), 0);
			EnableWindow(GetDlgItem((CWnd*)p, 1014), 0);
		}
	}

	internal unsafe static void UpdateSecondFilterGroup(CDlg365Filters* p)
	{
		if (SendMessageW(*(HWND__**)((byte*)GetDlgItem((CWnd*)p, 1015) + 32), 240u, 0u, 0) != 0)
		{
			EnableWindow(GetDlgItem((CWnd*)p, 1016), 1);
			EnableWindow(GetDlgItem((CWnd*)p, 1017), 1);
			EnableWindow(GetDlgItem((CWnd*)p, 1018), 1);
			EnableWindow(GetDlgItem((CWnd*)p, 1019), 1);
			EnableWindow(GetDlgItem((CWnd*)p, 1020), 1);
			EnableWindow(GetDlgItem((CWnd*)p, 1021), 1);
			return;
		}
		EnableWindow(GetDlgItem((CWnd*)p, 1016), 0);
		EnableWindow(GetDlgItem((CWnd*)p, 1017), 0);
		EnableWindow(GetDlgItem((CWnd*)p, 1018), 0);
		EnableWindow(GetDlgItem((CWnd*)p, 1019), 0);
		EnableWindow(GetDlgItem((CWnd*)p, 1020), 0);
		EnableWindow(GetDlgItem((CWnd*)p, 1021), 0);
	}

	internal unsafe static void UpdateThirdFilterGroup(CDlg365Filters* p)
	{
		if (SendMessageW(*(HWND__**)((byte*)GetDlgItem((CWnd*)p, 1033) + 32), 240u, 0u, 0) != 0)
		{
			EnableWindow(GetDlgItem((CWnd*)p, 1034), 1);
		}
		else
		{
			EnableWindow(GetDlgItem((CWnd*)p, 1034), 0);
		}
	}

	internal unsafe static void InitFiltersDialog(CDlg365Filters* p)
	{
		OnInitDialog((CDialog*)p);
	}

	internal unsafe static void FreeBstr(ATL.CComBSTR* p)
	{
		SysFreeString(*(char**)p);
	}

	/// <summary>
	/// Returns false unless both status fields at offset 8 are zero. A negative value is mirrored
	/// around its ceiling before comparing. For example, -1.25 has ceiling -1 and becomes -1 -
	/// (-0.25) = -0.75, so it compares as later than -1.0, which stays -1.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsLaterThan(ATL.COleDateTime* p, ATL.COleDateTime* date)
	{
		if (*(int*)((byte*)p + 8) == 0 && 0 == *(int*)((byte*)date + 8))
		{
			double value = *(double*)p;
			double comparable;
			if (value >= 0.0)
			{
				comparable = value;
			}
			else
			{
				double ceiling = Math.Ceiling(value);
				comparable = ceiling - (value - ceiling);
			}
			double otherValue = *(double*)date;
			double otherComparable;
			if (otherValue >= 0.0)
			{
				otherComparable = otherValue;
			}
			else
			{
				double otherCeiling = Math.Ceiling(otherValue);
				otherComparable = otherCeiling - (otherValue - otherCeiling);
			}
			return comparable > otherComparable;
		}
		return false;
	}

	/// <summary>
	/// Both wrappers send a fixed message to the window handle at offset 32 and return the reply
	/// unchanged. SetCurSel passes the index as the message parameter.
	/// </summary>
	internal unsafe static int GetCheck(CButton* p)
	{
		return SendMessageW(*(HWND__**)((byte*)p + 32), 240u, 0u, 0);
	}

	internal unsafe static int SetCurSel(CComboBox* p, int nSelect)
	{
		return SendMessageW(*(HWND__**)((byte*)p + 32), 334u, (uint)nSelect, 0);
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeHandleRef(GCHandleRef* p)
	{
		((GCHandle)new IntPtr(*(int*)p)).Free();
		*(int*)p = 0;
	}

	/// <summary>
	/// Rebuilds the GCHandle from the 32-bit value stored in the reference and casts its target to
	/// the manager type. The cast throws if the target has another type.
	/// </summary>
	internal unsafe static CCommonAsposeManager GetAsposeManager(GCHandleRef* p)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)p);
		return (CCommonAsposeManager)handle.Target;
	}

	internal unsafe static int GetProgressBarHwnd(CBCGPProgressDlgEx* p)
	{
		return *(int*)((byte*)p + 2768);
	}

	/// <summary>
	/// Returns null for a null object instead of reading the handle field at offset 32.
	/// </summary>
	internal unsafe static HWND__* GetSafeHwnd(CWnd* p)
	{
		if (p == null)
		{
			return null;
		}
		return *(HWND__**)((byte*)p + 32);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool StringNotEquals(CStringT* str1, char* psz2)
	{
		return Compare(str1, psz2) != 0;
	}

	internal unsafe static void ClearVariant(_variant_t* p)
	{
		VariantClear((tagVARIANT*)p);
	}

	internal unsafe static void ClearVariant(COleVariant* p)
	{
		VariantClear((tagVARIANT*)p);
	}

	/// <summary>
	/// Zeroes the variant's leading 16-bit type field before SetString, so the variant has type
	/// zero when SetString receives it.
	/// </summary>
	internal unsafe static COleVariant* CreateOleVariant(COleVariant* p, char* lpszSrc)
	{
		*(short*)p = 0;
		SetString(p, lpszSrc);
		return p;
	}

	/// <summary>
	/// The destination is initialized before the copy so VariantCopy never clears uninitialized
	/// memory. A negative HRESULT is passed to _com_issue_error.
	/// </summary>
	internal unsafe static _variant_t* CopyVariant(_variant_t* p, tagVARIANT* varSrc)
	{
		VariantInit((tagVARIANT*)p);
		int hr = VariantCopy((tagVARIANT*)p, varSrc);
		if (hr < 0)
		{
			_com_issue_error(hr);
		}
		return p;
	}

	/// <summary>
	/// A nonzero count with a null array is rejected. A zero count does nothing in either
	/// direction. Bit 1 of the field at offset 24 chooses the direction: clear means write and set
	/// means read. A read that returns fewer bytes than requested throws an archive exception with
	/// code 3.
	/// </summary>
	internal unsafe static void SerializeElements(CArchive* ar, CBCGPGridRow** pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		uint remaining;
		CBCGPGridRow** cursor;
		if ((*(int*)((byte*)ar + 24) & 1) == 0)
		{
			remaining = (uint)nCount;
			cursor = pElements;
			if (remaining > 0)
			{
				do
				{
					// The chunk is capped at 536870911 elements so that the count times the pointer
					// size still fits in a uint. With 600000000 elements the first pass moves
					// 536870911 and the second moves 63129089.
					uint chunk = ((remaining >= 536870911) ? 536870911u : remaining);
					WriteArchiveBytes(ar, cursor, chunk * (uint)sizeof(CBCGPGridRow*));
					remaining -= chunk;
					cursor += chunk;
				}
				while (remaining > 0);
			}
		}
		else
		{
			remaining = (uint)nCount;
			cursor = pElements;
			if (remaining > 0)
			{
				do
				{
					uint chunk = ((remaining >= 536870911) ? 536870911u : remaining);
					uint chunkBytes = chunk * (uint)sizeof(CBCGPGridRow*);
					if (ReadArchiveBytes(ar, cursor, chunkBytes) != chunkBytes)
					{
						AfxThrowArchiveException(3, null);
						return;
					}
					remaining -= chunk;
					cursor += chunk;
				}
				while (remaining > 0);
			}
		}
	}

	internal unsafe static void SerializeElements(CArchive* ar, int* pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		uint remaining;
		int* cursor;
		if ((*(int*)((byte*)ar + 24) & 1) == 0)
		{
			remaining = (uint)nCount;
			cursor = pElements;
			if (remaining > 0)
			{
				do
				{
					// The same per-chunk cap as the row-pointer overload, since int elements are
					// no wider than a pointer.
					uint chunk = ((remaining >= 536870911) ? 536870911u : remaining);
					WriteArchiveBytes(ar, cursor, chunk * 4);
					remaining -= chunk;
					cursor += chunk;
				}
				while (remaining > 0);
			}
		}
		else
		{
			remaining = (uint)nCount;
			cursor = pElements;
			if (remaining > 0)
			{
				do
				{
					uint chunk = ((remaining >= 536870911) ? 536870911u : remaining);
					uint chunkBytes = chunk * 4;
					if (ReadArchiveBytes(ar, cursor, chunkBytes) != chunkBytes)
					{
						AfxThrowArchiveException(3, null);
						return;
					}
					remaining -= chunk;
					cursor += chunk;
				}
				while (remaining > 0);
			}
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool StringEquals(CStringT* str1, CStringT* str2)
	{
		return Compare(str1, GetString((CSimpleStringT*)str2)) == 0;
	}

	/// <summary>
	/// The node's first field is its next pointer, and the string sits at offset 8 in the node. The
	/// position advances to the next node, which is null after the last one.
	/// </summary>
	internal unsafe static CStringT* GetNext(CStringList* p, __POSITION** rPosition)
	{
		CStringList.CNode* node = *(CStringList.CNode**)rPosition;
		*(CStringList.CNode**)rPosition = *(CStringList.CNode**)node;
		return (CStringT*)((byte*)node + 8);
	}

	internal unsafe static __POSITION* GetHeadPosition(CStringList* p)
	{
		return *(__POSITION**)((byte*)p + 4);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool StringEquals(CStringT* str1, char* psz2)
	{
		return Compare(str1, psz2) == 0;
	}

	/// <summary>
	/// The strings are released first because the walk starts from the head field at offset 4,
	/// which is cleared afterwards. The header fields at 4, 8, 12 and 16 are then zeroed, and the
	/// block chain at 20 is freed and its pointer cleared.
	/// </summary>
	internal unsafe static void RemoveAll(CStringList* p)
	{
		for (CStringList.CNode* node = *(CStringList.CNode**)((byte*)p + 4); node != null; node = *(CStringList.CNode**)node)
		{
			ReleaseString((CStringT*)((byte*)node + 8));
		}
		*(int*)((byte*)p + 12) = 0;
		*(int*)((byte*)p + 16) = 0;
		*(int*)((byte*)p + 8) = 0;
		*(int*)((byte*)p + 4) = 0;
		FreePlex(*(CPlex**)((byte*)p + 20));
		*(int*)((byte*)p + 20) = 0;
	}

	/// <summary>
	/// One specific HRESULT is routed to AfxThrowMemoryException, and every other value goes to
	/// AfxThrowOleException.
	/// </summary>
	internal static void ThrowComError(int hr)
	{
		if (hr == -2147024882)
		{
			AfxThrowMemoryException();
		}
		AfxThrowOleException(hr);
	}

	internal unsafe static CRuntimeClass* GetAbout365BaseClass()
	{
		return GetWndRuntimeClass();
	}

	internal unsafe static void DoDataExchange(CDlgAbout365* p, CDataExchange* pDX)
	{
		DDX_Control(pDX, 1001, (CWnd*)((byte*)p + 448));
		DDX_Control(pDX, 1002, (CWnd*)((byte*)p + 2400));
		DDX_Control(pDX, 1003, (CWnd*)((byte*)p + 4352));
	}

	internal unsafe static AFX_MSGMAP* GetMessageMap(CDlgAbout365* p)
	{
		return aboutMessageMap;
	}

	/// <summary>
	/// Left empty, so handling this event does nothing.
	/// </summary>
	internal unsafe static void HandleAboutEvent(CDlgAbout365* p)
	{
	}

	internal unsafe static void CloseAboutDialog(CDlgAbout365* p)
	{
		EndDialog((CDialog*)p);
	}

	internal unsafe static CRuntimeClass* GetEditEx1BaseClass()
	{
		return GetWndRuntimeClass();
	}

	internal unsafe static void DestroyEditEx1(CBCGPEditEx1* p)
	{
		DestroyEdit((CBCGPEdit*)p);
	}

	internal unsafe static void DestroyExplorer(CExplorer1* p)
	{
		DestroyWnd((CWnd*)p);
	}

	internal unsafe static void DoDataExchange(CDlgMailBoxSelection* p, CDataExchange* pDX)
	{
		DDX_Control(pDX, 1030, (CWnd*)((byte*)p + 456));
		DDX_Control(pDX, 1012, (CWnd*)((byte*)p + 712));
		DDX_Control(pDX, 1032, (CWnd*)((byte*)p + 2712));
		DDX_Control(pDX, 1052, (CWnd*)((byte*)p + 3848));
		DDX_Control(pDX, 1045, (CWnd*)((byte*)p + 3968));
		DDX_Control(pDX, 1049, (CWnd*)((byte*)p + 4056));
	}

	internal unsafe static AFX_MSGMAP* GetMessageMap(CDlgMailBoxSelection* p)
	{
		return mailBoxMessageMap;
	}

	/// <summary>
	/// Ends the dialog and returns 1 whatever the wParam and lParam values are.
	/// </summary>
	internal unsafe static int OnCloseRequest(CDlgMailBoxSelection* p, uint wParam, int lParam)
	{
		EndDialog((CDialog*)p);
		return 1;
	}

	/// <summary>
	/// Returns 1, meaning handled, when the message's field at offset 8 holds 27 or 13, so those
	/// messages never reach the dialog. Every other message goes to the base dialog's
	/// PreTranslateDialogMessage.
	/// </summary>
	internal unsafe static int PreTranslateMessage(CDlgMailBoxSelection* p, tagMSG* pMsg)
	{
		switch (*(int*)((byte*)pMsg + 8))
		{
		case 27:
		case 13:
			return 1;
		default:
			return PreTranslateDialogMessage((CBCGPDialog*)p, pMsg);
		}
	}

	/// <summary>
	/// The handle at offset 744 is 712 + 32, the window field of the control bound at offset 712 in
	/// DoDataExchange. Its reply to message 240 enables or disables the five listed items together.
	/// </summary>
	internal unsafe static void UpdateImapControls(CDlgMailBoxSelection* p)
	{
		if (SendMessageW(*(HWND__**)((byte*)p + 744), 240u, 0u, 0) != 0)
		{
			EnableWindow(GetDlgItem((CWnd*)p, 1001), 1);
			EnableWindow(GetDlgItem((CWnd*)p, 1004), 1);
			EnableWindow(GetDlgItem((CWnd*)p, 1030), 1);
			EnableWindow(GetDlgItem((CWnd*)p, 1005), 1);
			EnableWindow(GetDlgItem((CWnd*)p, 1006), 1);
			return;
		}
		EnableWindow(GetDlgItem((CWnd*)p, 1001), 0);
		EnableWindow(GetDlgItem((CWnd*)p, 1004), 0);
		EnableWindow(GetDlgItem((CWnd*)p, 1030), 0);
		EnableWindow(GetDlgItem((CWnd*)p, 1005), 0);
		EnableWindow(GetDlgItem((CWnd*)p, 1006), 0);
	}

	/// <summary>
	/// The list object is at offset 456, so its window handle is at 456 + 32 = 488. The item count
	/// is read again after each SetCheck. An empty list returns before any item is touched.
	/// </summary>
	internal unsafe static void SelectAllMailBoxes(CDlgMailBoxSelection* p)
	{
		int item = 0;
		HWND__* hWnd = *(HWND__**)((byte*)p + 488);
		if (0 >= SendMessageW(hWnd, 4100u, 0u, 0))
		{
			return;
		}
		CListCtrl* list = (CListCtrl*)((byte*)p + 456);
		while (true)
		{
			SetCheck(list, item, 1);
			item++;
			hWnd = *(HWND__**)((byte*)p + 488);
			if (item >= SendMessageW(hWnd, 4100u, 0u, 0))
			{
				break;
			}
		}
	}

	/// <summary>
	/// Works like SelectAllMailBoxes but passes 0 to SetCheck for every item.
	/// </summary>
	internal unsafe static void DeselectAllMailBoxes(CDlgMailBoxSelection* p)
	{
		int item = 0;
		HWND__* hWnd = *(HWND__**)((byte*)p + 488);
		if (0 >= SendMessageW(hWnd, 4100u, 0u, 0))
		{
			return;
		}
		CListCtrl* list = (CListCtrl*)((byte*)p + 456);
		while (true)
		{
			SetCheck(list, item, 0);
			item++;
			hWnd = *(HWND__**)((byte*)p + 488);
			if (item >= SendMessageW(hWnd, 4100u, 0u, 0))
			{
				break;
			}
		}
	}

	/// <summary>
	/// The state is changed before UpdateImapControls runs, so the enabled state of the dependent
	/// items follows the new value.
	/// </summary>
	internal unsafe static void UncheckImap(CDlgMailBoxSelection* p)
	{
		SendMessageW(*(HWND__**)((byte*)p + 744), 241u, 0u, 0);
		UpdateImapControls(p);
	}

	internal unsafe static void CheckImap(CDlgMailBoxSelection* p)
	{
		SendMessageW(*(HWND__**)((byte*)p + 744), 241u, 1u, 0);
		UpdateImapControls(p);
	}

	/// <summary>
	/// Passes every argument unchanged to FormatMessageW and returns its result.
	/// </summary>
	internal unsafe static uint FormatMessage(uint dwFlags, void* lpSource, uint dwMessageId, uint dwLanguageId, char* lpBuffer, uint nSize, sbyte** Arguments)
	{
		return FormatMessageW(dwFlags, lpSource, dwMessageId, dwLanguageId, lpBuffer, nSize, Arguments);
	}

	internal unsafe static tagVARIANT* GetVariantPointer(COleVariant* p)
	{
		return (tagVARIANT*)p;
	}

	internal unsafe static CRuntimeClass* GetNewRegistrationUrlBaseClass()
	{
		return GetWndRuntimeClass();
	}

	internal unsafe static void DoDataExchange(CDlgNewRegistrationURL* p, CDataExchange* pDX)
	{
		DDX_Control(pDX, 1001, (CWnd*)((byte*)p + 2400));
		DDX_Control(pDX, 1002, (CWnd*)((byte*)p + 480));
		DDX_Control(pDX, 1, (CWnd*)((byte*)p + 4320));
	}

	internal unsafe static AFX_MSGMAP* GetMessageMap(CDlgNewRegistrationURL* p)
	{
		return registrationUrlMessageMap;
	}

	/// <summary>
	/// Same filter as the mailbox dialog: 27 and 13 are swallowed and everything else goes to the
	/// base dialog.
	/// </summary>
	internal unsafe static int PreTranslateMessage(CDlgNewRegistrationURL* p, tagMSG* pMsg)
	{
		switch (*(int*)((byte*)pMsg + 8))
		{
		case 27:
		case 13:
			return 1;
		default:
			return PreTranslateDialogMessage((CBCGPDialog*)p, pMsg);
		}
	}

	internal unsafe static CRuntimeClass* GetPleaseWaitBaseClass()
	{
		return GetWndRuntimeClass();
	}

	internal unsafe static void DoDataExchange(CDlgPleaseWaitDlg* p, CDataExchange* pDX)
	{
		DDX_Control(pDX, 1035, (CWnd*)((byte*)p + 448));
	}

	internal unsafe static AFX_MSGMAP* GetMessageMap(CDlgPleaseWaitDlg* p)
	{
		return pleaseWaitMessageMap;
	}

	/// <summary>
	/// After base initialization, starts timer 1 with a 1000 ms interval on the dialog's window and
	/// sets the field at offset 536 to 1. Returning 1 from this handler matches the other dialogs.
	/// </summary>
	internal unsafe static int OnInitPleaseWaitDialog(CDlgPleaseWaitDlg* p)
	{
		OnInitDialog((CBCGPDialog*)p);
		SetTimer(*(HWND__**)((byte*)p + 32), 1u, 1000u, null);
		*(int*)((byte*)p + 536) = 1;
		return 1;
	}

	internal unsafe static int PreTranslateMessage(CDlgPleaseWaitDlg* p, tagMSG* pMsg)
	{
		switch (*(int*)((byte*)pMsg + 8))
		{
		case 27:
		case 13:
			return 1;
		default:
			return PreTranslateDialogMessage((CBCGPDialog*)p, pMsg);
		}
	}

	internal unsafe static void OnTimer(CDlgPleaseWaitDlg* p, uint nIDEvent)
	{
		// Each tick sends message 1029 to the child held at this offset and then updates the dialog.
		SendMessageW(*(HWND__**)((byte*)p + 480), 1029u, 0u, 0);
		UpdateWindow((CWnd*)p);
	}

	/// <summary>
	/// After PrepareGridLayout, a nonzero value at offset 2544 doubles the fields at 2592 and 2596.
	/// Otherwise the field at 1376 is set to 20 and the field at 1380 is doubled, so a value of 18
	/// becomes 36. The shifts must run after PrepareGridLayout because they act on the values it
	/// leaves.
	/// </summary>
	internal unsafe static void AdjustLayout(CBCGPReportCtrlEX* p)
	{
		PrepareGridLayout((CBCGPGridCtrl*)p);
		if (*(int*)((byte*)p + 2544) != 0)
		{
			*(int*)((byte*)p + 2592) <<= 1;
			*(int*)((byte*)p + 2596) <<= 1;
		}
		else
		{
			*(int*)((byte*)p + 1376) = 20;
			*(int*)((byte*)p + 1380) <<= 1;
		}
	}

	/// <summary>
	/// Ignores the control and always returns 0.
	/// </summary>
	internal unsafe static int GetGridFlag(CBCGPGridCtrlEX* p)
	{
		return 0;
	}

	/// <summary>
	/// Same as the report-control version, except that the field at offset 960 is cleared before
	/// the branch.
	/// </summary>
	internal unsafe static void AdjustLayout(CBCGPGridCtrlEX* p)
	{
		PrepareGridLayout((CBCGPGridCtrl*)p);
		*(int*)((byte*)p + 960) = 0;
		if (*(int*)((byte*)p + 2544) != 0)
		{
			*(int*)((byte*)p + 2592) <<= 1;
			*(int*)((byte*)p + 2596) <<= 1;
		}
		else
		{
			*(int*)((byte*)p + 1376) = 20;
			*(int*)((byte*)p + 1380) <<= 1;
		}
	}

	internal unsafe static CRuntimeClass* GetGridCtrlExBaseClass()
	{
		return GetWndRuntimeClass();
	}

	/// <summary>
	/// Casts to the base report control and forwards to its destructor. The other Destroy helpers
	/// follow the same cast-and-forward pattern.
	/// </summary>
	internal unsafe static void DestroyReportCtrlEx(CBCGPReportCtrlEX* p)
	{
		DestroyReportCtrl((CBCGPReportCtrl*)p);
	}

	internal unsafe static void RefreshGridCtrlEx(CBCGPGridCtrlEX* p)
	{
		RefreshGridCtrl((CBCGPGridCtrl*)p);
	}
}
