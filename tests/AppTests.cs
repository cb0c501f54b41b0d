/*
 * Checks that the exit handlers and several destructors free what their objects own. Each test
 * builds objects by hand at raw offsets in the shared heap, calls the routine, then asks the heap
 * whether blocks are still live and the window table whether handles remain.
 */
using _365_TO_PST;
using Xunit;

public unsafe class AppTests
{
  // The data block of a one-element MFC array at that offset: a string, or a DWORD.
  private static int Array(void* p, int nOffset, string strValue)
  {
    // One CStringW-sized block holds the single element; its pointer goes at nOffset + 4 and the
    // count 1 at nOffset + 8, and the block itself is returned so the test can check later that it
    // was freed.
    byte* pData = Native.New(4);
    Native.Text(pData, strValue);
    Native.SetInt(p, nOffset + 4, (int) pData);
    Native.SetInt(p, nOffset + 8, 1);
    return (int) pData;
  }

  [Fact]
  public void ExitHandlersEndTheApplicationAndTheStringMap()
  {
    int pStrings = Array(Module1.theApp, 1040, "name");
    // The first entry is the text buffer of the "name" string, not its array block. The four
    // arrays sit 28 bytes apart from offset 1040, and every block listed must be gone after the
    // exit handlers run.
    int[] blocks = { Native.Int((void*) pStrings), pStrings, Array(Module1.theApp, 1068, null), Array(Module1.theApp, 1096, "other"), Array(Module1.theApp, 1124, null) };
    byte* pHead = (byte*) Native.Int(Module1.g_pStringMap);
    // Links one node into the string map: the node's offsets 0 and 8 point at the head, and the
    // head's offset 4 points at the node. The test expects both node and head to be freed.
    byte* pNode = (byte*) Module1.AllocateTreeNodes(null, 1U);
    Native.SetInt(pNode, 0, (int) pHead);
    Native.SetInt(pNode, 8, (int) pHead);
    Native.SetInt(pHead, 4, (int) pNode);
    // All four handlers are registered before _cexit, so one _cexit call runs them all.
    Module1.RegisterExitHandlerA();
    Module1.RegisterExitHandlerB();
    Module1.RegisterExitHandlerC();
    Module1.RegisterExitHandlerD();
    Module1._cexit();
    Assert.All(new[] { 1040, 1068, 1096, 1124 }, nOffset => Assert.Equal(0, Native.Int(Module1.theApp, nOffset + 8)));
    Assert.All(blocks, pBlock => Assert.False(Native.Live(pBlock)));
    Assert.False(Native.Live((int) pNode) || Native.Live((int) pHead));
  }

  [Fact]
  public void DestructorsReleaseWhatTheirObjectsHold()
  {
    // The list and report controls destroy their windows; the dialog that held them stays.
    byte* pDialog = Native.Dialog(4620, new[] { 10, 11 }, null, out CDataExchange* pDX);
    // 36 bytes is the least a CWnd needs here, since its window handle sits at offset 32.
    byte* pList = Native.New(36), pReport = Native.New(4084);
    Module1.DDX_Control(pDX, 10, (CWnd*) pList);
    Module1.DDX_Control(pDX, 11, (CWnd*) pReport);
    // The handles are read first because the destructors clear offset 32, which the next assertion
    // checks for the list.
    int hList = Native.Int(pList, 32), hReport = Native.Int(pReport, 32);
    Module1.ListCtrlExDestructor((CBCGPListCtrlEx*) pList);
    Module1.ReportCtrlDestructor((CBCGPReportCtrlEX1*) pReport);
    Assert.True(Module1.FindWindow(hList) == null && Module1.FindWindow(hReport) == null && Native.Int(pList, 32) == 0);
    Assert.NotNull(Native.WindowAt(pDialog));

    // Each object holds a block at a known offset: the item's string at 4, the info's text at 8,
    // the manager's image block at 4, and the stream's locale and buffer at 116 and 120.
    byte* pItem = Native.New(8), pInfo = Native.New(12), pManager = Native.New(8), pStream = Native.New(132);
    int pValue = Native.Int(Native.Text(pItem + 4, "value")), pText = Native.Int(Native.Text(pInfo + 8, "text"));
    int pImages = (int) Native.New(16), pLocale = (int) Native.New(16), pBuffer = (int) Native.New(16);
    Native.SetInt(pManager, 4, pImages);
    Native.SetInt(pStream, 80 + 36, pLocale);
    Native.SetInt(pStream, 80 + 40, pBuffer);
    Module1.GridItemComboDestructor((CBCGPGridItemExCombo1*) pItem);
    Module1.ListItemUpdationInfoDestructor((ListItemUpdationInfo*) pInfo);
    Module1.VisualManagerDestructor((CVisualManager2013WithCaptionIcon*) pManager);
    Module1.DestroyStreamMember((std._Stream*) pStream);
    Assert.All(new[] { pValue, pText, pImages, pLocale }, pBlock => Assert.False(Native.Live(pBlock)));
    // The stream buffer is not the stream's to free.
    Assert.True(Native.Live(pBuffer));
  }
}
