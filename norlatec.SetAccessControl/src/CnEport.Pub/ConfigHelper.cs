/*
 * Reads a setting either from the application's appSettings or from AppConfig.xml in the program
 * folder, using the key as an XPath; a missing key or node gives null.
 */
using System;
using System.Configuration;
using System.IO;
using System.Xml;

namespace CnEport.Pub.Config
{
    /// <summary>
    /// 配置来源
    /// </summary>
    public enum ConfigItem
    {
        /// <summary>
        /// 程序App.config的appSettings
        /// </summary>
        appSetting,
        /// <summary>
        /// 程序目录下的AppConfig.xml, 键为节点路径(如App/Registry/RegSoftwareKey)
        /// </summary>
        appConfig
    }

    public class ConfigHelper
    {
        public const string AppConfigFile = "AppConfig.xml";

        /// <summary>
        /// 读取配置, 不存在时返回null
        /// </summary>
        public static string GetConfig(ConfigItem item, string key)
        {
            if (item == ConfigItem.appSetting)
            {
                return ConfigurationManager.AppSettings[key];
            }
            XmlDocument doc = new XmlDocument();
            // Loads the file on every call, and a missing file or bad XML throws instead of
            // returning null.
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppConfigFile));
            XmlNode node = doc.SelectSingleNode(key);
            return node == null ? null : node.InnerText;
        }
    }
}
