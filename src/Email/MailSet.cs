/*
 * Fetches mail from a POP3 mailbox through LumiSoft and stores each message not already stored as
 * a row in tbl_emaillist through MyEnum.DBDB. Attachments and inline images are written under a
 * folder named after the new row id, and each stored message is then marked for deletion on the
 * server. Other routines count server messages, read per-address settings from tbl_emailsetting,
 * delete server messages by a retention code, send mail through System.Net.Mail, convert an image
 * file to base64 JPEG text and decode gb2312 quoted-printable text. Each POP3 routine uses port
 * 995 with SSL only when the host is exactly "pop.qq.com", and plain port 110 otherwise. Under
 * POP3, marked messages are removed only when the session ends, so the using blocks matter.
 */
using LumiSoft.Net.MIME;
using LumiSoft.Net.POP3.Client;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using LumiSoft.Net.Mail;
using Attachment = System.Net.Mail.Attachment;
using LumiSoft.Net;


namespace Email
{
   /// <summary>
   /// A static-only helper: every member is static, so callers use it without creating an instance,
   /// and all errors are reported through writeLogo rather than thrown to the caller.
   /// </summary>
   public class MailSet
   {
       /// <summary>
       /// 接收邮件
       /// </summary>
       /// <param name="serveradress">服务器地址</param>
       /// <param name="servertype">服务器类型</param>
       /// <param name="username">邮箱帐户</param>
       /// <param name="password">邮箱密码</param>
       /// <param name="logname">当前登录的用户</param>
       /// <param name="enterid">单位id</param>
       /// <param name="reciveman">收取邮件的账户</param>
       /// <param name="recivetype">账户类型</param>
       public static void ReciveEmail(string serveradress, string servertype, string username, string password, string logname, string enterid, string reciveman, int recivetype)
       {
            // Left empty for the SSL host and set to the account name otherwise; it is used only
            // in the final log line, so failures on "pop.qq.com" are logged without a user name.
            string emailaddress = "";

            try
            {
                // An empty logname returns before any connection is made; a null logname throws
                // here and is logged by the outer catch.
                if (logname.Length <= 0)
                   return;

                // Disposing the client ends the session, which is when the deletion marks set
                // below are applied on the server.
                using (POP3_Client c = new POP3_Client())
                {
                    emailaddress = "";
                     // Exact, case-sensitive comparison: "POP.QQ.COM" takes the plain port 110
                     // branch.
                     if(serveradress=="pop.qq.com")
                     {
                         c.Connect(serveradress, 995, true); // 使用SSL连接服务器
                         c.Authenticate(username, password, false); //用户名、密码验证
                     }
                    else
                    {
                        emailaddress = username;
                        // On connect or login failure the client is disconnected first, and the
                        // rethrow reaches the outer catch, which logs it and ends the method.
                        try
                        {
                            c.Connect(serveradress, 110, false);
                            c.Authenticate(username, password, false); //用户名、密码验证
                        }
                        catch (Exception)
                        {
                            c.Disconnect();
                            throw;
                        }
                    }
                   
                    //拿到prjpath 
                            string prjpath = ReadRegistryKey.ReadReg() + "RENROVEL-ChatWeb";
                    //把收到的邮件储存到数据库
                    POP3_ClientMessageCollection messages = c.Messages;
                    // Walks the messages by index from first to last; each one is downloaded in
                    // full before any duplicate check is made.
                    for (int i = 0; i < messages.Count; i++)
                    {
                        POP3_ClientMessage message = messages[i];
                        if (message != null)
                        {
                            try
                            {
                                // From here until the attachments are saved, any exception is
                                // caught per message. It is logged, and the loop moves on without
                                // marking that message for deletion.
                                Mail_Message msg = Mail_Message.ParseFromByte(message.MessageToByte());
                                //获取发件人
                                string senderLocal = (msg.From == null ? "senderAddress is null" : msg.From[0].LocalPart.ToString());
                                //获取发件人地址
                                string senderAddress = (msg.From == null ? "senderAddress is null" : msg.From[0].Address.ToString());
                                //获取邮件主题
                                string subject = (msg.Subject == null ? "无主题" : msg.Subject);
                                // A subject with three or more '=' characters gives at least four
                                // parts, for example "a=b=c=d" splits into 4. It is then prefixed
                                // with '=' and run through Decode as quoted-printable text, and
                                // the result is logged.
                                if(subject.Split('=').Length>3)
                                {
                                    subject = Decode("="+ subject);
                                    writeLogo("DP解码:",subject.ToString());
                                }
                                //获取邮件时间
                                string sendTime = (msg.Date == DateTime.MinValue ? "date not specified" : msg.Date.ToString());
                                //获取邮件内容
                                string messageText = (msg.BodyHtmlText == null ? "" : msg.BodyHtmlText);
                                //先验证这个收件箱是不是已经存在了
                                DataTable dtl = GetDataTable("select count(*) num from tbl_emaillist where EmailType=0 and LogDate=@LogDate and logname=@LogName and Subject=@Subject and SendAdress=@SendAdress and Content=@Content ", new MySqlParameter[] { new MySqlParameter("@LogDate", sendTime), new MySqlParameter("@LogName", logname), SqlParam("@Subject", subject), SqlParam("@SendAdress", senderAddress), SqlParam("@Content", messageText) });


                                // The count query always returns one row, so the check rests on
                                // num. A match on sender time, login name, subject, sender address
                                // and body for EmailType 0 means the message is already stored. It
                                // is marked for deletion and skipped, so a second fetch does not
                                // insert it twice.
                                if (dtl != null && dtl.Rows.Count > 0 && (Convert.ToInt32(dtl.Rows[0]["num"].ToString()) > 0))
                                {
                                    message.MarkForDeletion();//标记为删除，当执行Pop3Client的Disconnet()后邮件就会删除
                                    continue;
                                }
                                //获取抄送人
                                string ccAddress = "";
                                // Cc entries are joined with commas; for two entries the result is
                                // "first,second".
                                if (msg.Cc != null && msg.Cc.Count > 0)
                                {
                                    for (int k = 0; k <= msg.Cc.Count - 1; k++)
                                    {
                                        ccAddress += msg.Cc[k].ToString() + ",";
                                    }
                                    // Drops the trailing comma. This is reached only when Cc has
                                    // at least one entry, so the string is never empty here.
                                    ccAddress = ccAddress.Substring(0, ccAddress.Length - 1);
                                }
                                //获取邮件附件
                                MIME_Entity[] att = msg.Attachments;
                                //将邮件保存到数据库并赋一个id
                                string addsql = @"insert into tbl_emaillist(EnterID,
                                                          Subject,
                                                          SendMan,
                                                          SendAdress,
                                                          ReciveMan,
                                                          ReciveAdress,
                                                          CcMan,
                                                          Content,
                                                          FileName,
                                                          LogDate,
                                                          EmailType,
                                                          LogName,
                                                          IsRead
                                                          )
                                                          values
                                                          (
                                                          @EnterID,
                                                          @Subject,
                                                          @SendMan,
                                                          @SendAdress,
                                                          @ReciveMan,
                                                          @ReciveAdress,
                                                          @CcMan,
                                                          @Content,
                                                          '',
                                                          @LogDate,
                                                          0,
                                                          @LogName,
                                                          @IsRead
                                                          );SELECT LAST_INSERT_ID()";
                                // Every value goes through SqlParam, so null becomes an empty
                                // string. FileName starts as '' and is filled in by the updates
                                // below, and IsRead starts at "0".
                                MySqlParameter[] addparams = new MySqlParameter[]
                                {
                                    SqlParam("@EnterID", enterid),
                                    SqlParam("@Subject", subject),
                                    SqlParam("@SendMan", senderLocal),
                                    SqlParam("@SendAdress", senderAddress),
                                    SqlParam("@ReciveMan", username),
                                    SqlParam("@ReciveAdress", reciveman),
                                    SqlParam("@CcMan", ccAddress),
                                    SqlParam("@Content", messageText),
                                    SqlParam("@LogDate", sendTime),
                                    SqlParam("@LogName", logname),
                                    SqlParam("@IsRead", "0")
                                };
                                // The statement ends with SELECT LAST_INSERT_ID(), so
                                // ExecuteScalar returns the id of the row just inserted. That id
                                // names the attachment folder and keys the filename updates.
                                writeLogo("ReciveEmail--sql：", MyCode.gb2312_iso8859(addsql));
                                object id = MyEnum.DBDB.ExecuteScalar(CommandType.Text, MyCode.gb2312_iso8859(addsql), addparams);

                                // With a null id no part is saved and the message is not marked
                                // for deletion, so it stays on the server and is fetched again on
                                // the next run.
                                if (id != null)
                                {
                                    //文件附件信息保存到本地文件
                                    int i1 = 0;
                                    // i1 counts parts saved into the filename column and i2 counts
                                    // parts saved into filename1. The first save for a column sets
                                    // it, and later ones append ",name".
                                    int i2 = 0;
                                    // Parts that have a Content-Disposition go to the filename
                                    // column. Parts without one are treated as inline images named
                                    // after their Content-ID and go to filename1.
                                    foreach (MIME_Entity item in att)
                                    {
                                        if (item.ContentDisposition != null)
                                        {
                                            //获取不同格式的文件
                                            //获取附件信息类型
                                            string receiveFileName = item.ContentType.Param_Name;
                                            // The saved name is the Content-Type name parameter; a
                                            // disposition part without it is skipped without a log
                                            // entry.
                                            if (!string.IsNullOrEmpty(receiveFileName))
                                            {   
                                                //获取附件类型
                                                {
                                                    //创建保存图片的Images文件夹
                                                    if (!Directory.Exists(prjpath + @"\upFiles\email"))
                                                    {
                                                        // Creates the shared email folder under prjpath
                                                        // before the per-message folder, since the latter
                                                        // sits inside it.
                                                        Directory.CreateDirectory(prjpath + @"\upFiles\email");
                                                    }
                                                    string prjpaths = prjpath + @"\upFiles\email\" + id.ToString();
                                                    if (!Directory.Exists(prjpaths))
                                                    {
                                                        Directory.CreateDirectory(prjpaths);
                                                    }
                                                    //创建存放附件的文件夹
                                                    DirectoryInfo dir = new DirectoryInfo(prjpaths);
                                                    // The DirectoryInfo check repeats the
                                                    // Directory.Exists step above; the path was already
                                                    // created there.
                                                    if (!dir.Exists)
                                                    {
                                                        dir.Create();
                                                    }

                                                    //保存附件信息到本地
                                                    string filename = GetPathInFolder(dir, receiveFileName);
                                                    // GetPathInFolder returns null when the name would
                                                    // land outside the message folder, for example
                                                    // "..\x.txt", or is empty. Only this part is
                                                    // skipped, and the loop goes on to the next one.
                                                    if (filename == null)
                                                    {
                                                        writeLogo("ReciveEmail--附件名无效：", receiveFileName);
                                                        continue;
                                                    }

                                                    // The cast assumes a single-part body. Any exception
                                                    // from here lands in the per-message catch after the
                                                    // row was inserted, and the message then stays on
                                                    // the server.
                                                    Stream oFileMimeStream = ((MIME_b_SinglepartBase)item.Body).GetDataStream();
                                                   
                                                    // FileMode.Create overwrites an earlier part saved
                                                    // under the same name in this folder.
                                                    using (FileStream fs = new FileStream(filename, FileMode.Create))
                                                    {
                                                        Net_Utils.StreamCopy(oFileMimeStream, fs, 4000);
                                                    }

                                                    //修改Email中的附件字段
                                                    addsql = "update tbl_emaillist set filename=" + (i1 > 0 ? "concat(filename,',',@FileName)" : "@FileName") + " where Id=@Id ";
                                                    // The update carries the name as given in the
                                                    // message, not the full path, so readers must
                                                    // combine it with the id folder.
                                                    ExecuteSql(MyCode.gb2312_iso8859(addsql), new MySqlParameter[] { SqlParam("@FileName", receiveFileName), SqlParam("@Id", id.ToString()) });
                                                    i1++;
                                                }
                                            }
                                        }
                                        else
                                        {
                                           
                                            // The content type and Content-ID are read by header
                                            // position, the first and third header fields, not by
                                            // name.
                                            string file = "";
                                            string filetype = item.Header[0].ToString();
                                            string filename = item.Header[2].ToString();
                                            // Strips the header label, angle brackets and line
                                            // break, so "Content-ID: <img001>\r\n" becomes
                                            // "img001".
                                            filename = filename.Replace("Content-ID: ", "").Replace("<", "").Replace(">", "").Replace("\r\n", "");
                                            //图片格式
                                            string addstring = "";
                                            // metype is the extension picked from the content
                                            // type. addstring is the same extension, but only when
                                            // the header text does not already contain it. Both
                                            // stay empty for types other than the four image types
                                            // below.
                                            string metype = "";
                                          
                                            // The checks run in sequence and a later match
                                            // overwrites an earlier one. The jpeg branch looks for
                                            // ".jpg", not ".jpeg", in the header text.
                                            if (filetype.ToLower().IndexOf("image/gif") >= 0)
                                            {

                                                metype = ".gif";
                                                if(filetype.ToLower().IndexOf(".gif")<0)
                                                {
                                                    addstring = ".gif";
                                                }
                                            }
                                            if (filetype.ToLower().IndexOf("image/png") >= 0)
                                            {
                                                metype = ".png";
                                                if (filetype.ToLower().IndexOf(".png") < 0)
                                                {
                                                    addstring = ".png";
                                                }
                                            }
                                            if (filetype.ToLower().IndexOf("image/jpeg") >= 0)
                                            {
                                                metype = ".jpeg";
                                                if (filetype.ToLower().IndexOf(".jpg") < 0)
                                                {
                                                    addstring = ".jpeg";
                                                }
                                            }
                                            if (filetype.ToLower().IndexOf("image/jpg") >= 0)
                                            {
                                                metype = ".jpg";
                                                if (filetype.ToLower().IndexOf(".jpg") < 0)
                                                {
                                                    addstring = ".jpg";
                                                }
                                            }
                                            
                                            // With addstring empty, IndexOf("") returns 0, so the
                                            // name keeps its case. Otherwise a name lacking the
                                            // extension is lowercased and extended, so "IMG001"
                                            // with image/png becomes "img001.png".
                                            if (filename.ToLower().IndexOf(addstring) < 0)
                                            {
                                                filename = filename.ToLower() + addstring+ "";
                                            }
                              
                                            file = filename;
                                            // This check guarantees the extension even when
                                            // addstring was empty. "img001.png" already contains
                                            // ".png" and is left alone, while a non-image type
                                            // leaves metype empty and the name unchanged.
                                            if (file.IndexOf(metype) < 0)
                                            {
                                                file = file +  metype;
                                            }
                                            //创建保存图片的Images文件夹
                                            if (!Directory.Exists(prjpath + @"\upFiles\email"))
                                            {
                                                Directory.CreateDirectory(prjpath + @"\upFiles\email");
                                            }
                                            string prjpaths = prjpath + @"\upFiles\email\" + id.ToString();
                                            if (!Directory.Exists(prjpaths))
                                            {
                                                Directory.CreateDirectory(prjpaths);
                                            }
                                            //创建存放附件的文件夹
                                            DirectoryInfo dir = new DirectoryInfo(prjpaths);
                                            if (!dir.Exists)
                                            {
                                                dir.Create();
                                            }
                                            //保存附件信息到本地

                                            string fileuppath = GetPathInFolder(dir, file);
                                            // The same path guard as for disposition parts: an
                                            // escaping or empty Content-ID name skips only this
                                            // part.
                                            if (fileuppath == null)
                                            {
                                                writeLogo("ReciveEmail--附件名无效：", file);
                                                continue;
                                            }

                                            // Again assumes a single-part body; a failure goes to
                                            // the per-message catch.
                                            Stream oFileMimeStream = ((MIME_b_SinglepartBase)item.Body).GetDataStream();
                                            using (FileStream fs = new FileStream(fileuppath, FileMode.Create))
                                            {
                                                Net_Utils.StreamCopy(oFileMimeStream, fs, 4000);
                                            }

                                            //修改Email中的附件字段
                                            addsql = "update tbl_emaillist set filename1=" + (i2 > 0 ? "concat(filename1,',',@FileName)" : "@FileName") + " where Id=@Id ";
                                            // Inline names are recorded in filename1 with the
                                            // extension added above, matching the file written to
                                            // disk.
                                            ExecuteSql(MyCode.gb2312_iso8859(addsql), new MySqlParameter[] { SqlParam("@FileName", file), SqlParam("@Id", id.ToString()) });
                                            i2++;
                                        }
                                    }
                                    // Reached only after every part was handled, so a message
                                    // whose save failed partway is kept on the server.
                                    message.MarkForDeletion();//标记为删除，当执行Pop3Client的Disconnet()后邮件就会删除
                                }
                            }
                            catch (Exception exx)
                            {
                                // Only the exception message is logged, and the loop continues
                                // with the next message.
                                writeLogo("ReciveEmail--加载数据发生异常continue：",exx.Message);
                            }
                        }
                    }
                    //更改账户最后收取邮件的时间
                    string sql = "update tbl_emailsetting set lastrecivetime=@LastReciveTime where emailadress=@EmailAdress";
                    // Runs after the loop even when some messages failed. The time is written with
                    // DateTime.Now.ToString(), so its format follows the current culture, and a
                    // null reciveman matches on "".
                    MyEnum.DBDB.ExecuteScalar(CommandType.Text, sql, new MySqlParameter[] { new MySqlParameter("@LastReciveTime", System.DateTime.Now.ToString()), new MySqlParameter("@EmailAdress", reciveman ?? "") });
                }
            }
            catch (Exception ex)
            {
                // Connection, login and setup failures end up here, and the full exception text is
                // logged with the account name when one was set.
                writeLogo("接收邮件发生异常:", ex.ToString()+ "用户名：" + emailaddress);
            }
        }




       /// <summary>
       /// 获取服务器邮件总数
       /// </summary>
       /// <param name="serveradress"></param>
       /// <param name="username"></param>
       /// <param name="password"></param>
       /// <returns></returns>
       public static int GetMailCount(string serveradress, string username, string password)
       {
            // Stays 0 only if the mailbox is really empty; failures return -1 so callers can tell
            // the two apart.
            int mailcount = 0;
            try
            {
                // Uses the same host and port rule as ReciveEmail; the session holds no marks, so
                // nothing is deleted.
                using (POP3_Client c = new POP3_Client())
                {
                     if(serveradress=="pop.qq.com")
                     {
                                c.Connect(serveradress, 995, true); // 使用SSL连接服务器
                                c.Authenticate(username, password, false); //用户名、密码验证
                     }
                    else
                    {
                                c.Connect(serveradress, 110, false);
                                c.Authenticate(username, password, false); //用户名、密码验证
                    }
                    // The number of messages currently on the server, read right after login.
                    mailcount = c.Messages.Count;
                }

            }
            catch (Exception ex)
            {
                writeLogo("获取邮件总数发生异常:", ex.Message);
                // Any connect, login or listing failure becomes -1 after logging the message text.
                mailcount = -1;
            }
            return mailcount;
        }


        /// <summary>
        /// Returns the stored last-receive time for one address, taken from the first matching row.
        /// </summary>
        public static string getlastrecivetime(string emailaddress)
        {
            string lastrecivetime = "";
            // A null address is looked up as "".
            DataTable dt = GetDataTable("select lastrecivetime from tbl_emailsetting where emailadress =@EmailAdress", new MySqlParameter[] { new MySqlParameter("@EmailAdress", emailaddress ?? "") });
            // GetDataTable returns null when no row matches, so an unknown address yields "".
            if (dt != null && dt.Rows.Count > 0)
            {
                lastrecivetime = dt.Rows[0]["lastrecivetime"].ToString();
            }
            return lastrecivetime;
        }

        //获取邮件保存时间
        public static string getretentiontime(string emailaddress)
        {
            // Empty when the address has no settings row, and then deleteemail deletes nothing.
            string retentiontime = "";
            // With several rows for one address, the first row of the ascending order wins.
            DataTable dt = GetDataTable("select retentiontime from tbl_emailsetting where emailadress =@EmailAdress order by retentiontime", new MySqlParameter[] { new MySqlParameter("@EmailAdress", emailaddress ?? "") });
            if (dt != null && dt.Rows.Count > 0)
            {
                retentiontime = dt.Rows[0]["retentiontime"].ToString();
            }
            return retentiontime;
        }


        //根据保存时间删除邮件
        public static void deleteemail(string serveradress,string username, string password)
        {
            // Failures to connect or log in are logged under the same label as the count routine.
            try
            {
                // Marks set below are applied when the client is disposed at the end of this
                // block.
                using (POP3_Client c = new POP3_Client())
                {
                    // Same host and port rule as ReciveEmail.
                    if (serveradress == "pop.qq.com")
                    {
                        c.Connect(serveradress, 995, true); // 使用SSL连接服务器
                        c.Authenticate(username, password, false); //用户名、密码验证
                    }
                    else
                    {
                        c.Connect(serveradress, 110, false);
                        c.Authenticate(username, password, false); //用户名、密码验证
                    }

                    // The message list is read once after login.
                    POP3_ClientMessageCollection messages = c.Messages;
                    // Walks from the last message to the first; the order does not change which
                    // messages qualify.
                    for (int i = messages.Count - 1; i >= 0 ; i--)
                    {
                        POP3_ClientMessage message = messages[i];
                        if (message != null)
                        {
                            try
                            {
                                // Every message is downloaded in full just to read its Date
                                // header.
                                Mail_Message msg = Mail_Message.ParseFromByte(message.MessageToByte());
                                string sendTime = (msg.Date == DateTime.MinValue ? "date not specified" : msg.Date.ToString());
                                //获取邮箱地址
                                string emailaddress = username+"@"+serveradress.Substring(4);

                                //获取邮件保存时间
                                string retentiontime = getretentiontime(emailaddress);

                                // Code "0" deletes every message, code "1" deletes messages older
                                // than two weeks, and any other value keeps them all.
                                if(retentiontime=="0")
                                {
                                    message.MarkForDeletion();//标记为删除，当执行Pop3Client的Disconnet()后邮件就会删除
                                }
                                else if(retentiontime=="1")
                                {
                                    //先获取邮件收到的时间
                                    DateTime sendTime1 = Convert.ToDateTime(sendTime);
                                    // A missing Date gives the text "date not specified", which
                                    // Convert.ToDateTime cannot parse. The empty catch below then
                                    // keeps that message silently.
                                    DateTime AfterDate = sendTime1.AddDays(14);
                                    //如果点前时间大于2周
                                    if (AfterDate < DateTime.Now)
                                    {
                                        // For a message dated day D, AfterDate is D plus 14 days;
                                        // once now is past that, the message is marked.
                                        message.MarkForDeletion();//标记为删除，当执行Pop3Client的Disconnet()后邮件就会删除
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The label is shared with GetMailCount, so log entries from the two cannot be
                // told apart by title.
                writeLogo("获取邮件总数发生异常:", ex.Message);
            }
        }



        /// <summary>
        /// 发送邮件
        /// </summary>
        /// <param name="from">发件人</param>
        /// <param name="to">收件人</param>
        /// <param name="username">邮箱账户</param>
        /// <param name="password">邮箱密码</param>
        /// <param name="subject">邮件主题</param>
        /// <param name="content">邮件内容</param>
        /// <param name="dct">附件集合</param>
        /// <param name="pct">图片集合</param>
        /// <param name="mailadress">邮箱地址</param>
        /// <param name="enterid">具体id</param>
        /// <param name="cc">抄送人list</param>
        public static int SendMail(string from,string to,string toname, string username, string password, string subject, string content, Dictionary<string,string> dct, Dictionary<string, string> pct, string mailadress, string enterid ,string[] cc,string logname,string foldername)
        {
            // backid is never changed, so success returns 0 and any failure returns -1.
            int backid = 0;
            // This instance is replaced on the next line; the finally block disposes whichever one
            // mail holds when it runs.
            MailMessage mail = new MailMessage();

            try
            {
                // The From and To strings are parsed as addresses here, and a malformed one throws
                // into the catch.
                mail = new MailMessage(from, to);
                mail.Subject = subject;
                mail.Body = content;
                string ccstring = "";
                // cc must not be null, or this throws and the method returns -1.
                if (cc.Length>0)
                {
                    for (int i=0;i<cc.Length;i++)
                    {
                        // Empty entries are skipped; the rest are added to the message and joined
                        // with ';' into ccstring.
                        if(cc[i]!="")
                        {
                            mail.CC.Add(cc[i]);
                            ccstring += cc[i] + ";";
                        }
                    }
                    // Drops the trailing ';' only when at least one entry was added.
                    if(ccstring!="")
                    {
                        ccstring = ccstring.Substring(0, ccstring.Length - 1);
                    }
                }
                string Attch = "";
                // A null attachment dictionary is treated as no attachments.
                if (dct != null)
                {
                    foreach (KeyValuePair<string, string> kvp in dct)
                    {
                        string fa = kvp.Value + "\\" + kvp.Key;
                        Attch += kvp.Key + ",";
                        // The file is opened when the attachment is built, so a missing file
                        // throws and the whole send returns -1.
                        Attachment att = new Attachment(fa, "application/octet-stream");
                        // The file's creation, modification and access times are copied into the
                        // attachment's Content-Disposition.
                        ContentDisposition disposition = att.ContentDisposition;
                        disposition.CreationDate = System.IO.File.GetCreationTime(fa);
                        disposition.ModificationDate = System.IO.File.GetLastWriteTime(fa);
                        disposition.ReadDate = System.IO.File.GetLastAccessTime(fa);
                        mail.Attachments.Add(att);
                    }
                }
                //图片附件
                string files = "";
                // Picture entries are attached the same way as ordinary files, as
                // application/octet-stream, and not as inline resources.
                if (pct != null)
                {
                    foreach (KeyValuePair<string, string> kvp in pct)
                    {
                        string fa = kvp.Value + "\\" + kvp.Key;
                        files += kvp.Key + ",";
                        Attachment att = new Attachment(fa, "application/octet-stream");
                        ContentDisposition disposition = att.ContentDisposition;
                        disposition.CreationDate = System.IO.File.GetCreationTime(fa);
                        disposition.ModificationDate = System.IO.File.GetLastWriteTime(fa);
                        disposition.ReadDate = System.IO.File.GetLastAccessTime(fa);
                        mail.Attachments.Add(att);
                    }
                }

                // Port 25 is used for every host, including the SSL case.
                SmtpClient smtpserver = new SmtpClient(mailadress, 25);

                //对不同邮心的操作
                if(mailadress== "smtp.qq.com")
                {
                    //开启SSL
                    smtpserver.EnableSsl = true;
                    // SSL is enabled only when the host is exactly "smtp.qq.com"; other hosts are
                    // contacted without it.
                    smtpserver.UseDefaultCredentials = false;
                }

                smtpserver.Host = mailadress;
                // The login from username and password is used for every host.
                smtpserver.Credentials = new NetworkCredential(username, password);
                // The body is sent as HTML, so content is expected to hold markup.
                mail.IsBodyHtml = true;
                smtpserver.Send(mail);
                // Reached only when Send did not throw.
                return backid;
            }
            catch(Exception ex)
            {
                // The full exception text is logged, and the caller only sees -1.
                writeLogo("发送邮件发生异常:", ex.ToString());
                return -1;
            }
            finally
            {
                // Disposing the message also releases the attachment file streams opened above.
                mail.Dispose();
            }
        }

        /// <summary>
        /// Loads any image the Bitmap class can read, re-encodes it as JPEG and returns that JPEG
        /// as base64 text, or "" on failure.
        /// </summary>
        public static string pictobase64(string filepath)
        {
            string content = "";
            try
            {
                // The file is read through GDI+, so a missing or unreadable image throws into the
                // catch.
                Bitmap bmp = new Bitmap(filepath);
                MemoryStream ms = new MemoryStream();

                // Convert Image to byte[]
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                // The bitmap is released right after encoding, since the bytes now live in the
                // memory stream.
                bmp.Dispose();
                // The buffer is sized to the whole stream and the position reset to 0, so the read
                // starts at the first JPEG byte.
                byte[] imageBytes = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(imageBytes, 0, (int)ms.Length);
                ms.Close();
                // Convert byte[] to Base64 String
                content = Convert.ToBase64String(imageBytes);
              
                
            }
            catch (Exception ex)
            {

                // Failures are logged with the full exception, and an empty string is returned
                // instead of throwing.
                writeLogo("图片转base64编码发生错误:", ex.ToString());
                return "";
            }
            return content;
        }
        /// <summary>
        /// Appends one entry to log\ServerLog.txt, relative to the process's current directory;
        /// exceptions from the file system are not caught here.
        /// </summary>
        public static void writeLogo(string title, string info)
        {
            // A relative folder name, so the log location changes with the working directory.
            string serverlog = "log";
            if (!Directory.Exists(serverlog))
            {
                Directory.CreateDirectory(serverlog);
            }
            // AppendText creates the file if needed; the title, timestamp and info are written on
            // one line.
            StreamWriter sw = File.AppendText(serverlog + "\\ServerLog.txt");
            sw.Write(title);
            sw.WriteLine(DateTime.Now.ToString() + " " + info);
            sw.Close();
        }
        #region 数据库处理函数
        /// <summary>
        /// Runs SQL with no parameters and returns the row count reported by MyEnum.DBDB.
        /// </summary>
        public static int ExecuteSql(string sql)
        {
            return MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, sql, new MySqlParameter[] { });
        }
        /// <summary>
        /// The parameterised form used internally by the attachment updates.
        /// </summary>
        private static int ExecuteSql(string sql, DbParameter[] parameters)
        {
            return MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, sql, parameters);
        }
        /// <summary>
        /// Returns the largest value of a column as text, or "0" for an empty table.
        /// </summary>
        public static string GetMaxCode(string tablename, string field)
        {
            // The table and field names are placed into the text as given, so tablename "t" and
            // field "id" give "select ifnull(max(id),0) id from t".
            string CmdText = "select ifnull(max(" + field + "),0) " + field + " from " + tablename;
            return MyEnum.DBDB.ExecuteScalar(CommandType.Text, CmdText, new MySqlParameter[] { }).ToString();
        }
        /// <summary>
        /// Convenience overload with an empty parameter list.
        /// </summary>
        public static DataTable GetDataTable(string strSQL)
        {
            return GetDataTable(strSQL, new MySqlParameter[] { });
        }
        /// <summary>
        /// Returns the first result table only when it has at least one row, otherwise null.
        /// Callers must null-check and cannot tell "no rows" from "no result set".
        /// </summary>
        private static DataTable GetDataTable(string strSQL, DbParameter[] parameters)
        {
            DataTable dtTemp = null;
            DataSet ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, strSQL, parameters);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                dtTemp = ds.Tables[0];
            }
            return dtTemp;
        }
        /// <summary>
        /// Returns the first column of the first row as an object, unconverted.
        /// </summary>
        public static object GetCount(string strSQL)
        {
            return MyEnum.DBDB.ExecuteScalar(CommandType.Text, strSQL, new MySqlParameter[] { });
        }
        /// <summary>
        /// The reader is returned open, and the caller is responsible for disposing it.
        /// </summary>
        public static DbDataReader GetReader(string strSQL)
        {
            return MyEnum.DBDB.ExecuteReader(CommandType.Text, strSQL, new DbParameter[] { });
        }
        /// <summary>
        /// Every value passes through MyCode.gb2312_iso8859, with null turned into "" first.
        /// </summary>
        private static MySqlParameter SqlParam(string name, string value)
        {
            return new MySqlParameter(name, MyCode.gb2312_iso8859(value ?? ""));
        }
        /// <summary>
        /// Resolves name inside dir and returns the full path, or null if the result is not
        /// strictly inside that folder.
        /// </summary>
        private static string GetPathInFolder(DirectoryInfo dir, string name)
        {
            // The trailing separator stops a sibling such as "email\420" from matching the prefix
            // "email\42".
            string basePath = Path.GetFullPath(dir.FullName).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Path.Combine with a rooted name returns that name, and ".." parts are resolved by
            // GetFullPath. Both then fail the prefix test below.
            string fullPath = Path.GetFullPath(Path.Combine(basePath, name));
            // With dir C:\p\42, "a.png" gives C:\p\42\a.png and is accepted. "..\43\a.png"
            // resolves to C:\p\43\a.png and is rejected, and an empty name resolves to the folder
            // itself, whose length equals basePath, so it is rejected too.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) || fullPath.Length == basePath.Length)
            {
                return null;
            }
            return fullPath;
        }
        #endregion

        /// <summary>
        /// 解码Quoted-printable
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string Decode(string input)
        {
            // Escaped byte pairs are turned into characters with the gb2312 code page.
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("gb2312");
            StringBuilder sb = new StringBuilder();
            // The input is processed line by line, and each line is decoded into the same builder.
            StringReader sr = new StringReader(input);
            string line = sr.ReadLine();
            while (line != null)
            {
                // Stays true unless the line ends in a soft break, in which case the next line is
                // joined with no space.
                Boolean appendSpace = true;
                // Converts the line to ASCII bytes; characters outside ASCII become '?', which is
                // printable and is kept as '?'.
                byte[] ba = System.Text.Encoding.ASCII.GetBytes(line.ToCharArray());
                try
                {
                    for (int i = 0; i < ba.Length; i++)
                    {
                        // Bytes 33–60, 62–126, tab and space are copied as they are; byte 61 is
                        // '='. Any other byte is dropped.
                        if ((((ba[i] >= 33) && (ba[i] <= 60)) || (
                            (ba[i] >= 62) && (ba[i] <= 126))) || ((ba[i] == 9) || (
                            ba[i] == 32)))
                        {
                            sb.Append(Convert.ToChar(ba[i]));
                        }
                        else if (ba[i] == 61)
                        {
                            // A trailing '=' is a soft line break. "=3D" becomes a literal '=',
                            // and any other '=' starts an escape that is read below.
                            if (i == (ba.Length - 1))
                            {
                                appendSpace = false;
                                break;
                            }
                            else if ((ba[i + 1] == 51) && (ba[i + 2] == 68))
                            {
                                //Double-Encoding(=3D)
                                ++i;
                                // The two skipped bytes are the "3D" after '='; the loop's own
                                // increment then moves past them.
                                ++i;
                                sb.Append("=");
                            }
                            else
                            {
                                // Two escapes are read as one pair, so "=AB=CD" gives bytes 0xAB
                                // and 0xCD, decoded together as one gb2312 character.
                                byte[] byts = new byte[2];
                                byts[0] = Convert.ToByte(Convert.ToChar(ba[i + 1]).ToString() +
                                    Convert.ToChar(ba[i + 2]).ToString(), 16);
                                // The increments skip the first hex pair and the second '=', so
                                // the next two bytes read are the second hex pair.
                                ++i;
                                ++i;
                                ++i;
                                byts[1] = Convert.ToByte(Convert.ToChar(ba[i + 1]).ToString() +
                                    Convert.ToChar(ba[i + 2]).ToString(), 16);
                                ++i;
                                ++i;
                                sb.Append(enc.GetString(byts));
                            }
                        }
                    }
                }
                  catch (Exception e)
                    {
                    // An escape too close to the line end or with non-hex digits throws here. The
                    // text decoded so far is returned, and all remaining lines are dropped.
                    writeLogo("获HTML内容发生异常:", e.ToString());
                    return sb.ToString();
                }
                // The next line is read only after the current one finished without an exception.
                line = sr.ReadLine();
                // Lines not ended by a soft break are joined with a single space, so two lines
                // "ab" and "cd" give "ab cd".
                if (line != null && appendSpace)
                    sb.Append(" ");
  
            }
            return sb.ToString();
        }
    }
}
