// Stand-in for the EWS Managed API (not served) and the Office 365 target mailbox behind it: the
// client keeps the mailbox's folders by URL in memory, each holding the items made for the
// messages appended to it, with their read flag.
using System.Collections.Generic;
using System.Linq;
using Aspose.Email;

namespace Microsoft.Exchange.WebServices.Data
{
  internal class Item
  {
    internal bool IsRead { get; set; }
  }

  internal class ExchangeService
  {
    internal readonly Dictionary<string, List<Item>> Folders = new Dictionary<string, List<Item>>();

    // Appends the messages to the folder, read or unread, and returns the items made for them.
    internal List<Item> AppendMessages(string strFolderUrl, IEnumerable<MailMessage> messages, bool bRead)
    {
      List<Item> listCreated = messages.Select(message => new Item { IsRead = bRead }).ToList();
      if (!this.Folders.ContainsKey(strFolderUrl))
        this.Folders[strFolderUrl] = new List<Item>();
      this.Folders[strFolderUrl].AddRange(listCreated);
      return listCreated;
    }
  }
}
