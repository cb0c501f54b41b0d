// Stand-in for Aspose.Email's MailMessage (a paid licence, not used here): a mail message with
// only the members that the program's code, its tests and example use.
namespace Aspose.Email
{
  internal class MailMessage
  {
  }
}
