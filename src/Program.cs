using System.Collections.Generic;
using Aspose.Email;
using Microsoft.Exchange.WebServices.Data;

namespace _365_TO_PST
{
  // The rest of the program that the module calls.
  internal partial class Module1
  {
    // The program's globals. Native code keeps their addresses in 4-byte slots, so they live in
    // low memory; RegisterExitHandlerA and D end them.
    internal static readonly unsafe CKernelForPstPasswordApp* theApp = (CKernelForPstPasswordApp*) Module1.@new(1140U);
    internal static readonly unsafe std._Tree* g_pStringMap = Module1.TreeConstruct((std._Tree*) Module1.@new(8U));

    internal static unsafe void DestroyApp() => Module1.AppDestroyMembers(Module1.theApp);

    internal static unsafe void DestroyGenericCategory() => Module1.GenericErrorCategoryDestructor(Module1.GenericCategory());

    internal static unsafe void DestroySystemCategory() => Module1.SystemErrorCategoryDestructor(Module1.SystemCategory());

    internal static unsafe void DestroyStringMap() => Module1.TreeTidy(Module1.g_pStringMap);

    // The dialog templates, in their plainest form: the ids of the controls that each dialog's
    // DoDataExchange binds.
    internal static readonly int[] IDD_WELCOME_SCREEN = { 1038, 1001, 1002 };
    internal static readonly int[] IDD_RECOVERY_PROGRESS = { 1003, 1, 1001, 1023, 1002, 1061 };
    internal static readonly int[] IDD_SAVE_AS = { 1069, 1066, 1067, 1041 };
    internal static readonly int[] IDD_SHOW_GROUP_OPTIONS = { 1052 };
    internal static readonly int[] IDD_SOURCE_TARGET_MAPPING = { 2, 1, 1053 };
    internal static readonly int[] IDD_NEW_REGISTRATION_ONLINE = { 3, 1, 1048, 1045, 1046 };
    // The migration dialog's template is not part of the module: only its corner button is known,
    // given the id of the welcome screen's own bottom-right button.
    internal const int IDC_CORNER_BUTTON = 1001;
    internal static readonly int[] IDD_PST_TO_365_MIGRATION = { IDC_CORNER_BUTTON };

    // Each class's message map: its base class's map and its own entries. Of the handlers, the
    // module holds only the welcome screen's ON_WM_SIZE.
    private static readonly unsafe AFX_MSGMAP* s_pWelcomeScreenMessageMap = Module1.AfxMessageMap(&Module1.CBCGPDialogGetThisMessageMap, new AFX_MSGMAP_ENTRY { nMessage = 5U, nSig = Module1.AfxSig_vwii, pfn = (void*) (delegate*<CDlgPstTo365WelcomeScreen*, uint, int, int, void>) &Module1.WelcomeScreenOnSize });
    private static readonly unsafe AFX_MSGMAP* s_pRecoveryProgressMessageMap = Module1.AfxMessageMap(&Module1.CBCGPDialogGetThisMessageMap);
    private static readonly unsafe AFX_MSGMAP* s_pSaveAsMessageMap = Module1.AfxMessageMap(&Module1.CBCGPDialogGetThisMessageMap);
    private static readonly unsafe AFX_MSGMAP* s_pShowGroupOptionsMessageMap = Module1.AfxMessageMap(&Module1.CBCGPDialogGetThisMessageMap);
    private static readonly unsafe AFX_MSGMAP* s_pSourceTargetMappingMessageMap = Module1.AfxMessageMap(&Module1.CBCGPDialogGetThisMessageMap);
    private static readonly unsafe AFX_MSGMAP* s_pNewRegistrationMessageMap = Module1.AfxMessageMap(&Module1.CBCGPDialogGetThisMessageMap);
    private static readonly unsafe AFX_MSGMAP* s_pAppMessageMap = Module1.AfxMessageMap(&Module1.CWinAppGetThisMessageMap);

    internal static unsafe AFX_MSGMAP* WelcomeScreenMessageMap() => Module1.s_pWelcomeScreenMessageMap;

    internal static unsafe AFX_MSGMAP* RecoveryProgressMessageMap() => Module1.s_pRecoveryProgressMessageMap;

    internal static unsafe AFX_MSGMAP* SaveAsMessageMap() => Module1.s_pSaveAsMessageMap;

    internal static unsafe AFX_MSGMAP* ShowGroupOptionsMessageMap() => Module1.s_pShowGroupOptionsMessageMap;

    internal static unsafe AFX_MSGMAP* SourceTargetMappingMessageMap() => Module1.s_pSourceTargetMappingMessageMap;

    internal static unsafe AFX_MSGMAP* NewRegistrationMessageMap() => Module1.s_pNewRegistrationMessageMap;

    internal static unsafe AFX_MSGMAP* AppMessageMap() => Module1.s_pAppMessageMap;

    internal static unsafe void PlaceCornerButton(CDlgPstTo365Migration* p)
    {
      // The corner button goes to the bottom-right corner of the client area, 100 by 20 at 10 px
      // from the right and 15 px from the bottom, as the welcome screen places its own button.
      CWnd* pButton = Module1.GetDlgItem((CWnd*) p, IDC_CORNER_BUTTON);
      if (pButton == null)
        return;
      int* rcClient = stackalloc int[4];
      Module1.GetClientRect((HWND__*) *(int*) ((nint) p + 32), (tagRECT*) rcClient);
      Module1.MoveWindow(pButton, rcClient[2] - 110, rcClient[3] - 35, 100, 20, 1);
    }

    internal static unsafe void SetListRowHeight(CDlgRecoveryProgress* p, CListCtrl* pList, int cx, int cy)
    {
      // A list control's rows are as tall as its small images, so an image list of cx by cy,
      // never drawn, makes each row cy pixels tall. 4099 is LVM_SETIMAGELIST, 1 LVSIL_SMALL.
      int hImageList = Module1.ImageList_Create(cx, cy, 0U, 1, 1);
      Module1.SendMessageW((HWND__*) *(int*) ((nint) pList + 32), 4099U, 1U, hImageList);
    }

    internal static unsafe void EraseListHead(std._List_val* p, std._Default_allocator_wrapper* _Al)
    {
      // Every node is erased from the root (the head's link at 4). The head holds no key, so it
      // is freed without FreeListNode, and its slot is cleared.
      std._List_node* pHead = (std._List_node*) *(int*) p;
      Module1.EraseListTree(p, _Al, (std._List_node*) *(int*) ((nint) pHead + 4));
      Module1.delete(pHead, 24U);
      *(int*) p = 0;
    }

    internal static unsafe void EraseTreeHead(std._Tree_scary_val* p, std._Tree_alloc* _Al)
    {
      // The same tidy as EraseListHead, for the tree.
      std._Tree_node* pHead = (std._Tree_node*) *(int*) p;
      Module1.EraseTree(p, _Al, (std._Tree_node*) *(int*) ((nint) pHead + 4));
      Module1.delete(pHead, 24U);
      *(int*) p = 0;
    }

    internal static void AddBunchRecords(
      CCommonAsposeManager pCCommonAsposeManager,
      string strFolderUrl,
      List<MailMessage> strListMessages,
      bool bRead,
      List<Item> strListMessagesReadEWS,
      List<Item> strListMessagesUnreadEWS)
    {
      // The client cannot append while a token for the target tenant is being fetched.
      Module1.CheckAndWaitPtr(pCCommonAsposeManager);
      List<Item> listCreated = pCCommonAsposeManager.m_pTargetClient.AppendMessages(strFolderUrl, strListMessages, bRead);
      (bRead ? strListMessagesReadEWS : strListMessagesUnreadEWS).AddRange(listCreated);
      // The caller only resets the size totals, so the bunch is emptied here.
      strListMessages.Clear();
    }
  }
}
