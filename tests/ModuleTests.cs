using System;
using System.Net;
using CrtImplementationDetails;
using Xunit;

// The module's start and shut-down change its global state, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public unsafe class ModuleTests
{
	[Fact]
	public void ModuleStartAndShutDown()
	{
		// Loaded: the lock is held and the process exit list holds the three cleanups.
		Assert.NotNull(Module1.GetLockObject());
		Assert.Equal(3, (void**)Module1.__onexitend_m - (void**)Module1.__onexitbegin_m);
		CStringList* list = (CStringList*)((byte*)Module1.theApp + 804);
		Host.FillList(list, "inbox");
		CCommonAsposeManager manager = Module1.GetAsposeManager(Module1.asposeRoot);
		manager.m_credentials = new NetworkCredential();

		Module1.DomainUnload(null, EventArgs.Empty);
		Assert.Equal(0, *(int*)((byte*)list + 12));
		Assert.Null(manager.m_credentials);
		Assert.Equal(0, *(int*)Module1.asposeRoot);
		Assert.Null(Module1.GetLockObject());

		// A stage that fails is reported with the text its slot holds.
		Module1.__native_dllmain_reason = 0;
		LanguageSupport languageSupport;
		Module1.CreateLanguageSupport(&languageSupport);
		InvalidOperationException error = null;
		try
		{
			Module1.Initialize(&languageSupport);
		}
		catch (InvalidOperationException e)
		{
			error = e;
		}
		Module1.__native_dllmain_reason = uint.MaxValue;
		Assert.Equal("The C++ module failed to load.\n", error.Message);
		Assert.NotNull(error.InnerException);
	}
}
