/*
 * Caches the process's current working directory with a trailing backslash in a static field. The
 * first read fills it, and later reads recompute it only while the cached value is null or
 * whitespace.
 */
using System;

namespace SYDENOR.Update.Client
{
    public class ApplicationInfo
    {
        private static string _PhysicalApplicationPath;
        /// <summary>
        /// 获取当前应用程序在磁盘上的物理路径(带"\")
        /// <para>Web应用程序是应用程序虚拟目录映射到的物理路径</para>
        /// <para>Console/Winform应用程序是模块文件所在文件夹</para>
        /// </summary>
        public static string PhysicalApplicationPath
        {
            get
            {
                if (_PhysicalApplicationPath.IsNoData())
                {
                    _PhysicalApplicationPath = System.IO.Directory.GetCurrentDirectory() + "\\";
                }
                return _PhysicalApplicationPath;
            }
        }
    }
}
