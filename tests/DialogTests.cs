using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class DialogTests
{
	/// <summary>
	/// Changes a child control's check state by handle alone, so the handlers under test have to
	/// read that state back through Host rather than through a value the test passes in.
	/// </summary>
	private static void SetCheck(byte* dialog, int id, uint check)
	{
		// The handle is built from the child's position in Host.Windows, which matches how every
		// handle is compared in these tests.
		Module1.SendMessageW((HWND__*)Host.Windows.IndexOf(Host.Child(dialog, id)), 241u, check, 0);
	}

	/// <summary>
	/// Only wParam is filled in, so the filter can decide on the key code alone. The result is 1
	/// when the key is swallowed and 0 when it is passed on.
	/// </summary>
	private static int Key(Program.Translate translate, byte* dialog, int key)
	{
		tagMSG msg = new tagMSG { wParam = key };
		return translate(dialog, &msg);
	}

	[Fact]
	public void DialogControlsBound()
	{
		// One count per entry of Program.Dialogs, in the same order. For example, the first dialog
		// must embed 24 of its template controls.
		int[] bound = { 24, 3, 5, 3, 3, 10, 3, 6, 3, 1 };
		for (int i = 0; i < Program.Dialogs.Length; i++)
		{
			byte* dialog = Program.Create(Program.Dialogs[i].Name);
			// A control counts only when its object lies in the range [dialog, dialog + Size),
			// that is, when it is stored inside the dialog's own block rather than allocated
			// elsewhere.
			var members = Program.Dialogs[i].Template.Select(id => Host.Child(dialog, id)).Where(c => c.Object >= dialog && c.Object < dialog + Program.Dialogs[i].Size).ToArray();
			Assert.Equal(bound[i], members.Length);
			// Offset 32 in each embedded control holds its handle, which must equal its Host
			// index.
			Assert.All(members, c => Assert.Equal(Host.Windows.IndexOf(c), *(int*)(c.Object + 32)));
		}
		// The filters dialog's Cancel (2) sits at 12872, the please-wait dialog's bar (1035) at 448.
		byte* filters = Program.Create("filters");
		Assert.Equal(Host.Windows.IndexOf(Host.Child(filters, 2)), *(int*)(filters + 12872 + 32));
		byte* wait = Program.Create("please wait");
		Assert.Equal(Host.Windows.IndexOf(Host.Child(wait, 1035)), *(int*)(wait + 448 + 32));
	}

	[Fact]
	public void KeyboardFilter()
	{
		foreach (var type in Program.Dialogs.Where(t => t.Translate != null))
		{
			byte* dialog = Program.Create(type.Name);
			// The source/target filter lets keys 27 and 13 through (result 0), while every other
			// filter swallows them. Key 9 passes through in all of them.
			int swallowed = type.Name == "source/target" ? 0 : 1;
			Assert.Equal(swallowed, Key(type.Translate, dialog, 27));
			Assert.Equal(swallowed, Key(type.Translate, dialog, 13));
			Assert.Equal(0, Key(type.Translate, dialog, 9));
		}
	}

	[Fact]
	public void FiltersDialog()
	{
		byte* dialog = Program.Create("filters");
		Module1.InitFiltersDialog((CDlg365Filters*)dialog);
		// In each group, the first id is the checkbox whose state the remaining ids follow.
		int[][] groups = { new[] { 1012, 1013, 1014 }, new[] { 1015, 1016, 1017, 1018, 1019, 1020, 1021 }, new[] { 1033, 1034 } };
		// The masters are checked on the first pass and cleared on the second, so the second pass
		// proves the update also disables controls it enabled before.
		foreach (uint check in new[] { 1u, 0u })
		{
			foreach (int[] group in groups)
			{
				SetCheck(dialog, group[0], check);
			}
			// Each update reads its own master's check state through Host, which is why all
			// masters are set before any update runs.
			Module1.UpdateFirstFilterGroup((CDlg365Filters*)dialog);
			Module1.UpdateSecondFilterGroup((CDlg365Filters*)dialog);
			Module1.UpdateThirdFilterGroup((CDlg365Filters*)dialog);
			Assert.All(groups.SelectMany(g => g.Skip(1)), id => Assert.Equal(check == 1, Host.Child(dialog, id).Enabled));
		}
	}

	[Fact]
	public void MailboxSelection()
	{
		byte* dialog = Program.Create("mailbox");
		// Until ItemCount is set, the list has no items, so selecting or deselecting all must
		// write no checks.
		HostWindow list = Host.Child(dialog, 1030);
		Module1.SelectAllMailBoxes((CDlgMailBoxSelection*)dialog);
		Module1.DeselectAllMailBoxes((CDlgMailBoxSelection*)dialog);
		Assert.Empty(list.ItemChecks);
		list.ItemCount = 3;
		Module1.SelectAllMailBoxes((CDlgMailBoxSelection*)dialog);
		Assert.Equal(new[] { 1, 1, 1 }, Enumerable.Range(0, 3).Select(i => list.ItemChecks[i]));
		Module1.DeselectAllMailBoxes((CDlgMailBoxSelection*)dialog);
		Assert.Equal(new[] { 0, 0, 0 }, Enumerable.Range(0, 3).Select(i => list.ItemChecks[i]));

		// These are the controls that follow the state of checkbox 1012.
		int[] imap = { 1001, 1004, 1030, 1005, 1006 };
		Module1.UncheckImap((CDlgMailBoxSelection*)dialog);
		Assert.All(imap, id => Assert.False(Host.Child(dialog, id).Enabled));
		Module1.CheckImap((CDlgMailBoxSelection*)dialog);
		Assert.Equal(1, Host.Child(dialog, 1012).Check);
		Assert.All(imap, id => Assert.True(Host.Child(dialog, id).Enabled));
		// Clearing 1012 directly and then calling UpdateImapControls shows the update reads the
		// live check state rather than a cached one.
		SetCheck(dialog, 1012, 0);
		Module1.UpdateImapControls((CDlgMailBoxSelection*)dialog);
		Assert.All(imap, id => Assert.False(Host.Child(dialog, id).Enabled));

		// The close handler reports 1 and destroys the dialog's own window.
		Assert.Equal(1, Module1.OnCloseRequest((CDlgMailBoxSelection*)dialog, 0, 0));
		Assert.True(Host.Window(dialog).Destroyed);
	}

	[Fact]
	public void PleaseWaitDialog()
	{
		byte* dialog = Program.Create("please wait");
		// Initialising returns 1, starts timer 1 with a 1000 interval and sets the int at offset
		// 536 to 1.
		Assert.Equal(1, Module1.OnInitPleaseWaitDialog((CDlgPleaseWaitDlg*)dialog));
		Assert.Equal(1000u, Host.Window(dialog).Timers[1]);
		Assert.Equal(1, *(int*)(dialog + 536));
		Module1.OnTimer((CDlgPleaseWaitDlg*)dialog, 1);
		Module1.OnTimer((CDlgPleaseWaitDlg*)dialog, 1);
		// Two ticks leave the bar at position 20, and each tick adds one repaint.
		Assert.Equal(20, Host.Child(dialog, 1035).Position);
		Assert.Equal(2, Host.Window(dialog).Repaints);
	}

	[Fact]
	public void DialogLife()
	{
		byte* migration = Program.Create("migration");
		Assert.Equal(0, Module1.OnCreateMigration((CDlgPstTo365Migration*)migration, null));
		// Only the second system command, 0xF060, destroys the window; 0xF020 leaves it open.
		Module1.OnSysCommandMigration((CDlgPstTo365Migration*)migration, 0xF020, 0);
		Assert.False(Host.Window(migration).Destroyed);
		Module1.OnSysCommandMigration((CDlgPstTo365Migration*)migration, 0xF060, 0);
		Assert.True(Host.Window(migration).Destroyed);
		migration = Program.Create("migration");
		Module1.CleanupMigrationDialog((CDlgPstTo365Migration*)migration);
		Assert.True(Host.Window(migration).Destroyed);

		byte* welcome = Program.Create("welcome");
		// The first reset runs with offset 4408 as Create left it. After another dialog is stored
		// there, a reset destroys that dialog but not the welcome screen.
		Module1.ResetWelcomeState((CDlgPstTo365WelcomeScreen*)welcome);
		byte* held = Program.Create("about");
		*(byte**)(welcome + 4408) = held;
		Module1.ResetWelcomeState((CDlgPstTo365WelcomeScreen*)welcome);
		Assert.True(Host.Window(held).Destroyed);
		Assert.False(Host.Window(welcome).Destroyed);

		byte* recovery = Program.Create("recovery");
		Module1.InitRecoveryList((CDlgRecoveryProgress*)recovery);
		HostWindow list = Host.Child(recovery, 1003);
		// The last message InitRecoveryList sends to list 1003 must carry exactly these three
		// values.
		Assert.Equal((4126u, 1u, 44), (list.LastMessage, list.LastWParam, list.LastLParam));

		byte* registration = Program.Create("registration");
		Module1.InitRegistrationDialogHandler((CNewRegistrationOnline*)registration);
		Module1.OnRegistrationIdle((CNewRegistrationOnline*)registration);
		Module1.DestroyRegistrationDialogHandler((CNewRegistrationOnline*)registration);
		Assert.True(Host.Window(registration).Destroyed);
		byte* about = Program.Create("about");
		Module1.HandleAboutEvent((CDlgAbout365*)about);
		Module1.CloseAboutDialog((CDlgAbout365*)about);
		Assert.True(Host.Window(about).Destroyed);
	}

	[Fact]
	public void WindowHelpersAndPainting()
	{
		byte* window = Host.CreateWindow(sizeof(CWnd));
		// The rectangle spans 10 to 110 and 20 to 70, so MoveWindow must pass a width of 100 and a
		// height of 50. The repaint flag of 1 then gives one repaint.
		tagRECT rect = new tagRECT { left = 10, top = 20, right = 110, bottom = 70 };
		Module1.MoveWindow((CWnd*)window, &rect, 1);
		HostWindow moved = Host.Window(window);
		Assert.Equal((10, 20, 100, 50, 1), (moved.X, moved.Y, moved.Width, moved.Height, moved.Repaints));
		Module1.DisableControl((CWnd*)window);
		Assert.False(moved.Enabled);
		Module1.EnableControl((CWnd*)window);
		Assert.True(moved.Enabled);
		Assert.True(Module1.GetSafeHwnd(null) == null);
		Assert.Equal(Host.Windows.IndexOf(moved), (int)Module1.GetSafeHwnd((CWnd*)window));
		moved.Check = 1;
		Assert.Equal(1, Module1.GetCheck((CButton*)window));
		moved.ItemCount = 2;
		// With two items, index 1 is accepted and returned. Index 2 is out of range, so it returns
		// -1 and also clears the selection to -1.
		Assert.Equal(1, Module1.SetCurSel((CComboBox*)window, 1));
		Assert.Equal(-1, Module1.SetCurSel((CComboBox*)window, 2));
		Assert.Equal(-1, moved.Selection);

		byte* progress = Host.CreateWindow(sizeof(CBCGPProgressDlgEx));
		*(int*)(progress + 2768) = 77;
		Assert.Equal(77, Module1.GetProgressBarHwnd((CBCGPProgressDlgEx*)progress));

		byte* button = Host.CreateWindow(sizeof(CButtonFullColour));
		*(int*)(button + 1920) = 0x0000FF;
		*(int*)(button + 1924) = 0x00FF00;
		CDC dc = default;
		CRect client = new CRect { right = 80, bottom = 24 };
		Module1.DrawButtonContent((CButtonFullColour*)button, &dc, &client);
		Assert.Equal(0x0000FFu, dc.m_fillColour);
		Assert.Equal(80, dc.m_fillRect.right);
		Host.Window(button).Check = 1;
		Module1.DrawButtonContent((CButtonFullColour*)button, &dc, &client);
		Assert.Equal(0x00FF00u, dc.m_fillColour);
	}

	[Fact]
	public void ClassInfoAndTeardown()
	{
		CRuntimeClass*[] classes = { Module1.GetEditExBaseClass(), Module1.GetAbout365BaseClass(), Module1.GetEditEx1BaseClass(), Module1.GetNewRegistrationUrlBaseClass(), Module1.GetPleaseWaitBaseClass(), Module1.GetGridCtrlExBaseClass(), Module1.GetDialogRuntimeClass(), Module1.GetRecoveryRuntimeClass(), Module1.GetReportRuntimeClass(), Module1.GetNewRegRuntimeClass(), Module1.GetComboRuntimeClass(), Module1.GetVisualRuntimeClass() };
		string[] names = new string[classes.Length];
		for (int i = 0; i < classes.Length; i++)
		{
			names[i] = Marshal.PtrToStringAnsi((System.IntPtr)classes[i]->m_lpszClassName);
		}
		// Ten of the twelve classes report CWnd; only the last two carry other names.
		Assert.Equal(Enumerable.Repeat("CWnd", 10).Concat(new[] { "CBCGPGridItem", "CBCGPVisualManager2013" }), names);

		// Each dialog's message map is its own, linked to the dialog base's.
		AFX_MSGMAP*[] maps = { Module1.GetMigrationMessageMap(null), Module1.GetWelcomeMessageMap(null), Module1.GetRecoveryMessageMap(null), Module1.GetSourceTargetMessageMap(null), Module1.GetRegistrationMessageMap(null), Module1.GetMessageMap((CDlg365Filters*)null), Module1.GetMessageMap((CDlgAbout365*)null), Module1.GetMessageMap((CDlgMailBoxSelection*)null), Module1.GetMessageMap((CDlgNewRegistrationURL*)null), Module1.GetMessageMap((CDlgPleaseWaitDlg*)null) };
		// The set holds addresses, so a count of 10 shows no two dialogs share a map.
		var distinct = new System.Collections.Generic.HashSet<long>();
		foreach (AFX_MSGMAP* map in maps)
		{
			distinct.Add((long)map);
			// The base-map getter is called through the map's stored function pointer.
			Assert.True(((delegate*<AFX_MSGMAP*>)map->pfnGetBaseMap)() == Module1.GetDialogBaseMessageMap());
		}
		Assert.Equal(10, distinct.Count);

		byte*[] windows = new byte*[7];
		for (int i = 0; i < windows.Length; i++)
		{
			// 2772 bytes covers the largest offset used here, the int at 2768, since 2768 + 4 =
			// 2772.
			windows[i] = Host.CreateWindow(2772);
		}
		Module1.DestroyButtonFullColour((CButtonFullColour*)windows[0]);
		Module1.DestroyEditEx((CBCGPEditEx*)windows[1]);
		Module1.DestroyEditEx1((CBCGPEditEx1*)windows[2]);
		Module1.DestroyExplorer((CExplorer1*)windows[3]);
		Module1.DestroyProgressDlgEx((CBCGPProgressDlgEx*)windows[4]);
		Module1.DestroyReportCtrlEx((CBCGPReportCtrlEX*)windows[5]);
		Module1.DestroyListCtrlEx((CBCGPListCtrlEx*)windows[6]);
		foreach (byte* window in windows)
		{
			Assert.True(Host.Window(window).Destroyed);
		}
		// Passing null to the combo resets and freeing a fresh 16-byte block must both finish
		// without throwing.
		Module1.ResetComboItem(null);
		Module1.ResetComboItemEx(null);
		Module1.FreeObject(Module1.AllocObject(16));

		System.Reflection.MethodInfo method = typeof(Module1).GetMethod("GetGridFlag", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
		// The metadata token of the private GetGridFlag, passed as a pointer, must resolve to that
		// method's own native entry point.
		Assert.Equal(method.MethodHandle.GetFunctionPointer(), (System.IntPtr)Module1.ResolveMethodPointer((delegate*<void*>)method.MetadataToken));
	}
}
