/*
 * Thin wrappers over the element entity methods of Revit.ES.Extension, used to read and store a
 * settings object of type T in any element's extensible storage.
 */
using Autodesk.Revit.DB;
using Revit.ES.Extension;

namespace BGYCommon
{
    /// <summary>
    /// 把设置存进元素的扩展存储（对话框用项目信息保存上次的输入）
    /// </summary>
    public static class ConfigHelper
    {
        /// <summary>
        /// 读出设置；元素上没有 T 的数据时返回 null
        /// </summary>
        public static T GetConfig<T>(Element element) where T : class, IRevitEntity, new()
        {
            return ElementExtensions.GetEntity<T>(element);
        }

        /// <summary>
        /// 保存设置（须在事务中调用）
        /// </summary>
        public static void SetConfig<T>(Element element, T config) where T : class, IRevitEntity, new()
        {
            ElementExtensions.SetEntity(element, config);
        }
    }
}
