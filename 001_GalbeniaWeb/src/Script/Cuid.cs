/*
 * Generates 64-bit unique identifiers that combine a 16-bit site value (Hi) with a time counter in
 * 10-microsecond units since MinDateTime. The first NewCuid call, under a lock, checks the clock,
 * builds a SiteId from host name, application path, IPv4 addresses and a volume serial or fallback
 * number, rejects a clock earlier than the last saved counter and computes Hi from SiteId or a
 * registered getter. Later calls keep the counter strictly increasing, and process or domain
 * shutdown writes the last counter to a per-site data file so the next start can check it.
 */
using System;
using System.Net;
using System.Management;
using System.Net.Sockets;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Galbenia.Logging;
using Galbenia.Common;
using Galbenia.Serialization;
using Galbenia.Web.Common;
using Galbenia.Configuration;
using Galbenia.Collections;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Galbenia Uniqueness Identifier
    /// </summary>
    public static class Cuid
    {
        /// <summary>
        /// 2008年 7月 11日
        /// </summary>
        public static DateTime MinDateTime = new DateTime(2008, 7, 11, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Converts Stopwatch ticks into DateTime ticks of 100 ns; with a 10 MHz Stopwatch the
        /// factor is 1.0.
        /// </summary>
        private static double TickFrequency = 10000000.0 / Stopwatch.Frequency;
        private static string info;
        private static readonly object LoLock = new object();
        private static bool inited = false;
        /// <summary>
        /// TickBase is the DateTime tick count from MinDateTime to start-up and TimestampBase the
        /// Stopwatch reading at that moment; GetLo adds elapsed Stopwatch time to TickBase, so
        /// later system clock changes don't move the counter.
        /// </summary>
        private static long TimestampBase;
        private static long TickBase;
        /// <summary>
        /// LastLo is the counter of the last time-based id; LoInc is how far past it the next id
        /// goes while the clock hasn't moved far enough. Both change only under LoLock.
        /// </summary>
        private static ulong LastLo;
        private static ulong LoInc = 1;
        /// <summary>
        /// true selects the layout with Hi in the top 16 bits; ForSqlServer is its inverse.
        /// </summary>
        private static bool forMySql = true;
        private static ulong _hi;
        private static string _siteId;
        private static string _appPath;
        private static ICuidHiGetter _cuidHiGetter;
        private static readonly string _configDataPath = AppSettings.GetString("Cuid.DataPath");
        private static CuidHiMode _hiMode = CuidHiMode.Galbenia;

        internal static bool TimeToFirst = false;

        /// <summary>
        /// 站点
        /// </summary>
        public static ulong Hi
        {
            get
            {
                // A zero _hi triggers InitHi on read; in Galbenia mode a hash of 0 leaves _hi at
                // 0, so it is computed again on the next read.
                if (_hi == 0)
                {
                    InitHi();
                }
                return _hi;
            }
            set
            {
                _hi = value;
                info = string.Format("HI重新赋值：当前时间={0} LastLo={1} 产品自定义Hi 新Hi={2}", LoToLocalDateTime(LastLo), LastLo, _hi);
                Log.Info(info);
            }
        }

        /// <summary>
        /// 站点Id
        /// </summary>
        public static string SiteId
        {
            get
            {
                if (string.IsNullOrEmpty(_siteId))
                {
                    InitSiteId();
                }
                return _siteId;
            }
        }

        /// <summary>
        /// 是否生成SqlServer格式的CUID（默认为false）
        /// </summary>
        public static bool ForSqlServer
        {
            get
            {
                return !forMySql;
            }
            set
            {
                forMySql = !value;
            }
        }

        /// <summary>
        /// Hi初始化时的内部实现信息(供log使用)
        /// </summary>
        public static string Info
        {
            get { return info; }
        }

        /// <summary>
        /// 数据临时文件目录
        /// </summary>
        public static string DataPath
        {
            get
            {
                // A configured path is created when missing; the default BaseDirectory\data path
                // is returned without being created, so writers create it themselves as
                // SaveDataFile and GetVolumeSerialNumber do.
                string path = _configDataPath;
                if (string.IsNullOrEmpty(path))
                {
                    path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
                }
                else if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        /// <summary>
        /// Hi模式(默认Carpa 单产品)
        /// </summary>
        public static CuidHiMode HiMode
        {
            get { return _hiMode; }
            set { _hiMode = value; }
        }

        static Cuid()
        {
            // These handlers make LogEnd write LastLo to the data file on domain unload, unhandled
            // exception or process exit, and CheckLastNo reads it at the next start.
            AppDomain.CurrentDomain.DomainUnload += DoDomainUnload;
            AppDomain.CurrentDomain.UnhandledException += DoDomainUnhandledException;
            AppDomain.CurrentDomain.ProcessExit += DoProcessExit;

            TickBase = DateTime.UtcNow.Ticks - Cuid.MinDateTime.Ticks;
            TimestampBase = Stopwatch.GetTimestamp();
        }

        private static void DoProcessExit(object sender, EventArgs e)
        {
            SaveLastLo("Cuid.DoProcessExit");
        }
        
        private static void DoDomainUnhandledException(object sender, EventArgs e)
        {
            SaveLastLo("Cuid.DoDomainUnhandledException");
        }

        private static void DoDomainUnload(object sender, EventArgs e)
        {
            SaveLastLo("Cuid.DoDomainUnload");
        }

        private static void SaveLastLo(string typeName)
        {
            Log.Info(typeName);
            LogEnd();
        }
        
        /// <summary>
        /// 输出结束日志
        /// </summary>
        internal static void LogEnd()
        {
            // Runs from shutdown handlers, so failures are logged instead of thrown; nothing is
            // saved when no id was ever generated.
            try
            {
                if (!inited)
                {
                    return;
                }
                SaveLastLo();
                Log.Info("CUID停止：保存时间=" + LoToLocalDateTime(LastLo) + " LastLo=" + LastLo);
            }
            catch (Exception ex)
            {
                Log.Error("Cuid.LogEnd", ex);
            }
        }

        /// <summary>
        /// 将 LastLo 保存到数据文件
        /// </summary>
        private static void SaveLastLo()
        {
            if (!inited)
            {
                return;
            }
            SaveDataFile("Cuid.LastLo", LastLo.ToString());
        }

        private static void Init()
        {
            // InitSiteId sets SiteId, which CheckLastNo's data file name and InitHi's hash both
            // use; CheckError runs first so a negative TickBase never reaches the counter.
            CheckError();
            InitSiteId();
            CheckLastNo();
            InitHi();
        }

        private static void CheckError()
        {
            if (!Stopwatch.IsHighResolution)
            {
                throw new InvalidOperationException("服务器不支持 QueryPerformanceFrequency");
            }
            // A negative TickBase means the clock read earlier than MinDateTime at type
            // initialisation.
            if (TickBase < 0)
            {
                throw new InvalidOperationException("服务器系统日期应不小于 " + MinDateTime);
            }
        }

        private static void InitSiteId()
        {
            //SiteID的结构有多个部分构成：站点名_应用程序路径_IP地址_C:盘的卷标序列号
            string hostName = Dns.GetHostName();
            // The cast to uint shows a negative serial as its unsigned value, e.g. -1 becomes
            // 4294967295 in SiteId.
            uint sn = (uint)GetVolumeSerialNumber();
            _siteId = string.Format("{0}_{1}_{2}_{3}", hostName, GetAppPath(), GetAddressString(hostName), sn);
            Log.Info($"CUID初始化SiteId：{_siteId},当前时间:{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")}");
        }
        
        private static void CheckLastNo()
        {
            // Also sets LastLo to the current counter. A saved value later than now means the
            // clock moved back since the last save, which could repeat ids, so start-up fails;
            // unparsable file text is ignored.
            LastLo = GetLo();
            string lstrLastLo = ReadDataFile("Cuid.LastLo");
            if (string.IsNullOrEmpty(lstrLastLo))
            {
                return;
            }
            ulong lLastLo;
            if (ulong.TryParse(lstrLastLo, out lLastLo) && LastLo < lLastLo)
            {
                throw new InvalidOperationException("服务器系统日期设置错误，上次Cuid产生时间 " + LoToLocalDateTime(lLastLo) + "，现在时间 " + LoToLocalDateTime(LastLo));
            }
        }

        private static void InitHi()
        {
            // In Galbenia mode Hi comes from the SiteId hash, which is at most 15 bits, so the
            // range is 0 to 32767 and the 0xffff mask changes nothing.
            if (HiMode == CuidHiMode.Galbenia)
            {
                uint hc = GetHash(SiteId);
                _hi = hc & 0xffff;
                info = string.Format("CUID初始化Hi：HiMode={5},当前时间={0},LastLo={1},SiteId={2},hc={3},hi={4}",
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                    LastLo,
                    _siteId,
                    hc,
                    _hi,
                    "CuidHiMode.Galbenia");
            }
            else
            {
                if (_cuidHiGetter == null)
                    throw new InvalidOperationException(@"<p>Galbenia3开发提示：Cuid.Hi必须手动配置开关;</p>
                        <p>当Cuid.Hi由平台生成时，在多产品并库的情况下Cuid可能有重复。在平台生成Hi的基础上，另外增加产品自定义Hi的功能；</p>
                        <p>1、产品生成Hi:当Cuid.HiMode == CuidHiMode.Custom时，产品在Global中注册接口：Cuid.RegisterHiGetter(ICuidHiGetter);并实现接口ICuidHiGetter，最终由产品返回Hi给平台；适合多部署的产品;</p>
                        <p>2、平台生成Hi:只需要在Global的Application_Start中设置Cuid.HiMode = CuidHiMode.Galbenia(默认） 适合单部署的产品;</p>
                        <p>两种方式产品二选一，初期建议选择方式2</p>");
                // A custom getter must return 1 to 65535, the values that fit the 16 Hi bits
                // without being zero.
                _hi = _cuidHiGetter.GetHi(SiteId);
                if (_hi > 65535)
                    throw new InvalidOperationException($"提示:Cuid.Hi初始化异常，ICuidHiGetter.GetHi返回的hi={_hi}超出最大值65535");
                if (_hi < 1)
                    throw new InvalidOperationException($"提示:Cuid.Hi初始化异常，ICuidHiGetter.GetHi返回的hi={_hi}低于最小值1");
                info = string.Format("CUID初始化Hi：HiMode={4} 当前时间={0} LastLo={1} SiteId={2} hi={3}",
                                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                                        LastLo,
                                        _siteId,
                                        _hi,
                                        "CuidHiMode.Custom");
            }
            Log.Info(info);
        }

        private static uint GetHash(string str)
        {
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(str);
            CRCTool crc32 = new CRCTool();
            crc32.Init(CRCTool.CRCCode.CRC32);
            // The signed checksum is shifted right and masked to bits 16 to 30, giving a
            // non-negative 15-bit value.
            int num = (int)crc32.crctablefast(buffer);
            return (uint)((num >> 16) & 0x7fff); //返回16位正整数
        }
        
        /// <summary>
        /// 注册ICuidHiGetter
        /// </summary>
        public static void RegisterHiGetter(ICuidHiGetter cuidHiGetter)
        {
            if (cuidHiGetter == null)
            {
                throw new ArgumentNullException("ICuidHiGetter");
            }
            // Registering switches HiMode to Custom, so it has to happen before the first NewCuid
            // call, when InitHi runs.
            HiMode = CuidHiMode.Custom;
            _cuidHiGetter = cuidHiGetter;
        }

        /// <summary>
        /// 生成 Cuid
        /// </summary>
        public static ulong NewCuid()
        {
            ulong lo;
            lock (LoLock)
            {
                if (!inited)
                {
                    Init();
                    inited = true;
                }
                lo = GetLo();

                // Example: LastLo 1000, LoInc 1. A reading of 1000 returns 1001 and LoInc becomes
                // 2; another 1000 returns 1002; a reading of 1005 is past 1002, so it is returned,
                // becomes LastLo and resets LoInc to 1. Readings below LastLo also take this
                // branch, so ids never go backwards within a process.
                if (lo == LastLo || lo < LastLo + LoInc)
                {
                    lo = LastLo + LoInc;
                    LoInc++;
                }
                else
                {
                    LastLo = lo;
                    LoInc = 1;
                }
            }
            // 48 counter bits of 10 µs cover about 89 years from MinDateTime. MySQL form puts Hi
            // in bits 48-63 above the counter; SQL Server form moves counter bits 32-47 to 48-63,
            // puts Hi in 32-47 and keeps counter bits 0-31, e.g. Hi 0x12 and counter
            // 0x0003_0000_0005 give 0x0003_0012_0000_0005.
            if (forMySql)
            {
                ulong v1 = _hi << (48);
                return v1 + lo;
            }
            else
            {
                ulong v1 = _hi << 32;
                ulong v2 = (lo & 0x0000FFFF00000000) << 16;
                lo &= 0x00000000FFFFFFFF;
                return v2 + v1 + lo;
            }
        }

        public static IHashObject GetCuidInfo(ulong cuid)
        {
            ulong hi;
            DateTime dt;
            if (forMySql)
            {
                // Only the MySQL layout is decoded; for the SQL Server layout hi is reported as 0
                // and the time as the current local time.
                hi = cuid >> 48;
                ulong v1 = hi << 48;
                ulong lo = cuid - v1;
                dt = LoToLocalDateTime(lo);
            }
            else
            {
                hi = 0;
                dt = DateTime.Now;

            }
            IHashObject result = new HashObject();
            result["hi"] = hi;
            result["datetime"] = dt.ToString("yyyy-MM-dd HH:mm:ss.fff");
            return result;
        }

        /// <summary>
        /// 单位为 10 微秒
        /// </summary>
        private static ulong GetLo()
        {
            // Example: one second after MinDateTime the counter is 10,000,000 ticks / 100 =
            // 100,000.
            double v1 = Stopwatch.GetTimestamp() - TimestampBase;
            v1 = v1 * TickFrequency;
            return (ulong)((TickBase + (long)v1) / 100);
        }

        private static DateTime LoToDateTime(ulong lo)
        {
            return MinDateTime.AddTicks((long)lo * 100);
        }

        private static DateTime LoToLocalDateTime(ulong lo)
        {
            return LoToDateTime(lo).ToLocalTime();
        }

        private static string GetAppPath()
        {
            if (!string.IsNullOrEmpty(_appPath))
            {
                return _appPath;
            }
            // Example: base path C:\sites\app\ becomes c.sites.app; the result is cached in
            // _appPath.
            _appPath = SystemInfo.AppBasePath.Trim(System.IO.Path.DirectorySeparatorChar);
            _appPath = _appPath.Replace(":", "").Replace(System.IO.Path.DirectorySeparatorChar, '.');
            _appPath = _appPath.ToLower();
            return _appPath;
        }

        public static int GetVolumeSerialNumber()
        {
            // A number saved earlier in this per-application file wins, so the random fallback
            // stays stable across restarts; volume and board serial results are returned without
            // being saved.
            string fileName = System.IO.Path.Combine(DataPath, string.Format("Cuid.SiteID_{0}.dat", GetHash(GetAppPath())));
            int num;
            string str;
            if (File.Exists(fileName))
            {
                str = File.ReadAllText(fileName);
                if (int.TryParse(str, out num))
                {
                    return num;
                }
            }
            StringBuilder volumeName = new StringBuilder(50);
            StringBuilder fileSystemName = new StringBuilder(50);
            int serialNumber;
            int maxFileNameLen;
            int fileSystemFlags;

            try
            {
                // A missing kernel32 library or entry point, or a false return, moves on to the
                // board serial.
                if (GetVolumeInformation(@"C:\", volumeName, 50, out serialNumber,
                    out maxFileNameLen, out fileSystemFlags, fileSystemName, 50))
                {
                    return serialNumber;
                }
            }
            catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException)
            {
            }

            //Linux 上没有 GetVolumeInformation，使用 随机数+Hardware ID
            try
            {
                ManagementClass oMClass = new ManagementClass("WIN32_BaseBoard");
                ManagementObjectCollection oMCollection = oMClass.GetInstances();
                foreach (ManagementObject oMObject in oMCollection)
                {
                    // Only the first board instance is used; the hash code of its serial number
                    // becomes the value.
                    return oMObject["SerialNumber"].GetHashCode();
                }
            }
            catch (Exception ex) when (ex is NotImplementedException || ex is PlatformNotSupportedException)
            {
                // Mono has no WMI.
            }

            //无法获取 Hardware Id 的情况
            if (!Directory.Exists(DataPath))
            {
                Directory.CreateDirectory(DataPath); 
            }
            var r = new Random();
            // Last resort: a random value from 1 to 65534, written to the file so later starts
            // reuse it.
            num = r.Next(1, 65535); //生成一个随机数
            System.IO.File.WriteAllText(fileName, num.ToString());
            return num;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetVolumeInformation(
                string drive,
                StringBuilder volumeName, // buffer for volume name
                int volumeNameBufLen, // length of volumeNameBuf
                out int volSerialNumber, // buffer for volume serial number
                out int maxFileNameLen, // maximum file name length
                out int fileSystemFlags, // file system options
                StringBuilder fileSystemName, // buffer for file system name
                int fileSystemNameBufLen // length of fileSystemNameBuf
        );

        /// <summary>
        /// 获取站点 IP Address，使用”_”连接
        /// </summary>
        /// <param name="hostName"></param>
        /// <returns></returns>
        internal static string GetAddressString(string hostName)
        {
            //SiteID的结构有多个部分构成：站点名_应用程序路径_IP地址_C:盘的卷标序列号
            IPAddress[] ipAddress;
            try
            {
                ipAddress = Dns.GetHostEntry(hostName).AddressList;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Dns.GetHostEntry(hostName)出现错误，主机名称hostName为：" + hostName + "", ex);
            }

            Array.Sort(ipAddress, (adr1, adr2) => 
                adr1.ToString().CompareTo(adr2.ToString())
            );

            var sbIPAddr = new StringBuilder();
            foreach (IPAddress addr in ipAddress)
            {
                if (addr.AddressFamily == AddressFamily.InterNetwork)
                {
                    if (sbIPAddr.Length > 0) sbIPAddr.Append("_"); //使用”_”连接
                    sbIPAddr.Append(addr.ToString());
                }
            }
            return sbIPAddr.ToString();
        }

        public static void SaveDataFile(string prefix, string content)
        {
            string fileName = GetDataFileName(prefix);
            string dir = System.IO.Path.GetDirectoryName(fileName);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            File.WriteAllText(fileName, content);
        }

        public static string ReadDataFile(string prefix)
        {
            string fileName = GetDataFileName(prefix);
            if (!File.Exists(fileName))
                return "";
            return File.ReadAllText(fileName);
        }


        private static string GetDataFileName(string prefix)
        {
            prefix = Regex.Replace(prefix, @"[\\/:*?<>""|]", ""); //目录名不可包含的特殊字符	\/:*?<>"|
            // File names are budgeted at 230 bytes minus the data path and prefix; a longer SiteId
            // is cut to leave room for _h and its hash. Example: 40 free bytes and hash 12345 give
            // a 34-byte SiteId part followed by _h12345.
            int freeBytes = 230 - StringUtils.GetByteLength(DataPath)
                                    - StringUtils.GetByteLength(prefix);
            string fileSiteId = SiteId;
            int siteIdBytes = StringUtils.GetByteLength(fileSiteId);
            if (siteIdBytes > freeBytes)
            {
                uint hash = GetHash(fileSiteId);
                int hashBytes = StringUtils.GetByteLength(hash.ToString());
                int partBytes = freeBytes - hashBytes - 1;
                if (partBytes < 2)
                {
                    throw new InvalidOperationException("Cuid.DataPath + Prefix超出220字节长度,剩下的SiteId长度不足10个字节空间，请检查配置是否合理.");
                }
                string part = StringUtils.SubstringByByte(fileSiteId, partBytes);
                fileSiteId = string.Format("{0}_h{1}", part, hash);
            }
            return System.IO.Path.Combine(DataPath,
                                string.Format("{0}_{1}.dat", prefix, fileSiteId));
        }
    }
}
