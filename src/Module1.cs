/*
 * Static helpers that act on native dialog, container and runtime objects through raw pointers and
 * fixed byte offsets. Dialog helpers bind controls in DoDataExchange, swallow Return and Escape
 * key-downs, and place buttons when the dialog is resized. List and tree helpers build self-linked
 * head nodes, allocate 24-byte nodes and free them recursively. Other helpers write credentials to
 * XML and strings to the registry, compare and subtract date values, and write digits into a
 * buffer. Mail helpers add messages to read and unread lists with running byte totals, and send a
 * list to AddBunchRecords once it holds more than 20 items.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using Aspose.Email;
using Microsoft.Exchange.WebServices.Data;

namespace _365_TO_PST
{
  internal partial class Module1
  {
    /// <summary>
    /// Casts the migration dialog to its base dialog type so the shared non-client click handler
    /// can be used.
    /// </summary>
    internal static unsafe void OnNcLButtonDownMigrationDlg(CDlgPstTo365Migration* p, uint nID, int lParam) => Module1.OnNcLButtonDown((CBCGPDialog*) p, nID, lParam);

    internal static unsafe void InitMigrationDlgCornerButton(CDlgPstTo365Migration* p) => Module1.PlaceCornerButton(p);

    /// <summary>
    /// Writes the three credential strings as Base64 text into an XML file. Example:
    /// strExecutableName "Tool", bIsSource false and strPath "C:\Data" give
    /// "C:\Data\Cred_Tool\Destination_Tool.xml". The Cred_ folder must already exist, because
    /// XElement.Save does not create directories and throws if the folder is missing.
    /// </summary>
    internal static unsafe void SaveCredentialsToXml(
      CDlgPstTo365Migration* p,
      CDlgPstTo365Migration.Cred_Details* objCredentials,
      string strExecutableName,
      [MarshalAs(UnmanagedType.U1)] bool bIsSource,
      string strPath)
    {
      // The tenant, client and secret strings sit in three consecutive 4-byte slots of the
      // credential record, at offsets 0, 4 and 8.
      string strTenantId = new string(Module1.GetString((ATL.CSimpleStringW*) objCredentials));
      string strClientId = new string(Module1.GetString((ATL.CSimpleStringW*) ((nint) objCredentials + 4)));
      string strClientSecret = new string(Module1.GetString((ATL.CSimpleStringW*) ((nint) objCredentials + 8)));
      // Each value is turned into the Base64 text of its UTF-8 bytes, so "ab" is stored as "YWI=".
      XElement xmlCredentials = new XElement("Credentials", new XElement("TenantId", Convert.ToBase64String(Encoding.UTF8.GetBytes(strTenantId))), new XElement("ClientId", Convert.ToBase64String(Encoding.UTF8.GetBytes(strClientId))), new XElement("ClientSecret", Convert.ToBase64String(Encoding.UTF8.GetBytes(strClientSecret))));
      string strFileName = "Source_" + strExecutableName + ".xml";
      if (!bIsSource)
        strFileName = "Destination_" + strExecutableName + ".xml";
      string strFilePath = strPath + "\\Cred_" + strExecutableName + "\\" + strFileName;
      xmlCredentials.Save(strFilePath);
    }

    /// <summary>
    /// Frees every node and the head node through EraseListHead, using the pair as both the
    /// container value and its allocator.
    /// </summary>
    internal static unsafe void DestroyListPair(std._Compressed_pair* p) => Module1.EraseListHead((std._List_val*) p, (std._Default_allocator_wrapper*) p);

    /// <summary>
    /// Stores the new self-linked head node in the first 4-byte slot of the pair.
    /// </summary>
    internal static unsafe void InitListHead(std._Compressed_pair* p) => *(int*) p = (int) Module1.BuyListHeadNode((std._Default_allocator_wrapper*) p);

    /// <summary>
    /// Walks the singly linked chain and returns the first node whose data slot at +8 equals
    /// searchValue, or null when none matches. With a null startAfter the walk starts at the list
    /// head stored at p+4. Otherwise it starts at the node linked from startAfter, so startAfter
    /// itself is never matched. When the value appears more than once, the first match after the
    /// start wins.
    /// </summary>
    internal static unsafe __POSITION* FindGridRowPosition(
      CObList* p,
      CBCGPGridRow* searchValue,
      __POSITION* startAfter)
    {
      CObList.CNode* pNode;
      if (startAfter == null)
        pNode = (CObList.CNode*) *(int*) ((nint) p + 4);
      else
        pNode = (CObList.CNode*) *(int*) startAfter;
      while (pNode != null)
      {
        CBCGPGridRow** pData = (CBCGPGridRow**) ((nint) pNode + 8);
        if (pData == null)
        {
          AfxThrowInvalidArgException();
          break;
        }
        if (*pData == searchValue)
          return (__POSITION*) pNode;
        // The first slot of each node holds the next node, and a null link ends the walk.
        pNode = (CObList.CNode*) *(int*) pNode;
      }
      return null;
    }

    /// <summary>
    /// The head node's three link fields at 0, 4 and 8 all point to the node itself, and bytes 12
    /// and 13 are set to 1. Byte 13 is the flag that EraseListTree and IsKeyNotBeforeBound test to
    /// recognise the head and stop there.
    /// </summary>
    internal static unsafe std._List_node* BuyListHeadNode(std._Default_allocator_wrapper* _Al)
    {
      std._List_node* pNode = Module1.AllocateListNodes(_Al, 1U);
      *(int*) pNode = (int) pNode;
      *(int*) ((nint) pNode + 4) = (int) pNode;
      *(int*) ((nint) pNode + 8) = (int) pNode;
      *(sbyte*) ((nint) pNode + 12) = 1;
      *(sbyte*) ((nint) pNode + 13) = 1;
      return pNode;
    }

    /// <summary>
    /// Frees the nodes reachable from _Rootnode. For each node along the chain of links at offset
    /// 0, it first erases the subtree linked at +8 and then frees the node itself, stopping at any
    /// node whose byte 13 is set. Example: if A's +8 link points to B and both of B's links point
    /// to the head, the call frees B, then frees A, then reaches the head and stops. Recursion
    /// depth grows with the depth of the +8 links.
    /// </summary>
    internal static unsafe void EraseListTree(
      std._List_val* p,
      std._Default_allocator_wrapper* _Al,
      std._List_node* _Rootnode)
    {
      if (*(sbyte*) ((nint) _Rootnode + 13) != 0)
        return;
      do
      {
        Module1.EraseListTree(p, _Al, (std._List_node*) *(int*) ((nint) _Rootnode + 8));
        std._List_node* pErased = _Rootnode;
        // The next link is read before the node is freed, because the node's memory is gone after
        // FreeListNode.
        _Rootnode = (std._List_node*) *(int*) _Rootnode;
        Module1.FreeListNode(_Al, pErased);
      }
      while (*(sbyte*) ((nint) _Rootnode + 13) == 0);
    }

    /// <summary>
    /// The CStringW at +16 lives inside the 24-byte block, so it must be destroyed before the block
    /// is released.
    /// </summary>
    internal static unsafe void FreeListNode(std._Default_allocator_wrapper* _Al, std._List_node* _Ptr)
    {
      Module1.Destructor((ATL.CStringW*) ((nint) _Ptr + 16));
      Module1.delete(_Ptr, 24U);
    }

    internal static unsafe std._List_node* AllocateListNodes(
      std._Default_allocator_wrapper* p,
      uint _Count)
    {
      // 178956970 is the largest count for which count * 24 still fits in 32 bits (178956970 * 24
      // = 4294967280). A larger count goes to _Throw_bad_array_new_length before the multiply
      // can wrap.
      if (_Count > 178956970U)
        Module1._Throw_bad_array_new_length();
      // Example: a count of 1 gives 24 bytes through @new, while a count of 200 gives 4800 bytes
      // and goes to AllocateAligned.
      uint nSize = _Count * 24U;
      void* pMemory;
      // A request of 4096 bytes or more takes the AllocateAligned path. A count of zero yields
      // null without allocating.
      if (nSize >= 4096U)
        pMemory = Module1.AllocateAligned(nSize);
      else if (nSize != 0U)
        pMemory = Module1.@new(nSize);
      else
        pMemory = null;
      return (std._List_node*) pMemory;
    }

    /// <summary>
    /// The storage pointer sits at +4. A zero value means nothing was allocated, so nothing is
    /// freed.
    /// </summary>
    internal static unsafe void FreeVectorStorage(std._Vector_val* p)
    {
      uint nFirst = (uint) *(int*) ((nint) p + 4);
      if (nFirst == 0U)
        return;
      Module1.delete((void*) nFirst, 24U);
    }

    internal static unsafe void FreeVectorAlloc(std._Vector_alloc* p) => Module1.FreeVectorStorage((std._Vector_val*) p);

    /// <summary>
    /// Destroys the proxy as a CStringW that starts at offset 0.
    /// </summary>
    internal static unsafe void ReleaseContainerProxy(std._Container_proxy* p) => Module1.Destructor((ATL.CStringW*) p);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsKeyNotBeforeBound(
      std._Compressed_pair* p,
      std._List_node* _Bound,
      ATL.CStringW* _Keyval)
    {
      // Returns false when _Bound is the head node (byte 13 set). Otherwise it returns true when
      // Compare of the key against the node's string at +16 is zero or more, so a key equal to the
      // bound's string counts as not before it.
      return *(sbyte*) ((nint) _Bound + 13) == 0 && Module1.Compare(_Keyval, Module1.GetString((ATL.CSimpleStringW*) ((nint) _Bound + 16))) >= 0;
    }

    /// <summary>
    /// Placement delete: the memory belongs to the caller, so nothing is released.
    /// </summary>
    internal static unsafe void delete(
      void* p,
      void* pPlace,
      d.__clr_placement_new_t tag)
    {
    }

    /// <summary>
    /// Copies nCount raw 4-byte pointer values to or from the archive. Bit 1 of the flags at ar+24
    /// selects loading; when the bit is clear, the values are stored. A non-zero count with a null
    /// array throws before any transfer, while a zero count does nothing.
    /// </summary>
    internal static unsafe void SerializeGridItemPointers(CArchive* ar, CBCGPGridItem** pElements, int nCount)
    {
      if (nCount != 0 && pElements == null)
        AfxThrowInvalidArgException();
      uint nRemaining = (uint) nCount;
      CBCGPGridItem** pItem = pElements;
      if ((*(int*) ((nint) ar + 24) & 1) == 0)
      {
        while (nRemaining > 0U)
        {
          // Chunks hold at most 536870911 elements, so nChunk * 4 = 2147483644 fits in 32 bits and
          // in the int cast used to advance pItem. Example: nCount 3 moves in one chunk of 12
          // bytes.
          uint nChunk = nRemaining < 536870911U ? nRemaining : 536870911U;
          Module1.Write(ar, pItem, nChunk * 4U);
          nRemaining -= nChunk;
          pItem = (CBCGPGridItem**) ((nint) pItem + (int) (nChunk * 4U));
        }
      }
      else
      {
        while (nRemaining > 0U)
        {
          uint nChunk = nRemaining < 536870911U ? nRemaining : 536870911U;
          uint nBytes = nChunk * 4U;
          // A short read throws an archive exception with cause 3 instead of leaving part of the
          // array unfilled.
          if (Module1.Read(ar, pItem, nBytes) != nBytes)
          {
            AfxThrowArchiveException(3, 0);
            break;
          }
          nRemaining -= nChunk;
          pItem = (CBCGPGridItem**) ((nint) pItem + (int) (nChunk * 4U));
        }
      }
    }

    /// <summary>
    /// Resets the four count and size fields, then deletes the block at +20. The pointer is cleared
    /// afterwards so the table does not keep the address of released memory.
    /// </summary>
    internal static unsafe void RemoveAllHashNodes(CBCGPStringHashTable* p)
    {
      *(int*) ((nint) p + 12) = 0;
      *(int*) ((nint) p + 16) = 0;
      *(int*) ((nint) p + 8) = 0;
      *(int*) ((nint) p + 4) = 0;
      Module1.delete(*(int*) ((nint) p + 20));
      *(int*) ((nint) p + 20) = 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsDateBefore(ATL.COleDateTime* p, ATL.COleDateTime* date)
    {
      // A non-zero status at +8 on either date makes the result false, even when the two values
      // would otherwise compare.
      if (*(int*) ((nint) p + 8) != 0 || *(int*) ((nint) date + 8) != 0)
        return false;
      double dThis = *(double*) p;
      // Values at or below this small negative threshold are reflected around their day so that
      // larger values mean later times. Example: -1.25 has ceiling -1, giving -1 - (-0.25) =
      // -0.75.
      if (dThis <= -5.787037037037037E-06)
      {
        double dCeiling = Math.Ceiling(dThis);
        dThis = dCeiling - (dThis - dCeiling);
      }
      double dOther = *(double*) date;
      if (dOther <= -5.787037037037037E-06)
      {
        double dCeiling = Math.Ceiling(dOther);
        dOther = dCeiling - (dOther - dCeiling);
      }
      return dThis < dOther;
    }

    /// <summary>
    /// Writes this date minus the other date, in days, into s and returns s. Both values go through
    /// the same negative-date reflection as IsDateBefore. The input statuses are not read here.
    /// Example: 2.5 minus 1.0 gives a span of 1.5 with status 0.
    /// </summary>
    internal static unsafe ATL.COleDateTimeSpan* SubtractDates(
      ATL.COleDateTime* p,
      ATL.COleDateTimeSpan* s,
      ATL.COleDateTime* date)
    {
      double dThis = *(double*) p;
      if (dThis <= -5.787037037037037E-06)
      {
        double dCeiling = Math.Ceiling(dThis);
        dThis = dCeiling - (dThis - dCeiling);
      }
      double dOther = *(double*) date;
      if (dOther <= -5.787037037037037E-06)
      {
        double dCeiling = Math.Ceiling(dOther);
        dOther = dCeiling - (dOther - dCeiling);
      }
      double dSpan = dThis - dOther;
      *(double*) s = dSpan;
      *(int*) ((nint) s + 8) = 0;
      // A span outside plus or minus 3615897 days gets status 1; any span inside that range keeps
      // status 0.
      if (dSpan < -3615897.0 || dSpan > 3615897.0)
        *(int*) ((nint) s + 8) = 1;
      return s;
    }

    internal static unsafe CRuntimeClass* WelcomeScreenGetBaseClass() => Module1.CBCGPDialogClass();

    internal static unsafe void WelcomeScreenDoDataExchange(CDlgPstTo365WelcomeScreen* p, CDataExchange* pDX)
    {
      // DDX_Control ties each control ID to the CWnd member at the given offset within the dialog.
      Module1.DDX_Control(pDX, 1038, (CWnd*) ((nint) p + 4584));
      Module1.DDX_Control(pDX, 1001, (CWnd*) ((nint) p + 4728));
      Module1.DDX_Control(pDX, 1002, (CWnd*) ((nint) p + 7880));
    }

    internal static unsafe AFX_MSGMAP* WelcomeScreenGetMessageMap(CDlgPstTo365WelcomeScreen* p) => Module1.WelcomeScreenMessageMap();

    internal static unsafe int WelcomeScreenPreTranslateMessage(CDlgPstTo365WelcomeScreen* p, tagMSG* pMsg)
    {
      // Only a key-down (256) of Return (13) or Escape (27) is swallowed, so the dialog does not
      // close. Any other message, such as a click or timer whose wParam is 13 or 27, goes to the
      // base handler.
      uint nKey = *(int*) ((nint) pMsg + 4) == 256 ? (uint) *(int*) ((nint) pMsg + 8) : 0U;
      switch (nKey)
      {
        case 13:
        case 27:
          return 1;
        default:
          return Module1.PreTranslateMessage((CBCGPDialog*) p, pMsg);
      }
    }

    internal static unsafe void WelcomeScreenOnSize(
      CDlgPstTo365WelcomeScreen* p,
      uint nType,
      int cx,
      int cy)
    {
      // The base dialog handles the resize first, and then buttons 1001 and the control at +7880
      // are placed from the new client size.
      Module1.OnSize((CBCGPDialog*) p, nType, cx, cy);
      CWnd* pButton = Module1.GetDlgItem((CWnd*) p, 1001);
      // When the flag at 11036 is set, only button 1001 is placed, 60 px wide at 10 px from the
      // right and 20 px tall, 20 px above the bottom. Example: for cx=500 and cy=400 it is placed
      // at (430,360) with size 60x20.
      if (*(byte*) ((nint) p + 11036) != 0)
      {
        if (pButton == null)
          return;
        int x = cx - 70;
        int y = cy - 40;
        int right = cx - 10;
        Module1.MoveWindow(pButton, x, y, right - x, cy - 20 - y, 1);
      }
      else
      {
        if (pButton != null)
        {
          // Mode 2 at +4724 places button 1001 in the bottom-right corner, 100 px wide and 20 px
          // tall. Example: cx=500 and cy=400 give (390,370) when the flag at 11037 is set, and
          // (390,365) when it is not.
          if (*(int*) ((nint) p + 4724) == 2)
          {
            if (*(byte*) ((nint) p + 11037) != 0)
            {
              int x = cx - 110;
              int y = cy - 30;
              int right = cx - 10;
              Module1.MoveWindow(pButton, x, y, right - x, cy - 10 - y, 1);
            }
            else
            {
              int x = cx - 110;
              int y = cy - 35;
              int right = cx - 10;
              Module1.MoveWindow(pButton, x, y, right - x, cy - 15 - y, 1);
            }
          }
          else
          {
            // In other modes the button sits just below the vertical middle. Example: cy=400 gives
            // middle 200, so the button spans y 220 to 240, at x 430 for cx=500.
            int x = cx - 70;
            int middle = cy / 2;
            int y = middle + 20;
            int right = cx - 10;
            int bottom = middle + 40;
            Module1.MoveWindow(pButton, x, y, right - x, bottom - y, 1);
          }
        }
        CWnd* pLink = (CWnd*) ((nint) p + 7880);
        // The control is skipped while its window handle at +32 is zero, meaning no window exists
        // yet to move.
        if (pLink == null || *(int*) ((nint) pLink + 32) == 0)
          return;
        // The control is placed 200 px wide and 20 px tall, with its left edge at 325 px from the
        // right. Example: cx=500 and cy=400 give (175,370) with the flag set, and (175,365)
        // without it.
        if (*(byte*) ((nint) p + 11037) != 0)
        {
          int x = cx - 325;
          int y = cy - 30;
          int right = x + 200;
          Module1.MoveWindow((CWnd*) ((nint) p + 7880), x, y, right - x, cy - 10 - y, 1);
        }
        else
        {
          int x = cx - 325;
          int y = cy - 35;
          int right = cx - 125;
          Module1.MoveWindow((CWnd*) ((nint) p + 7880), x, y, right - x, cy - 15 - y, 1);
        }
      }
    }

    /// <summary>
    /// Closes the handle stored at +11032. The stored value is left unchanged afterwards.
    /// </summary>
    internal static unsafe void WelcomeScreenCloseStoredHandle(CDlgPstTo365WelcomeScreen* p) => Module1.CloseHandle(*(int*) ((nint) p + 11032));

    internal static unsafe CRuntimeClass* RecoveryProgressGetBaseClass() => Module1.CBCGPDialogClass();

    internal static unsafe void ListCtrlExDestructor(CBCGPListCtrlEx* p) => Module1.Destructor((CBCGPListCtrl*) p);

    internal static unsafe void RecoveryProgressDoDataExchange(CDlgRecoveryProgress* p, CDataExchange* pDX)
    {
      // Binds six controls; ID 1 is the standard OK button ID in Windows dialogs.
      Module1.DDX_Control(pDX, 1003, (CWnd*) ((nint) p + 4584));
      Module1.DDX_Control(pDX, 1, (CWnd*) ((nint) p + 5600));
      Module1.DDX_Control(pDX, 1001, (CWnd*) ((nint) p + 8752));
      Module1.DDX_Control(pDX, 1023, (CWnd*) ((nint) p + 11936));
      Module1.DDX_Control(pDX, 1002, (CWnd*) ((nint) p + 12144));
      Module1.DDX_Control(pDX, 1061, (CWnd*) ((nint) p + 15336));
    }

    internal static unsafe AFX_MSGMAP* RecoveryProgressGetMessageMap(CDlgRecoveryProgress* p) => Module1.RecoveryProgressMessageMap();

    internal static unsafe void ListItemUpdationInfoDestructor(ListItemUpdationInfo* p) => Module1.Destructor((ATL.CStringW*) ((nint) p + 8));

    internal static unsafe int RecoveryProgressPreTranslateMessage(CDlgRecoveryProgress* p, tagMSG* pMsg)
    {
      // Uses the same key-down filtering of Return and Escape as the welcome screen.
      uint nKey = *(int*) ((nint) pMsg + 4) == 256 ? (uint) *(int*) ((nint) pMsg + 8) : 0U;
      switch (nKey)
      {
        case 13:
        case 27:
          return 1;
        default:
          return Module1.PreTranslateMessage((CBCGPDialog*) p, pMsg);
      }
    }

    internal static unsafe void RecoveryProgressSetupListControl(CDlgRecoveryProgress* p)
    {
      // Sets up the list control at +4584 through SetListRowHeight with the arguments 1 and 44.
      Module1.SetListRowHeight(p, (CListCtrl*) ((nint) p + 4584), 1, 44);
    }

    /// <summary>
    /// Message 4151 returns 0 at once. This ends any loop, because the same message is sent to the
    /// buddy window below. The base WindowProc is asked first, and a non-zero answer returns 1.
    /// </summary>
    internal static unsafe int ScrollBarWrapperWindowProc(
      CBCGPInternalScrollBarWrapper.CScrollBarWrapper* p,
      uint message,
      uint wParam,
      int lParam)
    {
      if (message == 4151U)
        return 0;
      if (Module1.WindowProc((CBCGPInternalScrollBarWrapper*) p, message, wParam, lParam) != 0)
        return 1;
      // The unsigned subtraction lets only messages 256 through 265, the keyboard message range,
      // pass. Example: 255 - 256 wraps to 4294967295 and fails the test.
      if (message - 256U <= 9U)
      {
        // The buddy window object lies 128 bytes before this wrapper. If the buddy's reply to 4151
        // has bit 65536 set, the message counts as handled.
        CWnd* pBuddyWnd = (CWnd*) ((nint) p - 128);
        int hBuddyWnd = pBuddyWnd == null ? 0 : *(int*) ((nint) pBuddyWnd + 32);
        if ((Module1.SendMessageW((HWND__*) hBuddyWnd, 4151U, 0U, 0) & 65536) != 0)
          return 1;
      }
      return 0;
    }

    /// <summary>
    /// True when Compare reports any difference, in either direction.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool StringsDiffer(char* psz1, ATL.CStringW* str2) => Module1.Compare(str2, psz1) != 0;

    internal static unsafe CRuntimeClass* SaveAsGetBaseClass() => Module1.CBCGPDialogClass();

    internal static unsafe void SaveAsDoDataExchange(CDlgSaveAs* p, CDataExchange* pDX)
    {
      Module1.DDX_Control(pDX, 1069, (CWnd*) ((nint) p + 4592));
      Module1.DDX_Control(pDX, 1066, (CWnd*) ((nint) p + 4720));
      Module1.DDX_Control(pDX, 1067, (CWnd*) ((nint) p + 7872));
      Module1.DDX_Control(pDX, 1041, (CWnd*) ((nint) p + 8000));
    }

    internal static unsafe AFX_MSGMAP* SaveAsGetMessageMap(CDlgSaveAs* p) => Module1.SaveAsMessageMap();

    internal static unsafe CWnd* SpinSetBuddy(
      CSpinButtonCtrl* p,
      CWnd* pWndBuddy)
    {
      // A null buddy sends handle 0. Otherwise the buddy's window handle is read from +32.
      HWND__* hWndBuddy = pWndBuddy == null ? null : (HWND__*) *(int*) ((nint) pWndBuddy + 32);
      // Message 1129 goes to the spin control's own window, and the handle in the reply is turned
      // into a CWnd pointer by FromHandle.
      return Module1.FromHandle(Module1.SendMessageW((HWND__*) *(int*) ((nint) p + 32), 1129U, (uint) hWndBuddy, 0));
    }

    internal static unsafe CRuntimeClass* ShowGroupOptionsGetBaseClass() => Module1.CBCGPDialogClass();

    internal static unsafe void ShowGroupOptionsDoDataExchange(CDlgShowGroupOptions* p, CDataExchange* pDX) => Module1.DDX_Control(pDX, 1052, (CWnd*) ((nint) p + 4584));

    internal static unsafe AFX_MSGMAP* ShowGroupOptionsGetMessageMap(CDlgShowGroupOptions* p) => Module1.ShowGroupOptionsMessageMap();

    internal static unsafe void AppDestroyMembers(CKernelForPstPasswordApp* p)
    {
      // Empties two string arrays and two DWORD arrays held in the application object, in that
      // order.
      Module1.RemoveAll((CStringArray*) ((nint) p + 1040));
      Module1.RemoveAll((CDWordArray*) ((nint) p + 1068));
      Module1.RemoveAll((CStringArray*) ((nint) p + 1096));
      Module1.RemoveAll((CDWordArray*) ((nint) p + 1124));
    }

    internal static unsafe void ReportCtrlSetRowHeights(CBCGPReportCtrlEX1* p)
    {
      Module1.SetRowHeight((CBCGPGridCtrl*) p);
      // After the base row height is set, the field at +4028 selects which pair of sizes is
      // adjusted. When it is zero, +2712 is set to 30 and +2716 is tripled, so 20 becomes 60.
      // Otherwise both +4076 and +4080 are tripled. The tripling repeats on every call.
      if (*(int*) ((nint) p + 4028) == 0)
      {
        *(int*) ((nint) p + 2712) = 30;
        *(int*) ((nint) p + 2716) = *(int*) ((nint) p + 2716) * 3;
      }
      else
      {
        *(int*) ((nint) p + 4076) = *(int*) ((nint) p + 4076) * 3;
        *(int*) ((nint) p + 4080) = *(int*) ((nint) p + 4080) * 3;
      }
    }

    internal static unsafe CRuntimeClass* ReportCtrlGetBaseClass() => Module1.CBCGPDialogClass();

    internal static unsafe void ReportCtrlDestructor(CBCGPReportCtrlEX1* p) => Module1.Destructor((CBCGPGridCtrl*) p);

    internal static unsafe void SourceTargetMappingDoDataExchange(CDlgSourceTargetMapping* p, CDataExchange* pDX)
    {
      Module1.DDX_Control(pDX, 2, (CWnd*) ((nint) p + 4584));
      Module1.DDX_Control(pDX, 1, (CWnd*) ((nint) p + 7736));
      Module1.DDX_Control(pDX, 1053, (CWnd*) ((nint) p + 10888));
    }

    internal static unsafe AFX_MSGMAP* SourceTargetMappingGetMessageMap(CDlgSourceTargetMapping* p) => Module1.SourceTargetMappingMessageMap();

    internal static unsafe void GridItemComboDestructor(CBCGPGridItemExCombo1* p) => Module1.Destructor((CBCGPGridItem*) p);

    internal static unsafe int SourceTargetMappingPreTranslateMessage(CDlgSourceTargetMapping* p, tagMSG* pMsg) => Module1.PreTranslateMessage((CBCGPDialog*) p, pMsg);

    internal static unsafe void SourceTargetMappingOnOK(CDlgSourceTargetMapping* p) => Module1.OnOK((CDialog*) p);

    internal static unsafe CRuntimeClass* AppGetBaseClass() => Module1.CWinAppClass();

    internal static unsafe AFX_MSGMAP* AppGetMessageMap(CKernelForPstPasswordApp* p) => Module1.AppMessageMap();

    internal static unsafe void TreeTidy(std._Tree* p) => Module1.EraseTreeHead((std._Tree_scary_val*) p, (std._Tree_alloc*) p);

    internal static unsafe void TreeValueRelease(std._Tree_value* p) => Module1.Destructor((ATL.CStringW*) p);

    /// <summary>
    /// Zeroes the head and size slots before allocating, so if BuyTreeHeadNode throws, the tree is
    /// left with a null head and no stale pointers.
    /// </summary>
    internal static unsafe std._Tree* TreeConstruct(std._Tree* p)
    {
      *(int*) p = 0;
      *(int*) ((nint) p + 4) = 0;
      *(int*) p = (int) Module1.BuyTreeHeadNode((std._Tree_alloc*) p);
      return p;
    }

    /// <summary>
    /// Builds the same empty head and zero size as TreeConstruct.
    /// </summary>
    internal static unsafe std._Tree_temp_owner* TempTreeConstruct(std._Tree_temp_owner* p, std._Alloc_arg* _Parg)
    {
      *(int*) p = 0;
      *(int*) ((nint) p + 4) = 0;
      *(int*) p = (int) Module1.BuyTreeHeadNode((std._Tree_alloc*) p);
      return p;
    }

    /// <summary>
    /// Uses the same self-linked head layout as BuyListHeadNode, with byte 13 set as the head flag.
    /// </summary>
    internal static unsafe std._Tree_node* BuyTreeHeadNode(std._Tree_alloc* _Al)
    {
      std._Tree_node* pNode = Module1.AllocateTreeNodes(_Al, 1U);
      *(int*) pNode = (int) pNode;
      *(int*) ((nint) pNode + 4) = (int) pNode;
      *(int*) ((nint) pNode + 8) = (int) pNode;
      *(sbyte*) ((nint) pNode + 12) = 1;
      *(sbyte*) ((nint) pNode + 13) = 1;
      return pNode;
    }

    /// <summary>
    /// Applies the same overflow limit and size-based choice of allocator as AllocateListNodes.
    /// </summary>
    internal static unsafe std._Tree_node* AllocateTreeNodes(
      std._Tree_alloc* p,
      uint _Count)
    {
      if (_Count > 178956970U)
        Module1._Throw_bad_array_new_length();
      uint nSize = _Count * 24U;
      void* pMemory;
      if (nSize >= 4096U)
        pMemory = Module1.AllocateAligned(nSize);
      else if (nSize != 0U)
        pMemory = Module1.@new(nSize);
      else
        pMemory = null;
      return (std._Tree_node*) pMemory;
    }

    internal static unsafe void FreeTreeVal(std._Tree_storage_holder* p) => Module1.FreeTreeStorage((std._Tree_storage*) p);

    /// <summary>
    /// Frees the block at +4 only when it is non-zero, passing a size of 24.
    /// </summary>
    internal static unsafe void FreeTreeStorage(std._Tree_storage* p)
    {
      uint nFirst = (uint) *(int*) ((nint) p + 4);
      if (nFirst == 0U)
        return;
      Module1.delete((void*) nFirst, 24U);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsTreeKeyNotBeforeBound(
      std._Tree_temp_owner* p,
      std._Tree_node* _Bound,
      ATL.CStringW* _Keyval)
    {
      // Returns false at the head node (byte 13 set). Otherwise it returns true when the key is
      // equal to or after the node's string at +16.
      return *(sbyte*) ((nint) _Bound + 13) == 0 && Module1.Compare(_Keyval, Module1.GetString((ATL.CSimpleStringW*) ((nint) _Bound + 16))) >= 0;
    }

    /// <summary>
    /// Uses the same traversal as EraseListTree: subtrees at +8 are erased before each node, and
    /// nodes are followed along offset 0 until a node with byte 13 set is reached.
    /// </summary>
    internal static unsafe void EraseTree(
      std._Tree_scary_val* p,
      std._Tree_alloc* _Al,
      std._Tree_node* _Rootnode)
    {
      if (*(sbyte*) ((nint) _Rootnode + 13) != 0)
        return;
      do
      {
        Module1.EraseTree(p, _Al, (std._Tree_node*) *(int*) ((nint) _Rootnode + 8));
        std._Tree_node* pErased = _Rootnode;
        _Rootnode = (std._Tree_node*) *(int*) _Rootnode;
        Module1.FreeTreeNode(_Al, pErased);
      }
      while (*(sbyte*) ((nint) _Rootnode + 13) == 0);
    }

    /// <summary>
    /// The string at +16 is destroyed before the 24-byte block that holds it is released.
    /// </summary>
    internal static unsafe void FreeTreeNode(
      std._Tree_alloc* _Al,
      std._Tree_node* _Ptr)
    {
      Module1.Destructor((ATL.CStringW*) ((nint) _Ptr + 16));
      Module1.delete(_Ptr, 24U);
    }

    /// <summary>
    /// Fixed values: 5000 ms, a null handle and zero flags, whatever the application state.
    /// </summary>
    internal static unsafe uint AppGetTimeoutMilliseconds(CWinApp* p) => 5000;

    internal static unsafe void* AppGetHandle(CWinApp* p) => null;

    internal static unsafe uint AppGetFlags(CWinApp* p) => 0;

    /// <summary>
    /// Each AppHasOption helper returns the masked bit itself, not 1. Example: with 48 at +172,
    /// AppHasOption32 returns 32, AppHasOption16 returns 16, and the others return 0.
    /// </summary>
    internal static unsafe int AppHasOption32(CWinApp* p) => *(int*) ((nint) p + 172) & 32;

    internal static unsafe int AppHasOption16(CWinApp* p) => *(int*) ((nint) p + 172) & 16;

    internal static unsafe int AppHasOption8(CWinApp* p) => *(int*) ((nint) p + 172) & 8;

    internal static unsafe int AppHasOption4(CWinApp* p) => *(int*) ((nint) p + 172) & 4;

    internal static unsafe int AppHasOption2(CWinApp* p) => *(int*) ((nint) p + 172) & 2;

    internal static unsafe int AppHasOption1(CWinApp* p) => *(int*) ((nint) p + 172) & 1;

    internal static unsafe CRuntimeClass* NewRegistrationGetBaseClass() => Module1.CBCGPDialogClass();

    internal static unsafe void NewRegistrationDoDataExchange(CNewRegistrationOnline* p, CDataExchange* pDX)
    {
      Module1.DDX_Control(pDX, 3, (CWnd*) ((nint) p + 4584));
      Module1.DDX_Control(pDX, 1, (CWnd*) ((nint) p + 7728));
      Module1.DDX_Control(pDX, 1048, (CWnd*) ((nint) p + 10880));
      Module1.DDX_Control(pDX, 1045, (CWnd*) ((nint) p + 11392));
      Module1.DDX_Control(pDX, 1046, (CWnd*) ((nint) p + 15784));
    }

    internal static unsafe AFX_MSGMAP* NewRegistrationGetMessageMap(CNewRegistrationOnline* p) => Module1.NewRegistrationMessageMap();

    internal static unsafe int NewRegistrationPreTranslateMessage(CNewRegistrationOnline* p, tagMSG* pMsg)
    {
      uint nKey = *(int*) ((nint) pMsg + 4) == 256 ? (uint) *(int*) ((nint) pMsg + 8) : 0U;
      switch (nKey)
      {
        case 13:
        case 27:
          return 1;
        default:
          return Module1.PreTranslateMessage((CBCGPDialog*) p, pMsg);
      }
    }

    internal static unsafe void NewRegistrationOnOK(CNewRegistrationOnline* p) => Module1.OnOK((CDialog*) p);

    internal static unsafe void NewRegistrationOnCancel(CNewRegistrationOnline* p) => Module1.OnCancel((CDialog*) p);

    internal static unsafe void NewRegistrationNoOp(CNewRegistrationOnline* p)
    {
    }

    /// <summary>
    /// Opens or creates szKey with access mask 983103 (KEY_ALL_ACCESS) and stores the key handle in
    /// the first slot of the CRegistry object. It returns 1 only when the REG_SZ value is written;
    /// any failure returns 0.
    /// </summary>
    internal static unsafe int RegistryWriteString(CRegistry* p, HKEY__* hKey, char* szKey, char* lpValueName, char* lpData)
    {
      if (Module1.RegCreateKeyExW(hKey, szKey, 0U, null, 0U, 983103U, null, (HKEY__**) p, null) == 0)
      {
        // The code scans to the terminating NUL. The byte length includes the terminator, as
        // REG_SZ (type 1) needs, so "ab" is stored as 6 bytes.
        char* pEnd = lpData;
        if (*lpData != 0)
        {
          do
          {
            pEnd = (char*) ((nint) pEnd + 2);
          }
          while (*pEnd != 0);
        }
        // The key is closed on both the success and failure paths after a successful create. If
        // the create fails, there is no handle to close.
        if (Module1.RegSetValueExW((HKEY__*) *(int*) p, lpValueName, 0U, 1U, (byte*) lpData, (uint) ((nint) pEnd - (nint) lpData + 2 >> 1 << 1)) == 0)
        {
          Module1.RegCloseKey((HKEY__*) *(int*) p);
          return 1;
        }
        Module1.RegCloseKey((HKEY__*) *(int*) p);
        return 0;
      }
      return 0;
    }

    internal static unsafe void delete(
      void* p,
      void* pPlace,
      c.__clr_placement_new_t tag)
    {
    }

    /// <summary>
    /// Turns the thread's last Win32 error into an HRESULT and throws it. A positive code keeps its
    /// low 16 bits under 0x80070000, so error 5 becomes 2147942405 (0x80070005). A zero value, or
    /// one negative as an int, is passed through unchanged.
    /// </summary>
    internal static void ThrowLastWin32Error()
    {
      uint lastError = Module1.GetLastError();
      uint hResult;
      if ((int) lastError <= 0)
        hResult = lastError;
      else
        hResult = lastError & 65535U | 2147942400U;
      Module1.AtlThrow((int) hResult);
    }

    /// <summary>
    /// Registers DestroyApp to run when the module exits.
    /// </summary>
    internal static unsafe void RegisterExitHandlerA() => Module1._atexit_m(&Module1.DestroyApp);

    /// <summary>
    /// Writes the decimal digits of _UVal backwards, ending just before _RNext, and returns a
    /// pointer to the first digit. The caller must leave room for up to 20 characters before
    /// _RNext.
    /// </summary>
    internal static unsafe char* UnsignedToDecimalChars(char* _RNext, ulong _UVal)
    {
      while (_UVal > uint.MaxValue)
      {
        // Above uint.MaxValue, each pass writes exactly nine digits, leading zeros included, so
        // inner groups keep their width. Example: 5000000000 writes "000000000", then "5", which
        // gives "5000000000".
        ulong quotient = _UVal / 1000000000UL;
        uint chunk = (uint) (_UVal - quotient * 1000000000UL);
        _UVal = quotient;
        for (int digit = 0; digit < 9; ++digit)
        {
          --_RNext;
          *_RNext = (char) (chunk % 10U + 48U);
          chunk /= 10U;
        }
      }
      uint low = (uint) _UVal;
      // The do-while writes "0" for a zero value instead of producing no digits.
      do
      {
        --_RNext;
        *_RNext = (char) (low % 10U + 48U);
        low /= 10U;
      }
      while (low != 0U);
      return _RNext;
    }

    internal static void CheckMemoryOrder(std.memory_order _Order)
    {
    }

    internal static unsafe void ErrorCategoryDestructor(std.error_category* p)
    {
    }

    internal static unsafe std.error_condition* ErrorCategoryDefaultCondition(
      std.error_category* p,
      std.error_condition* s,
      int _Errval)
    {
      *(int*) s = _Errval;
      *(int*) ((nint) s + 4) = (int) p;
      return s;
    }

    internal static unsafe std.error_code* MakeGenericErrorCode(std.error_code* p, std.errc _Errno)
    {
      // The code is tagged with the generic (POSIX) category returned by GenericCategory.
      *(int*) p = (int) _Errno;
      *(int*) ((nint) p + 4) = (int) Module1.GenericCategory();
      return p;
    }

    internal static unsafe void FreeSystemErrorMessage(std._System_error_message* p) => Module1.__std_system_error_deallocate_message(*(int*) p);

    internal static unsafe void GenericErrorCategoryDestructor(std._Generic_error_category* p)
    {
    }

    internal static unsafe std.error_condition* SystemCategoryDefaultCondition(
      std._System_error_category* p,
      std.error_condition* s,
      int _Errval)
    {
      // WinErrorMap turns a Win32 code into a generic code. A result of 0 means there is no
      // mapping, so the original value stays in the system category.
      int nPosixCode = Module1.WinErrorMap(_Errval);
      if (nPosixCode == 0)
      {
        *(int*) s = _Errval;
        *(int*) ((nint) s + 4) = (int) Module1.SystemCategory();
        return s;
      }
      *(int*) s = nPosixCode;
      *(int*) ((nint) s + 4) = (int) Module1.GenericCategory();
      return s;
    }

    internal static unsafe void SystemErrorCategoryDestructor(std._System_error_category* p)
    {
    }

    internal static unsafe std.ios_base* SetHexBaseField(std.ios_base* _Iosbase)
    {
      // Sets flag 2048 within mask 3584, which clears the other bits of that mask.
      Module1.Setf(_Iosbase, 2048, 3584);
      return _Iosbase;
    }

    internal static unsafe std.error_code* MakeSystemErrorCode(std.error_code* p, __std_win_error _Errno)
    {
      // The Win32 code is tagged with the system category returned by SystemCategory, keeping its
      // numeric value.
      *(int*) p = (int) _Errno;
      *(int*) ((nint) p + 4) = (int) Module1.SystemCategory();
      return p;
    }

    /// <summary>
    /// Registers the generic category's destructor to run at exit.
    /// </summary>
    internal static unsafe void RegisterExitHandlerB() => Module1._atexit_m(&Module1.DestroyGenericCategory);

    /// <summary>
    /// Registers the system category's destructor to run at exit.
    /// </summary>
    internal static unsafe void RegisterExitHandlerC() => Module1._atexit_m(&Module1.DestroySystemCategory);

    internal static unsafe void VisualManagerDestructor(CVisualManager2013WithCaptionIcon* p) => Module1.Destructor((CBCGPVisualManager2013*) p);

    internal static unsafe CRuntimeClass* VisualManagerGetBaseClass() => Module1.CBCGPVisualManager2013Class();

    /// <summary>
    /// Blocks the calling thread, checking every 10 seconds, until m_bTokenINprogress is false. It
    /// returns at once if the flag is already false, and it has no upper bound on the wait.
    /// </summary>
    internal static void CheckAndWaitPtr(CCommonAsposeManager pCCommonAsposeManager)
    {
      while (pCCommonAsposeManager.m_bTokenINprogress)
        Module1.Sleep(10000U);
    }

    /// <summary>
    /// Removes characters that cannot appear in folder or file names, then trims the ends. Example:
    /// "  Re: a/b?  " becomes "  Re ab  " and then "Re ab". The result can be empty, so callers
    /// must handle an empty name.
    /// </summary>
    internal static unsafe void FormatedStringForFolderAndFileName(ATL.CStringW* strData)
    {
      Module1.Remove(strData, '\r');
      Module1.Remove(strData, '\t');
      Module1.Remove(strData, '\n');
      Module1.Remove(strData, '/');
      Module1.Remove(strData, '*');
      Module1.Remove(strData, '?');
      Module1.Remove(strData, '<');
      Module1.Remove(strData, '>');
      Module1.Remove(strData, '|');
      Module1.Remove(strData, ':');
      Module1.Remove(strData, '\\');
      Module1.Remove(strData, '"');
      Module1.TrimRight(strData);
      Module1.TrimLeft(strData);
      // Control characters 0 to 31 are removed last, including any left after TrimRight and
      // TrimLeft.
      for (byte ch = 0; ch < 32; ++ch)
        Module1.Remove(strData, (char) ch);
    }

    internal static unsafe void DestroyStreamMember(std._Stream* p)
    {
      // The stream member at +80 is destroyed as its own type first, and then as its base.
      std._Stream* pMember = (std._Stream*) ((nint) p + 80);
      Module1.Destructor(pMember);
      Module1.Destructor((std._Stream_base*) pMember);
    }

    internal static unsafe void AddBunchRecodrsIfItemCountLimitReached(
      List<MailMessage> strListMessagesRead,
      CCommonAsposeManager pCCommonAsposeManager,
      string strFolderUrl,
      List<Item> strListMessagesReadEWS,
      List<Item> strListMessagesUnreadEWS,
      CStringArray* strListProcessed,
      ulong* ullTotalSize_strListMessagesRead,
      List<MailMessage> strListMessagesUnread,
      ulong* ullTotalSize_strListMessagesUnread)
    {
      // A list is sent only when it holds more than 20 items (21 or more). The two checks are
      // independent, so one call can send both lists. Example: 21 read and 5 unread sends only the
      // read list and resets only the read total. The lists themselves are not cleared in this
      // method.
      if (strListMessagesRead.Count > 20)
      {
        Module1.AddBunchRecords(pCCommonAsposeManager, strFolderUrl, strListMessagesRead, true, strListMessagesReadEWS, strListMessagesUnreadEWS);
        // The processed-items array is emptied after every send, whichever list was sent.
        Module1.RemoveAll(strListProcessed);
        *ullTotalSize_strListMessagesRead = 0UL;
      }
      if (strListMessagesUnread.Count <= 20)
        return;
      Module1.AddBunchRecords(pCCommonAsposeManager, strFolderUrl, strListMessagesUnread, false, strListMessagesReadEWS, strListMessagesUnreadEWS);
      Module1.RemoveAll(strListProcessed);
      *ullTotalSize_strListMessagesUnread = 0UL;
    }

    /// <summary>
    /// Adds the message to the read or unread list and adds its size to that list's running total,
    /// so each total matches the list that AddBunchRecodrsIfItemCountLimitReached checks and
    /// resets.
    /// </summary>
    internal static unsafe void AddMailMessageToList(
      [MarshalAs(UnmanagedType.U1)] bool bRead,
      List<MailMessage> strListMessagesRead,
      MailMessage mail,
      ulong* ullTotalSize_strListMessagesRead,
      ulong* ullFileSize,
      List<MailMessage> strListMessagesUnread,
      ulong* ullTotalSize_strListMessagesUnread)
    {
      if (bRead)
      {
        strListMessagesRead.Add(mail);
        *ullTotalSize_strListMessagesRead += *ullFileSize;
      }
      else
      {
        strListMessagesUnread.Add(mail);
        *ullTotalSize_strListMessagesUnread += *ullFileSize;
      }
    }

    /// <summary>
    /// Registers DestroyStringMap to run when the module exits.
    /// </summary>
    internal static unsafe void RegisterExitHandlerD() => Module1._atexit_m(&Module1.DestroyStringMap);
  }
}
