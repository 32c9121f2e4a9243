// Stand-in for the C runtime start-up that the native module links (not served): the module state,
// the start-up chain, the lock and the exit lists, as the module's own start-up code reads them.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using CrtImplementationDetails;

namespace CrtImplementationDetails
{
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct LanguageSupport
	{
	}

	internal class ThisModule
	{
	}

	internal static class Progress
	{
		internal enum State
		{
			Uninitialized,
			Started,
			Completed
		}
	}
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct GCHandleSlot
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct GCHandleRef
{
}

internal enum __enative_startup_state
{
	__uninitialized,
	__initializing,
	__initialized
}

internal partial class Module1
{
	internal static bool initializedPerProcess;
	internal static bool initializedNative;
	internal static bool initializedNativeFromCctor;
	internal static bool enteredFlag;
	internal static int exitCallbackFlag;
	internal static int exitCalledFlag;
	internal static int domainCount;
	internal static int lockReferenceCount;
	internal static Progress.State defaultDomainProgress;
	internal static Progress.State nativeProgress;
	internal static Progress.State perProcessProgress;
	internal static Progress.State perAppDomainProgress;
	internal unsafe static void* lockHandle;
	// The exit lists hold delegate*<void> entries. Their ends are kept as void*: Debian's Mono
	// aborts on any signature that names a pointer to a function pointer.
	internal unsafe static void* __onexitbegin_m;
	internal unsafe static void* __onexitend_m;
	internal unsafe static void* __onexitbegin_app_domain;
	internal unsafe static void* __onexitend_app_domain;
	internal static uint __exit_list_size;
	internal static uint __exit_list_size_app_domain;
	internal static uint __native_dllmain_reason = uint.MaxValue;
	internal static uint __native_vcclrit_reason = uint.MaxValue;
	internal static __enative_startup_state __native_startup_state;

	// What the loader does for a mixed module: the start-up chain runs once, on first use.
	unsafe static Module1()
	{
		LanguageSupport languageSupport;
		CreateLanguageSupport(&languageSupport);
		try
		{
			Initialize(&languageSupport);
		}
		finally
		{
			DestroyLanguageSupport(&languageSupport);
		}
	}

	internal unsafe static void InitializeModule(LanguageSupport* p)
	{
		ResetExitCallbackFlag();
		ResetExitCalledFlag();
		ResetEnteredFlag();
		ResetDefaultDomainProgress();
		ResetNativeProgress();
		ResetPerProcessProgress();
		ResetPerAppDomainProgress();
		if (!IsDllMainReasonSafe())
		{
			throw new InvalidOperationException();
		}
		defaultDomainProgress = Progress.State.Started;
		InitializeDefaultAppDomain(p);
		defaultDomainProgress = Progress.State.Completed;
		SetHandleSlotText((GCHandleSlot*)p, "The C++ module failed to load during native initialization.\n");
		nativeProgress = Progress.State.Started;
		__native_startup_state = __enative_startup_state.__initializing;
		__native_startup_state = __enative_startup_state.__initialized;
		initializedNativeFromCctor = true;
		initializedNative = true;
		nativeProgress = Progress.State.Completed;
		SetHandleSlotText((GCHandleSlot*)p, "The C++ module failed to load during process initialization.\n");
		perProcessProgress = Progress.State.Started;
		_initatexit_m();
		RegisterCleanupOne();
		RegisterCleanupTwo();
		RegisterCleanupThree();
		initializedPerProcess = true;
		perProcessProgress = Progress.State.Completed;
		SetHandleSlotText((GCHandleSlot*)p, "The C++ module failed to load during appdomain initialization.\n");
		perAppDomainProgress = Progress.State.Started;
		_initatexit_app_domain();
		exitCallbackFlag = 1;
		perAppDomainProgress = Progress.State.Completed;
		RegisterDomainUnload(p);
	}

	internal static bool HasPerProcess()
	{
		return true;
	}

	internal static bool HasNative()
	{
		return true;
	}

	internal unsafe static void SetUpDefaultDomain()
	{
		// One app domain here: the default domain's set-up runs in place.
		if (ShouldInitializeModule())
		{
			KeepAliveNoOp(null);
		}
	}

	internal unsafe static void TearDownDefaultDomain()
	{
		if (HasPerProcess() || HasNative())
		{
			NativeExitCallback(null);
		}
	}

	internal static void AddUnloadHandler(EventHandler handler)
	{
		AppDomain.CurrentDomain.DomainUnload += handler;
		AppDomain.CurrentDomain.ProcessExit += handler;
	}

	/// <summary>
	/// This stub throws InvalidOperationException, while the C runtime's start-up code throws its
	/// own module-load exception type carrying the message and inner exception.
	/// </summary>
	internal static void ThrowModuleLoadException(string message, Exception innerException)
	{
		throw new InvalidOperationException(message, innerException);
	}

	internal static void ThrowCleanupException(Exception innerException, Exception nestedException)
	{
		throw new AggregateException(new[] { innerException, nestedException }.Where(e => e != null));
	}

	internal unsafe static void SetLockObject(object lockObject)
	{
		lockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(lockObject)).ToPointer();
	}

	internal static object GetLockObject()
	{
		ValueType handle = GetLockHandle();
		return handle == null ? null : ((GCHandle)handle).Target;
	}

	internal unsafe static void FreeLockHandle()
	{
		GCHandle.FromIntPtr(new IntPtr(lockHandle)).Free();
		lockHandle = null;
	}

	/// <summary>
	/// This stub returns the pointer unchanged, while the C runtime's version encodes it with the
	/// system pointer encoding, so exit entries stored here are plain function pointers.
	/// </summary>
	internal unsafe static void* _encode_pointer(void* p)
	{
		return p;
	}

	internal unsafe static int _atexit_m(delegate*<void> func)
	{
		bool locked = EnterLock();
		try
		{
			// __exit_list_size counts 4-byte slots, so the list's bytes hold half as many pointers here.
			long count = (void**)__onexitend_m - (void**)__onexitbegin_m;
			if (count * sizeof(void*) >= __exit_list_size * 4L)
			{
				__onexitbegin_m = Marshal.ReAllocHGlobal((IntPtr)__onexitbegin_m, (IntPtr)(__exit_list_size * 8L)).ToPointer();
				__onexitend_m = (void**)__onexitbegin_m + count;
				__exit_list_size *= 2;
			}
			*(void**)__onexitend_m = func;
			__onexitend_m = (void**)__onexitend_m + 1;
			return 0;
		}
		finally
		{
			if (locked)
			{
				ExitLock();
			}
		}
	}

	internal unsafe static void _exit_callback()
	{
		RunExitList(ref __onexitbegin_m, ref __onexitend_m);
	}

	internal unsafe static void _app_exit_callback()
	{
		RunExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain);
	}

	// Runs a list last-first, then frees it and drops its lock reference; a list never set up is left.
	internal unsafe static void RunExitList(ref void* begin, ref void* end)
	{
		if (begin == null)
		{
			return;
		}
		while (end != begin)
		{
			end = (void**)end - 1;
			((delegate*<void>)*(void**)end)();
		}
		Marshal.FreeHGlobal((IntPtr)begin);
		begin = null;
		end = null;
		ReleaseLockReference();
	}

	/// <summary>
	/// This stub's _cexit does nothing, while the C runtime's runs the registered exit handlers and
	/// flushes open streams without ending the process.
	/// </summary>
	internal static void _cexit()
	{
	}
}
