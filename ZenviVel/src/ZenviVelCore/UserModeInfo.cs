/*
 * Holds one user mode's number and rename settings, set once through the constructor and read-only
 * afterward because every setter is private.
 */
using ZenviVel.ZenviVelCore;
using Serilog;

namespace ZenviVel.ZenviVelCore
{
    public class UserModeInfo
    {
        // 模式编号
        public int UserModeNum { get; private set; }
        // 模式是否支持重命名
        public bool IsSupportRename { get; private set; }
        // 名称最大长度。重命名支持的话使用
        public int MaxRenameLength { get; private set; }
        /// <summary>
        /// Values are stored unchecked, so maxRenameLength is kept even when renaming is
        /// unsupported.
        /// </summary>
        public UserModeInfo(int userModeNum, bool isSupportRename, int maxRenameLength)
        {
            UserModeNum = userModeNum;
            IsSupportRename = isSupportRename;
            MaxRenameLength = maxRenameLength;
        }
    }
}
