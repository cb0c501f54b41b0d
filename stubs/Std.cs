// Stand-in for the C++ standard library that the module reaches: the MSVC containers' node
// layout (24-byte nodes: links at 0, 4, 8, flags at 12 and 13, the CStringW key at 16), the
// error categories, the Win32-to-errno map, and ios_base (format flags at 16, locale block at 36;
// basic_ios adds its stream buffer at 40 and tied stream at 44, which it does not own).
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace std
{
  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct _Compressed_pair { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct _List_val { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 1)]
  internal struct _Default_allocator_wrapper { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 24)]
  internal struct _List_node { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct _Vector_val { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct _Vector_alloc { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 4)]
  internal struct _Container_proxy { }

  // The head node's address at 0, the size at 4.
  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct _Tree { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct _Tree_scary_val { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 1)]
  internal struct _Tree_alloc { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 4)]
  internal struct _Tree_value { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct _Tree_temp_owner { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 1)]
  internal struct _Alloc_arg { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 24)]
  internal struct _Tree_node { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct _Tree_storage_holder { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct _Tree_storage { }

  internal enum memory_order { }

  internal enum errc { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct error_category { }

  // The value at 0, the category's address at 4; error_code alike.
  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct error_condition { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct error_code { }

  // The address of a message block.
  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 4)]
  internal struct _System_error_message { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct _Generic_error_category { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct _System_error_category { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 40)]
  internal struct ios_base { }

  // A stream whose basic_ios lies at 80.
  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 132)]
  internal struct _Stream { }

  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 40)]
  internal struct _Stream_base { }
}

internal enum __std_win_error { }

namespace c
{
  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 1)]
  internal struct __clr_placement_new_t { }
}

namespace d
{
  [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 1)]
  internal struct __clr_placement_new_t { }
}

namespace _365_TO_PST
{
  internal partial class Module1
  {
    // The generic and system categories: one object each, in low memory, since error codes keep
    // a category's address in 4 bytes.
    private static readonly unsafe std._Generic_error_category* s_pGenericCategory = (std._Generic_error_category*) Module1.@new(8U);
    private static readonly unsafe std._System_error_category* s_pSystemCategory = (std._System_error_category*) Module1.@new(8U);

    internal static unsafe std._Generic_error_category* GenericCategory() => Module1.s_pGenericCategory;

    internal static unsafe std._System_error_category* SystemCategory() => Module1.s_pSystemCategory;

    // The errno value of a Win32 error code, 0 where it has none: the codes that the stand-ins
    // raise and the common ones.
    internal static int WinErrorMap(int nWin32Error)
    {
      // File or path not found: ENOENT; access denied: EACCES; bad handle or parameter: EINVAL;
      // out of memory: ENOMEM; file exists: EEXIST.
      switch (nWin32Error)
      {
        case 2: case 3: return 2;
        case 5: return 13;
        case 6: case 87: return 22;
        case 8: case 14: return 12;
        case 80: case 183: return 17;
        default: return 0;
      }
    }

    internal static unsafe void __std_system_error_deallocate_message(int pMessage) => Module1.delete(pMessage);

    // ios_base::setf(flags, mask): the flags within mask are replaced; the old flags returned.
    internal static unsafe int Setf(std.ios_base* p, int nFlags, int nMask)
    {
      int nOld = *(int*) ((nint) p + 16);
      *(int*) ((nint) p + 16) = nOld & ~nMask | nFlags & nMask;
      return nOld;
    }

    // ~basic_ios: it owns neither its stream buffer nor its tied stream, so it frees nothing.
    internal static unsafe void Destructor(std._Stream* p)
    {
    }

    // ~ios_base: the locale block at 36 is freed.
    internal static unsafe void Destructor(std._Stream_base* p)
    {
      Module1.delete(*(int*) ((nint) p + 36));
      *(int*) ((nint) p + 36) = 0;
    }
  }
}
