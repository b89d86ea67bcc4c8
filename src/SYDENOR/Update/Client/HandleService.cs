using System;
using System.IO;
using System.ServiceProcess;
using System.Configuration.Install;
namespace SYDENOR.Update.Client
{
    /// <summary>
    /// Wraps ServiceController and AssemblyInstaller. Failures are logged through Tools.Err and
    /// never thrown to the caller, so callers cannot see whether an action succeeded.
    /// </summary>
    class HandleService
    {
        /// <summary>
        /// 获取指定名称的服务
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public ServiceController GetService(string serviceName)
        {
            try
            {
                // Null comes back when the service is not installed: its status cannot be read then.
                // Callers treat null as "service absent".
                ServiceController sc = new ServiceController(serviceName);
                ServiceControllerStatus status = sc.Status;
                return sc;
            }
            catch (Exception)
            {
                return null;

            }
        }
        /// <summary>
        /// 安装服务
        /// </summary>
        /// <param name="path"></param>
        public void InstallService(string path)
        {
            try
            {
                AssemblyInstaller myAssemblyInstaller = new AssemblyInstaller();
                // Install and Commit must run in this order on the same installer. Commit
                // finalises what Install did for the assembly at Path.
                myAssemblyInstaller.UseNewContext = true;
                //指定要安装的程序集的路径
                myAssemblyInstaller.Path = path;
                //将目标程序集安装到系统的注册表中
                myAssemblyInstaller.Install(null);
                //提交注册表中的更改
                myAssemblyInstaller.Commit(null);
                myAssemblyInstaller.Dispose();//释放资源
            }
            catch (Exception ex)
            {
                Tools.Err("服务安装：" + path, ex);
            }
        }
        /// <summary>
        /// 启动服务
        /// </summary>
        /// <param name="serviceName"></param>
        public void StartService(string serviceName)
        {
            try
            {
                ServiceController sc = this.GetService(serviceName);
                if (sc == null)
                {
                    Console.Write("windows上不存在" + serviceName + "服务！");
                    return;
                }
                // Only Paused (resumed) or Stopped (started) is acted on. Running, StartPending and
                // other states fall through to the message without waiting.
                if (sc.Status == ServiceControllerStatus.Paused || sc.Status == ServiceControllerStatus.Stopped)
                {
                    if (sc.Status == ServiceControllerStatus.Paused)
                        sc.Continue();
                    else
                        sc.Start();
                    // If the service is not Running within 30 seconds, WaitForStatus throws a
                    // timeout exception, which the catch below logs.
                    sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 30));
                }
                // Printed whether or not Start was issued.
                Console.WriteLine(serviceName + "已经启动");
            }
            catch (Exception ex)
            {
                Tools.Err("StartService：" + serviceName, ex);
                return;
            }
        }

        /// <summary>
        /// 停止服务
        /// </summary>
        /// <param name="serviceName"></param>
        public void StopService(string serviceName)
        {
            try
            {
                ServiceController sc = this.GetService(serviceName);
                if (sc == null)
                {
                    Console.Write("windows上不存在" + serviceName + "服务！");
                    return;
                }
                // StopPending and Stopped skip the Stop call and go straight to the message.
                if (sc.Status == ServiceControllerStatus.Running || sc.Status == ServiceControllerStatus.Paused || sc.Status == ServiceControllerStatus.PausePending || sc.Status == ServiceControllerStatus.StartPending)
                {
                    sc.Stop();
                    // Same 30 second limit. A timeout lands in the catch below.
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 30));
                }
                Console.WriteLine(serviceName + "已经停止");
            }
            catch (Exception ex)
            {
                Tools.Err("StopService：" + serviceName, ex);
                return;
            }

        }
        /// <summary>
        /// 删除服务
        /// </summary>
        /// <param name="path"></param>
        public void DeleteService(string path)
        {
            try
            {
                AssemblyInstaller aIns = new AssemblyInstaller();
                aIns.UseNewContext = true;
                // Uninstall works from the same assembly path given to InstallService, not from
                // the service name.
                aIns.Path = path;
                aIns.Uninstall(null);
                aIns.Dispose();
                Console.WriteLine("卸载服务成功！");                
            }
            catch (Exception ex)
            {
                Tools.Err("DeleteService：" + path, ex);
            }

        }
    }
}
