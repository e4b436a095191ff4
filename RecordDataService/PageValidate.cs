namespace RecordDataService
{
    /// <summary>
    /// 页面输入的处理
    /// </summary>
    public class PageValidate
    {
        /// <summary>
        /// 返回截断到 maxLength 个字符的输入
        /// </summary>
        public static string InputText(string text, int maxLength)
        {
            return text.Length > maxLength ? text.Substring(0, maxLength) : text;
        }
    }
}
