// The start: does the native side's part. It loads the module, creates the dialogs from their
// templates through the window stand-in and calls the module as the native dialogs do.
using System;
using System.Linq;

internal unsafe static class Program
{
	/// <summary>
	/// Binds one dialog's controls; the dialog comes as raw bytes and each Dialogs entry casts it
	/// to its own struct before calling the module.
	/// </summary>
	internal delegate void Bind(byte* dialog, CDataExchange* pDX);

	/// <summary>
	/// Filters one key message for a dialog; Main adds the results for two keys and prints the sum
	/// as the count swallowed.
	/// </summary>
	internal delegate int Translate(byte* dialog, tagMSG* pMsg);

	// Each dialog as the native side makes it: its object size, template, DDX and key filter.
	internal static readonly (string Name, int Size, int[] Template, Bind Bind, Translate Translate)[] Dialogs =
	{
		("migration", sizeof(CDlgPstTo365Migration), CDlgPstTo365Migration.Template, (d, x) => Module1.BindMigrationControls((CDlgPstTo365Migration*)d, x), (d, m) => Module1.PreTranslateMigrationMessage((CDlgPstTo365Migration*)d, m)),
		("welcome", sizeof(CDlgPstTo365WelcomeScreen), CDlgPstTo365WelcomeScreen.Template, (d, x) => Module1.BindWelcomeControls((CDlgPstTo365WelcomeScreen*)d, x), (d, m) => Module1.PreTranslateWelcomeMessage((CDlgPstTo365WelcomeScreen*)d, m)),
		("recovery", sizeof(CDlgRecoveryProgress), CDlgRecoveryProgress.Template, (d, x) => Module1.BindRecoveryControls((CDlgRecoveryProgress*)d, x), (d, m) => Module1.PreTranslateRecoveryMessage((CDlgRecoveryProgress*)d, m)),
		("source/target", sizeof(CDlgSourceTargetMapping), CDlgSourceTargetMapping.Template, (d, x) => Module1.BindSourceTargetControls((CDlgSourceTargetMapping*)d, x), (d, m) => Module1.PreTranslateSourceTargetMessage((CDlgSourceTargetMapping*)d, m)),
		("registration", sizeof(CNewRegistrationOnline), CNewRegistrationOnline.Template, (d, x) => Module1.BindRegistrationControls((CNewRegistrationOnline*)d, x), (d, m) => Module1.PreTranslateRegistrationMessage((CNewRegistrationOnline*)d, m)),
		("filters", sizeof(CDlg365Filters), CDlg365Filters.Template, (d, x) => Module1.DoDataExchange((CDlg365Filters*)d, x), null),
		("about", sizeof(CDlgAbout365), CDlgAbout365.Template, (d, x) => Module1.DoDataExchange((CDlgAbout365*)d, x), null),
		("mailbox", sizeof(CDlgMailBoxSelection), CDlgMailBoxSelection.Template, (d, x) => Module1.DoDataExchange((CDlgMailBoxSelection*)d, x), (d, m) => Module1.PreTranslateMessage((CDlgMailBoxSelection*)d, m)),
		("registration URL", sizeof(CDlgNewRegistrationURL), CDlgNewRegistrationURL.Template, (d, x) => Module1.DoDataExchange((CDlgNewRegistrationURL*)d, x), (d, m) => Module1.PreTranslateMessage((CDlgNewRegistrationURL*)d, m)),
		("please wait", sizeof(CDlgPleaseWaitDlg), CDlgPleaseWaitDlg.Template, (d, x) => Module1.DoDataExchange((CDlgPleaseWaitDlg*)d, x), (d, m) => Module1.PreTranslateMessage((CDlgPleaseWaitDlg*)d, m))
	};

	// Creates the dialog with its template's children and binds its controls.
	internal static byte* Create(string name)
	{
		// First throws if no entry has this name; the names in Dialogs are distinct, so each name
		// finds exactly one entry.
		var type = Dialogs.First(t => t.Name == name);
		// The dialog object is zeroed, its window handle is at +32, and each template id gets a
		// child window whose parent is that handle.
		byte* dialog = Host.CreateDialog(type.Size, type.Template);
		// The dialog itself serves as the CWnd, because DDX_Control finds children through the
		// handle at +32 of m_pDlgWnd; m_bSaveAndValidate is left 0.
		CDataExchange dx = new CDataExchange { m_pDlgWnd = (CWnd*)dialog };
		type.Bind(dialog, &dx);
		return dialog;
	}

	private static void Main()
	{
		// Touching Module1 loads the module: its start-up chain runs and the app object is made.
		Console.WriteLine("module loaded, app object at 0x{0:x}", (long)Module1.theApp);
		foreach (var type in Dialogs)
		{
			byte* dialog = Create(type.Name);
			string keys = "no key filter";
			if (type.Translate != null)
			{
				// Only wParam is set: 27 and 9 are the Windows key codes of Escape and Tab.
				tagMSG escape = new tagMSG { wParam = 27 };
				tagMSG tab = new tagMSG { wParam = 9 };
				// The two ints are added before the string is joined, so results of 1 and 0 print
				// as "1 of 2 keys swallowed".
				keys = type.Translate(dialog, &escape) + type.Translate(dialog, &tab) + " of 2 keys swallowed";
			}
			switch (type.Name)
			{
			case "filters":
				// Message 241 with wParam 1 sets the host window's Check to 1 for three filters
				// children, so the group updates below run with those boxes checked.
				foreach (int id in new[] { 1012, 1015, 1033 })
				{
					// If DDX attached no member to the id, GetDlgItem gives the child's own
					// object, whose +32 holds the same handle.
					Module1.SendMessageW(*(HWND__**)((byte*)Module1.GetDlgItem((CWnd*)dialog, id) + 32), 241u, 1u, 0);
				}
				Module1.UpdateFirstFilterGroup((CDlg365Filters*)dialog);
				Module1.UpdateSecondFilterGroup((CDlg365Filters*)dialog);
				Module1.UpdateThirdFilterGroup((CDlg365Filters*)dialog);
				break;
			case "mailbox":
				Module1.UncheckImap((CDlgMailBoxSelection*)dialog);
				Module1.CheckImap((CDlgMailBoxSelection*)dialog);
				// Gives list child 1030 three items before all are selected; the host answers
				// item-count requests from this field.
				Host.Child(dialog, 1030).ItemCount = 3;
				Module1.SelectAllMailBoxes((CDlgMailBoxSelection*)dialog);
				break;
			case "please wait":
				Module1.OnInitPleaseWaitDialog((CDlgPleaseWaitDlg*)dialog);
				Module1.OnTimer((CDlgPleaseWaitDlg*)dialog, 1u);
				Module1.OnTimer((CDlgPleaseWaitDlg*)dialog, 1u);
				break;
			}
			// Find returns the first window with this parent and id, so each template id maps to
			// the child made for it.
			HostWindow[] children = type.Template.Select(id => Host.Child(dialog, id)).ToArray();
			// An id counts as bound when its window's Object lies inside this dialog's bytes,
			// which DDX_Control makes true. Every template has at least one id, so Max always has
			// a value; item checks count only non-zero SetCheck values.
			Console.WriteLine("{0}: {1} of {2} ids bound, {3}, {4} controls enabled, {5} items checked, progress {6}",
				type.Name, children.Count(c => c.Object >= dialog && c.Object < dialog + type.Size), children.Length, keys,
				children.Count(c => c.Enabled), children.Sum(c => c.ItemChecks.Values.Count(v => v != 0)), children.Max(c => c.Position));
		}
		// The queued cleanups run when the process exits.
	}
}
