using System.Configuration;
using System.Data;
using System.Text;

public sealed class MyCode
{
    private MyCode()
    {
    }

    public static string iso8859_gb2312(string src)
    {
        if (ConfigurationManager.AppSettings.Get("isutf8") != null)
        {
            if (ConfigurationManager.AppSettings.Get("isutf8") == "1")
            {
                return src;
            }
            if (src == null)
            {
                src = "";
            }
            Encoding encoding = Encoding.GetEncoding("iso8859-1");
            Encoding encoding2 = Encoding.GetEncoding("gb2312");
            byte[] bytes = encoding.GetBytes(src);
            return encoding2.GetString(bytes);
        }
        if (src == null)
        {
            src = "";
        }
        Encoding encoding3 = Encoding.GetEncoding("iso8859-1");
        Encoding encoding4 = Encoding.GetEncoding("gb2312");
        byte[] _bytes = encoding3.GetBytes(src);
        return encoding4.GetString(_bytes);
    }

    public static string gb2312_iso8859(string src)
    {
        if (ConfigurationManager.AppSettings.Get("isutf8") != null)
        {
            if (ConfigurationManager.AppSettings.Get("isutf8") == "1")
            {
                return src;
            }
            if (src == null)
            {
                src = "";
            }
            Encoding encoding = Encoding.GetEncoding("iso8859-1");
            byte[] _bytes = Encoding.GetEncoding("gb2312").GetBytes(src);
            return encoding.GetString(_bytes);
        }
        if (src == null)
        {
            src = "";
        }
        Encoding encoding2 = Encoding.GetEncoding("iso8859-1");
        byte[] bytes = Encoding.GetEncoding("gb2312").GetBytes(src);
        return encoding2.GetString(bytes);
    }
}
