using System.Configuration;
using System.Text;

public sealed class MyCode
{
    private MyCode()
    {
    }

    /// <summary>
    /// Reinterprets text whose characters each carry one ISO-8859-1 byte as GB2312, so a two-byte
    /// character read as two Latin-1 characters becomes one again. When isutf8 is "1" the input
    /// comes back unchanged, null included. Otherwise null becomes "".
    /// </summary>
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
            return Encoding.GetEncoding("gb2312").GetString(Encoding.GetEncoding("iso8859-1").GetBytes(src));
        }
        if (src == null)
        {
            src = "";
        }
        return Encoding.GetEncoding("gb2312").GetString(Encoding.GetEncoding("iso8859-1").GetBytes(src));
    }

    /// <summary>
    /// Inverse of iso8859_gb2312, with the same isutf8 and null rules.
    /// </summary>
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
            return Encoding.GetEncoding("iso8859-1").GetString(Encoding.GetEncoding("gb2312").GetBytes(src));
        }
        if (src == null)
        {
            src = "";
        }
        return Encoding.GetEncoding("iso8859-1").GetString(Encoding.GetEncoding("gb2312").GetBytes(src));
    }
}
