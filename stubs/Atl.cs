// Stand-in for ATL's CStringW (and CSimpleStringW, its base at the same address) on the 32-bit
// layout: 4 bytes holding the low-memory address of its NUL-terminated UTF-16 text, 0 when it
// is empty. COleDateTime and COleDateTimeSpan: the value, a double at 0, and the status at 8.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATL
{
  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 4)]
  internal struct CSimpleStringW { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 4)]
  internal struct CStringW { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 12)]
  internal struct COleDateTime { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 12)]
  internal struct COleDateTimeSpan { }
}

namespace _365_TO_PST
{
  internal partial class Module1
  {
    private static readonly nint s_pszEmpty = Marshal.StringToHGlobalUni("");

    internal static unsafe char* GetString(ATL.CSimpleStringW* p) => *(int*) p != 0 ? (char*) *(int*) p : (char*) Module1.s_pszEmpty;

    // ~CStringW: the text block is freed and the string left empty.
    internal static unsafe void Destructor(ATL.CStringW* p)
    {
      Module1.delete((void*) *(int*) p, 0U);
      *(int*) p = 0;
    }

    // CStringW = string: the old text is freed and the new one copied into a block of its own.
    internal static unsafe void CStringWAssign(ATL.CStringW* p, string strValue)
    {
      Module1.Destructor(p);
      if (string.IsNullOrEmpty(strValue))
        return;
      char* pszText = (char*) Module1.@new((uint) (strValue.Length + 1) * 2U);
      for (int i = 0; i < strValue.Length; ++i)
        pszText[i] = strValue[i];
      *(int*) p = (int) pszText;
    }

    // CStringW::Compare, ordinal as wcscmp: below, at or above zero.
    internal static unsafe int Compare(ATL.CStringW* p, char* psz) => Math.Sign(string.CompareOrdinal(new string(Module1.GetString((ATL.CSimpleStringW*) p)), new string(psz)));

    // CStringW::Remove: every chRemove is taken out in place; the count is returned.
    internal static unsafe int Remove(ATL.CStringW* p, char chRemove)
    {
      char* pSource = Module1.GetString((ATL.CSimpleStringW*) p);
      char* pTarget = pSource;
      for (; *pSource != '\0'; ++pSource)
      {
        if (*pSource != chRemove)
          *pTarget++ = *pSource;
      }
      *pTarget = '\0';
      return (int) (pSource - pTarget);
    }

    // CStringW::TrimRight and TrimLeft: white space off one end.
    internal static unsafe void TrimRight(ATL.CStringW* p) => Module1.CStringWAssign(p, new string(Module1.GetString((ATL.CSimpleStringW*) p)).TrimEnd());

    internal static unsafe void TrimLeft(ATL.CStringW* p) => Module1.CStringWAssign(p, new string(Module1.GetString((ATL.CSimpleStringW*) p)).TrimStart());
  }
}
