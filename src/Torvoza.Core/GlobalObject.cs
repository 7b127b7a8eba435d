/*
 * Process-wide current user ID; it is null until assigned.
 */
namespace Torvoza.Core {
    /// <summary>
    /// 全局对象：登录后设置当前用户
    /// </summary>
    public static class GlobalObject {
        public static string UserID { get; set; }
    }
}
