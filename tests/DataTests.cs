/*
 * Unit tests that drive the module's helpers directly on hand-built memory. Objects come from
 * Module1.AllocObject or Host.CreateWindow, and fields are set and read at the same byte offsets
 * the module uses. Each test covers one area: archive round trips, COM variants and strings,
 * string lists, grid layout, date comparison, the Aspose manager's release, and system error text.
 * Beside the normal case, the tests check end of data, null input and invalid status.
 */
using System;
using System.Runtime.InteropServices;
using ATL;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Storage.Pst;
using Xunit;

public unsafe class DataTests
{
	/// <summary>
	/// Switches the archive to loading (bit 1 of m_nMode) and rewinds it; the written bytes and
	/// length stay, so the next calls read back what was stored.
	/// </summary>
	private static void Load(CArchive* ar)
	{
		ar->m_nMode |= 1;
		ar->m_nPosition = 0;
	}

	[Fact]
	public void Archive()
	{
		CArchive* ar = (CArchive*)Module1.AllocObject(sizeof(CArchive));
		// Three row pointers, three grid item pointers and three ints, stored and loaded back.
		long* stored = (long*)Module1.AllocObject(48);
		long* loaded = (long*)Module1.AllocObject(128);
		stored[0] = 0x1122334455L;
		stored[3] = 0x66778899AAL;
		stored[1] = stored[2] = stored[4] = stored[5] = 5;
		Module1.SerializeElements(ar, (CBCGPGridRow**)stored, 3);
		Module1.SerializeGridItems(ar, (CBCGPGridItem**)(stored + 3), 3);
		// The ints come from the first 12 bytes of stored. Little-endian, 0x1122334455 splits into
		// 0x22334455 and 0x11, and stored[1] = 5 gives 5.
		Module1.SerializeElements(ar, (int*)stored, 3);
		Load(ar);
		Module1.SerializeElements(ar, (CBCGPGridRow**)loaded, 3);
		Module1.SerializeGridItems(ar, (CBCGPGridItem**)(loaded + 3), 3);
		Assert.Equal(new[] { stored[0], stored[1], stored[2], stored[3], stored[4], stored[5] }, new[] { loaded[0], loaded[1], loaded[2], loaded[3], loaded[4], loaded[5] });
		int* ints = (int*)loaded;
		Module1.SerializeElements(ar, ints, 3);
		Assert.Equal(new[] { 0x22334455, 0x11, 0x5 }, new[] { ints[0], ints[1], ints[2] });

		// The archive is read out: a further load is short.
		Assert.Equal(3, Assert.Throws<CArchiveException>(() => Module1.SerializeElements(ar, (CBCGPGridRow**)loaded, 1)).m_cause);
		Load(ar);
		// Cause 3 is MFC's end-of-file; even after a rewind, 16 ints or 12 items ask for more than
		// the archive holds.
		Assert.Equal(3, Assert.Throws<CArchiveException>(() => Module1.SerializeElements(ar, ints, 16)).m_cause);
		Load(ar);
		Assert.Equal(3, Assert.Throws<CArchiveException>(() => Module1.SerializeGridItems(ar, (CBCGPGridItem**)loaded, 12)).m_cause);

		// A null buffer with a non-zero count throws CInvalidArgException; with count 0 the same
		// null is accepted.
		Assert.Throws<CInvalidArgException>(() => Module1.SerializeElements(ar, (CBCGPGridRow**)null, 2));
		Assert.Throws<CInvalidArgException>(() => Module1.SerializeElements(ar, (int*)null, 2));
		Assert.Throws<CInvalidArgException>(() => Module1.SerializeGridItems(ar, null, 2));
		Module1.SerializeElements(ar, (CBCGPGridRow**)null, 0);
		Module1.SerializeElements(ar, (int*)null, 0);
		Module1.SerializeGridItems(ar, null, 0);
	}

	[Fact]
	public void ComValues()
	{
		_variant_t variant;
		fixed (char* text = "mailbox")
		{
			Module1.SetVariantFromString(&variant, text);
		}
		// 8 is the BSTR variant type, and the string's pointer sits at +8.
		Assert.Equal(8, *(short*)&variant);
		char* bstr = *(char**)((byte*)&variant + 8);
		Assert.Equal("mailbox", new string(bstr));
		_variant_t copy;
		Module1.CopyVariant(&copy, (tagVARIANT*)&variant);
		// The copy holds its own BSTR with the same text, so each variant can be cleared
		// separately.
		Assert.True(*(char**)((byte*)&copy + 8) != bstr);
		Assert.Equal("mailbox", new string(*(char**)((byte*)&copy + 8)));
		Module1.ClearVariant(&variant);
		Module1.ClearVariant(&copy);
		// Clearing frees each BSTR and sets both types back to 0.
		Assert.Equal(0, *(short*)&variant + *(short*)&copy);
		// A null string gives a null BSTR pointer rather than an empty one.
		Module1.SetVariantFromString(&variant, null);
		Assert.True(*(char**)((byte*)&variant + 8) == null);

		COleVariant ole;
		fixed (char* text = "inbox")
		{
			Module1.CreateOleVariant(&ole, text);
		}
		tagVARIANT* v = Module1.GetVariantPointer(&ole);
		Assert.Equal("inbox", new string(*(char**)((byte*)v + 8)));
		CComBSTR bstrHolder;
		*(char**)&bstrHolder = *(char**)((byte*)v + 8);
		Module1.FreeBstr(&bstrHolder);

		// This failure code becomes a CMemoryException; the other code comes back unchanged in
		// COleException.m_sc.
		Assert.Throws<CMemoryException>(() => Module1.ThrowComError(-2147024882));
		Assert.Equal(-2147467259, Assert.Throws<COleException>(() => Module1._com_issue_error(-2147467259)).m_sc);
	}

	[Fact]
	public void StringLists()
	{
		CStringList* list = (CStringList*)Module1.AllocObject(sizeof(CStringList));
		Host.FillList(list, "a", "b", "c");
		// A position is a node pointer; GetNext returns that node's string and moves the position
		// on, to null after the last node.
		__POSITION* position = Module1.GetHeadPosition(list);
		string walked = "";
		while (position != null)
		{
			walked += Host.GetString(Module1.GetNext(list, &position));
		}
		Assert.Equal("abc", walked);

		CStringT* first = (CStringT*)((byte*)Module1.GetHeadPosition(list) + 8);
		CStringT copy;
		CStringT.CopyFrom(&copy, first);
		Assert.True(Module1.StringEquals(first, &copy));
		fixed (char* a = "a", b = "b")
		{
			Assert.True(Module1.StringEquals(&copy, a));
			Assert.False(Module1.StringEquals(&copy, b));
			Assert.True(Module1.StringNotEquals(&copy, b));
			Assert.False(Module1.StringNotEquals(&copy, a));
		}
		CStringT.DisposeNative(&copy);
		Assert.Equal(0, *(int*)&copy);

		int block = *(int*)((byte*)list + 20);
		Module1.RemoveAll(list);
		// Head, tail, count and block number are all zeroed, and the block is freed in
		// Host.Blocks.
		Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { *(int*)((byte*)list + 4), *(int*)((byte*)list + 8), *(int*)((byte*)list + 12), *(int*)((byte*)list + 20) });
		Assert.Equal(IntPtr.Zero, Host.Blocks[block]);

		CKernelForPstPasswordApp* app = (CKernelForPstPasswordApp*)Module1.AllocObject(sizeof(CKernelForPstPasswordApp));
		foreach (int offset in new[] { 748, 776, 804, 832 })
		{
			Host.FillList((CStringList*)((byte*)app + offset), "x", "y");
		}
		Module1.ResetPasswordAppState(app);
		foreach (int offset in new[] { 748, 776, 804, 832 })
		{
			// The long at +4 spans head and tail; FillList left a count of 2 and a positive block
			// number, which the reset must clear.
			Assert.Equal(0L, *(long*)((byte*)app + offset + 4) + *(int*)((byte*)app + offset + 12) + *(int*)((byte*)app + offset + 20));
		}
	}

	[Fact]
	public void GridLayout()
	{
		foreach (int flag in new[] { 1, 0 })
		{
			byte*[] grids = { Host.CreateWindow(2600), Host.CreateWindow(2600), Host.CreateWindow(2600) };
			foreach (byte* grid in grids)
			{
				*(int*)(grid + 2544) = flag;
				*(int*)(grid + 960) = 5;
				*(int*)(grid + 1376) = *(int*)(grid + 1380) = *(int*)(grid + 2592) = *(int*)(grid + 2596) = 6;
			}
			Module1.AdjustLayout((CBCGPReportCtrlEX*)grids[0]);
			Module1.AdjustLayout((CBCGPGridCtrlEX*)grids[1]);
			Module1.ResizeReportColumns((CBCGPReportCtrlEX1*)grids[2]);
			// Flag set: +2592/+2596 go from 6 to 12 for the first two and to 18 for the third,
			// while +1376/+1380 stay 6. Flag clear: +1376/+1380 become 20 and 12 (30 and 18 for
			// the third), and the other pair stays 6.
			int[] expected = flag != 0 ? new[] { 6, 6, 12, 12, 6, 6, 12, 12, 6, 6, 18, 18 } : new[] { 20, 12, 6, 6, 20, 12, 6, 6, 30, 18, 6, 6 };
			for (int i = 0; i < 3; i++)
			{
				Assert.Equal(new[] { expected[4 * i], expected[4 * i + 1], expected[4 * i + 2], expected[4 * i + 3] }, new[] { *(int*)(grids[i] + 1376), *(int*)(grids[i] + 1380), *(int*)(grids[i] + 2592), *(int*)(grids[i] + 2596) });
			}
			Assert.Equal(5, *(int*)(grids[0] + 960));
			// Only AdjustLayout on the grid control zeroes +960; the report control leaves it at
			// 5.
			Assert.Equal(0, *(int*)(grids[1] + 960));
			Module1.RefreshGridCtrlEx((CBCGPGridCtrlEX*)grids[1]);
			Module1.RefreshReportCtrl((CBCGPReportCtrlEX1*)grids[2]);
			// The windows are new on each pass, so the two refreshes must add exactly two repaints
			// between them.
			Assert.Equal(2, Host.Window(grids[1]).Repaints + Host.Window(grids[2]).Repaints);
			// GetGridFlag gives 0 on both passes, even when +2544 holds 1.
			Assert.Equal(0, Module1.GetGridFlag((CBCGPGridCtrlEX*)grids[1]));
		}
	}

	[Fact]
	public void Dates()
	{
		COleDateTime earlier = new COleDateTime { m_dt = 45000.25 };
		COleDateTime later = new COleDateTime { m_dt = 45000.5 };
		Assert.True(Module1.IsLaterThan(&later, &earlier));
		Assert.False(Module1.IsLaterThan(&earlier, &later));
		// Before 30 December 1899 the time of day counts forward from the day's start, so -1.5
		// (29 December, noon) is later than -1.25 (29 December, 6 am).
		COleDateTime morning = new COleDateTime { m_dt = -1.25 };
		COleDateTime noon = new COleDateTime { m_dt = -1.5 };
		Assert.True(Module1.IsLaterThan(&noon, &morning));
		Assert.False(Module1.IsLaterThan(&morning, &noon));
		// A status of 1 makes the compare false both ways, whatever the values.
		later.m_status = 1;
		Assert.False(Module1.IsLaterThan(&later, &earlier));
		Assert.False(Module1.IsLaterThan(&earlier, &later));
	}

	private class Client : Aspose.Email.Clients.Exchange.WebService.IEWSClient
	{
		public bool Disposed;

		public void Dispose()
		{
			Disposed = true;
		}
	}

	[Fact]
	public void AsposeManager()
	{
		CCommonAsposeManager manager = new CCommonAsposeManager { m_pStorage = new PersonalStorage(), m_credentials = new System.Net.NetworkCredential(), m_client = new Client(), m_mailboxInfo = new ExchangeMailboxInfo() };
		GCHandleRef handle;
		*(int*)&handle = (int)GCHandle.ToIntPtr(GCHandle.Alloc(manager));
		Assert.Same(manager, Module1.GetAsposeManager(&handle));
		Client client = (Client)manager.m_client;
		manager.UnInitlizeClass();
		Assert.True(client.Disposed);
		Assert.True(manager.m_pStorage == null && manager.m_credentials == null && manager.m_client == null && manager.m_mailboxInfo == null);

		// A storage already released fails on its own; the rest are still released.
		manager.m_credentials = new System.Net.NetworkCredential();
		manager.m_client = client = new Client();
		manager.m_mailboxInfo = new ExchangeMailboxInfo();
		manager.UnInitlizeClass();
		Assert.True(client.Disposed);
		Assert.True(manager.m_credentials == null && manager.m_client == null && manager.m_mailboxInfo == null);
		Module1.FreeHandleRef(&handle);
		Assert.Equal(0, *(int*)&handle);
	}

	[Fact]
	public void SystemErrorText()
	{
		char* buffer = stackalloc char[256];
		// 0x1000 asks for system text; 2 is the message id and 256 the buffer size in chars, and
		// the length returned excludes the terminating null.
		uint length = Module1.FormatMessage(0x1000, null, 2, 0, buffer, 256, null);
		Assert.Equal(new System.ComponentModel.Win32Exception(2).Message, new string(buffer));
		Assert.Equal((uint)new string(buffer).Length, length);
		Assert.True(length > 0);
	}
}
