/*
 * Application-wide constants and mutable settings: titles, endpoints, file paths, window sizes,
 * tab indexes and sync codes. The static constructor subscribes to Login.TxgLoginInfoChanged, so a
 * login event repoints WX_BASE and HelpUrl to either BaseUrl or the wireless host. That handler is
 * attached only once something first touches Constant, so a login raised earlier is not seen.
 */
using System;
using System.Linq;
using System.IO;
using UploadVisitor.Common;
using UploadVisitor.Utils;
using System.Diagnostics;
using Newtonsoft.Json.Linq;

namespace UploadVisitor.Model
{
    sealed class Constant
    {
        public const string TITLENAME = "天小猫纵横";
        public static string title = "天小狗";
        /// <summary>
        /// The single storage behind both Baseurl and BaseUrl. Its initializer comes before
        /// HelpUrl, so HelpUrl sees the default host at type initialization.
        /// </summary>
        public static string Baseurl { get; set; } = "http://pc.portal.example/";
        /// <summary>
        /// Computed once at type initialization. A later change to BaseUrl does not reach it until
        /// the login handler rebuilds it.
        /// </summary>
        public static string HelpUrl = $"{BaseUrl}TXMZonghengController/txmzhHelp";
        public static readonly string ConfigPathXml = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.xml");
        public static readonly string ConfigPathJson = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.json");
        public const string StrKey = "YOUR_SECRET_KEY";//指定密钥 (重要：密钥必须为8位以上)
        public const string ToolsDir = "tools";
        public const string ToolsConfig = "tools.json";
        public const string Prefix = "TXMZH";

        public static string WX_BASE = "http://pc.portal.example/";
        public static string BaseUrl
        {
            get
            {
                return Baseurl;
            }
            set
            {
                Baseurl = value;
            }
        }

        /// <summary>
        /// Calls to this method are compiled only where the ONLINE symbol is defined. It swaps one
        /// exact host string for another and leaves any other value alone.
        /// </summary>
        [Conditional("ONLINE")]
        static void setbaseurl()
        {
            if(Baseurl.Equals("http://traffic-a.example/"))
            {
                Baseurl = "http://traffic-b.example/";
            }
        }

        public const string Error = "Error";

        public const string TXM_WIRELESS = "http://tm.wireless.example/";

        /// <summary>
        /// Captured once, in Unix milliseconds, when the type initializes, not on each read.
        /// </summary>
        public static long OperateTime = (DateTime.Now).ToTimeStampMs();


        public const string MiniLogin = "https://login.taobao.com/member/login.jhtml?from=sycm&full_redirect=true&style=minisimple&minititle=&minipara=0,0,0&sub=true&redirect_url=";

        public static int LastIndex = 1;

        private static bool _regHostIsSet = false;
        private static string _regHost = "";
        /// <summary>
        /// Write-once: the first set is stored, and any second set throws, even with the same
        /// value.
        /// </summary>
        public static string RegHost
        {
            get => _regHost; set
            {
                if (!_regHostIsSet)
                {
                    _regHost = value; _regHostIsSet = true; return;
                }
                throw new Exception("重复设置 RegHost");
            }
        }
        /// <summary>
        /// Rebuilt on every read, so it has an empty host until RegHost is set.
        /// </summary>
        public static string RegisterUrl => $"{RegHost}loginui/fortxgReg?version={Program.Version}";
        public const string SYCMURL = "http://sycm.taobao.com/ipoll/visitor.htm";
        public const string PddSearchUrl = "http://mobile.yangkeduo.com/search_result.html?search_key=";

        public const string LOGIN_URL_TB = "https://login.taobao.com/member/login.jhtml?from=sycm&full_redirect=true&style=minisimple&minititle=&minipara=0,0,0&sub=true&redirect_url=http://sycm.taobao.com/ipoll/visitor.htm";
        /// <summary>
        /// string.Format template whose {0} appears twice and takes the same item id both times.
        /// </summary>
        public const string H5API_TB = "http://h5api.m.taobao.com/h5/mtop.taobao.detail.getdetail/6.0/?jsv=2.4.8&appKey=YOUR_APP_KEY&sign=YOUR_SIGN&api=mtop.taobao.detail.getdetail&v=6.0&ttid=2016%40taobao_h5_2.0.0&isSec=0&ecode=0&AntiFlood=true&AntiCreep=true&H5Request=true&type=jsonp&dataType=jsonp&callback=mtopjsonp1&data=%7B%22exParams%22%3A%22%7B%5C%22id%5C%22%3A%5C%22{0}%5C%22%2C%5C%22sid%5C%22%3A%5C%228460b1da2e1db946%5C%22%2C%5C%22abtest%5C%22%3A%5C%229%5C%22%2C%5C%22rn%5C%22%3A%5C%22594bce0e889d77e1ffdf91f3ee5678ca%5C%22%2C%5C%22qq-pf-to%5C%22%3A%5C%22pcqq.temporaryc2c%5C%22%7D%22%2C%22itemNumId%22%3A%22{0}%22%7D";
        public const int FormWidth = 1110;
        public const int FormHeight = 820;
        public const int FormMinWidth = 360;
        public const int FormMinHeight = 300;
        /// <summary>
        /// Tab indexes 0 to 4 are not in tab order: index 2 is the scan-code version and 3 is the
        /// other main version.
        /// </summary>
        public const int Indexpage_Index = 0;//首页
        public const int LiPing_Shop = 1;//理评迷你版本
        public const int Zongheng_Index = 3;//纵横版本
        public const int RegOrUserPage_Index = 4;//纵横版本
        public const int TXMIndex = 2;//扫码版
        public const string SynIllegalOverId = "1002";
        public const string SynOrderInfo = "1003";
        public const string SynTheLastTupianDate = "1004";

        static Constant()
        {
            UI.Login.TxgLoginInfoChanged += Login_TxgLoginInfoChanged;
        }

        /// <summary>
        /// Tests only the TxgLogin bit, so combined flags still match. For example, TxgLogin|TxgReg
        /// is 5, and 5 &amp; 1 is 1. A logout (0) or an exit (2) changes nothing.
        /// </summary>
        private static void Login_TxgLoginInfoChanged(object sender, UI.TxgInfoChangedEventArgs e)
        {
            if ((e.TxgInfo & UI.TxgLoginInfo.TxgLogin) > 0)
            {
                if(e.LoginType == UI.LoginType.Txg)
                {
                    WX_BASE = BaseUrl;
                    HelpUrl = $"{BaseUrl}TXMZonghengController/txmzhHelp";
                }
                else
                {
                    HelpUrl = $"http://tm.wireless.example/TXMZonghengController/txmzhHelp";
                    WX_BASE = TXM_WIRELESS;
                }
            }
        }

    }

}
