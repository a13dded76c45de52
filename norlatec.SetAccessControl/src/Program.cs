/*
 * Installs, repairs and controls a local Windows service and its companion process from
 * command-line switches. The static constructor adds the program's library folders to the process
 * PATH and the assembly probing path before Main runs. Main first relaunches itself elevated if it
 * lacks administrator rights, then reads configuration and checks each switch in turn, so one run
 * can take several branches. With no switches it repairs certificates, machine PATH, Temp folder
 * rights, a URL protocol handler and a hosts entry, then starts the service and main process.
 * -stop and -restart kill the service and processes; -start and -restart then bring them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Principal;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.ServiceProcess;
using CnEport.Pub.Utils.util;
using CnEport.Pub.Config;
using CnEport.Pub.Utils.helper;
using CnEport.Pub.Utils;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace norlatec.SetAccessControl
{
    /// <summary>
    /// singlewindow.cn：wss方式调用，需要先设置本地hots，默认wss方式代理到127.0.0.1
    /// 同时winds系统启动时需判断控件是否启动，如控件未启动，需启动控件。
    /// http:调起服务方式：http://127.0.0.1：61231/p?t=1639538218436&_=1639538218436
    /// https:调起服务方式：https://wss.singlewindow.cn:61232/p?t=1639538218436&_=1639538218436 ，需支持https协议。
    /// wds系统同时需注册协议，支持外部协议调起。
    /// 静默安装方式请控件提供商注意：
    /// 1：先退出cs服务和浏览器插件
    /// 2：先安装根证书，或设置hosts、设置外部协议支持
    /// 3：将控件加入环境变量path=基目录标记=%EPortSet_HOME%
    /// 4：安装服务，启动服务
    /// ////////////////////////////////////////////
    /// 需要支持-help或-h打印所有启动参数，需要支持-start参数、需要支持-stop 关闭服务和进程，支持-restart重新启动。
    /// 需要支持-uninstall卸载
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Semicolon-separated folders, relative to the base directory. The same list feeds both
        /// the process PATH set in the static constructor and the machine-level variable written on
        /// a run with no switches.
        /// </summary>
        private static string binPath = "libs;libs/others;libs/pdf;libs/pdfes;libs/cus;libs/MOFCOM;libs/txrn";

        /// <summary>
        /// Runs once before Main, so that later library loads in this process also look in the
        /// folders listed in binPath.
        /// </summary>
        static Program()
        {
            //通过开启强名称“private probing”还是无法取到环境变量中PATH，究其原因是其中强名称的dll需要使用私有路径探测，因而dll必须在bin及子目录下，
            //因此也不能通过appdomainsetup的方式添加路径。
            //解决办法是：重新映像环境变量中的PATH变量，后期针对特殊文件夹仍然采用强名称dll+“private probing”进行处理，并写入PATH变量。
            string pathDir = System.AppDomain.CurrentDomain.BaseDirectory;//特殊文件夹路径，必须以\结尾
            // Only the process-level PATH is read and changed here. The user and machine PATH are
            // left alone by this constructor.
            string PATH = Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Process);

            // Each entry is prepended in turn, so the final order is reversed. With base
            // "C:\App\", PATH starts "C:\App\libs/txrn;…;C:\App\libs;" followed by the old PATH.
            string[] binPathArr = binPath.Split(';');
            foreach (var item in binPathArr)
            {
                // pathDir keeps its trailing separator, so the result joins directly, for example
                // "C:\App\" + "libs/pdf" gives "C:\App\libs/pdf". The forward slash is kept as
                // written.
                PATH = pathDir + item + ";" + PATH;
            }
            Environment.SetEnvironmentVariable("PATH", PATH, EnvironmentVariableTarget.Process);

            //System.AppDomainSetup的属性BinPath的建议是use PrivateBinPath instead
            AppDomain.CurrentDomain.SetData("PRIVATE_BINPATH", binPath);
            // Records the same folder list as the domain's private bin path. It is read by the
            // reflection step below.
            AppDomain.CurrentDomain.SetData("BINPATH_PROBE_ONLY", binPath);
            // Reaches non-public framework members by reflection to push PRIVATE_BINPATH into the
            // live loader context of a domain that has already started. If either method is not
            // found, the step is skipped without error and only the PATH change applies.
            MethodInfo updateContextPropertyMethod = typeof(AppDomainSetup).GetMethod("UpdateContextProperty", BindingFlags.Static | BindingFlags.NonPublic);
            if (updateContextPropertyMethod != null)
            {
                MethodInfo getFusionContextMethod = typeof(AppDomain).GetMethod("GetFusionContext", BindingFlags.Instance | BindingFlags.NonPublic);
                if (getFusionContextMethod != null)
                {
                    // The fusion context is fetched from the current domain and passed as the
                    // first argument to the static UpdateContextProperty call.
                    updateContextPropertyMethod.Invoke(null, new object[] { getFusionContextMethod.Invoke(AppDomain.CurrentDomain, null), "PRIVATE_BINPATH", binPath });
                }
            }
        }
        /// <summary>
        /// 入口参数说明
        /// 1：没有任何参数，安装控件，sc方式启动
        /// 2：-start，试图启动控件中的所有程序（服务和进程）
        /// 3：-stop，试图关闭控件中的所有程序（服务和进程）
        /// 4：-restart，试图重新启动所有程序（服务和进程）
        /// 5：-uninstall，卸载控件
        /// 6：-help|-h，打印帮助
        /// 7：-repair，试图修复文件
        /// </summary>
        /// <param name="args"></param>
        static void Main(string[] args)
        {
            // The process id tags every log line, so the entries of a non-elevated run and of its
            // elevated relaunch can be told apart in the shared log.
            int currApplyId = Process.GetCurrentProcess().Id;
            LoggerHelper logger = new LoggerHelper("SetAccessControl");
            logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "开始执行[" + currApplyId + "]...:");
            //首先判断有无管理员权限
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            // Every later branch writes machine-wide settings (registry, hosts, machine
            // certificate stores, service control), so a non-administrator run only relaunches
            // itself.
            if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                logger.WriteInfoLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:非管理员方式运行,重启并以管理员方式运行...");
                ProcessStartInfo startInfo = new ProcessStartInfo();
                // Shell execution is required for the "runas" verb to raise the elevation prompt.
                // Without it the Verb is ignored and the copy would start unelevated.
                startInfo.UseShellExecute = true;
                startInfo.WorkingDirectory = Environment.CurrentDirectory;
                startInfo.FileName = Application.ExecutablePath;
                // The same switches are forwarded so that the elevated copy takes the same
                // branches as requested here.
                startInfo.Arguments = JoinArgs(args);
                logger.WriteInfoLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:重启参数:FileName=" + startInfo.FileName + " ,WorkingDirectory=" + startInfo.WorkingDirectory + " ,Arguments=" + startInfo.Arguments + "");
                startInfo.Verb = "runas";
                try
                {
                    // If the user declines the prompt, Process.Start throws. The catch then
                    // returns quietly, and nothing is changed.
                    Process.Start(startInfo);
                }
                catch
                {
                    //如果用户单击“取消”来避免提升的权限，将会发生Win32异常。 
                    return;
                }
                logger.WriteInfoLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:非管理员方式运行的进程退出.");
                // Exits with code 0 as soon as the elevated copy has been launched. It does not
                // wait for that copy or report its result.
                Environment.Exit(0);
                return;
            }
            // BaseDirectory ends with a separator. The PATH checks below rely on this when they
            // cut off the last character to get the bare folder.
            string baseDir = System.AppDomain.CurrentDomain.BaseDirectory;
            CmdLineArgsAnalyzer cmdLineArgs = new CmdLineArgsAnalyzer(args);
            logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:解析参数...IsEmpty:" + cmdLineArgs.IsEmpty + "");
            // Despite the configuration path, this value is used as the name of a machine
            // environment variable and inside "%name%" references in PATH. Install and uninstall
            // must read the same value.
            string softwareKey = ConfigHelper.GetConfig(ConfigItem.appConfig, "App/Registry/RegSoftwareKey");
            logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:读取配置App/Registry/RegSoftwareKey:" + softwareKey + "");
            //是否无参数运行:修复
            if (cmdLineArgs.IsEmpty)
            {
                //无参数运行，需要试图修复证书问题
                RepairCerts(logger, baseDir);
                //修复内容主要是：环境变量
                logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:设置环境变量...");
                // The machine PATH as stored, read before any change so it can be backed up and
                // tested.
                string temp = Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Machine);
                // The backup file is overwritten on every run with no switches and written in GBK
                // encoding.
                File.WriteAllText(baseDir + "environment_path_bak.txt", temp, Encoding.GetEncoding("GBK"));
                // PATH_BAK keeps a machine-level copy of the old PATH. The near-full case below
                // refers to it by name.
                Environment.SetEnvironmentVariable("PATH_BAK", temp, EnvironmentVariableTarget.Machine);
                string CusHOMEPATH = baseDir;
                // CusHOMEPATH starts as the base directory, and each binPath entry is prepended.
                // The base folder therefore stays last and the entries appear in reverse order.
                List<string> binPathList = binPath.Split(';').ToList();
                binPathList.ForEach((binPathItem) =>
                {
                    CusHOMEPATH = FileUtils.FormatPath(baseDir, binPathItem) + ";" + CusHOMEPATH;
                });
                // Overwritten on each run, so a moved install folder is picked up the next time
                // the program runs with no switches.
                Environment.SetEnvironmentVariable(softwareKey, CusHOMEPATH, EnvironmentVariableTarget.Machine);
                // When PATH is nearly full, temp becomes the reference "%PATH_BAK%", which contains
                // neither the folder nor %key%.
                if (temp.Length > 1010 && temp.Length < 1024)
                {
                    // 如果实际调用过程的PATH名称长度>1010,小于1024。则取初始化时的环境变量
                    temp = "%PATH_BAK%";
                }
                // PATH is extended only if it contains neither the bare base folder nor "%key%",
                // and is under 1024 characters. With base "C:\App\", the test looks for "C:\App".
                // In the near-full case, temp is "%PATH_BAK%" (10 characters), so PATH becomes
                // "%key%;%PATH_BAK%".
                if (!temp.Contains(baseDir.Substring(0, baseDir.Length - 1)) && !temp.Contains("%" + softwareKey + "%") && temp.Length < 1024)
                {
                    temp = "%" + softwareKey + "%;" + temp;
                    // At 1024 characters or more nothing is written, which matches the uninstall
                    // branch. That branch only edits PATH up to that length.
                    Environment.SetEnvironmentVariable("PATH", temp, EnvironmentVariableTarget.Machine);
                }
                //再修复文件权限问题
                WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent();
                // The SID is used only in the log line below.
                SecurityIdentifier siCurr = windowsIdentity.User;
                logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:用户设置权限...WindowsIdentity=" + windowsIdentity.Name + ",SecurityIdentifier=" + siCurr.Value + "");

                // Falls back to a fixed default folder when windir is not set.
                string windir = Environment.GetEnvironmentVariable("windir");
                if (String.IsNullOrEmpty(windir))
                {
                    windir = "c:\\windows";
                }
                string tempDir = windir + "\\Temp";
                // Nothing here catches a failure from AddDirectorySecurity, so an exception ends
                // the run before the protocol, hosts and start steps.
                if (Directory.Exists(tempDir))
                {
                    // "RW" lets the account list the folder and create files in it. The rule is on the
                    // folder only, so it gives no rights on other processes' files there.
                    AddDirectorySecurity(tempDir, windowsIdentity.Name, "RW");
                    // "F" maps to FullControl. The rule again applies to the folder itself only.
                    AddDirectorySecurity(tempDir, "SYSTEM", "F");
                    // The account is given by name, and the system resolves it when the rule is
                    // applied.
                    AddDirectorySecurity(tempDir, "network service", "RW");
                }
                //删除已有协议 
                try
                {
                    logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:删除协议singlewindow...");
                    // The old key tree is removed first so no stale subkeys survive the new
                    // registration. A missing key throws, and that is only logged at debug level.
                    Registry.ClassesRoot.DeleteSubKeyTree("singlewindow");
                }
                catch (Exception ex)
                {
                    logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:试图删除协议singlewindow失败." + ex.Message);
                    //do nothing
                }
                //注册协议
                try
                {
                    logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:注册协议singlewindow...");
                    // MainProcess is configured without the extension, so ".exe" is appended to
                    // build the file path.
                    string mainProcess = ConfigHelper.GetConfig(ConfigItem.appSetting, "MainProcess");
                    string excFile = FileUtils.FormatPath(baseDir, mainProcess + ".exe");
                    // Normalizes to backslashes so the registry command holds a Windows path.
                    excFile = excFile.Replace("/", "\\");
                    RegistryKey singlewindowKey = Registry.ClassesRoot.CreateSubKey("singlewindow");//"HKEY_CLASSES_ROOT/strname"
                    RegistryKey shellkey = singlewindowKey.CreateSubKey("shell");
                    RegistryKey openKey = shellkey.CreateSubKey("open");
                    RegistryKey commandKey = openKey.CreateSubKey("command");
                    // An empty "URL Protocol" value marks the key as a URL scheme handler, so
                    // links with this scheme run the command below.
                    singlewindowKey.SetValue("URL Protocol", "");
                    // The default value is the quoted executable path. It has no argument
                    // placeholder, so the launched program does not receive the link text.
                    commandKey.SetValue("", "\"" + excFile + "\"");

                }
                catch (Exception ex)
                {
                    logger.WriteErrLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:试图注册协议singlewindow失败." + ex.Message, ex);
                    //do nothing
                }
                try
                {
                    //修改hosts
                    logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:设置Host...");
                    // Builds the hosts file path under the system folder.
                    string hostPath = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.System), "drivers\\etc\\hosts");
                    bool isAppendWds = true;
                    string[] items = File.ReadAllLines(hostPath);
                    foreach (String item in items)
                    {
                        // Only an exact, whole-line match counts as already present. A line with
                        // tabs, extra spaces or a trailing comment does not match and leads to
                        // another append.
                        if (item == "127.0.0.1 wss.singlewindow.cn")
                        {
                            isAppendWds = false;
                            logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:已包含host，无需设置...");
                            break;
                        }
                    }
                    if (isAppendWds)
                    {
                        // Appending to the hosts file needs the administrator rights ensured
                        // above. If the file is locked or unreadable, the catch below logs it and
                        // the run goes on.
                        using (StreamWriter wds = File.AppendText(hostPath))
                        {
                            // The leading newline keeps the entry on its own line when the file
                            // does not end with one. It may leave a blank line. WriteLine adds the
                            // line end.
                            wds.WriteLine("\n127.0.0.1 wss.singlewindow.cn");
                            logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:设置host完成...");
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.WriteErrLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:试图设置Host失败." + ex.Message, ex);
                    //do nothing
                }
            }
            //是否卸载
            if (cmdLineArgs.HasParam("-uninstall"))
            {
                //修复内容主要是：环境变量
                string temp = Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Machine);
                // Mirrors the install limit: a PATH longer than 1024 characters is left untouched.
                if (temp.Length <= 1024)
                {
                    bool changed = false;
                    // Only entries followed by a semicolon are removed, case-sensitively. For
                    // example, "%KEY%;C:\Windows" becomes "C:\Windows". An entry at the very end
                    // of PATH, with no semicolon after it, stays.
                    if (temp.Contains(baseDir.Substring(0, baseDir.Length - 1) + ";"))
                    {
                        temp = temp.Replace(baseDir.Substring(0, baseDir.Length - 1) + ";", "");
                        changed = true;
                    }
                    if (temp.Contains("%" + softwareKey + "%;"))
                    {
                        temp = temp.Replace("%" + softwareKey + "%;", "");
                        changed = true;
                    }
                    // PATH is written back only when something was removed, so an unrelated PATH
                    // is not rewritten.
                    if (changed)
                    {
                        Environment.SetEnvironmentVariable("PATH", temp, EnvironmentVariableTarget.Machine);
                    }
                }
                // Setting the variable to null deletes the machine-level variable named by
                // softwareKey.
                Environment.SetEnvironmentVariable(softwareKey, null, EnvironmentVariableTarget.Machine);
                //修复协议
                //删除已有协议 
                try
                {
                    logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:删除协议singlewindow...");
                    // Here a missing key is logged as an error, while the install branch logs the
                    // same failure at debug level.
                    Registry.ClassesRoot.DeleteSubKeyTree("singlewindow");
                }
                catch (Exception ex)
                {
                    logger.WriteErrLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:试图删除协议singlewindow失败." + ex.Message, ex);
                    //do nothing
                }
            }
            //如果参数要求停止服务、重启服务
            if (cmdLineArgs.HasParam("-stop") || cmdLineArgs.HasParam("-restart"))
            {
                logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "-restart 重新启动服务-关闭服务和进程.");
                // The service name comes from the app settings. An empty value skips the service
                // step but still kills processes by name.
                string serviceName = ConfigHelper.GetConfig(ConfigItem.appSetting, "ServiceName");
                logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "-restart 服务ID为:" + serviceName);
                if (serviceName != null && !String.IsNullOrEmpty(serviceName))
                {
                    try
                    {
                        // Reading Status on a service that does not exist throws. The catch logs
                        // that, and the process kills still run.
                        ServiceController sc = new ServiceController(serviceName);
                        logger.WriteInfoLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:-restart 获取服务,试图关闭,sc=" + (sc == null ? "" : sc.DisplayName) + ",sc.Status=" + (sc == null ? "" : sc.Status.ToString()) + "");
                        if (sc != null && sc.Status != ServiceControllerStatus.Stopped)
                        {
                            // Stop only sends the request and does not wait for the Stopped state.
                            // The fixed pause below is what gives the service time to stop.
                            sc.Stop();
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.WriteErrLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:试图关闭" + serviceName + "服务报错.", ex);
                    }
                }
                else
                {
                    logger.WriteInfoLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:未能找到ServiceName的配置.");
                }
                // A fixed 3-second wait between the stop request and the process kills.
                System.Threading.Thread.Sleep(3000);
                ///////////////////////////////////
                //删除已有进程 
                string serviceProcess = ConfigHelper.GetConfig(ConfigItem.appSetting, "ServiceProcess");
                string mainProcess = ConfigHelper.GetConfig(ConfigItem.appSetting, "MainProcess");
                Process[] ps = null;
                logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:-restart 服务进程为:" + serviceProcess + ", 主程序进程为:" + mainProcess);
                if (serviceProcess != null && !String.IsNullOrEmpty(serviceProcess))
                {
                    try
                    {
                        // Finds every running process with this name, in any session.
                        ps = Process.GetProcessesByName(serviceProcess);
                    }
                    catch (Exception ex)
                    {
                        logger.WriteErrLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:试图搜寻" + serviceProcess + "进程报错.", ex);
                        //do nothing
                    }
                    //是否存在
                    if (ps != null && ps.Length > 0)
                    {
                        for (int i = 0; i < ps.Length; i++)
                        {
                            logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:-restart 试图关闭进程:" + ps[i].Id);
                            // Every process with this name is killed. A process that has already
                            // exited makes Kill throw; that is logged.
                            try
                            {
                                ps[i].Kill();
                            }
                            catch (Exception ex)
                            {
                                logger.WriteErrLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:试图关闭进程" + serviceProcess + "报错.", ex);
                            }
                        }
                    }
                    else
                    {
                        logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:-restart 未获取到ServiceProcess的配置进程" + serviceProcess + "信息.");
                    }
                }
                else
                {
                    logger.WriteInfoLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:未能找到ServiceProcess的配置.");
                }
                //删除已有进程 
                if (mainProcess != null && !String.IsNullOrEmpty(mainProcess))
                {
                    try
                    {
                        // The same array variable is reused for the main-process lookup.
                        ps = Process.GetProcessesByName(mainProcess);
                    }
                    catch (Exception ex)
                    {
                        // The log text names a fixed process rather than the configured
                        // MainProcess value.
                        logger.WriteErrLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:试图搜寻CnEport.Pub.WebSocketServer进程报错.", ex);
                        //do nothing
                    }
                    //是否存在
                    if (ps != null && ps.Length > 0)
                    {

                        // Kills each process of the main program's name. Failures are logged one
                        // by one, and the loop continues.
                        for (int i = 0; i < ps.Length; i++)
                        {
                            logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:-restart 试图关闭进程:" + ps[i].Id);
                            try
                            {
                                ps[i].Kill();
                            }
                            catch (Exception ex)
                            {
                                logger.WriteErrLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:试图关闭进程" + mainProcess + "报错.", ex);
                            }
                        }
                    }
                    else
                    {
                        logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:-restart 未获取到" + mainProcess + "进程信息.");
                    }
                }
                else
                {
                    logger.WriteInfoLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:未能找到MainProcess的配置.");
                }
                // A fixed 2-second pause. -restart then falls straight into the start branch
                // below.
                System.Threading.Thread.Sleep(2000);
            }
            //启动服务和主进程，如重启服务，仅启动服务，启动后关掉服务起辅助project
            if (cmdLineArgs.IsEmpty || cmdLineArgs.HasParam("-start") || cmdLineArgs.HasParam("-restart"))
            {
                logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:-start 启动服务-启动服务和主进程.");
                //启动服务
                string serviceName = ConfigHelper.GetConfig(ConfigItem.appSetting, "ServiceName");
                if (serviceName != null && !String.IsNullOrEmpty(serviceName))
                {
                    try
                    {
                        ServiceController sc = new ServiceController(serviceName);
                        logger.WriteInfoLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:-start 获取服务,试图拉起,sc=" + (sc == null ? "" : sc.DisplayName) + ",sc.Status=" + (sc == null ? "" : sc.Status.ToString()) + "");
                        // Start is called unless the service is Running. If a previous Stop has
                        // not finished, Start throws, and the catch only logs it.
                        if (sc != null && sc.Status != ServiceControllerStatus.Running)
                        {
                            sc.Start();
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.WriteErrLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:试图拉起" + serviceName + "服务报错.", ex);
                        //do nothing
                    }
                }
                else
                {
                    logger.WriteInfoLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:未能找到ServiceName的配置.");
                }
                //启动外联进程
                string mainProcess = ConfigHelper.GetConfig(ConfigItem.appSetting, "MainProcess");
                logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:-start 主程序进程为:" + mainProcess + "");
                Process[] ps = null;
                if (mainProcess != null && !String.IsNullOrEmpty(mainProcess))
                {
                    try
                    {
                        // ps is the list of main processes from before any launch. The -start
                        // message below relies on that.
                        ps = Process.GetProcessesByName(mainProcess);
                    }
                    catch (Exception ex)
                    {
                        logger.WriteErrLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:试图搜寻" + mainProcess + "进程报错.", ex);
                        //do nothing
                    }
                    //先看端口是否被监听
                    bool isPortUsed = LocalNetUtil.IsPortUsed(61231, 61232);
                    logger.WriteInfoLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:-start 进程和端口情况,isPortUsed=" + isPortUsed + ",ps.Length=" + (ps == null ? "-0" : ("" + ps.Length)) + "");
                    //是否存在
                    if (ps == null || ps.Length == 0)
                    {
                        if (!isPortUsed)
                        {
                            // Launched by full path under the base directory. A failure to start
                            // is logged and does not stop the run.
                            string exeFile = FileUtils.FormatPath(baseDir, mainProcess + ".exe");
                            logger.WriteInfoLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:-start 试图拉起进程,exeFile=" + exeFile + "");
                            try
                            {
                                Process.Start(exeFile);
                            }
                            catch (Exception ex)
                            {
                                logger.WriteErrLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:试图拉起进程" + mainProcess + ".exe报错.", ex);
                            }
                        }
                    }
                    // The message shows only when the process was already running before this run.
                    // A fresh launch shows nothing.
                    if (cmdLineArgs.HasParam("-start"))
                    {
                        if (ps != null && ps.Length > 0)
                        {
                            logger.WriteInfoLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:试图拉起进程" + mainProcess + ".exe,提示用户:主进程已经启动");
                            // DefaultDesktopOnly shows the box on the active desktop, even when it
                            // is raised by the elevated copy.
                            MessageBox.Show("主进程已经启动!", "说明", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        }
                    }
                }
                else
                {
                    logger.WriteInfoLog(MethodBase.GetCurrentMethod(), "[" + currApplyId + "]:未能找到MainProcess的配置.");
                }
                // Both -restart and -i show the completion message once the start branch has run.
                if (cmdLineArgs.HasParam("-restart") || cmdLineArgs.HasParam("-i"))
                {
                    // A fixed wait, so the message appears after the service and process have had
                    // time to come up.
                    System.Threading.Thread.Sleep(3000);//等待3秒启动完成后再提示
                    MessageBox.Show("控件重新启动执行完成.", "控件重启", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
            }
            // A run with no switches has already repaired certificates at its start. This switch
            // runs the same repair alone.
            if (cmdLineArgs.HasParam("-repair"))
            {
                RepairCerts(logger, baseDir);
            }
            if (cmdLineArgs.HasParam("-h") || cmdLineArgs.HasParam("-help"))
            {
                // The help text does not list -uninstall or -i, though both switches are handled
                // above.
                MessageBox.Show("-h或-help:帮助.\n-restart:重启控件.\n-start:启动控件.\n-stop:停止控件.\n-repair:修复证书.", "帮助:", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// <summary>
        /// 试图修复安装证书
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="baseDir"></param>
        private static void RepairCerts(LoggerHelper logger, string baseDir)
        {
            // RepairCerts handles two optional intermediate certificate files, then two
            // certificates embedded as base64. Each store step has its own empty catch, so one
            // failure does not block the next step. The outer catch only sees errors outside those
            // blocks, such as an unreadable certificate file, which skips the rest of the method.
            logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "试图安装中级证书...");
            //1 先安装中级证书
            //安装到本机证书存储区："证书颁发机构/中级证书颁发机构"中，使用当前帐户"证书颁发机构/中级证书颁发机构",或"所有帐户"
            try
            {
                // The intermediate file is optional. If it is missing, this block is skipped and
                // the next certificate is tried.
                string path = Path.Combine(Path.Combine(baseDir, "cert"), "GlobalSignRSAOVSSLCA2018.cer");
                if (File.Exists(path))
                {
                    X509Store x509Store = null;
                    // Loading happens outside the inner try blocks, so a corrupt file goes to the
                    // outer catch at the end and skips all later certificates.
                    X509Certificate2 toAddCert = new X509Certificate2(X509Certificate.CreateFromCertFile(path));
                    logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "开始修复对GlobalSign的证书验证链...");
                    /////////////////////////////////////////////////////////////////////////////
                    try
                    {
                        logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "正在调取当前用户的证书...");
                        // The current user's intermediate store only has copies removed, and
                        // nothing is added back there. The certificate is installed only in the
                        // machine store below.
                        x509Store = new X509Store(StoreName.CertificateAuthority, StoreLocation.CurrentUser);
                        x509Store.Open(OpenFlags.ReadWrite);
                        //如果有重复且过期/登记证书，这导致域名无法访问GlobalSign证书库
                        X509Certificate2Collection collection1 = x509Store.Certificates;
                        // Certificates returns a separate collection, so removing from the store
                        // while looping over it is allowed. Thumbprints are compared as the
                        // strings the same API produces.
                        foreach (X509Certificate2 x509 in collection1)
                        {
                            if (x509.Thumbprint == toAddCert.Thumbprint)
                            {
                                //废弃的
                                logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "删除无效的用户证书:\n" + x509.Subject);
                                x509Store.Remove(x509);
                            }
                        }
                    }
                    catch
                    {
                        //do nothing
                    }
                    finally
                    {
                        // Closing in finally releases the store whether the removal worked or
                        // threw.
                        if(x509Store!=null)
                        {
                            x509Store.Close();
                        }
                    }
                    /////////////////////////////////////////////////////////////////////////////
                    try
                    {
                        logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "正在调取本地计算机的证书...");
                        // The machine store gets any old copy removed and then one fresh copy
                        // added. Writing here needs the administrator rights that Main ensures.
                        x509Store = new X509Store(StoreName.CertificateAuthority, StoreLocation.LocalMachine);
                        x509Store.Open(OpenFlags.ReadWrite);
                        X509Certificate2Collection collection2 = x509Store.Certificates;
                        foreach (X509Certificate2 x509 in collection2)
                        {
                            if (x509.Thumbprint == toAddCert.Thumbprint)
                            {
                                //废弃的
                                logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "删除无效的本地计算机证书:\n" + x509.Subject);
                                x509Store.Remove(x509);
                            }
                        }
                        ////////补充添加
                        logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "正在安装GlobalSign RSA OV SSL CA 2018中级证书...");
                        // Add runs after the removal loop, so the store ends with exactly one copy
                        // with this thumbprint when both steps work.
                        x509Store.Add(toAddCert);
                        logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "中级证书GlobalSign RSA OV SSL CA 2018安装完成.");
                    }
                    catch
                    {
                        //do nothing
                    }
                    finally
                    {
                        if (x509Store != null)
                        {
                            x509Store.Close();
                        }
                    }
                }
                //为其它中级证书添加
                path = Path.Combine(Path.Combine(baseDir, "cert"), "DigiCert-G4-RSA4096-SHA384-CA1.cer");
                // The second intermediate file uses the same remove-then-add pattern: removed from
                // the user store, replaced in the machine store.
                if (File.Exists(path))
                {
                    X509Store x509Store = null;
                    X509Certificate2 toAddCert = new X509Certificate2(X509Certificate.CreateFromCertFile(path));
                    logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "开始修复对DigiCert的证书验证链...");
                    /////////////////////////////////////////////////////////////////////////////
                    try
                    {
                        logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "正在调取当前用户的证书...");
                        // As for the first file, the user store only has copies removed.
                        x509Store = new X509Store(StoreName.CertificateAuthority, StoreLocation.CurrentUser);
                        x509Store.Open(OpenFlags.ReadWrite);
                        X509Certificate2Collection collection1 = x509Store.Certificates;
                        foreach (X509Certificate2 x509 in collection1)
                        {
                            if (x509.Thumbprint == toAddCert.Thumbprint)
                            {
                                //废弃的
                                logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "删除无效的用户证书:\n" + x509.Subject);
                                x509Store.Remove(x509);
                            }
                        }
                    }
                    catch
                    {
                        //do nothing
                    }
                    finally
                    {
                        if (x509Store != null)
                        {
                            x509Store.Close();
                        }
                    }
                    /////////////////////////////////////////////////////////////////////////////
                    try
                    {
                        logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "正在调取本地计算机的证书...");
                        // The machine store again gets the old copy removed and one copy added.
                        x509Store = new X509Store(StoreName.CertificateAuthority, StoreLocation.LocalMachine);
                        x509Store.Open(OpenFlags.ReadWrite);
                        X509Certificate2Collection collection2 = x509Store.Certificates;
                        foreach (X509Certificate2 x509 in collection2)
                        {
                            if (x509.Thumbprint == toAddCert.Thumbprint)
                            {
                                //废弃的
                                logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "删除无效的本地计算机证书:\n" + x509.Subject);
                                x509Store.Remove(x509);
                            }
                        }
                        ////////补充添加
                        logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "正在安装DigiCert Trusted G4 Code Signing RSA4096 SHA384 2021 CA1中级证书...");
                        x509Store.Add(toAddCert);
                        logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "中级证书DigiCert Trusted G4 Code Signing RSA4096 SHA384 2021 CA1安装完成.");
                    }
                    catch
                    {
                        //do nothing
                    }
                    finally
                    {
                        if (x509Store != null)
                        {
                            x509Store.Close();
                        }
                    }
                }

                //2 再处理根证书
                logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "试图安装globalSign根证书...");
                // The certificate text is embedded in the program, so this step works even when
                // the cert folder is absent.
                string base64 = "LS0tLS1CRUdJTiBDRVJUSUZJQ0FURS0tLS0tDQpNSUlEWHpDQ0FrZWdBd0lCQWdJTEJBQUFBQUFCSVZoVENLSXdEUVlKS29aSWh2Y05BUUVMQlFBd1RERWdNQjRHDQpBMVVFQ3hNWFIyeHZZbUZzVTJsbmJpQlNiMjkwSUVOQklDMGdVak14RXpBUkJnTlZCQW9UQ2tkc2IySmhiRk5wDQpaMjR4RXpBUkJnTlZCQU1UQ2tkc2IySmhiRk5wWjI0d0hoY05NRGt3TXpFNE1UQXdNREF3V2hjTk1qa3dNekU0DQpNVEF3TURBd1dqQk1NU0F3SGdZRFZRUUxFeGRIYkc5aVlXeFRhV2R1SUZKdmIzUWdRMEVnTFNCU016RVRNQkVHDQpBMVVFQ2hNS1IyeHZZbUZzVTJsbmJqRVRNQkVHQTFVRUF4TUtSMnh2WW1Gc1UybG5iakNDQVNJd0RRWUpLb1pJDQpodmNOQVFFQkJRQURnZ0VQQURDQ0FRb0NnZ0VCQU13bGRwQjVCbmdpRnZYQWc3YUV5aWllL1FWMkVjV3RpSEw4DQpSZ0pEeDdLS25RUmZKTXN1UytGZ2drYmhVcXNNZ1Vkd2JOMWswZXYxTEtNUGdqME1LNjZYMTdZVWhoQjV1enNUDQpnSGVNQ09GSjBtcGlMeDllK3BabzM0a25sVGlmQnRjK3ljc21XUTF6M3JESTZTWU9neFhHNzF1TDBnUmd5a21tDQpLUFpwTy9iTHlDaVI1WjJLWVZjM3JIUVUzSFRnT3U1eUx5NmMrOUM3di9VOUFPRUdNK2lDSzY1VHBqb1djNHpkDQpRUTRnT3NDMHA2SHBzaytRTGpKZzZWZkx1UVNTYUdqbE9DWmdkYktmZC8rUkZPK3VJRW44clVBVlNORUNNV0VaDQpYcmlYNzYxM3QyU2Flcjlmd1JQdm0yTDdEV3pnVkdrV3FRUGFidW1EazNGMnhtbUZnaGNDQXdFQUFhTkNNRUF3DQpEZ1lEVlIwUEFRSC9CQVFEQWdFR01BOEdBMVVkRXdFQi93UUZNQU1CQWY4d0hRWURWUjBPQkJZRUZJL3dTMytvDQpMa1VrcmsxUSttT2FpOTdpM1J1OE1BMEdDU3FHU0liM0RRRUJDd1VBQTRJQkFRQkxRTnZBVUtyK3lBenY5NVpVDQpSVW03bGdBSlFheXpFNGFHS0Fjenltdm1kTG02QUMydXBBclQ5Zkh4RDRxL2MyZEtnOGRFZTNqZ3IyNXNid01wDQpqak01UmNPTzVMbFhiS3I4RXBic1U4WXQ1Q1JzdVpSais5eFRhR2RXUG9PNHp6VWh3OGxvL3M3YXdsT3F6SkNLDQo2ZkJkUm95VjNYcFlLQm92SGQ3TkFEZEJqKzFFYmRkVEtKZCs4MmNFSGhYWGlwYTAwOTVNSjZSTUczTnpkdlFYDQptY0lmZWc3akxRaXRDaHdzL3p5clZRNFBrWDQyNjhOWFNiN2hMaTE4WUl2RFFWRVRJNTNPOXpKcmxBR29tZWNzDQpNeDg2T3lYU2hrRE9PeXlHZU1saEx4UzY3dHRWYjkrRTdnVUpUYjBvMkhMTzAySlFaUjdya3BlRE1kbXp0Y3BIDQpXRDlmDQotLS0tLUVORCBDRVJUSUZJQ0FURS0tLS0tDQo=";
                X509Store x509Store3 = null;
                // The embedded text is decoded to bytes and loaded as a certificate. A decode or
                // load failure goes to the outer catch.
                X509Certificate2 toAddCert3 = new X509Certificate2(Convert.FromBase64String(base64));
                logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "开始修复对GlobalSign的证书验证链...");
                /////////////////////////////////////////////////////////////////////////////

                //如果有重复且过期/登记证书，这导致域名无法访问globalSign证书库
                bool isAdd3 = true;
                try
                {
                    logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "正在调取当前用户的证书...");
                    // The user root store is only searched here, and nothing is removed or added
                    // in it.
                    x509Store3 = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
                    x509Store3.Open(OpenFlags.ReadWrite);
                    X509Certificate2Collection collection1_1 = x509Store3.Certificates;
                    foreach (X509Certificate2 x509 in collection1_1)
                    {
                        if (x509.Thumbprint == toAddCert3.Thumbprint)
                        {
                            //说明以安装添加，无需再次安装
                            isAdd3 = false;
                        }
                    }
                }
                catch
                {
                    //do nothing
                }
                finally
                {
                    if (x509Store3 != null)
                    {
                        x509Store3.Close();
                    }
                }
                try
                {
                    logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "正在调取本地计算机CA证书...");
                    // The machine root store is searched next. Only this store can receive the
                    // certificate.
                    x509Store3 = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                    x509Store3.Open(OpenFlags.ReadWrite);
                    X509Certificate2Collection collection2_1 = x509Store3.Certificates;
                    foreach (X509Certificate2 x509 in collection2_1)
                    {
                        if (x509.Thumbprint == toAddCert3.Thumbprint)
                        {
                            //说明以安装添加，无需再次安装
                            isAdd3 = false;
                        }
                    }
                    //不存在则添加
                    if (isAdd3)
                    {
                        logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "正在安装GlobalSign Root CA-R3根证书...");
                        // Adding to the machine root store is done once. Unlike the intermediate
                        // certificates, an existing copy is kept, not replaced.
                        x509Store3.Add(toAddCert3);
                        logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "根证书GlobalSign Root CA-R3安装完成.");
                    }
                    else
                    {
                        logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "系统已有GlobalSign Root CA-R3根证书.");
                    }
                }
                catch
                {
                    //do nothing
                }
                finally
                {
                    if (x509Store3 != null)
                    {
                        x509Store3.Close();
                    }
                }

                //对DigiCert
                logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "试图安装DigiCert根证书...");
                //DigiCert Trusted Root G4
                base64 = "MIIFkDCCA3igAwIBAgIQBZsbV56OITLiOQe9p3d1XDANBgkqhkiG9w0BAQwFADBiMQswCQYDVQQGEwJVUzEVMBMGA1UEChMMRGlnaUNlcnQgSW5jMRkwFwYDVQQLExB3d3cuZGlnaWNlcnQuY29tMSEwHwYDVQQDExhEaWdpQ2VydCBUcnVzdGVkIFJvb3QgRzQwHhcNMTMwODAxMTIwMDAwWhcNMzgwMTE1MTIwMDAwWjBiMQswCQYDVQQGEwJVUzEVMBMGA1UEChMMRGlnaUNlcnQgSW5jMRkwFwYDVQQLExB3d3cuZGlnaWNlcnQuY29tMSEwHwYDVQQDExhEaWdpQ2VydCBUcnVzdGVkIFJvb3QgRzQwggIiMA0GCSqGSIb3DQEBAQUAA4ICDwAwggIKAoICAQC/5pBzaN675F1KPDAiMGkz7MKnJS7JIT3yithZwuEppz1Yq3aaza57G4QNxDAf8xukOBbrVsaXbR2rsnnyyhHS5F/WBTxSD1Ifxp4VpX6+n6lXFllVcq9ok3DCsrp1mWpzMpTREEQQLt+C8weE5nQ7bXHiLQwb7iDVySAdYyktzuxeTsiT+CFhmzTrBcZe7FsavOvJz82sNEBfsXpm7nfISKhmV1efVFiODCu3T6cw2Vbuyntd463JT17lNecxy9qTXtyOj4DatpGYQJB5w3jHtrHEtWoYOAMQjdjUN6QuBX2I9YI+EJFwq1WCQTLX2wRzKm6RAXwhTNS8rhsDdV14Ztk6MUSaM0C/CNdaSaTC5qmgZ92kJ7yhTzm1EVgX9yRcRo9k98FpiHaYdj1ZXUJ2h4mXaXpI8OCiEhtmmnTK3kse5w5jrubU75KSOp493ADkRSWJtppEGSt+wJS00mFt6zPZxd9LBADMfRyVw4/3IbKyEbe7f/LVjHAsQWCqsWMYRJUadmJ+9oCw++hkpjPRiQfhvbfmQ6QYuKZ3AeEPlAwhHbJUKSWJbOUOUlFHdL4mrLZBdd56rF+NP8m800ERElvlEFDrMcXKchYiCd98THU/Y+whX8QgUWtvsauGi0/C1kVfnSD8oR7FwI+isX4KJpn15GkvmB0t9dmpsh3lGwIDAQABo0IwQDAPBgNVHRMBAf8EBTADAQH/MA4GA1UdDwEB/wQEAwIBhjAdBgNVHQ4EFgQU7NfjgtJxXWRM3y5nP+e6mK4cD08wDQYJKoZIhvcNAQEMBQADggIBALth2X2pbL4XxJEbw6GiAI3jZGgPVs93rnD5/ZpKmbnJeFwMDF/k5hQpVgs2SV1EY+CtnJYYZhsjDT156W1r1lT40jzBQ0CuHVD1UvyQO7uYmWlrx8GnqGikJ9yd+SeuMIW59mdNOj6PWTkiU0TryF0Dyu1Qen1iIQqAyHNm0aAFYF/opbSnr6j3bTWcfFqK1qI4mfN4i/RN0iAL3gTujJtHgXINwBQy7zBZLq7gcfJW5GqXb5JQbZaNaHqasjYUegbyJLkJEVDXCLG4iXqEI2FCKeWjzaIgQdfRnGTZ6iahixTXTBmyUEFxPT9NcCOGDErcgdLMMpSEDQgJlxxPwO5rIHQw0uA5NBCFIRUBCOhVMt5xSdkoF1BN5r5N0XWs0Mr7QbhDparTwwVETyw2m+L64kW4I1NsBm9nVX9GtUw/bihaeSbSpKhil9Ie4u1Ki7wb/UdKDd9nZn6yW0HQO+T0O/QEY+nvwlQAUaCKKsnOeMzV6ocEGLPOr0mIr/OSmbaz5mEP0oUA51Aa5BuVnRmhuZyxm7EAHu/QD09CbMkKvO5D+jpxpchNJqU1/YldvIViHTLSoCtU7ZpXwdv6EM8Zt4tKG48BtieVU+i2iW1bvGjUI+iLUaJW+fCmgKDWHrO8Dw9TdSmq6hN35N6MgSGtBxBHEa2HPQfRdbzP82Z+";
                X509Store x509Store4 = null;
                // The second embedded certificate follows the same rule: add to the machine root
                // store only if neither root store has the thumbprint.
                X509Certificate2 toAddCert4 = new X509Certificate2(Convert.FromBase64String(base64));
                logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "开始修复对DigiCert的根证书验证链...");
                /////////////////////////////////////////////////////////////////////////////

                //如果有重复且过期/登记证书，这导致域名无法访问GlobalSign证书库
                bool isAdd4 = true;
                try
                {
                    logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "正在调取当前用户的证书...");
                    // The user root store is only searched, as for the first embedded certificate.
                    x509Store4 = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
                    x509Store4.Open(OpenFlags.ReadWrite);
                    X509Certificate2Collection collection1_1 = x509Store4.Certificates;
                    foreach (X509Certificate2 x509 in collection1_1)
                    {
                        if (x509.Thumbprint == toAddCert4.Thumbprint)
                        {
                            //说明以安装添加，无需再次安装
                            isAdd4 = false;
                        }
                    }
                }
                catch
                {
                    //do nothing
                }
                finally
                {
                    if (x509Store4 != null)
                    {
                        x509Store4.Close();
                    }
                }
                try
                {
                    logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "正在调取本地计算机CA证书...");
                    // The machine root store is searched and then receives the add when isAdd4 is
                    // still true.
                    x509Store4 = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                    x509Store4.Open(OpenFlags.ReadWrite);
                    X509Certificate2Collection collection2_1 = x509Store4.Certificates;
                    foreach (X509Certificate2 x509 in collection2_1)
                    {
                        if (x509.Thumbprint == toAddCert4.Thumbprint)
                        {
                            //说明以安装添加，无需再次安装
                            isAdd4 = false;
                        }
                    }
                    //不存在则添加
                    if (isAdd4)
                    {
                        logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "正在安装DigiCert Trusted Root G4根证书...");
                        // Add is called only when neither root store held a copy, so repeated runs
                        // leave one copy.
                        x509Store4.Add(toAddCert4);
                        logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "根证书DigiCert Trusted Root G4安装完成.");
                    }
                    else
                    {
                        logger.WriteDebugLog(MethodBase.GetCurrentMethod(), "系统已有DigiCert Trusted Root G4根证书.");
                    }
                }
                catch
                {
                    //do nothing
                }
                finally
                {
                    if (x509Store4 != null)
                    {
                        x509Store4.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged at info level with its stack trace. The method then returns, and Main
                // goes on with its remaining steps.
                logger.WriteInfoLog(MethodBase.GetCurrentMethod(), "安装证书出现意外的错误,跳过." + ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Rebuilds the command line for the elevated relaunch. Each argument is prefixed with a
        /// space, so {"-restart"} gives " -restart", and null or empty input gives "".
        /// </summary>
        private static string JoinArgs(string[] args)
        {
            StringBuilder buf = new StringBuilder();
            if (args != null && args.Length > 0)
            {
                foreach (string arg in args)
                {
                    buf.Append(" ").Append(arg);
                }
            }
            return buf.ToString();
        }
 
        /// <summary>
        /// 设置指定帐户指定文件夹的权限
        /// </summary>
        /// <param name="FileName">文件夹</param>
        /// <param name="Account">帐户</param>
        /// <param name="UserRights">权限(R,Read只读;C,Change修改;F,FullControl完整控制;W:Write写入 )</param>
        public static void AddDirectorySecurity(string FileName, string Account, string UserRights)
        {
            // Rights are built by letter, case-sensitively, and unknown letters are ignored. "RW"
            // gives Read|Write and "F" gives FullControl. "C" adds ChangePermissions. A string
            // with no known letter leaves the mask at zero, which the FileSystemAccessRule
            // constructor rejects with an exception.
            FileSystemRights Rights = 0;
            if (UserRights.IndexOf("R") >= 0)
                Rights = Rights | FileSystemRights.Read;
            if (UserRights.IndexOf("C") >= 0)
                Rights = Rights | FileSystemRights.ChangePermissions;
            if (UserRights.IndexOf("F") >= 0)
                Rights = Rights | FileSystemRights.FullControl;
            if (UserRights.IndexOf("W") >= 0)
                Rights = Rights | FileSystemRights.Write;

            // Create a new DirectoryInfo object.
            DirectoryInfo dInfo = new DirectoryInfo(FileName);

            // Get a DirectorySecurity object that represents the 
            // current security settings.
            DirectorySecurity dSecurity = dInfo.GetAccessControl();
            // The rule is on the folder itself only; it is not inherited by its subfolders and files.
            InheritanceFlags inherits = InheritanceFlags.None;
            // The account is given as a name, which the system resolves when the rule is applied.
            // With no inheritance or propagation flags, the rule covers only the folder's own
            // entry.
            FileSystemAccessRule r = new FileSystemAccessRule(Account,
                    Rights,
                    inherits,
                    PropagationFlags.None,
                    AccessControlType.Allow);

            // Set the specified permissions for the domain account
            // on the current DirectorySecurity object.
            bool isOk = false;

            // Add merges the rights into the rule list. An existing allow rule for the same
            // account and flags is combined, not replaced, so earlier rights are kept. The result
            // flag is not checked, and the change reaches the folder only when SetAccessControl
            // writes it back.
            dSecurity.ModifyAccessRule(AccessControlModification.Add, r, out isOk);

            // Set the access control to the current DirectorySecurity object.
            dInfo.SetAccessControl(dSecurity);
        }
    }
}
