using System.IO;
using System.Linq;

namespace BGYCommon
{
    /// <summary>
    /// 图元命名检查
    /// </summary>
    public static class Elements
    {
        /// <summary>
        /// Revit 名称中不允许的字符
        /// </summary>
        private const string SpecialChars = "\\:{}[]|;<>?`~";

        /// <summary>
        /// 文字中是否有不可打印字符或 \ : { } [ ] | ; &lt; &gt; ? ` ~ 之一
        /// </summary>
        public static bool ContainSpecial(string text)
        {
            return text != null && text.Any(c => char.IsControl(c) || SpecialChars.IndexOf(c) >= 0);
        }
    }

    /// <summary>
    /// 插件的文件位置
    /// </summary>
    public static class FilePathUtils
    {
        /// <summary>
        /// 插件程序集所在的文件夹（其下有 Family\&lt;Revit 版本&gt;\*.rfa）
        /// </summary>
        public static string GetBIMBrainProgramPath()
        {
            return Path.GetDirectoryName(typeof(FilePathUtils).Assembly.Location);
        }
    }
}
