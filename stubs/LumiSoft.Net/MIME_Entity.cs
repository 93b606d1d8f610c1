// Stands in for LumiSoft.Net's MIME entity (not served by NuGet): the members that MailSet calls, on MimeKit's MimePart.
using System.IO;
using MimeKit;

namespace LumiSoft.Net.MIME
{
    public class MIME_Entity
    {
        private MimePart part;

        internal MIME_Entity(MimePart part)
        {
            this.part = part;
        }

        // null where the part has no Content-Disposition.
        public ContentDisposition ContentDisposition
        {
            get { return this.part.ContentDisposition; }
        }

        public MIME_h_ContentType ContentType
        {
            get { return new MIME_h_ContentType(this.part.ContentType); }
        }

        // The part's header fields in their order; each ToString() gives "Name: value".
        public HeaderList Header
        {
            get { return this.part.Headers; }
        }

        public MIME_b_SinglepartBase Body
        {
            get { return new MIME_b_SinglepartBase(this.part); }
        }
    }

    public class MIME_h_ContentType
    {
        private ContentType contentType;

        internal MIME_h_ContentType(ContentType contentType)
        {
            this.contentType = contentType;
        }

        public string Param_Name
        {
            get { return this.contentType.Name; }
        }
    }

    public class MIME_b_SinglepartBase
    {
        private MimePart part;

        internal MIME_b_SinglepartBase(MimePart part)
        {
            this.part = part;
        }

        // The decoded content.
        public Stream GetDataStream()
        {
            return this.part.Content.Open();
        }
    }
}
