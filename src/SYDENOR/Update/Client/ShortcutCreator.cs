using System;
using IWshRuntimeLibrary;
using System.IO;

namespace SYDENOR.Update.Client
{
    /// <summary>
    /// Builds .lnk files through the Windows Script Host COM object, so the IWshRuntimeLibrary
    /// interop must be present at run time.
    /// </summary>
    public class ShortcutCreator
    {
        /// <summary>
        /// 创建快捷方式
        /// </summary>
        /// <param name="directory">快捷方式所处的文件夹</param>
        /// <param name="shortcutName">快捷方式名称</param>
        /// <param name="targetPath">目标路径</param>
        /// <param name="description">描述</param>
        /// <param name="iconLocation">图标路径，格式为"可执行文件或DLL路径, 图标编号"，
        /// 例如System.Environment.SystemDirectory + "\\" + "shell32.dll, 165"</param>
       public static void CreateShortcut(string directory, string shortcutName, string targetPath,
            string description = null, string iconLocation = null)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);  //不存在则创建文件夹
            }
            // For example, shortcutName "Updater" gives "<directory>\Updater.lnk". Save replaces
            // an existing shortcut with that name.
            string shortcutPath = Path.Combine(directory, string.Format("{0}.lnk", shortcutName));  //快捷方式文件对应的路径
            WshShell shell = new WshShell();
            IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutPath);  //创建快捷方式对象
            shortcut.TargetPath = targetPath;  //指定目标路径
            // Starts the target in its own folder, so relative paths inside the target program
            // resolve beside it.
            shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);  //设置起始位置
            // 1 is a normal window in WSH terms, 3 is maximised and 7 is minimised.
            shortcut.WindowStyle = 1;  //设置运行方式，默认为常规窗口
            shortcut.Description = description;  //设置备注
            // A null or blank iconLocation falls back to the target file's own icon.
            shortcut.IconLocation = string.IsNullOrWhiteSpace(iconLocation) ? targetPath : iconLocation;  //设置图标路径
            shortcut.Save();  //保存快捷方式
        }
       /// <summary>
       /// 在桌面创建快捷方式
       /// </summary>
       /// <param name="shortcutName">快捷方式名称</param>
       /// <param name="targetPath">目标路径</param>
       /// <param name="description">描述</param>
       /// <param name="iconLocation">图标路径，格式为"可执行文件或DLL路径, 图标编号"，
       /// 例如System.Environment.SystemDirectory + "\\" + "shell32.dll, 165"</param>
       public static void CreateShortcutOnDesktop(string shortcutName, string targetPath,
           string description = null, string iconLocation = null)
    {
        // DesktopDirectory is the current user's desktop folder, not the shared all-users desktop.
        string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);  //获取桌面文件夹路径
        CreateShortcut(desktop, shortcutName, targetPath, description, iconLocation);
     }
    }
}
