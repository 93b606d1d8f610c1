// Stands in for LumiSoft.Net's Net_Utils (not served by NuGet): the member that MailSet calls.
using System.IO;

namespace LumiSoft.Net
{
    public class Net_Utils
    {
        public static void StreamCopy(Stream source, Stream target, int blockSize)
        {
            source.CopyTo(target, blockSize);
        }
    }
}
