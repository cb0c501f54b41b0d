// Stand-in for the C++ runtime: operator new and delete, and the exit list (_atexit_m, _cexit).
// The program keeps pointers in 4-byte slots of a 32-bit layout, so every block comes from one
// region mapped below 2 GB; live blocks are tracked, so a test can see what the code freed.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace _365_TO_PST
{
  internal static unsafe class Crt
  {
    [DllImport("libc")]
    private static extern nint mmap(nint addr, nuint length, int prot, int flags, int fd, nint offset);

    private const int nRegionSize = 64 << 20;
    private static readonly nint s_pRegion = Crt.MapLowRegion();
    private static int s_nUsed;
    private static readonly Dictionary<int, uint> s_liveBlocks = new Dictionary<int, uint>();
    // Freed blocks wait here, by size, to be handed out again.
    private static readonly Dictionary<uint, Stack<int>> s_freeBlocks = new Dictionary<uint, Stack<int>>();
    private static readonly List<nint> s_exitFunctions = new List<nint>();

    private static nint MapLowRegion()
    {
      // PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE: the same
      // values on x86-64 and arm64. An address already in use fails, and the next one is tried.
      for (nint pHint = 0x10000000; pHint < 0x78000000; pHint += 0x8000000)
      {
        if (Crt.mmap(pHint, nRegionSize, 3, 0x100022, -1, 0) == pHint)
          return pHint;
      }
      throw new OutOfMemoryException("no free region below 2 GB");
    }

    internal static void* Alloc(uint nSize)
    {
      // Blocks are 8-byte aligned and zeroed.
      uint nRounded = nSize + 7U & ~7U;
      lock (s_liveBlocks)
      {
        int nAddress;
        if (s_freeBlocks.TryGetValue(nRounded, out Stack<int> stackFree) && stackFree.Count > 0)
          nAddress = stackFree.Pop();
        else if (s_nUsed + (long) nRounded <= nRegionSize)
        {
          nAddress = (int) (s_pRegion + s_nUsed);
          s_nUsed += (int) nRounded;
        }
        else
          throw new OutOfMemoryException();
        s_liveBlocks.Add(nAddress, nRounded);
        for (uint i = 0; i < nRounded; ++i)
          ((byte*) nAddress)[i] = 0;
        return (void*) nAddress;
      }
    }

    internal static void Free(void* p)
    {
      if (p == null)
        return;
      lock (s_liveBlocks)
      {
        // Freeing a block that is not live (twice, or never handed out) is the fault a debug
        // heap reports.
        if (!s_liveBlocks.TryGetValue((int) p, out uint nSize))
          throw new InvalidOperationException("not a live block: 0x" + ((int) p).ToString("X"));
        s_liveBlocks.Remove((int) p);
        if (!s_freeBlocks.ContainsKey(nSize))
          s_freeBlocks[nSize] = new Stack<int>();
        s_freeBlocks[nSize].Push((int) p);
      }
    }

    internal static bool IsLive(void* p)
    {
      lock (s_liveBlocks)
        return s_liveBlocks.ContainsKey((int) p);
    }

    // Globals are registered and ended on one thread, at start and at exit.
    internal static void AddExitFunction(nint pfn)
    {
      if (s_exitFunctions.Count == 0)
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => Crt.RunExitFunctions();
      s_exitFunctions.Add(pfn);
    }

    internal static void RunExitFunctions()
    {
      // Last registered, first run; each leaves the list before it runs, so none runs twice.
      for (int i = s_exitFunctions.Count - 1; i >= 0; i = s_exitFunctions.Count - 1)
      {
        nint pfn = s_exitFunctions[i];
        s_exitFunctions.RemoveAt(i);
        ((delegate*<void>) pfn)();
      }
    }
  }

  internal partial class Module1
  {
    internal static unsafe void* @new(uint nSize) => Crt.Alloc(nSize);

    // The aligned path of operator new, for 4096 bytes and more; here the same region serves it.
    internal static unsafe void* AllocateAligned(uint nSize) => Crt.Alloc(nSize);

    internal static unsafe void delete(void* p, uint nSize) => Crt.Free(p);

    // A count whose byte size does not fit.
    internal static void _Throw_bad_array_new_length() => throw new OutOfMemoryException("bad array new length");

    internal static unsafe void delete(int pBlock) => Crt.Free((void*) pBlock);

    internal static unsafe int _atexit_m(delegate*<void> pfn)
    {
      Crt.AddExitFunction((nint) pfn);
      return 0;
    }

    // The CRT's exit: runs the exit functions now instead of when the process ends.
    internal static void _cexit() => Crt.RunExitFunctions();
  }
}
