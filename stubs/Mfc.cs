// Stand-in for MFC and BCGControlBar: their classes (opaque on the 32-bit layout, a CWnd's window
// handle at 32), arrays, archive, exceptions, runtime classes, message maps, control bases.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 36)]
internal struct CWnd { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 36)]
internal struct CDialog { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 4584)]
internal struct CBCGPDialog { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 176)]
internal struct CWinApp { }

// The flag at 4028 is set while printing; the row and large-row heights are at 2712 and 2716,
// their print counterparts at 4076 and 4080.
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 4084)]
internal struct CBCGPGridCtrl { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 36)]
internal struct CListCtrl { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 36)]
internal struct CBCGPListCtrl { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 36)]
internal struct CSpinButtonCtrl { }

// The wrapper's buddy window at 0, its scroll-bar window at 128.
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 164)]
internal struct CBCGPInternalScrollBarWrapper
{
  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 36)]
  internal struct CScrollBarWrapper { }
}

// The item's value, a CStringW at 4.
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct CBCGPGridItem { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct CBCGPGridRow { }

// The block of cached images at 4.
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct CBCGPVisualManager2013 { }

// Counts at 4 to 16, the bucket block at 20.
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct CBCGPStringHashTable { }

// The head node at 4; a node holds the next node at 0, the previous at 4, the data at 8.
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct CObList
{
  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 12)]
  internal struct CNode { }
}

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct __POSITION { }

// Data block at 4, size at 8, allocated size at 12.
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct CStringArray { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct CDWordArray { }

// An archive over a byte buffer: the mode at 24 (bit 0 set when loading), the current position
// at 36 and the buffer's end at 40.
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 44)]
internal struct CArchive { }

// The dialog being exchanged, a CWnd*, at 4.
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct CDataExchange { }

// hwnd, message, wParam, lParam at 0, 4, 8, 12; time and point after.
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 28)]
internal struct tagMSG { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct tagRECT { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HWND__ { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HKEY__ { }

// Runtime classes and message maps are static tables outside the 32-bit objects, and a
// function pointer does not fit 4 bytes on this machine, so their fields are full pointers
// (void*, as Mono does not load a field of function pointer type).
internal unsafe struct CRuntimeClass
{
  internal sbyte* m_lpszClassName;
}

internal unsafe struct AFX_MSGMAP
{
  internal void* pfnGetBaseMap;
  internal AFX_MSGMAP_ENTRY* lpEntries;
}

internal unsafe struct AFX_MSGMAP_ENTRY
{
  internal uint nMessage;
  internal uint nCode;
  internal uint nID;
  internal uint nLastID;
  internal int nSig;
  internal void* pfn;
}

namespace _365_TO_PST
{
  // CArchiveException, with MFC's cause (3 is endOfFile).
  internal class CArchiveException : Exception
  {
    internal readonly int m_cause;

    internal CArchiveException(int cause) : base("archive exception, cause " + cause) => this.m_cause = cause;
  }

  internal partial class Module1
  {
    // AfxSig_end ends a map's entries; AfxSig_vwii is a handler of (UINT, int, int), as ON_WM_SIZE.
    internal const int AfxSig_end = 0;
    internal const int AfxSig_vwii = 1;

    private static readonly unsafe CRuntimeClass* s_pCBCGPDialogClass = Module1.AfxRuntimeClass("CBCGPDialog");
    private static readonly unsafe CRuntimeClass* s_pCWinAppClass = Module1.AfxRuntimeClass("CWinApp");
    private static readonly unsafe CRuntimeClass* s_pCBCGPVisualManager2013Class = Module1.AfxRuntimeClass("CBCGPVisualManager2013");
    private static readonly unsafe AFX_MSGMAP* s_pCBCGPDialogMessageMap = Module1.AfxMessageMap(null);
    private static readonly unsafe AFX_MSGMAP* s_pCWinAppMessageMap = Module1.AfxMessageMap(null);

    private static unsafe CRuntimeClass* AfxRuntimeClass(string strClassName)
    {
      CRuntimeClass* pClass = (CRuntimeClass*) Marshal.AllocHGlobal(sizeof(CRuntimeClass));
      pClass->m_lpszClassName = (sbyte*) Marshal.StringToHGlobalAnsi(strClassName);
      return pClass;
    }

    // A static message map: its base class's map getter, and its entries ended by AfxSig_end.
    internal static unsafe AFX_MSGMAP* AfxMessageMap(delegate*<AFX_MSGMAP*> pfnGetBaseMap, params AFX_MSGMAP_ENTRY[] entries)
    {
      AFX_MSGMAP_ENTRY* pEntries = (AFX_MSGMAP_ENTRY*) Marshal.AllocHGlobal(sizeof(AFX_MSGMAP_ENTRY) * (entries.Length + 1));
      for (int i = 0; i < entries.Length; ++i)
        pEntries[i] = entries[i];
      pEntries[entries.Length] = default(AFX_MSGMAP_ENTRY);
      AFX_MSGMAP* pMap = (AFX_MSGMAP*) Marshal.AllocHGlobal(sizeof(AFX_MSGMAP));
      pMap->pfnGetBaseMap = (void*) pfnGetBaseMap;
      pMap->lpEntries = pEntries;
      return pMap;
    }

    // The framework's own maps are the end of each chain; their handlers are not rebuilt.
    internal static unsafe AFX_MSGMAP* CBCGPDialogGetThisMessageMap() => Module1.s_pCBCGPDialogMessageMap;

    internal static unsafe AFX_MSGMAP* CWinAppGetThisMessageMap() => Module1.s_pCWinAppMessageMap;

    internal static unsafe CRuntimeClass* CBCGPDialogClass() => Module1.s_pCBCGPDialogClass;

    internal static unsafe CRuntimeClass* CWinAppClass() => Module1.s_pCWinAppClass;

    internal static unsafe CRuntimeClass* CBCGPVisualManager2013Class() => Module1.s_pCBCGPVisualManager2013Class;

    // CStringArray::RemoveAll: each string ended, then the block freed as CDWordArray's.
    internal static unsafe void RemoveAll(CStringArray* p)
    {
      int* pData = (int*) *(int*) ((nint) p + 4);
      for (int i = 0; i < *(int*) ((nint) p + 8); ++i)
        Module1.Destructor((ATL.CStringW*) (pData + i));
      Module1.RemoveAll((CDWordArray*) p);
    }

    // CDWordArray::RemoveAll: the data block freed, data, size and allocated size zeroed.
    internal static unsafe void RemoveAll(CDWordArray* p)
    {
      Module1.delete(*(int*) ((nint) p + 4));
      *(int*) ((nint) p + 4) = 0;
      *(int*) ((nint) p + 8) = 0;
      *(int*) ((nint) p + 12) = 0;
    }

    // CArchive::Write: a write past the buffer's end fails with bufferFull (8) and writes nothing.
    internal static unsafe void Write(CArchive* ar, void* lpBuf, uint nMax)
    {
      int nCurrent = *(int*) ((nint) ar + 36);
      if (nMax > (uint) (*(int*) ((nint) ar + 40) - nCurrent))
        AfxThrowArchiveException(8, 0);
      Buffer.MemoryCopy(lpBuf, (void*) nCurrent, nMax, nMax);
      *(int*) ((nint) ar + 36) = nCurrent + (int) nMax;
    }

    // CArchive::Read: as many bytes as are left, up to nMax; the count read is returned.
    internal static unsafe uint Read(CArchive* ar, void* lpBuf, uint nMax)
    {
      int nCurrent = *(int*) ((nint) ar + 36);
      uint nRead = Math.Min(nMax, (uint) (*(int*) ((nint) ar + 40) - nCurrent));
      Buffer.MemoryCopy((void*) nCurrent, lpBuf, nMax, nRead);
      *(int*) ((nint) ar + 36) = nCurrent + (int) nRead;
      return nRead;
    }

    internal static void AfxThrowArchiveException(int cause, int lpszArchiveName) => throw new CArchiveException(cause);

    internal static void AfxThrowInvalidArgException() => throw new ArgumentException("invalid argument");

    // CBCGPGridCtrl::SetRowHeight: both heights are the font's height and 4 px of margin, set
    // as print heights while printing.
    internal static unsafe void SetRowHeight(CBCGPGridCtrl* p)
    {
      int nOffset = *(int*) ((nint) p + 4028) == 0 ? 2712 : 4076;
      *(int*) ((nint) p + nOffset) = Module1.nFontHeight + 4;
      *(int*) ((nint) p + nOffset + 4) = Module1.nFontHeight + 4;
    }

    // ~CBCGPGridItem: its value string.
    internal static unsafe void Destructor(CBCGPGridItem* p) => Module1.Destructor((ATL.CStringW*) ((nint) p + 4));

    // ~CBCGPVisualManager2013: its block of cached images.
    internal static unsafe void Destructor(CBCGPVisualManager2013* p)
    {
      Module1.delete(*(int*) ((nint) p + 4));
      *(int*) ((nint) p + 4) = 0;
    }
  }
}
