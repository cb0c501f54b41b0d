using System.Linq;
using _365_TO_PST;
using Xunit;

// The stand-ins keep one window table and one heap for the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static unsafe class Native
{
  internal static byte* New(int nSize) => (byte*) Module1.@new((uint) nSize);

  internal static ATL.CStringW* Text(void* p, string strValue)
  {
    Module1.CStringWAssign((ATL.CStringW*) p, strValue);
    return (ATL.CStringW*) p;
  }

  internal static int Int(void* p, int nOffset = 0) => *(int*) ((nint) p + nOffset);

  internal static void SetInt(void* p, int nOffset, int nValue) => *(int*) ((nint) p + nOffset) = nValue;

  internal static bool Live(int pBlock) => Crt.IsLive((void*) pBlock);

  // A dialog object with its window made from its template, and a CDataExchange for it.
  internal static byte* Dialog(int nSize, int[] nTemplate, AFX_MSGMAP* pMessageMap, out CDataExchange* pDX)
  {
    byte* p = Native.New(nSize);
    Module1.CreateDlgIndirect((CWnd*) p, nTemplate, pMessageMap);
    pDX = (CDataExchange*) Native.New(8);
    Native.SetInt(pDX, 4, (int) p);
    return p;
  }

  // The window of the CWnd at that offset of p, and the control ids of several.
  internal static Window WindowAt(void* p, int nOffset = 0) => Module1.FindWindow(Native.Int(p, nOffset + 32));

  internal static int[] Ids(void* p, params int[] nOffsets) => nOffsets.Select(n => Native.WindowAt(p, n).nID).ToArray();

  internal static int[] Rect(Window w) => new[] { w.x, w.y, w.cx, w.cy };

  internal static tagMSG* Msg(int nMessage, int wParam)
  {
    byte* pMsg = Native.New(28);
    Native.SetInt(pMsg, 4, nMessage);
    Native.SetInt(pMsg, 8, wParam);
    return (tagMSG*) pMsg;
  }
}
