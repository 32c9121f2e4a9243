// The start: does the native side's part. It loads the module, creates the dialogs from their
// templates through the window stand-in and calls the module as the native dialogs do.
using System;
using System.Linq;

internal unsafe static class Program
{
	private delegate void Bind(byte* dialog, CDataExchange* pDX);

	private delegate int Translate(byte* dialog, tagMSG* pMsg);

	private delegate void Handlers(byte* dialog);

	private static void Main()
	{
		// Touching Module1 loads the module: its start-up chain runs and the app object is made.
		Console.WriteLine("module loaded, app object at 0x{0:x}", (long)Module1.theApp);
		Run("migration", sizeof(CDlgPstTo365Migration), CDlgPstTo365Migration.Template, (d, x) => Module1.BindMigrationControls((CDlgPstTo365Migration*)d, x), (d, m) => Module1.PreTranslateMigrationMessage((CDlgPstTo365Migration*)d, m), null);
		Run("welcome", sizeof(CDlgPstTo365WelcomeScreen), CDlgPstTo365WelcomeScreen.Template, (d, x) => Module1.BindWelcomeControls((CDlgPstTo365WelcomeScreen*)d, x), (d, m) => Module1.PreTranslateWelcomeMessage((CDlgPstTo365WelcomeScreen*)d, m), null);
		Run("recovery", sizeof(CDlgRecoveryProgress), CDlgRecoveryProgress.Template, (d, x) => Module1.BindRecoveryControls((CDlgRecoveryProgress*)d, x), (d, m) => Module1.PreTranslateRecoveryMessage((CDlgRecoveryProgress*)d, m), null);
		Run("source/target", sizeof(CDlgSourceTargetMapping), CDlgSourceTargetMapping.Template, (d, x) => Module1.BindSourceTargetControls((CDlgSourceTargetMapping*)d, x), (d, m) => Module1.PreTranslateSourceTargetMessage((CDlgSourceTargetMapping*)d, m), null);
		Run("registration", sizeof(CNewRegistrationOnline), CNewRegistrationOnline.Template, (d, x) => Module1.BindRegistrationControls((CNewRegistrationOnline*)d, x), (d, m) => Module1.PreTranslateRegistrationMessage((CNewRegistrationOnline*)d, m), null);
		Run("filters", sizeof(CDlg365Filters), CDlg365Filters.Template, (d, x) => Module1.DoDataExchange((CDlg365Filters*)d, x), null, d =>
		{
			Module1.SendMessageW(*(HWND__**)((byte*)Module1.bcw((CWnd*)d, 1012) + 32), 241u, 1u, 0);
			Module1.SendMessageW(*(HWND__**)((byte*)Module1.bcw((CWnd*)d, 1015) + 32), 241u, 1u, 0);
			Module1.SendMessageW(*(HWND__**)((byte*)Module1.bcw((CWnd*)d, 1033) + 32), 241u, 1u, 0);
			Module1.UpdateFirstFilterGroup((CDlg365Filters*)d);
			Module1.UpdateSecondFilterGroup((CDlg365Filters*)d);
			Module1.UpdateThirdFilterGroup((CDlg365Filters*)d);
		});
		Run("about", sizeof(CDlgAbout365), CDlgAbout365.Template, (d, x) => Module1.DoDataExchange((CDlgAbout365*)d, x), null, null);
		Run("mailbox", sizeof(CDlgMailBoxSelection), CDlgMailBoxSelection.Template, (d, x) => Module1.DoDataExchange((CDlgMailBoxSelection*)d, x), (d, m) => Module1.PreTranslateMessage((CDlgMailBoxSelection*)d, m), d =>
		{
			Module1.UncheckImap((CDlgMailBoxSelection*)d);
			Module1.CheckImap((CDlgMailBoxSelection*)d);
			Host.Child(d, 1030).ItemCount = 3;
			Module1.SelectAllMailBoxes((CDlgMailBoxSelection*)d);
		});
		Run("registration URL", sizeof(CDlgNewRegistrationURL), CDlgNewRegistrationURL.Template, (d, x) => Module1.DoDataExchange((CDlgNewRegistrationURL*)d, x), (d, m) => Module1.PreTranslateMessage((CDlgNewRegistrationURL*)d, m), null);
		Run("please wait", sizeof(CDlgPleaseWaitDlg), CDlgPleaseWaitDlg.Template, (d, x) => Module1.DoDataExchange((CDlgPleaseWaitDlg*)d, x), (d, m) => Module1.PreTranslateMessage((CDlgPleaseWaitDlg*)d, m), d =>
		{
			Module1.OnInitPleaseWaitDialog((CDlgPleaseWaitDlg*)d);
			Module1.OnTimer((CDlgPleaseWaitDlg*)d, 1u);
			Module1.OnTimer((CDlgPleaseWaitDlg*)d, 1u);
		});
		// The queued cleanups run when the process exits.
	}

	private static void Run(string name, int size, int[] template, Bind bind, Translate translate, Handlers handlers)
	{
		byte* dialog = Host.CreateDialog(size, template);
		CDataExchange dx = new CDataExchange { m_pDlgWnd = (CWnd*)dialog };
		bind(dialog, &dx);
		string swallowed = "no key filter";
		if (translate != null)
		{
			tagMSG escape = new tagMSG { wParam = 27 };
			tagMSG tab = new tagMSG { wParam = 9 };
			swallowed = translate(dialog, &escape) + translate(dialog, &tab) + " of 2 keys swallowed";
		}
		handlers?.Invoke(dialog);
		HostWindow[] children = template.Select(id => Host.Child(dialog, id)).ToArray();
		Console.WriteLine("{0}: {1} of {2} ids bound, {3}, {4} controls enabled, {5} items checked, progress {6}",
			name, children.Count(c => c.Object >= dialog && c.Object < dialog + size), template.Length, swallowed,
			children.Count(c => c.Enabled), children.Sum(c => c.ItemChecks.Values.Count(v => v != 0)), children.Max(c => c.Position));
	}
}
