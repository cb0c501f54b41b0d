/*
 * Exercises Module1's native storage helpers on raw memory built with the Native helper. Each test
 * writes the words a structure holds at fixed offsets, calls one or two routines, then reads those
 * offsets back or uses Native.Live to check that blocks were released. The tests cover a
 * three-node tree, list and vector storage, a linked list of grid rows, an archive round trip, a
 * hash table and a report control's row heights. Each test allocates its own memory, so the tests
 * share no state.
 */
using System;
using _365_TO_PST;
using Xunit;

public unsafe class StorageTests
{
  // A node keyed strKey, all of whose links lead to pHead.
  private static byte* Node(void* pHead, string strKey)
  {
    // The link words at offsets 0, 4 and 8 all start at the head, and the key text is written from
    // offset 16, where later code reads it as a CStringW.
    byte* pNode = (byte*) Module1.AllocateTreeNodes(null, 1U);
    Native.SetInt(pNode, 0, (int) pHead);
    Native.SetInt(pNode, 4, (int) pHead);
    Native.SetInt(pNode, 8, (int) pHead);
    Native.Text(pNode + 16, strKey);
    return pNode;
  }

  [Fact]
  public void TreeTidyFreesEveryNodeKeyAndTheHead()
  {
    var pTree = (std._Tree*) Native.New(8);
    Module1.TreeConstruct(pTree);
    byte* pHead = (byte*) Native.Int(pTree);
    byte* pRoot = Node(pHead, "m"), pLeft = Node(pHead, "c"), pRight = Node(pHead, "x");
    // The root links pLeft at offset 0 and pRight at 8, and the head's word at 4 reaches the root,
    // so all three nodes hang off the head.
    Native.SetInt(pRoot, 0, (int) pLeft);
    Native.SetInt(pRoot, 8, (int) pRight);
    Native.SetInt(pHead, 4, (int) pRoot);
    Assert.False(Module1.IsTreeKeyNotBeforeBound(null, (std._Tree_node*) pRoot, Native.Text(Native.New(4), "b")));
    fixed (char* szKey = "b")
      Assert.True(Module1.StringsDiffer(szKey, (ATL.CStringW*) (pRoot + 16)));
    // These addresses are captured before the tidy because the words they come from may be freed
    // by it; they include each node's key buffer at offset 16.
    int[] blocks = { (int) pHead, (int) pRoot, (int) pLeft, (int) pRight, Native.Int(pRoot, 16), Native.Int(pLeft, 16), Native.Int(pRight, 16) };
    Module1.TreeTidy(pTree);
    Assert.All(blocks, pBlock => Assert.False(Native.Live(pBlock)));
    // Tidying also clears the tree's head word.
    Assert.Equal(0, Native.Int(pTree));
  }

  [Fact]
  public void ListAndVectorStorageIsBoughtAndFreed()
  {
    var pPair = (std._Compressed_pair*) Native.New(8);
    Module1.InitListHead(pPair);
    // The head is read before the pair is destroyed so its liveness can be checked afterwards.
    int pHead = Native.Int(pPair);
    Module1.DestroyListPair(pPair);
    Assert.False(Native.Live(pHead));
    // 200 nodes take the 4096-byte path.
    byte* pStorage = Native.New(8);
    // The node block sits in word 4 of the record passed as vector storage, and that is the word
    // the release is checked through.
    Native.SetInt(pStorage, 4, (int) Module1.AllocateListNodes(null, 200U));
    Module1.FreeVectorStorage((std._Vector_val*) pStorage);
    Assert.False(Native.Live(Native.Int(pStorage, 4)));
    // A zero count gets no block and returns null.
    Assert.True(Module1.AllocateListNodes(null, 0U) == null);
    Assert.Throws<OutOfMemoryException>(() => Module1.AllocateTreeNodes(null, 178956971U));
  }

  [Fact]
  public void GridRowsAreFoundFromTheHeadOrAfterAPosition()
  {
    // Word 4 of pList holds the first position, and each node keeps its next position at 0 and its
    // row at 8.
    byte* pList = Native.New(8), pFirst = Native.New(12), pSecond = Native.New(12);
    Native.SetInt(pList, 4, (int) pFirst);
    Native.SetInt(pFirst, 0, (int) pSecond);
    Native.SetInt(pFirst, 8, 100);
    Native.SetInt(pSecond, 8, 200);
    Assert.True(Module1.FindGridRowPosition((CObList*) pList, (CBCGPGridRow*) 200, null) == pSecond);
    // The search starts after pFirst, and pSecond holds row 200, so row 100 is not found.
    Assert.True(Module1.FindGridRowPosition((CObList*) pList, (CBCGPGridRow*) 100, (__POSITION*) pFirst) == null);
  }

  [Fact]
  public void GridItemPointersRoundTripThroughAnArchive()
  {
    var pArchive = (CArchive*) Native.New(44);
    byte* pBuffer = Native.New(12);
    int* pItems = stackalloc int[] { 11, 22, 33 }, pLoaded = stackalloc int[3];
    // Words 36 and 40 bound the 12-byte buffer, room for three 4-byte pointers.
    Native.SetInt(pArchive, 36, (int) pBuffer);
    Native.SetInt(pArchive, 40, (int) pBuffer + 12);
    Module1.SerializeGridItemPointers(pArchive, (CBCGPGridItem**) pItems, 3);
    // With word 24 set to 1, the second call reads, and word 36 is rewound to the start of the
    // buffer.
    Native.SetInt(pArchive, 24, 1);
    Native.SetInt(pArchive, 36, (int) pBuffer);
    Module1.SerializeGridItemPointers(pArchive, (CBCGPGridItem**) pLoaded, 3);
    Assert.Equal(new[] { 11, 22, 33 }, new[] { pLoaded[0], pLoaded[1], pLoaded[2] });
    // A short read is the end of the file (3); a null array with a count is refused.
    Native.SetInt(pArchive, 36, (int) pBuffer + 4);
    Assert.Equal(3, Assert.Throws<CArchiveException>(() => Module1.SerializeGridItemPointers(pArchive, (CBCGPGridItem**) pLoaded, 3)).m_cause);
    Assert.Throws<ArgumentException>(() => Module1.SerializeGridItemPointers(pArchive, null, 1));
  }

  [Fact]
  public void HashTableAndReportRowHeightsAreReset()
  {
    var pTable = (CBCGPStringHashTable*) Native.New(24);
    int pBuckets = (int) Native.New(64);
    // A count of 5 at offset 8 and a bucket block at offset 20; after the call both must read 0
    // and the block must be freed.
    Native.SetInt(pTable, 8, 5);
    Native.SetInt(pTable, 20, pBuckets);
    Module1.RemoveAllHashNodes(pTable);
    Assert.False(Native.Live(pBuckets));
    Assert.Equal(new[] { 0, 0 }, new[] { Native.Int(pTable, 8), Native.Int(pTable, 20) });
    // The font's 16 px and 4 px of margin make 20: tripled, or 30 for the row height on screen.
    var pReport = (CBCGPReportCtrlEX1*) Native.New(4084);
    Module1.ReportCtrlSetRowHeights(pReport);
    Assert.Equal(new[] { 30, 60 }, new[] { Native.Int(pReport, 2712), Native.Int(pReport, 2716) });
    // With word 4028 set, the same call also fills words 4076 and 4080 with 60.
    Native.SetInt(pReport, 4028, 1);
    Module1.ReportCtrlSetRowHeights(pReport);
    Assert.Equal(new[] { 30, 60, 60 }, new[] { Native.Int(pReport, 2712), Native.Int(pReport, 4076), Native.Int(pReport, 4080) });
  }
}
