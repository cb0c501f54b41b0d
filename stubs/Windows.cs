// Stand-in for the Windows window manager and the parts of MFC and BCGControlBar that act through
// it: a table of windows by small int handle, each with its parent, control id, rectangle (its
// client area too: no frame), attached C++ object and a few stored values. A message goes through
// the object's message map, then the window's own procedure. Painting and focus are not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;

namespace _365_TO_PST
{
  internal sealed unsafe class Window
  {
    internal static readonly Dictionary<int, Window> Table = new Dictionary<int, Window>();
    internal static readonly List<int[]> ImageLists = new List<int[]>();
    internal static int nLastHandle;

    internal int hWnd, hParent, nID, x, y, cx, cy;
    internal int pObject;
    // The object was made by CWnd::FromHandle, and dies with the window.
    internal bool bTemporary;
    internal AFX_MSGMAP* pMessageMap;
    internal Func<uint, uint, int, int> pfnWndProc;
    internal int hBuddy;
    internal readonly Dictionary<uint, int> ImageListByType = new Dictionary<uint, int>();
    internal int nModalResult;
  }

  internal partial class Module1
  {
    // The height of the dialog font that the stand-in's windows use.
    internal const int nFontHeight = 16;

    internal static int CreateWindowW(int hParent, int nID, Func<uint, uint, int, int> pfnWndProc)
    {
      Window w = new Window { hWnd = ++Window.nLastHandle, hParent = hParent, nID = nID, pfnWndProc = pfnWndProc };
      Window.Table.Add(w.hWnd, w);
      return w.hWnd;
    }

    internal static Window FindWindow(int hWnd) => Window.Table.TryGetValue(hWnd, out Window w) ? w : null;

    private static unsafe Window WindowOf(void* pWnd) => Module1.FindWindow(*(int*) ((nint) pWnd + 32));

    private static Window ChildOf(int hParent, int nID) => Window.Table.Values.FirstOrDefault(w => w.hParent == hParent && w.hParent != 0 && w.nID == nID);

    // CWnd::CreateDlgIndirect: the dialog's window, attached to p with its message map, and one
    // child a control of the template.
    internal static unsafe int CreateDlgIndirect(CWnd* p, int[] nTemplate, AFX_MSGMAP* pMessageMap)
    {
      int hDlg = Module1.CreateWindowW(0, 0, null);
      Window.Table[hDlg].pObject = (int) p;
      Window.Table[hDlg].pMessageMap = pMessageMap;
      *(int*) ((nint) p + 32) = hDlg;
      foreach (int nID in nTemplate)
        Module1.CreateWindowW(hDlg, nID, null);
      return hDlg;
    }

    // DestroyWindow: an attached object loses its handle, a temporary one is freed.
    internal static unsafe void DestroyWindow(int hWnd)
    {
      Window window = Window.Table[hWnd];
      Window.Table.Remove(hWnd);
      if (window.bTemporary)
        Module1.delete(window.pObject);
      else if (window.pObject != 0)
        *(int*) ((nint) window.pObject + 32) = 0;
    }

    internal static unsafe void DDX_Control(CDataExchange* pDX, int nIDC, CWnd* rControl)
    {
      // A control that has its window already keeps it. Else it takes the dialog's child of that
      // id; a dialog without one fails as MFC's AfxThrowNotSupportedException.
      if (*(int*) ((nint) rControl + 32) != 0)
        return;
      Window child = Module1.ChildOf(*(int*) (*(int*) ((nint) pDX + 4) + 32), nIDC);
      if (child == null)
        throw new NotSupportedException("no control with id " + nIDC);
      child.pObject = (int) rControl;
      *(int*) ((nint) rControl + 32) = child.hWnd;
    }

    internal static unsafe CWnd* GetDlgItem(CWnd* p, int nID)
    {
      Window child = Module1.ChildOf(*(int*) ((nint) p + 32), nID);
      return child == null ? null : Module1.FromHandle(child.hWnd);
    }

    // CWnd::FromHandle: the attached object, else a temporary CWnd made for it.
    internal static unsafe CWnd* FromHandle(int hWnd)
    {
      Window w = Module1.FindWindow(hWnd);
      if (w == null)
        return null;
      if (w.pObject == 0)
      {
        w.pObject = (int) Module1.@new((uint) sizeof(CWnd));
        *(int*) ((nint) w.pObject + 32) = hWnd;
        w.bTemporary = true;
      }
      return (CWnd*) w.pObject;
    }

    internal static unsafe void MoveWindow(CWnd* p, int x, int y, int nWidth, int nHeight, int bRepaint)
    {
      Window w = Module1.WindowOf(p);
      w.x = x;
      w.y = y;
      w.cx = nWidth;
      w.cy = nHeight;
    }

    internal static unsafe int GetClientRect(HWND__* hWnd, tagRECT* lpRect)
    {
      Window w = Module1.FindWindow((int) hWnd);
      int* rc = (int*) lpRect;
      rc[0] = rc[1] = 0;
      rc[2] = w.cx;
      rc[3] = w.cy;
      return 1;
    }

    // An image list of cx by cy; its images are never drawn here.
    internal static int ImageList_Create(int cx, int cy, uint flags, int cInitial, int cGrow)
    {
      Window.ImageLists.Add(new[] { cx, cy });
      return Window.ImageLists.Count;
    }

    internal static unsafe int SendMessageW(HWND__* hWnd, uint Msg, uint wParam, int lParam)
    {
      Window w = Module1.FindWindow((int) hWnd);
      if (w == null)
      {
        Module1.s_nLastError = 1400U; // ERROR_INVALID_WINDOW_HANDLE
        return 0;
      }
      if (Module1.AfxDispatch(w, Msg, wParam, lParam))
        return 0;
      int nPrevious;
      switch (Msg)
      {
        case 1129U: // UDM_SETBUDDY: the buddy's handle in wParam; the previous one is returned.
          nPrevious = w.hBuddy;
          w.hBuddy = (int) wParam;
          return nPrevious;
        case 4099U: // LVM_SETIMAGELIST: the image list of type wParam; the previous one is returned.
          w.ImageListByType.TryGetValue(wParam, out nPrevious);
          w.ImageListByType[wParam] = lParam;
          return nPrevious;
        default:
          return Module1.DefWindowProc(w, Msg, wParam, lParam);
      }
    }

    // MFC's dispatch: the first entry for the message in the attached object's map, or in the
    // maps of its bases, calls its handler on that object.
    private static unsafe bool AfxDispatch(Window w, uint Msg, uint wParam, int lParam)
    {
      for (AFX_MSGMAP* pMap = w.pMessageMap; pMap != null; pMap = pMap->pfnGetBaseMap == null ? null : ((delegate*<AFX_MSGMAP*>) pMap->pfnGetBaseMap)())
      {
        for (AFX_MSGMAP_ENTRY* pEntry = pMap->lpEntries; pEntry->nSig != Module1.AfxSig_end; ++pEntry)
        {
          if (pEntry->nMessage == Msg && pEntry->nSig == Module1.AfxSig_vwii)
          {
            ((delegate*<void*, uint, int, int, void>) pEntry->pfn)((void*) w.pObject, wParam, lParam & 65535, lParam >> 16 & 65535);
            return true;
          }
        }
      }
      return false;
    }

    // The window's own procedure, else 0 as DefWindowProc answers these messages; CWnd::Default
    // and the framework's base handlers end here.
    private static int DefWindowProc(Window w, uint Msg, uint wParam, int lParam) => w.pfnWndProc == null ? 0 : w.pfnWndProc(Msg, wParam, lParam);

    internal static unsafe void OnSize(CBCGPDialog* p, uint nType, int cx, int cy) => Module1.DefWindowProc(Module1.WindowOf(p), 5U, nType, cx & 65535 | cy << 16);

    // CWnd::OnNcLButtonDown, with WM_NCLBUTTONDOWN (161)
    internal static unsafe void OnNcLButtonDown(CBCGPDialog* p, uint nHitTest, int lParam) => Module1.DefWindowProc(Module1.WindowOf(p), 161U, nHitTest, lParam);

    // The scroll-bar wrapper's base window procedure
    internal static unsafe int WindowProc(CBCGPInternalScrollBarWrapper* p, uint message, uint wParam, int lParam) => Module1.DefWindowProc(Module1.WindowOf(p), message, wParam, lParam);

    // CBCGPDialog::PreTranslateMessage: as IsDialogMessage, a Return or Escape key-down ends the
    // dialog with IDOK or IDCANCEL and is taken; all else goes on to its window.
    internal static unsafe int PreTranslateMessage(CBCGPDialog* p, tagMSG* pMsg)
    {
      int nKey = *(int*) ((nint) pMsg + 8);
      if (*(int*) ((nint) pMsg + 4) != 256 || nKey != 13 && nKey != 27)
        return 0;
      Module1.WindowOf(p).nModalResult = nKey == 13 ? 1 : 2;
      return 1;
    }

    // CDialog::OnOK and OnCancel: EndDialog with IDOK and IDCANCEL.
    internal static unsafe void OnOK(CDialog* p) => Module1.WindowOf(p).nModalResult = 1;

    internal static unsafe void OnCancel(CDialog* p) => Module1.WindowOf(p).nModalResult = 2;

    // ~CBCGPListCtrl and ~CBCGPGridCtrl: as ~CWnd, a window still attached is destroyed.
    internal static unsafe void Destructor(CBCGPListCtrl* p) => Module1.DestroyAttachedWindow((CWnd*) p);

    internal static unsafe void Destructor(CBCGPGridCtrl* p) => Module1.DestroyAttachedWindow((CWnd*) p);

    private static unsafe void DestroyAttachedWindow(CWnd* p)
    {
      if (*(int*) ((nint) p + 32) != 0)
        Module1.DestroyWindow(*(int*) ((nint) p + 32));
    }
  }
}
