using System;
using System.IO;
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

        [Fact]
        public void MyCodeKeepsTextWithIsutf8AndRereadsItWithout()
        {
            // With isutf8 in the test configuration, both conversions leave the text as it is.
            Assert.Equal("中文", MyCode.gb2312_iso8859("中文"));
            Assert.Equal("中文", MyCode.iso8859_gb2312("中文"));

            // Without the setting: in a domain whose configuration has no isutf8.
            string config = Path.Combine(Path.GetTempPath(), "email-without-isutf8.config");
            File.WriteAllText(config, "<configuration />");
            // A separate domain is needed, because the configuration file is read per domain.
            AppDomain domain = AppDomain.CreateDomain("without isutf8", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            domain.DoCallBack(RoundTripWithoutIsutf8);
            // Without isutf8, each GB2312 byte becomes one character, so 中文 gives four.
            Assert.Equal("\u00D6\u00D0\u00CE\u00C4", domain.GetData("bytes"));
            Assert.Equal("中文", domain.GetData("text"));
            AppDomain.Unload(domain);
        }

        private static void RoundTripWithoutIsutf8()
        {
            string bytes = MyCode.gb2312_iso8859("中文");
            AppDomain.CurrentDomain.SetData("bytes", bytes);
            AppDomain.CurrentDomain.SetData("text", MyCode.iso8859_gb2312(bytes));
        }
    }
}
