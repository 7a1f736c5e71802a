/*
 * Reads the JSON text asset Config from Resources once, on the first access to Instance, and
 * exposes its five settings as read-only properties. A missing key gives null for the strings and
 * 0 for MailPort, because Convert.ToInt32 of null returns 0.
 */
using System;
using System.Collections;
using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// 配置管理器：读取 Resources/Config（服务器地址、版本号、活动地址、反馈邮件服务器）
    /// </summary>
    public class ConfigManager
    {
        static ConfigManager _instance;

        private ConfigManager()
        {
            // A missing or unreadable Config throws here, at the first access to Instance, and
            // leaves _instance null.
            Hashtable config = MiniJSON.jsonDecode(Resources.Load<TextAsset>("Config").text) as Hashtable;
            HttpURLHead = config["HttpURLHead"] as string;
            Version = config["Version"] as string;
            YizheHuoDongURL = config["YizheHuoDongURL"] as string;
            MailServer = config["MailServer"] as string;
            MailPort = Convert.ToInt32(config["MailPort"]);
        }

        public static ConfigManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ConfigManager();
                }
                return _instance;
            }
        }

        public string HttpURLHead { get; private set; }

        public string Version { get; private set; }

        public string YizheHuoDongURL { get; private set; }

        public string MailServer { get; private set; }

        public int MailPort { get; private set; }
    }
}
