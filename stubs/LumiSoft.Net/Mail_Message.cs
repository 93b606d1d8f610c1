// Stands in for LumiSoft.Net's mail message (not served by NuGet): the members that MailSet calls, on MimeKit's MimeMessage.
using System;
using System.IO;
using System.Linq;
using LumiSoft.Net.MIME;
using MimeKit;

namespace LumiSoft.Net.Mail
{
    public class Mail_Message
    {
        private MimeMessage message;

        private Mail_Message(MimeMessage message)
        {
            this.message = message;
        }

        public static Mail_Message ParseFromByte(byte[] data)
        {
            return new Mail_Message(MimeMessage.Load(new MemoryStream(data)));
        }

        // null where the message has no From.
        public MailboxAddress[] From
        {
            get
            {
                MailboxAddress[] from = this.message.From.Mailboxes.ToArray();
                return from.Length == 0 ? null : from;
            }
        }

        public InternetAddressList Cc
        {
            get { return this.message.Cc; }
        }

        public string Subject
        {
            get { return this.message.Subject; }
        }

        // DateTime.MinValue where the message has no Date.
        public DateTime Date
        {
            get { return this.message.Headers.Contains(HeaderId.Date) ? this.message.Date.LocalDateTime : DateTime.MinValue; }
        }

        public string BodyHtmlText
        {
            get { return this.message.HtmlBody; }
        }

        // The file attachments and the embedded pictures (a Content-ID and no Content-Disposition).
        public MIME_Entity[] Attachments
        {
            get
            {
                return this.message.BodyParts.OfType<MimePart>()
                    .Where(part => part.ContentDisposition != null || part.ContentId != null)
                    .Select(part => new MIME_Entity(part)).ToArray();
            }
        }
    }
}
