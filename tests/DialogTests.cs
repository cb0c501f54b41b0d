/*
 * Drives the dialogs through the window table. Each test allocates a dialog object of its class's
 * size, creates its window with one child per template id, and binds the member controls through
 * DoDataExchange. It then reads back control ids, rectangles, modal results and the messages a
 * window procedure received.
 */
using _365_TO_PST;
using Xunit;

public unsafe class DialogTests
{
  [Fact]
  public void WelcomeScreenBindsFiltersKeysAndLaysOutOnSize()
  {
    // Only the welcome screen gets its message map, so that the WM_SIZE sent below reaches its
    // handler through AfxDispatch. The other dialogs pass null.
    var p = (CDlgPstTo365WelcomeScreen*) Native.Dialog(11040, Module1.IDD_WELCOME_SCREEN, Module1.WelcomeScreenGetMessageMap(null), out CDataExchange* pDX);
    Module1.WelcomeScreenDoDataExchange(p, pDX);
    // Ids reads the window id of the CWnd at each offset, so equality with the template means each
    // member control took the template's id, in order.
    Assert.Equal(Module1.IDD_WELCOME_SCREEN, Native.Ids(p, 4584, 4728, 7880));
    // A Return key-down is swallowed; a click with wParam 13 goes to the base.
    Assert.Equal(1, Module1.WelcomeScreenPreTranslateMessage(p, Native.Msg(256, 13)));
    // Message 513 is not a key-down (256), so it is not taken even with wParam 13.
    Assert.Equal(0, Module1.WelcomeScreenPreTranslateMessage(p, Native.Msg(513, 13)));
    // WM_SIZE for 500 by 400 through the message map, in each mode.
    byte* pFlags = (byte*) p + 11036;
    int[] Size(int nMode, byte bOnlyButton, byte bLower)
    {
      Native.SetInt(p, 4724, nMode);
      pFlags[0] = bOnlyButton;
      pFlags[1] = bLower;
      // The lParam packs the width 500 in its low word and the height 400 in its high word;
      // AfxDispatch splits them back into cx and cy.
      Module1.SendMessageW((HWND__*) Native.Int(p, 32), 5U, 0U, 500 | 400 << 16);
      // Returns the control at offset 4728 as x, y, width, height.
      return Native.Rect(Native.WindowAt(p, 4728));
    }
    Assert.Equal(new[] { 430, 360, 60, 20 }, Size(0, 1, 0));
    Assert.Equal(new[] { 390, 365, 100, 20 }, Size(2, 0, 0));
    Assert.Equal(new[] { 175, 365, 200, 20 }, Native.Rect(Native.WindowAt(p, 7880)));
    // With the lower flag set, the button moves up to y 220 while the control at 7880 moves down
    // to y 370.
    Assert.Equal(new[] { 430, 220, 60, 20 }, Size(0, 0, 1));
    Assert.Equal(new[] { 175, 370, 200, 20 }, Native.Rect(Native.WindowAt(p, 7880)));
  }

  [Fact]
  public void OtherDialogsBindTheirControlsAndEndWithOkOrCancel()
  {
    var pProgress = (CDlgRecoveryProgress*) Native.Dialog(15372, Module1.IDD_RECOVERY_PROGRESS, null, out CDataExchange* pDX);
    Module1.RecoveryProgressDoDataExchange(pProgress, pDX);
    Assert.Equal(Module1.IDD_RECOVERY_PROGRESS, Native.Ids(pProgress, 4584, 5600, 8752, 11936, 12144, 15336));
    // The progress list's rows are 44 px tall: its small-image list is 1 by 44.
    Module1.RecoveryProgressSetupListControl(pProgress);
    // ImageList_Create returns the list's 1-based position, so 1 is subtracted to index
    // ImageLists; type 1 is the list read as the small-image list.
    Assert.Equal(new[] { 1, 44 }, Window.ImageLists[Native.WindowAt(pProgress, 4584).ImageListByType[1U] - 1]);

    var pSaveAs = (CDlgSaveAs*) Native.Dialog(8036, Module1.IDD_SAVE_AS, null, out pDX);
    Module1.SaveAsDoDataExchange(pSaveAs, pDX);
    Assert.Equal(Module1.IDD_SAVE_AS, Native.Ids(pSaveAs, 4592, 4720, 7872, 8000));
    var pGroup = (CDlgShowGroupOptions*) Native.Dialog(4620, Module1.IDD_SHOW_GROUP_OPTIONS, null, out pDX);
    Module1.ShowGroupOptionsDoDataExchange(pGroup, pDX);
    Assert.Equal(Module1.IDD_SHOW_GROUP_OPTIONS, Native.Ids(pGroup, 4584));

    // Source/target mapping leaves keys to the base, which ends it with IDOK on Return.
    var pMapping = (CDlgSourceTargetMapping*) Native.Dialog(10924, Module1.IDD_SOURCE_TARGET_MAPPING, null, out pDX);
    Module1.SourceTargetMappingDoDataExchange(pMapping, pDX);
    Assert.Equal(Module1.IDD_SOURCE_TARGET_MAPPING, Native.Ids(pMapping, 4584, 7736, 10888));
    Assert.Equal(1, Module1.SourceTargetMappingPreTranslateMessage(pMapping, Native.Msg(256, 13)));
    // The base PreTranslateMessage set the window's modal result to 1 for Return.
    Assert.Equal(1, Native.WindowAt(pMapping).nModalResult);

    var pRegistration = (CNewRegistrationOnline*) Native.Dialog(15820, Module1.IDD_NEW_REGISTRATION_ONLINE, null, out pDX);
    Module1.NewRegistrationDoDataExchange(pRegistration, pDX);
    Assert.Equal(Module1.IDD_NEW_REGISTRATION_ONLINE, Native.Ids(pRegistration, 4584, 7728, 10880, 11392, 15784));
    // Each call overwrites the same modal result, so the later OK replaces the earlier Cancel.
    Module1.NewRegistrationOnCancel(pRegistration);
    Assert.Equal(2, Native.WindowAt(pRegistration).nModalResult);
    Module1.NewRegistrationOnOK(pRegistration);
    Assert.Equal(1, Native.WindowAt(pRegistration).nModalResult);
  }

  [Fact]
  public void MigrationDialogPlacesItsCornerButtonAndPassesNonClientClicks()
  {
    var p = (CDlgPstTo365Migration*) Native.Dialog(4584, Module1.IDD_PST_TO_365_MIGRATION, null, out _);
    uint[] received = null;
    // Replaces the dialog window's procedure, so whatever DefWindowProc passes on is captured in
    // received.
    Native.WindowAt(p).pfnWndProc = (nMessage, wParam, lParam) => { received = new[] { nMessage, wParam, (uint) lParam }; return 0; };
    // The dialog is sized first, because the corner button is placed from it. The expected 490,
    // 365 is 600 minus 110 and 400 minus 35, the same offsets as the welcome screen's 100-wide
    // button at 390, 365 for 500 by 400.
    Module1.MoveWindow((CWnd*) p, 0, 0, 600, 400, 1);
    Module1.InitMigrationDlgCornerButton(p);
    Assert.Equal(new[] { 490, 365, 100, 20 }, Native.Rect(Native.WindowAt(Module1.GetDlgItem((CWnd*) p, Module1.IDC_CORNER_BUTTON))));
    // The non-client click must reach the window procedure as message 161 with the hit-test and
    // lParam unchanged.
    Module1.OnNcLButtonDownMigrationDlg(p, 20U, 0x00200010);
    Assert.Equal(new[] { 161U, 20U, 0x00200010U }, received);
  }

  [Fact]
  public void SpinBuddyAndScrollBarKeysGoThroughTheirWindows()
  {
    var pSpin = (CSpinButtonCtrl*) Native.New(36);
    Native.SetInt(pSpin, 32, Module1.CreateWindowW(0, 0, null));
    CWnd* pFirst = Module1.FromHandle(Module1.CreateWindowW(0, 0, null)), pSecond = Module1.FromHandle(Module1.CreateWindowW(0, 0, null));
    // The first buddy is null: hBuddy starts at 0 and handles start at 1, so FromHandle(0) finds
    // no window. Each later call returns the buddy set by the call before it.
    Assert.True(Module1.SpinSetBuddy(pSpin, pFirst) == null);
    Assert.True(Module1.SpinSetBuddy(pSpin, pSecond) == pFirst);
    Assert.True(Module1.SpinSetBuddy(pSpin, null) == pSecond);

    // The wrapper's buddy window at 0 claims keys through bit 0x10000 of its answer to 4151.
    byte* pWrapper = Native.New(164);
    int nAnswer = 65536;
    // The scroll bar sits at offset 128 of the wrapper, so the handle at 160 is its own window
    // (128 + 32). The wrapper's window at offset 32 answers message 4151 with nAnswer.
    Native.SetInt(pWrapper, 32, Module1.CreateWindowW(0, 0, (nMessage, wParam, lParam) => nMessage == 4151U ? nAnswer : 0));
    Native.SetInt(pWrapper, 160, Module1.CreateWindowW(0, 0, null));
    var pScrollBar = (CBCGPInternalScrollBarWrapper.CScrollBarWrapper*) (pWrapper + 128);
    Assert.Equal(0, Module1.ScrollBarWrapperWindowProc(pScrollBar, 4151U, 0U, 0));
    // A key-down counts as handled only while bit 0x10000 is set in the answer; other messages
    // give 0 either way.
    Assert.Equal(1, Module1.ScrollBarWrapperWindowProc(pScrollBar, 256U, 40U, 0));
    Assert.Equal(0, Module1.ScrollBarWrapperWindowProc(pScrollBar, 512U, 0U, 0));
    nAnswer = 1;
    Assert.Equal(0, Module1.ScrollBarWrapperWindowProc(pScrollBar, 256U, 40U, 0));
  }
}
