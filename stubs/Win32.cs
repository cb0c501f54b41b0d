// Stand-in for the Win32 kernel and registry calls: the last error, kernel handles (events) and
// CloseHandle, Sleep, and the registry on Mono's own (Microsoft.Win32.Registry) behind small
// HKEY handles, with Win32's error codes.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;

namespace _365_TO_PST
{
  internal partial class Module1
  {
    [ThreadStatic]
    private static uint s_nLastError;
    private static int s_nLastHandle;
    private static readonly Dictionary<int, IDisposable> s_kernelObjects = new Dictionary<int, IDisposable>();
    private static readonly Dictionary<int, RegistryKey> s_openKeys = new Dictionary<int, RegistryKey>();

    internal static uint GetLastError() => Module1.s_nLastError;

    internal static void Sleep(uint dwMilliseconds) => Thread.Sleep((int) dwMilliseconds);

    // An exception whose HResult is hr, whatever its value.
    internal static void AtlThrow(int hr) => throw new COMException(null, hr);

    // CreateEventW: an unnamed event; the attributes and the name are not used here.
    internal static unsafe int CreateEventW(void* lpEventAttributes, int bManualReset, int bInitialState, char* lpName)
    {
      s_kernelObjects.Add(++Module1.s_nLastHandle, new EventWaitHandle(bInitialState != 0, bManualReset != 0 ? EventResetMode.ManualReset : EventResetMode.AutoReset));
      return Module1.s_nLastHandle;
    }

    // CloseHandle: 0, with ERROR_INVALID_HANDLE (6), for a handle that is not open.
    internal static int CloseHandle(int hObject)
    {
      if (!s_kernelObjects.TryGetValue(hObject, out IDisposable pObject))
      {
        Module1.s_nLastError = 6U;
        return 0;
      }
      s_kernelObjects.Remove(hObject);
      pObject.Dispose();
      return 1;
    }

    // The key behind an HKEY: HKEY_CLASSES_ROOT, _CURRENT_USER and _LOCAL_MACHINE by their low
    // 32 bits (a 64-bit HKEY holds them sign-extended), else an open key; null for neither.
    private static unsafe RegistryKey RegistryKeyOf(HKEY__* hKey)
    {
      switch ((uint) (nint) hKey)
      {
        case 0x80000000U:
          return Registry.ClassesRoot;
        case 0x80000001U:
          return Registry.CurrentUser;
        case 0x80000002U:
          return Registry.LocalMachine;
        default:
          return s_openKeys.TryGetValue((int) (nint) hKey, out RegistryKey key) ? key : null;
      }
    }

    // The class, options, access, security and disposition are not used here.
    internal static unsafe int RegCreateKeyExW(HKEY__* hKey, char* lpSubKey, uint Reserved, char* lpClass, uint dwOptions, uint samDesired, void* lpSecurityAttributes, HKEY__** phkResult, uint* lpdwDisposition)
    {
      RegistryKey parent = Module1.RegistryKeyOf(hKey);
      if (parent == null)
        return 6;
      s_openKeys.Add(++Module1.s_nLastHandle, parent.CreateSubKey(new string(lpSubKey)));
      *phkResult = (HKEY__*) Module1.s_nLastHandle;
      return 0;
    }

    // REG_SZ (1), the one type the program writes: cbData bytes of text, its NUL not kept.
    internal static unsafe int RegSetValueExW(HKEY__* hKey, char* lpValueName, uint Reserved, uint dwType, byte* lpData, uint cbData)
    {
      RegistryKey key = Module1.RegistryKeyOf(hKey);
      if (key == null)
        return 6;
      key.SetValue(lpValueName == null ? "" : new string(lpValueName), new string((char*) lpData, 0, (int) (cbData / 2U)).TrimEnd('\0'));
      return 0;
    }

    internal static unsafe int RegCloseKey(HKEY__* hKey)
    {
      if (!s_openKeys.TryGetValue((int) (nint) hKey, out RegistryKey key))
        return 6;
      s_openKeys.Remove((int) (nint) hKey);
      key.Close();
      return 0;
    }
  }
}
