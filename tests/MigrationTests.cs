/*
 * Checks two migration steps: credentials saved as XML per tool and direction, and read and unread
 * mail gathered into bunches that are sent to the target folder once the read bunch passes twenty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using _365_TO_PST;
using Aspose.Email;
using Microsoft.Exchange.WebServices.Data;
using Xunit;

public unsafe class MigrationTests
{
  [Fact]
  public void CredentialsLandInTheSourceAndDestinationFiles()
  {
    string strFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    // A fresh temp folder with a Cred_Tool subfolder, since the save writes only into an existing
    // Cred_<tool> folder.
    Directory.CreateDirectory(Path.Combine(strFolder, "Cred_Tool"));
    var pCredentials = (CDlgPstTo365Migration.Cred_Details*) Native.New(12);
    Native.Text(pCredentials, "tenant");
    Native.Text((byte*) pCredentials + 4, "client");
    // The non-ASCII character checks that each field goes through UTF-8 and Base64 and comes back
    // intact.
    Native.Text((byte*) pCredentials + 8, "sécret");
    // true writes Source_Tool.xml and false writes Destination_Tool.xml; each file holds the three
    // fields in order.
    Module1.SaveCredentialsToXml(null, pCredentials, "Tool", true, strFolder);
    Module1.SaveCredentialsToXml(null, pCredentials, "Tool", false, strFolder);
    foreach (string strFile in new[] { "Source_Tool.xml", "Destination_Tool.xml" })
    {
      XElement xml = XElement.Load(Path.Combine(strFolder, "Cred_Tool", strFile));
      Assert.Equal(new[] { "tenant", "client", "sécret" }, xml.Elements().Select(x => Encoding.UTF8.GetString(Convert.FromBase64String(x.Value))));
    }
    // No Cred_Other folder: XElement.Save fails.
    Assert.Throws<DirectoryNotFoundException>(() => Module1.SaveCredentialsToXml(null, pCredentials, "Other", true, strFolder));
    // The folder is deleted only when every assertion before it passes.
    Directory.Delete(strFolder, true);
  }

  [Fact]
  public void BunchesOfMoreThanTwentyGoToTheTargetFolder()
  {
    CCommonAsposeManager manager = new CCommonAsposeManager { m_pTargetClient = new ExchangeService() };
    List<MailMessage> listRead = new List<MailMessage>(), listUnread = new List<MailMessage>();
    List<Item> listReadEWS = new List<Item>(), listUnreadEWS = new List<Item>();
    // A CStringArray with one entry, "processed": its data block at offset 4 and its count at 8. A
    // flush must empty and free it.
    byte* pProcessed = Native.New(16), pNames = Native.New(4);
    int pName = Native.Int(Native.Text(pNames, "processed"));
    Native.SetInt(pProcessed, 4, (int) pNames);
    Native.SetInt(pProcessed, 8, 1);
    // Each message is counted as 100 bytes, so the 5 unread messages left at the end total 500.
    ulong ullRead = 0, ullUnread = 0, ullSize = 100;
    // 21 read messages and 5 unread ones (every fifth), with the flush check after each.
    for (int i = 0; i < 26; ++i)
    {
      // i % 5 == 4 makes messages 4, 9, 14, 19 and 24 unread. The 21st read message arrives at i =
      // 25, the last pass, so one flush sends all 21.
      Module1.AddMailMessageToList(i % 5 != 4, listRead, new MailMessage(), &ullRead, &ullSize, listUnread, &ullUnread);
      Module1.AddBunchRecodrsIfItemCountLimitReached(listRead, manager, "Inbox", listReadEWS, listUnreadEWS, (CStringArray*) pProcessed, &ullRead, listUnread, &ullUnread);
    }
    List<Item> folder = manager.m_pTargetClient.Folders["Inbox"];
    Assert.Equal(21, folder.Count(item => item.IsRead));
    Assert.Equal(folder, listReadEWS);
    // After the flush the read list and its counter are cleared, while the unread ones, below the
    // limit, stay untouched.
    Assert.Equal(new[] { 0UL, 0UL, 5UL, 500UL }, new[] { (ulong) listRead.Count, ullRead, (ulong) listUnread.Count, ullUnread });
    Assert.Equal(0, Native.Int(pProcessed, 8));
    Assert.False(Native.Live(pName) || Native.Live((int) pNames));
    Assert.Empty(listUnreadEWS);
  }
}
