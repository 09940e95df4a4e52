// Stands for Limilabs Mail.dll (IMAP client, MIME messages), a paid library that no registry
// serves. The work is handed on to MailKit and MimeKit: Imap wraps MailKit's ImapClient, IMail a
// parsed MimeKit message, and the search expressions MailKit's SearchQuery.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MailKit.Security;
using MimeKit;
using Limilabs.Mail;
using Limilabs.Mail.Headers;
using Limilabs.Mail.MIME;
using Stubs.Shared;

namespace Limilabs.Client.SMTP { internal static class NamespacePlaceholder { } }

namespace Limilabs.Client.IMAP
{
    /// <summary>
    /// A search condition.
    /// </summary>
    public interface ICriterion
    {
        SearchQuery Query { get; }
    }

    internal class Criterion : ICriterion
    {
        public Criterion(SearchQuery inQuery)
        {
            Query = inQuery;
        }

        public SearchQuery Query { get; }
    }

    /// <summary>
    /// Message flags that searches test.
    /// </summary>
    public sealed class Flag
    {
        /// <summary>
        /// Only New is defined in this stub; Mail.dll's Flag also offers others, such as Seen,
        /// Unseen and Deleted.
        /// </summary>
        private Flag(SearchQuery inQuery)
        {
            Query = inQuery;
        }

        internal SearchQuery Query { get; }

        /// <summary>
        /// Recent and not yet seen (the IMAP NEW search key).
        /// </summary>
        public static Flag New { get; } = new Flag(SearchQuery.New);
    }

    /// <summary>
    /// Only these search keys exist in this stub; Mail.dll's Expression builds more, Or among them.
    /// </summary>
    public static class Expression
    {
        public static ICriterion All() => new Criterion(SearchQuery.All);

        public static ICriterion And(params ICriterion[] inCriteria) =>
            new Criterion(inCriteria.Select(c => c.Query).Aggregate((a, b) => a.And(b)));

        public static ICriterion Not(ICriterion inCriterion) => new Criterion(SearchQuery.Not(inCriterion.Query));

        public static ICriterion HasFlag(Flag inFlag) => new Criterion(inFlag.Query);

        public static ICriterion SentBefore(DateTime inDate) => new Criterion(SearchQuery.SentBefore(inDate));

        public static ICriterion SentSince(DateTime inDate) => new Criterion(SearchQuery.SentSince(inDate));

        public static ICriterion From(string inText) => new Criterion(SearchQuery.FromContains(inText));

        public static ICriterion Subject(string inText) => new Criterion(SearchQuery.SubjectContains(inText));
    }

    public class MessageInfo
    {
        internal MessageInfo(int inNumber)
        {
            MessageNumber = inNumber;
        }

        /// <summary>
        /// The message's sequence number in the selected folder (from 1).
        /// </summary>
        public int MessageNumber { get; }
    }

    /// <summary>
    /// An IMAP session on one selected folder. The server is "host" (port 143, TLS when the server
    /// offers it) or "host:port" (port 993 means TLS from the start).
    /// </summary>
    public class Imap : IDisposable
    {
        private readonly ImapClient mClient = new ImapClient();
        private IMailFolder mFolder;

        public void Connect(string inHost)
        {
            string host = inHost;
            int port = 143;
            int colon = inHost.LastIndexOf(':');
            if (colon > 0 && int.TryParse(inHost.Substring(colon + 1), out int p))
            {
                host = inHost.Substring(0, colon);
                port = p;
            }
            // Here the connection itself chooses TLS: port 993 starts with it, and any other port
            // upgrades when the server offers STARTTLS. Mail.dll's Connect does no TLS on its own;
            // that takes ConnectSSL or a separate StartTLS call.
            mClient.Connect(host, port, port == 993 ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTlsWhenAvailable);
        }

        public void Login(string inUser, string inPassword)
        {
            mClient.Authenticate(inUser, inPassword);
        }

        public void SelectInbox()
        {
            Open(mClient.Inbox);
        }

        public void Select(string inFolder)
        {
            Open(mClient.GetFolder(inFolder));
        }

        private void Open(IMailFolder inFolder)
        {
            if (mFolder != null && mFolder.IsOpen && mFolder != inFolder)
                mFolder.Close(true);
            inFolder.Open(FolderAccess.ReadWrite);
            mFolder = inFolder;
        }

        private IMailFolder Folder => mFolder ?? throw new InvalidOperationException("No folder is selected.");

        public List<long> Search(ICriterion inCriterion)
        {
            return Folder.Search(inCriterion.Query).Select(u => (long)u.Id).ToList();
        }

        public byte[] GetMessageByUID(long inUid)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Folder.GetMessage(new UniqueId((uint)inUid)).WriteTo(ms);
                return ms.ToArray();
            }
        }

        public void DeleteMessageByUID(long inUid)
        {
            UniqueId uid = new UniqueId((uint)inUid);
            Folder.AddFlags(uid, MessageFlags.Deleted, true);
            Folder.Expunge(new[] { uid });
        }

        public MessageInfo GetMessageInfoByUID(long inUid)
        {
            IList<IMessageSummary> found = Folder.Fetch(new[] { new UniqueId((uint)inUid) }, MessageSummaryItems.UniqueId);
            if (found.Count == 0)
                throw new InvalidOperationException("No message has UID " + inUid + ".");
            return new MessageInfo(found[0].Index + 1);
        }

        public void MoveByNumber(int inMessageNumber, string inFolder)
        {
            Folder.MoveTo(inMessageNumber - 1, mClient.GetFolder(inFolder));
        }

        public void Dispose()
        {
            if (mClient.IsConnected)
                mClient.Disconnect(true);
            mClient.Dispose();
        }
    }
}

namespace Limilabs.Mail.Headers
{
    public class MailBox
    {
        internal MailBox(MailboxAddress inAddress)
        {
            Address = inAddress.Address;
            Name = inAddress.Name;
        }

        public string Address { get; }
        public string Name { get; }
    }

    /// <summary>
    /// An address of a header: one mailbox, or a group of them.
    /// </summary>
    public class MailAddress
    {
        private readonly InternetAddress mAddress;

        internal MailAddress(InternetAddress inAddress)
        {
            mAddress = inAddress;
        }

        public string Name => mAddress.Name;

        public List<MailBox> GetMailboxes()
        {
            IEnumerable<MailboxAddress> boxes = mAddress is GroupAddress g ? g.Members.Mailboxes : new[] { mAddress }.OfType<MailboxAddress>();
            return boxes.Select(b => new MailBox(b)).ToList();
        }
    }
}

namespace Limilabs.Mail.MIME
{
    /// <summary>
    /// An attachment's content.
    /// </summary>
    public class MimeData
    {
        internal MimeData(MimeEntity inEntity)
        {
            FileName = (inEntity as MimePart)?.FileName ?? inEntity.ContentDisposition?.FileName;
            using (MemoryStream ms = new MemoryStream())
            {
                if (inEntity is MimePart part)
                    part.Content?.DecodeTo(ms);
                else if (inEntity is MessagePart msg)
                    msg.Message?.WriteTo(ms);
                Data = ms.ToArray();
            }
        }

        public byte[] Data { get; }
        public string FileName { get; }
        public bool HasFileName => !string.IsNullOrEmpty(FileName);
    }
}

namespace Limilabs.Mail
{
    public enum GenericPriority
    {
        Low,
        Normal,
        High
    }

    public interface IMail
    {
        string Subject { get; }
        string MessageID { get; }
        DateTime? Date { get; }
        List<MailBox> From { get; }
        List<MailAddress> To { get; }
        List<MailAddress> Cc { get; }
        List<MimeData> Attachments { get; }
        string GetBodyAsText();
        string GetBodyAsText(bool inFromHtml);
        GenericPriority GetGenericPriority();
        void Render(Stream inStream);
        void Save(string inPath);
    }

    public class MailBuilder
    {
        public IMail CreateFromEml(byte[] inEml)
        {
            using (MemoryStream ms = new MemoryStream(inEml))
            {
                return new Mail(MimeMessage.Load(ms));
            }
        }
    }

    /// <summary>
    /// A parsed message (MimeKit).
    /// </summary>
    internal class Mail : IMail
    {
        private readonly MimeMessage mMessage;

        internal Mail(MimeMessage inMessage)
        {
            mMessage = inMessage;
        }

        public string Subject => mMessage.Subject;
        public string MessageID => mMessage.MessageId;
        public DateTime? Date => mMessage.Date == DateTimeOffset.MinValue ? (DateTime?)null : mMessage.Date.LocalDateTime;
        public List<MailBox> From => mMessage.From.Mailboxes.Select(m => new MailBox(m)).ToList();
        public List<MailAddress> To => mMessage.To.Select(a => new MailAddress(a)).ToList();
        public List<MailAddress> Cc => mMessage.Cc.Select(a => new MailAddress(a)).ToList();
        public List<MimeData> Attachments => mMessage.Attachments.Select(a => new MimeData(a)).ToList();

        /// <summary>
        /// The plain-text body, or the text of the HTML body when there is no plain one.
        /// </summary>
        public string GetBodyAsText()
        {
            return mMessage.TextBody ?? HtmlText.ToPlain(mMessage.HtmlBody ?? "");
        }

        public string GetBodyAsText(bool inFromHtml)
        {
            return GetBodyAsText();
        }

        public GenericPriority GetGenericPriority()
        {
            if (mMessage.Priority == MessagePriority.Urgent || mMessage.Importance == MessageImportance.High
                || mMessage.XPriority == XMessagePriority.Highest || mMessage.XPriority == XMessagePriority.High)
                return GenericPriority.High;
            if (mMessage.Priority == MessagePriority.NonUrgent || mMessage.Importance == MessageImportance.Low
                || mMessage.XPriority == XMessagePriority.Lowest || mMessage.XPriority == XMessagePriority.Low)
                return GenericPriority.Low;
            return GenericPriority.Normal;
        }

        public void Render(Stream inStream)
        {
            mMessage.WriteTo(inStream);
        }

        public void Save(string inPath)
        {
            mMessage.WriteTo(inPath);
        }
    }
}
