/*
 * Holds one app event record as plain settable properties: the string fields start as empty
 * strings, while count, the labels and datetime start as null.
 */
namespace ZenviVel.UserCenter
{
    public class AppEvent
    {
        public string app_name { get; set; } = string.Empty;
        public string app_version { get; set; } = string.Empty;
        public string type { get; set; } = string.Empty;
        public string name { get; set; } = string.Empty;
        public int? count { get; set; }
        public string? label_1 { get; set;} = null;
        public string? label_2 { get; set; } = null;
        public string? label_3 { get; set; } = null;
        /// <summary>
        /// The timestamp is kept as a string, and no format is checked or parsed here.
        /// </summary>
        public string? datetime { get; set; } = null;
    }
}
