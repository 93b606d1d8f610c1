using Email;
using Xunit;

namespace Email.Tests
{
    public class TextRulesTests
    {
        [Fact]
        public void DecodeReadsAQuotedPrintableGb2312Subject()
        {
            // ReciveEmail puts the '=' back before a subject of this form.
            Assert.Equal("中文", MailSet.Decode("=" + "D6=D0=CE=C4"));
        }
    }
}
