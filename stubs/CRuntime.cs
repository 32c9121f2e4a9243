// Stand-in for the C runtime start-up that the native module links (not served): the module state,
// the start-up chain, the lock and the exit lists, as the module's own start-up code reads them.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using b;

namespace b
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
	internal static bool gx;
	internal static bool gz;
	internal static bool hd;
	internal static bool gk;
	internal static int gp;
	internal static int gf;
	internal static int ha;
	internal static int hl;
	internal static Progress.State gs;
	internal static Progress.State gn;
	internal static Progress.State gv;
	internal static Progress.State gi;
	internal unsafe static void* hk;
	// The exit lists hold delegate*<void> entries. Their ends are kept as void*: Debian's Mono
	// aborts on any signature that names a pointer to a function pointer.
	internal unsafe static void* hi;
	internal unsafe static void* hj;
	internal unsafe static void* __onexitbegin_app_domain;
	internal unsafe static void* __onexitend_app_domain;
	internal static uint hh;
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

	internal unsafe static void amt(LanguageSupport* p)
	{
		ResetExitCallbackFlag();
		ResetExitCalledFlag();
		ResetEnteredFlag();
		ResetProgressState1();
		ResetProgressState2();
		ResetProgressState3();
		ResetProgressState4();
		if (!IsDllMainReasonSafe())
		{
			throw new InvalidOperationException();
		}
		gs = Progress.State.Started;
		InitializeDefaultAppDomain(p);
		gs = Progress.State.Completed;
		SetHandleSlotText((GCHandleSlot*)p, "The C++ module failed to load during native initialization.\n");
		gn = Progress.State.Started;
		__native_startup_state = __enative_startup_state.__initializing;
		__native_startup_state = __enative_startup_state.__initialized;
		hd = true;
		gz = true;
		gn = Progress.State.Completed;
		SetHandleSlotText((GCHandleSlot*)p, "The C++ module failed to load during process initialization.\n");
		gv = Progress.State.Started;
		_initatexit_m();
		RegisterCleanupOne();
		RegisterCleanupTwo();
		RegisterCleanupThree();
		gx = true;
		gv = Progress.State.Completed;
		SetHandleSlotText((GCHandleSlot*)p, "The C++ module failed to load during appdomain initialization.\n");
		gi = Progress.State.Started;
		_initatexit_app_domain();
		gp = 1;
		gi = Progress.State.Completed;
		RegisterDomainUnload(p);
	}

	internal static bool amc()
	{
		return true;
	}

	internal static bool amd()
	{
		return true;
	}

	internal unsafe static void amf()
	{
		// One app domain here: the default domain's set-up runs in place.
		if (ShouldInitializeModule())
		{
			KeepAliveNoOp(null);
		}
	}

	internal unsafe static void amw()
	{
		if (amc() || amd())
		{
			NativeExitCallback(null);
		}
	}

	internal static void bba(EventHandler handler)
	{
		AppDomain.CurrentDomain.DomainUnload += handler;
		AppDomain.CurrentDomain.ProcessExit += handler;
	}

	internal static void bax(string message, Exception innerException)
	{
		throw new InvalidOperationException(message, innerException);
	}

	internal static void baz(Exception innerException, Exception nestedException)
	{
		throw new AggregateException(new[] { innerException, nestedException }.Where(e => e != null));
	}

	internal unsafe static void anj(object lockObject)
	{
		hk = GCHandle.ToIntPtr(GCHandle.Alloc(lockObject)).ToPointer();
	}

	internal static object ank()
	{
		ValueType handle = GetLockHandle();
		return handle == null ? null : ((GCHandle)handle).Target;
	}

	internal unsafe static void anl()
	{
		GCHandle.FromIntPtr(new IntPtr(hk)).Free();
		hk = null;
	}

	internal unsafe static void* _encode_pointer(void* p)
	{
		return p;
	}

	internal unsafe static int _atexit_m(delegate*<void> func)
	{
		bool locked = EnterLock();
		try
		{
			// hh counts 4-byte slots, so a list of hh * 4 bytes holds half as many pointers here.
			long count = (void**)hj - (void**)hi;
			if (count * sizeof(void*) >= hh * 4L)
			{
				hi = Marshal.ReAllocHGlobal((IntPtr)hi, (IntPtr)(hh * 8L)).ToPointer();
				hj = (void**)hi + count;
				hh *= 2;
			}
			*(void**)hj = func;
			hj = (void**)hj + 1;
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
		RunExitList(ref hi, ref hj);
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

	internal static void _cexit()
	{
	}
}
