public class MyEnum
{
    /// <summary>
    /// One DBHelper instance shared by every caller in the process.
    /// </summary>
    public static Email.DBHelper DBDB = new Email.DBHelper();
}
