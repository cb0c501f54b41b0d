/*
 * Runs the module end to end on the 32-bit layout. It registers the exit handlers, builds the
 * welcome screen from its template, sends it a resize and prints two of its controls. It then
 * writes three credential strings to an XML file under the folder given in args[0]. Last, it
 * passes 25 messages through the list and bunch helpers into an in-memory target mailbox and
 * prints the read and unread counts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _365_TO_PST;
using Aspose.Email;
using Microsoft.Exchange.WebServices.Data;

// The rest of the program's part around the module, in short: the application, the welcome
// screen, the source credentials and one migration of 25 messages.
internal static unsafe class Example
{
  private static void Main(string[] args)
  {
    // The application object is one of the module's globals; the exit handlers end them.
    Module1.RegisterExitHandlerA();
    Module1.RegisterExitHandlerB();
    Module1.RegisterExitHandlerC();
    Module1.RegisterExitHandlerD();

    byte* pWelcome = (byte*) Module1.@new(11040U);
    // A CDataExchange is 8 bytes and keeps the dialog being exchanged at offset 4.
    int* pDX = (int*) Module1.@new(8U);
    pDX[1] = (int) pWelcome;
    Module1.CreateDlgIndirect((CWnd*) pWelcome, Module1.IDD_WELCOME_SCREEN, Module1.WelcomeScreenGetMessageMap(null));
    Module1.WelcomeScreenDoDataExchange((CDlgPstTo365WelcomeScreen*) pWelcome, (CDataExchange*) pDX);
    *(int*) (pWelcome + 4724) = 2;
    // Message 5 is WM_SIZE; lParam packs width 500 in the low word and height 400 in the high
    // word.
    Module1.SendMessageW((HWND__*) *(int*) (pWelcome + 32), 5U, 0U, 500 | 400 << 16);
    // Each offset plus 32 reaches a member control's window handle.
    foreach (Window w in new[] { 4728, 7880 }.Select(n => Module1.FindWindow(*(int*) (pWelcome + n + 32))))
      Console.WriteLine($"welcome screen, control {w.nID}: ({w.x},{w.y}), {w.cx} by {w.cy}");

    string strExe = typeof(Example).Assembly.GetName().Name;
    Directory.CreateDirectory(Path.Combine(args[0], "Cred_" + strExe));
    byte* pCredentials = (byte*) Module1.@new(12U);
    // Cred_Details holds tenant, client and secret as CStringW values at 0, 4 and 8.
    for (int i = 0; i < 3; ++i)
      Module1.CStringWAssign((ATL.CStringW*) (pCredentials + 4 * i), new[] { "tenant", "client", "secret" }[i]);
    Module1.SaveCredentialsToXml(null, (CDlgPstTo365Migration.Cred_Details*) pCredentials, strExe, true, args[0]);
    Console.WriteLine("credentials: " + Path.Combine(args[0], "Cred_" + strExe, "Source_" + strExe + ".xml"));

    CCommonAsposeManager manager = new CCommonAsposeManager { m_pTargetClient = new ExchangeService() };
    List<MailMessage> listRead = new List<MailMessage>(), listUnread = new List<MailMessage>();
    List<Item> listReadEWS = new List<Item>(), listUnreadEWS = new List<Item>();
    CStringArray* pProcessed = (CStringArray*) Module1.@new(16U);
    ulong ullRead = 0, ullUnread = 0, ullSize = 2048;
    for (int i = 0; i < 25; ++i)
    {
      // The flag is false for i = 5, 11, 17 and 23, so four of the 25 calls pass false.
      Module1.AddMailMessageToList(i % 6 != 5, listRead, new MailMessage(), &ullRead, &ullSize, listUnread, &ullUnread);
      Module1.AddBunchRecodrsIfItemCountLimitReached(listRead, manager, "Inbox", listReadEWS, listUnreadEWS, pProcessed, &ullRead, listUnread, &ullUnread);
    }
    List<Item> folder = manager.m_pTargetClient.Folders["Inbox"];
    Console.WriteLine($"target folder: {folder.Count(item => item.IsRead)} read, {folder.Count(item => !item.IsRead)} unread; waiting: {listUnread.Count} unread");
  }
}
