using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Email;
using Xunit;

namespace Email.Tests
{
    public class HelperTests
    {
        [Fact]
        public void PictoBase64GivesAJpegOfTheSameSizeOrNothing()
        {
            string file = Path.Combine(Path.GetTempPath(), "email-picture.png");
            // Width and height differ, so a swap of the two would fail the size check.
            using (Bitmap picture = new Bitmap(3, 2))
            {
                picture.Save(file, ImageFormat.Png);
            }
            // The PNG must come back as JPEG data of the same size.
            using (Image jpeg = Image.FromStream(new MemoryStream(Convert.FromBase64String(MailSet.pictobase64(file)))))
            {
                Assert.Equal(ImageFormat.Jpeg, jpeg.RawFormat);
                Assert.Equal(new Size(3, 2), jpeg.Size);
            }

            string base64 = null;
            // A missing file gives an empty string and a log entry instead of an exception.
            Assert.Contains("图片转base64编码发生错误", EmailProcessTests.Logged(() => base64 = MailSet.pictobase64(file + ".missing")));
            Assert.Equal("", base64);
        }

        [Fact]
        public void SqlHelpersWorkOnTheMailTables()
        {
            ReceiveTests.Clear();
            Assert.Equal(1, MailSet.ExecuteSql("insert into tbl_emaillist(Subject) values ('first')"));
            Assert.Equal(1, MailSet.ExecuteSql("insert into tbl_emaillist(Subject) values ('second')"));
            DataTable rows = MailSet.GetDataTable("select Id, Subject from tbl_emaillist order by Id");
            Assert.Equal(2, rows.Rows.Count);
            // GetMaxCode returns the largest Id as text, here the second row's Id.
            Assert.Equal(rows.Rows[1]["Id"].ToString(), MailSet.GetMaxCode("tbl_emaillist", "Id"));
            // A query with no rows gives null, not an empty table.
            Assert.Null(MailSet.GetDataTable("select Id from tbl_emaillist where Subject = 'none'"));
            // MySQL returns count(*) as a 64-bit value, hence the conversion.
            Assert.Equal(2L, Convert.ToInt64(MailSet.GetCount("select count(*) from tbl_emaillist")));
            using (DbDataReader reader = MailSet.GetReader("select Subject from tbl_emaillist order by Id"))
            {
                Assert.True(reader.Read());
                Assert.Equal("first", reader.GetString(0));
            }
        }
    }
}
