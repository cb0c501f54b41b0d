/*
 * Checks the small helpers: name cleaning, a registry write, closing a handle with the last-error
 * throw, OLE date comparison and subtraction, decimal and hex formatting, and error-code
 * categories. Inputs are built in the shared heap and raw fields are read back.
 */
using System.Runtime.InteropServices;
using _365_TO_PST;
using Microsoft.Win32;
using Xunit;

public unsafe class HelperTests
{
  [Fact]
  public void FileAndFolderNamesLoseForbiddenCharactersAndWhiteSpace()
  {
    // The input holds every forbidden character, along with spaces, a tab, CR, LF and a control
    // character. Only the letters are expected to remain.
    ATL.CStringW* pName = Native.Text(Native.New(4), " \t a<b>:c/d*e?f|g\"h\\i\r\n\u0001 ");
    Module1.FormatedStringForFolderAndFileName(pName);
    Assert.Equal("abcdefghi", new string(Module1.GetString((ATL.CSimpleStringW*) pName)));
  }

  [Fact]
  public void RegistryWriteStringWritesUnderAKnownRootOnly()
  {
    var pRegistry = (CRegistry*) Native.New(8);
    fixed (char* szKey = "Software\\365ToPstTests", szName = "Folder", szData = "ab")
    {
      // 0x80000001 is taken as HKEY_CURRENT_USER by RegistryKeyOf.
      Assert.Equal(1, Module1.RegistryWriteString(pRegistry, (HKEY__*) 0x80000001, szKey, szName, szData));
      Assert.Equal("ab", Registry.CurrentUser.OpenSubKey("Software\\365ToPstTests").GetValue("Folder"));
      Registry.CurrentUser.DeleteSubKeyTree("Software\\365ToPstTests");
      // 0x80000009 is neither a known root nor an open key, so the registry call returns 6 and the
      // helper returns 0.
      Assert.Equal(0, Module1.RegistryWriteString(pRegistry, (HKEY__*) 0x80000009, szKey, szName, szData));
    }
  }

  [Fact]
  public void ClosingAStoredHandleTwiceThrowsTheWin32Error()
  {
    var pWelcome = (CDlgPstTo365WelcomeScreen*) Native.New(11040);
    // The event handle is stored at offset 11032, where the close helper reads it.
    Native.SetInt(pWelcome, 11032, Module1.CreateEventW(null, 1, 0, null));
    Module1.WelcomeScreenCloseStoredHandle(pWelcome);
    Module1.WelcomeScreenCloseStoredHandle(pWelcome);
    // The second close fails with error 6, which is thrown as HRESULT_FROM_WIN32(6), 0x80070006.
    Assert.Equal(unchecked((int) 0x80070006), Assert.Throws<COMException>(() => Module1.ThrowLastWin32Error()).HResult);
  }

  private static ATL.COleDateTime* Date(double dValue, int nStatus = 0)
  {
    // 12 bytes: the date as a double, then the status int at offset 8.
    double* p = (double*) Native.New(12);
    *p = dValue;
    Native.SetInt(p, 8, nStatus);
    return (ATL.COleDateTime*) p;
  }

  [Fact]
  public void OleDatesCompareAndSubtractInRealTime()
  {
    // -1.25 is 06:00 and -1.5 is 12:00 of day -1: the first is earlier, by 6 hours.
    Assert.True(Module1.IsDateBefore(Date(-1.25), Date(-1.5)));
    // Status 1 marks the first date invalid, so the result is false even though 1.0 is before 2.0.
    Assert.False(Module1.IsDateBefore(Date(1.0, 1), Date(2.0)));
    var pSpan = (ATL.COleDateTimeSpan*) Date(0.0, 5);
    Module1.SubtractDates(Date(-1.5), pSpan, Date(-1.25));
    // The span's status goes from 5 back to 0, and 0.25 days is the 6 hours between the dates.
    Assert.Equal(new[] { 0.25, 0.0 }, new[] { *(double*) pSpan, Native.Int(pSpan, 8) });
    Module1.SubtractDates(Date(3000000.0), pSpan, Date(-1000000.0));
    // The difference of 4000000 days is still stored, but the span's status becomes 1.
    Assert.Equal(new[] { 4000000.0, 1.0 }, new[] { *(double*) pSpan, Native.Int(pSpan, 8) });
  }

  [Fact]
  public void NumbersFormatAsDecimalAndHex()
  {
    // 21 chars hold the 20 digits of the largest ulong. The digits are written backwards from the
    // end pointer, and the returned pointer is the first digit.
    char* pBuffer = stackalloc char[21];
    Assert.Equal("5000000007", new string(Module1.UnsignedToDecimalChars(pBuffer + 21, 5000000007UL), 0, 10));
    Assert.Equal('0', *Module1.UnsignedToDecimalChars(pBuffer + 21, 0UL));
    // skipws (1) and dec (512) set: hex (2048) replaces dec only.
    byte* pIos = Native.New(40);
    // Offset 16 holds the stream's format flags.
    Native.SetInt(pIos, 16, 513);
    Module1.SetHexBaseField((std.ios_base*) pIos);
    Assert.Equal(2049, Native.Int(pIos, 16));
  }

  [Fact]
  public void ErrorCodesCarryTheirCategories()
  {
    long* pCode = stackalloc long[1];
    // Packs an error code as it is laid out here: the value in the low 32 bits and the category
    // pointer in the high 32.
    long Code(int nValue, void* pCategory) => (uint) nValue | (long) (int) pCategory << 32;
    Module1.MakeGenericErrorCode((std.error_code*) pCode, (std.errc) 13);
    Assert.Equal(Code(13, Module1.GenericCategory()), *pCode);
    // System error 5 maps to generic value 13, while an unmapped value such as 12345 stays in the
    // system category.
    Module1.SystemCategoryDefaultCondition(Module1.SystemCategory(), (std.error_condition*) pCode, 5);
    Assert.Equal(Code(13, Module1.GenericCategory()), *pCode);
    Module1.SystemCategoryDefaultCondition(Module1.SystemCategory(), (std.error_condition*) pCode, 12345);
    Assert.Equal(Code(12345, Module1.SystemCategory()), *pCode);
    byte* pMessage = Native.New(4);
    Native.SetInt(pMessage, 0, (int) Native.New(32));
    // The message object holds its buffer pointer at offset 0, and that buffer must be freed.
    Module1.FreeSystemErrorMessage((std._System_error_message*) pMessage);
    Assert.False(Native.Live(Native.Int(pMessage)));
  }
}
