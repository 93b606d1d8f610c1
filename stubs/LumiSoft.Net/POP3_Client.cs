// Stands in for LumiSoft.Net's POP3 client (not served by NuGet): the members that MailSet calls, on MailKit's Pop3Client.
using System;
using System.IO;
using MailKit.Net.Pop3;
using MailKit.Security;

namespace LumiSoft.Net.POP3.Client
{
    public class POP3_Client : IDisposable
    {
        private Pop3Client client = new Pop3Client();

        private POP3_ClientMessageCollection messages;

        public void Connect(string host, int port, bool ssl)
        {
            this.client.Connect(host, port, ssl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.None);
        }

        public void Authenticate(string userName, string password, bool tryApop)
        {
            // tryApop is ignored in this stub. LumiSoft.Net tries an APOP login when it is true
            // and the server offers it.
            this.client.Authenticate(userName, password);
        }

        // Ends the session with QUIT, so that the server deletes the messages marked for deletion.
        public void Disconnect()
        {
            if (this.client.IsConnected)
            {
                this.client.Disconnect(true);
            }
        }

        public POP3_ClientMessageCollection Messages
        {
            get
            {
                if (this.messages == null)
                {
                    this.messages = new POP3_ClientMessageCollection(this.client);
                }
                return this.messages;
            }
        }

        public void Dispose()
        {
            this.Disconnect();
            this.client.Dispose();
        }
    }

    public class POP3_ClientMessageCollection
    {
        private Pop3Client client;

        private int count;

        internal POP3_ClientMessageCollection(Pop3Client client)
        {
            this.client = client;
            this.count = client.Count;
        }

        public int Count
        {
            get { return this.count; }
        }

        public POP3_ClientMessage this[int index]
        {
            get { return new POP3_ClientMessage(this.client, index); }
        }
    }

    public class POP3_ClientMessage
    {
        private Pop3Client client;

        private int index;

        internal POP3_ClientMessage(Pop3Client client, int index)
        {
            this.client = client;
            this.index = index;
        }

        public byte[] MessageToByte()
        {
            using (Stream stream = this.client.GetStream(this.index))
            using (MemoryStream memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        public void MarkForDeletion()
        {
            this.client.DeleteMessage(this.index);
        }
    }
}
