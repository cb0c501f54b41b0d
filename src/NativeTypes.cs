using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Exchange.WebServices.Data;

// The program's own native classes, opaque, sized to cover the largest offset that the module
// uses on the 32-bit layout. A dialog's CBCGPDialog base takes 4584 bytes; a member control is a
// CWnd, its handle at 32.
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 4584)]
internal struct CDlgPstTo365Migration
{
  // Tenant id, client id and client secret, one CStringW each at 0, 4 and 8.
  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 12)]
  internal struct Cred_Details { }
}

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 11040)]
internal struct CDlgPstTo365WelcomeScreen { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 15372)]
internal struct CDlgRecoveryProgress { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8036)]
internal struct CDlgSaveAs { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 4620)]
internal struct CDlgShowGroupOptions { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 10924)]
internal struct CDlgSourceTargetMapping { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 15820)]
internal struct CNewRegistrationOnline { }

// The application: its CWinApp base, then two CStringArrays (1040, 1096) and two CDWordArrays
// (1068, 1124).
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 1140)]
internal struct CKernelForPstPasswordApp { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 4084)]
internal struct CBCGPReportCtrlEX1 { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 36)]
internal struct CBCGPListCtrlEx { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct CBCGPGridItemExCombo1 { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct CVisualManager2013WithCaptionIcon { }

// The open HKEY at 0; 8 bytes, since RegCreateKeyExW writes a whole pointer there.
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct CRegistry { }

[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct ListItemUpdationInfo { }

namespace _365_TO_PST
{
  internal class CCommonAsposeManager
  {
    // True while a token for the target tenant is being fetched; CheckAndWaitPtr waits it out.
    internal volatile bool m_bTokenINprogress;
    // The Exchange client of the target mailbox, through which AddBunchRecords appends.
    internal ExchangeService m_pTargetClient;
  }
}
