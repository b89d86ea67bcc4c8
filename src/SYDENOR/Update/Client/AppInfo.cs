using System.IO;

namespace SYDENOR.Update.Client
{
    /// <summary>
    /// 客户端配置：程序目录下的 appClient.json，只在首次使用时读取一次
    /// <para>没有该文件时 mode 为空，不记录日志</para>
    /// </summary>
    public class AppInfo
    {
        public static AppClient appClient = Load();

        private static AppClient Load()
        {
            string file = ApplicationInfo.PhysicalApplicationPath + "appClient.json";
            if (!File.Exists(file))
                return new AppClient();
            return Serializer.JsonDeserialize<AppClient>(File.ReadAllText(file));
        }
    }

    /// <summary>
    /// appClient.json 的内容
    /// </summary>
    public class AppClient
    {
        /// <summary>
        /// 运行模式，为 "debug" 时记录日志
        /// </summary>
        public string mode;
    }
}
