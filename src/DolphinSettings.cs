/*
 * Exposes the program's settings as static properties over one shared dolphin.ini reader, along
 * with helpers for locale lookup, escape-sequence expansion, a simple language check, the client
 * machine name and an in-memory list of missing media. Most properties read their INI key on the
 * first get and cache the result in a static field. String-backed fields use null to mean "not
 * read yet", and bool settings keep a separate read flag. Setters for INI keys update any cache
 * and also write the value back. Numeric settings are cached as raw strings and parsed with the
 * invariant culture on every get, falling back to a per-key default when parsing fails.
 * LocaleCultureName, LocaleCultureID and GetLocaleColumnID share one cached culture name, and
 * ComputerName prefers the remote client's name over the local machine name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Imaging.SQL
{
    public class DolphinSettings
    {
        [DllImport("wtsapi32.dll", SetLastError = true)]
        static extern bool WTSQueryUserToken(UInt32 sessionId, out IntPtr Token);

        /// <summary>
        /// Allocates a native buffer for the requested session detail, which the caller must
        /// release with WTSFreeMemory. ComputerName passes IntPtr.Zero and -1, which the Remote
        /// Desktop Services API reads as the current server and the current session.
        /// </summary>
        [DllImport("Wtsapi32.dll", SetLastError = true)]
        static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, WtsInfoClass wtsInfoClass, out IntPtr ppBuffer, out uint pBytesReturned);

        [DllImport("Wtsapi32.dll", SetLastError = true)]
        static extern void WTSFreeMemory(IntPtr pointer);

        #region Properties
        /// <summary>
        /// Every setting below goes through this one reader, addressed by a section and a key in
        /// dolphin.ini.
        /// </summary>
        private static IniClass m_INI = new IniClass("dolphin.ini");
        /// <summary>
        /// An empty string means the name has not been resolved yet; ComputerName fills it on first
        /// use and then keeps it.
        /// </summary>
        private static string _computerName = "";

        /// <summary>
        /// Passes a null value and true as the last argument, unlike the property setters, which
        /// pass false. No cached field is reset here, so a property that was already read keeps
        /// returning its old value after this call.
        /// </summary>
        public static void ClearSetting(string section, string key) {

            m_INI.IniWriteValue(section, key, null, true);
        }

        /// <summary>
        /// Maps the supported culture names to their Windows locale IDs. LocaleCultureID indexes
        /// this table directly, so a non-empty culture name that is not one of these ten keys makes
        /// that property throw KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, int> localeCultures = new Dictionary<string, int>()
        {
            {"de-DE", 1031},
            {"it-IT", 1040},
            {"ja-JP", 1041},
            {"ru-RU", 1049},
            {"zh-CN", 2052},
            {"pt-BR", 1046},
            {"zh-TW", 1028},
            {"es-ES", 1034},
            {"tr-TR", 1055},
            {"fr-FR", 1036}
        };

        /// <summary>
        /// Returns the locale ID as a decimal string, for example "1031" for "de-DE", or "" for
        /// English or an unset language. The Trim check also turns a whitespace-only name into "",
        /// before LocaleCultureID would try to look it up in the table and fail.
        /// </summary>
        public static string GetLocaleColumnID()
        {
            if (LocaleCultureName.Trim().Length <= 0)
            {
                return "";
            }
            else
            {
                return LocaleCultureID.ToString();
            }

        }

        /// <summary>
        /// Process escaped characters w/i a string so we can
        /// display control characters like \r \n which were
        /// stored in the db as escape sequences
        /// </summary>
        public static string FormatResourceString(string strResource)
        {
            // Null marks that the first segment has not been taken yet; after the loop the result
            // is never null for a non-null input, because Split always returns at least one
            // element. A null input throws at the Split call.
            string result = null;

            // Splitting on each backslash makes every segment after the first start with the
            // escape letter. For example, Line1\nLine2\tX splits into "Line1", "nLine2" and "tX",
            // and becomes Line1, a newline, Line2, then \tX with the backslash kept.
            string[] subString = strResource.Split(new string[] { @"\" }, StringSplitOptions.None);

            foreach(string s in subString)
            {
                // The first segment comes before any backslash, so it is copied as it is. Later
                // segments are escapes; an empty one (a trailing or doubled backslash) is kept.
                if (result != null)
                {
                    // An empty segment has no first character, so '\0' sends it to the default
                    // branch. That is how a doubled backslash, a\\b, splits into "a", "" and "b"
                    // and comes back out as a\\b.
                    char t = s.Length > 0 ? s[0] : '\0';

                    switch (t) 
                    {
                        case 'n':
                            // Substring(1) drops the escape letter, and the rest of the segment
                            // follows the control character it stood for.
                            result += "\n" + s.Substring(1);
                            break;
                        case 'r':
                            result += "\r" + s.Substring(1);
                            break;
                        case '"':
                            result += "\"" + s.Substring(1);
                            break;
                        case '\'':
                            result += "'" + s.Substring(1);
                            break;
                        default:
                            // Any other letter is not treated as an escape, so the backslash is
                            // put back in front of the whole segment.
                            result += @"\" + s;
                            break;

                    }

                }
                else
                {
                    result = s;
                }

                
            }

            return result;

        }

        /// <summary>
        /// Tries to determine the language of a string by looking for non ASCII
        /// characters. If it thinks its English will return the string "English"
        /// </summary>
        /// <returns>Currently language can only be English. Returns "" for non English text</returns>        
        public static string FindTextLanguage(string text)
        {
            // Every character must lie in 0x20 to 0xFF, so Latin-1 accented letters still count as
            // English, while a tab or newline (below 0x20) makes the result "". An empty string
            // passes All and gives "English".
            string result = "";

            // First check for English
            if(text.All(c => (c >= 0x20) && (c <= 0xFF)))
            {
                result += "English";
            }


            return result;
        }

        //This is necessary because of the way Citrix sets the device names.
        //A typical Citrix login will result in a generated initial machine name.
        //This name is also supplied through System.Environment.MachineName().
        //ComputerName will return the correct non-Citrix machine name even within a Citrix environment.
        public static string ComputerName
        {
            get
            {
                // The name is resolved once per process and then served from the cache.
                if (_computerName == "")
                {
                    IntPtr ptr;
                    uint bytesReturned = 0;

                    // The import declares no character set, so it binds to the ANSI form of the
                    // function, and the buffer is read below as an ANSI string.
                    if (WTSQuerySessionInformation(IntPtr.Zero, -1, WtsInfoClass.WTSClientName, out ptr, out bytesReturned))
                    {
                        _computerName = Marshal.PtrToStringAnsi(ptr);
                        // The native buffer is freed right after its text is copied into a managed
                        // string.
                        WTSFreeMemory(ptr);
                    }
                    // Both a failed query and an empty client name fall back to the local machine
                    // name.
                    if (_computerName == "")
                        _computerName = Environment.MachineName;
                }
                return _computerName;
            }
        }

        static string _AQlocaleCultureName = null;
        public static string LocaleCultureName
        {
            get
            {
                // Null means the Language key has not been read; an empty default is used when the
                // key is absent.
                if (_AQlocaleCultureName == null)
                {
                    _AQlocaleCultureName = m_INI.IniReadValue("defaults", "Language", "");
                    
                }

                // if ENGLISH dont bother searching mui cleanup also works on empty strings.
                if (_AQlocaleCultureName == "en-US")
                {
                    _AQlocaleCultureName = "";
                }

                return _AQlocaleCultureName;
            }
            set
            {
                // The value is stored and written as given, so setting "en-US" writes "en-US" to
                // the INI, but the next get turns it into "". Setting null makes the next get read
                // the INI again.
                _AQlocaleCultureName = value;
                m_INI.IniWriteValue("defaults", "Language", _AQlocaleCultureName, false);
            }
        }

        public static int LocaleCultureID
        {
            get
            {
                // Performs the same lazy read and English normalisation as LocaleCultureName on
                // the same field, so it gives the same answer whichever of the two is read first.
                if (_AQlocaleCultureName == null)
                {
                    _AQlocaleCultureName = m_INI.IniReadValue("defaults", "Language", "");
                    
                }

                // if ENGLISH dont bother searching mui cleanup also works on empty strings.
                if (_AQlocaleCultureName == "en-US")
                {
                    _AQlocaleCultureName = "";
                }

                // A non-empty name must be a key of localeCultures: "fr-FR" gives 1036, while a
                // name such as "en-GB" throws KeyNotFoundException.
                if (_AQlocaleCultureName != "")
                {
                    return localeCultures[_AQlocaleCultureName];
                }
                else
                {
                    // Zero stands for English or no language setting.
                    return 0;
                }
            }
        }

        /// <summary>
        /// Held only in memory for the life of the process; nothing here reads it from or writes it
        /// to the INI.
        /// </summary>
        private static bool needMoreMediaDownloads = false;

        public static bool NeedMoreMediaDownloads
        {
            get { return needMoreMediaDownloads; }
            set { needMoreMediaDownloads = value; }
        }

        /// <summary>
        /// Holds media names in memory only; it starts empty on each run.
        /// </summary>
        private static ArrayList missingMedia = new ArrayList();

        public static ArrayList MissingMedia
        {
            // Each call returns a new synchronized wrapper around the same shared list. Changes
            // made through it reach missingMedia, and all such wrappers lock on the list's
            // SyncRoot.
            get { return System.Collections.ArrayList.Synchronized(missingMedia); }
        }

        public static void AddMissingMedia(string media)
        {
            if (missingMedia == null)
            {
                missingMedia = new ArrayList();
            }
            // Contains uses string equality, which is case-sensitive, so "a.jpg" and "A.JPG" are
            // both kept as separate entries.
            ArrayList sl = ArrayList.Synchronized(missingMedia);
            // The name is added only when the list does not hold it yet.
            if (!sl.Contains(media))
            {
                // We expect NOT to find a match                
                sl.Add(media);
            }
        }

        static string _AQWorkingFolder;
        public static string AQWorkingFolder
        {
            get
            {
                // The result always ends with a backslash: an Aquarium value of d:\aq becomes
                // d:\aq\. A value that already ends with one gets a second backslash.
                if (_AQWorkingFolder == null)
                {
                    _AQWorkingFolder = m_INI.IniReadValue("Environment", "Aquarium", "") + @"\";

                    // A lone backslash means the Aquarium key read as empty. The folder is then
                    // built from Working, giving c:\dolphin\working\Aquarium\ with the built-in
                    // default.
                    if (_AQWorkingFolder == "\\")
                    {
                        _AQWorkingFolder = m_INI.IniReadValue("Environment", "Working", @"c:\dolphin\working");
                        _AQWorkingFolder += @"\Aquarium\";
                    }
                }
                return _AQWorkingFolder;
            }
        }

        static string _workingFolder;
        public static string WorkingFolder
        {
            get
            {
                // Unlike AQWorkingFolder, no trailing backslash is added here, so callers must add
                // their own separator. The property has no setter, so the value is fixed once it
                // has been read.
                if (_workingFolder == null)
                {
                    _workingFolder = m_INI.IniReadValue("Environment", "Working", @"c:\dolphin\working");
                }
                return _workingFolder;
            }
        }

        static string _AQDoctorLogo;
        public static string AQDoctorLogo
        {
            get
            {
                // Read once on first use; after that only the setter changes the cached value.
                if (_AQDoctorLogo == null)
                {
                    _AQDoctorLogo = m_INI.IniReadValue("Aquarium", "DrLogo", "");
                }
                return _AQDoctorLogo;
            }
            set
            {
                _AQDoctorLogo = value;
                m_INI.IniWriteValue("Aquarium", "DrLogo", _AQDoctorLogo, false);
            }
        }

        static bool _AQShowLogo;
        static bool _AQshowlogoread = false;
        public static bool AQShowLogo
        {
            // get the setting if nor read
            get
            {
                // A bool has no null state, so a separate flag records whether the INI has been
                // read. Only the exact lowercase "true" turns the setting on; "True" or "1" read
                // as false.
                if (!_AQshowlogoread)
                {
                    _AQshowlogoread = true;
                    string showlogo = m_INI.IniReadValue("Aquarium", "ShowLogo", "true");
                    if (showlogo == "true")
                        _AQShowLogo = true;
                    else
                        _AQShowLogo = false;
                }
                return _AQShowLogo;
            }
            // this gets set the first time it is read
            set
            {
                _AQShowLogo = value;
                // Setting the flag stops a later get from replacing the assigned value with what
                // the INI held.
                _AQshowlogoread = true;
                String bShowLogo;
                if (_AQShowLogo)
                {
                    bShowLogo = "true";
                }
                else
                {
                    bShowLogo = "false";
                }
                m_INI.IniWriteValue("Aquarium", "ShowLogo", bShowLogo, false);

            }
        }

        static string _AQLogoOpacity = null;
        public static double AQLogoOpacity
        {
            get
            {
                // The local starts at 1.0, but every path through the try block assigns the value
                // that is returned.
                double retVal = 1.0;
                if (_AQLogoOpacity == null)
                {
                    // The raw string is cached and parsed on each get. The invariant culture makes
                    // 0.5 parse the same on machines whose locale uses a comma for decimals.
                    _AQLogoOpacity = m_INI.IniReadValue("Aquarium", "LogoOp", "1.0");
                }
                try
                {
                    retVal = Convert.ToDouble(_AQLogoOpacity, CultureInfo.InvariantCulture);
                }
                catch (System.Exception exc)
                {
                    System.Console.WriteLine(exc.Message);
                    // The cached string is reset to the default so later gets stop failing and
                    // logging. The bad value stays in the INI until a setter overwrites it.
                    _AQLogoOpacity = "1.0";
                    retVal = 1.0;
                }
                return retVal;
            }
            set
            {
                    // Formatting with the invariant culture writes the value in the same form the
                    // getter parses, so it round-trips: 0.75 is stored as "0.75".
                    _AQLogoOpacity = value.ToString(CultureInfo.InvariantCulture);
                    m_INI.IniWriteValue("Aquarium", "LogoOp", _AQLogoOpacity, false);
            }
        }

        static bool _AQLoopMedia;
        static bool _AQLoopMediaread = false;
        public static bool AQLoopMedia
        {
            // Get the setting from dolphin.ini if it has not been read first
            // else subsequent reads will not be overridden by ini file settings
            get
            {
                if (!_AQLoopMediaread)
                {
                    _AQLoopMediaread = true;

                    string loopmedia = m_INI.IniReadValue("Aquarium", "LoopMedia", "true");
                    if (loopmedia == "true")
                        _AQLoopMedia = true;
                    else
                        _AQLoopMedia = false;
                }
                return _AQLoopMedia;
            }
            // This gets set the first time it is read and every time it gets changed
            set
            {
                _AQLoopMedia = value;
                _AQLoopMediaread = true;
                String bLoopMedia;
                if (_AQLoopMedia)
                {
                    bLoopMedia = "true";
                }
                else
                {
                    bLoopMedia = "false";
                }
                m_INI.IniWriteValue("Aquarium", "LoopMedia", bLoopMedia, false);
            }
        }

        public static bool AQPanelsRightJustified
        {            
            get
            {
                // Not cached: every get reads the INI again, so a change made to the file while
                // the program runs is seen on the next read. Only the exact "true" counts as true.
                string justified = m_INI.IniReadValue("Aquarium", "PanelsRightJustified", "false");
                if (justified == "true")
                    return true;
                return false;
            }
            set
            {  
                // Writes the lowercase "true" or "false" that the getter compares against.
                m_INI.IniWriteValue("Aquarium", "PanelsRightJustified", value?"true":"false", false);
            }
        }

        static string _AQFontSize = null;
        public static double AQFontSize
        {
            get
            {
                double retVal = 1.0;
                if (_AQFontSize == null)
                {
                    // Same pattern as AQLogoOpacity: a missing, empty or unparsable value gives
                    // 1.0.
                    _AQFontSize = m_INI.IniReadValue("Aquarium", "FontSize", "1.0");
                }
                try
                {
                    retVal = Convert.ToDouble(_AQFontSize, CultureInfo.InvariantCulture);
                }
                catch (System.Exception exc)
                {
                    System.Console.WriteLine(exc.Message);
                    _AQFontSize = "1.0";
                    retVal = 1.0;
                }
                return retVal;
            }
            set
            {
                _AQFontSize = value.ToString(CultureInfo.InvariantCulture);
                m_INI.IniWriteValue("Aquarium", "FontSize", _AQFontSize, false);
            }
        }

        static string _AQLogoSize = null;
        public static double AQLogoSize
        {
            get
            {
                double retVal = 1.0;
                if (_AQLogoSize == null)
                {
                    // An unparsable LogoSize, for example "big", logs the exception message and
                    // returns 1.0 from then on.
                    _AQLogoSize = m_INI.IniReadValue("Aquarium", "LogoSize", "1.0");
                }
                try
                {
                    retVal = Convert.ToDouble(_AQLogoSize, CultureInfo.InvariantCulture);
                }
                catch (System.Exception exc)
                {
                    System.Console.WriteLine(exc.Message);
                    _AQLogoSize = "1.0";
                    retVal = 1.0;
                }
                return retVal;
            }
            set
            {
                _AQLogoSize = value.ToString(CultureInfo.InvariantCulture);
                m_INI.IniWriteValue("Aquarium", "LogoSize", _AQLogoSize, false);
            }
        }

        static string _AQGridRow0 = null;
        public static double AQGridRow0
        {
            get
            {
                double retVal = 1.0;
                if (_AQGridRow0 == null)
                {
                    // Each grid row and column setting has its own default, and the catch block
                    // falls back to that same default, here 0.0072, not to the 1.0 the local
                    // starts with.
                    _AQGridRow0 = m_INI.IniReadValue("Aquarium", "GridRow0", "0.0072");
                }
                try
                {
                    retVal = Convert.ToDouble(_AQGridRow0, CultureInfo.InvariantCulture);
                }
                catch (System.Exception exc)
                {
                    System.Console.WriteLine(exc.Message);
                    _AQGridRow0 = "0.0072";
                    retVal = 0.0072;
                }
                return retVal;
            }
            set
            {
                _AQGridRow0 = value.ToString(CultureInfo.InvariantCulture);
                m_INI.IniWriteValue("Aquarium", "GridRow0", _AQGridRow0, false);
            }
        }
        
        static string _AQGridRow1 = null;
        public static double AQGridRow1
        {
            get
            {
                double retVal = 1.0;
                if (_AQGridRow1 == null)
                {
                    // Defaults to 0.005 both when the key is absent and when its text cannot be
                    // parsed.
                    _AQGridRow1 = m_INI.IniReadValue("Aquarium", "GridRow1", "0.005");
                }
                try
                {
                    retVal = Convert.ToDouble(_AQGridRow1, CultureInfo.InvariantCulture);
                }
                catch (System.Exception exc)
                {
                    System.Console.WriteLine(exc.Message);
                    _AQGridRow1 = "0.005";
                    retVal = 0.005;
                }
                return retVal;
            }
            set
            {
                _AQGridRow1 = value.ToString(CultureInfo.InvariantCulture);
                m_INI.IniWriteValue("Aquarium", "GridRow1", _AQGridRow1, false);
            }
        }

        static string _AQGridRow2 = null;
        public static double AQGridRow2
        {
            get
            {
                double retVal = 1.0;
                if (_AQGridRow2 == null)
                {
                    // Defaults to 0.0300 both when the key is absent and when its text cannot be
                    // parsed.
                    _AQGridRow2 = m_INI.IniReadValue("Aquarium", "GridRow2", "0.0300");
                }
                try
                {
                    retVal = Convert.ToDouble(_AQGridRow2, CultureInfo.InvariantCulture);
                }
                catch (System.Exception exc)
                {
                    System.Console.WriteLine(exc.Message);
                    _AQGridRow2 = "0.0300";
                    retVal = 0.0300;
                }
                return retVal;
            }
            set
            {
                _AQGridRow2 = value.ToString(CultureInfo.InvariantCulture);
                m_INI.IniWriteValue("Aquarium", "GridRow2", _AQGridRow2, false);
            }
        }
        
        static string _AQGridRow3 = null;
        public static double AQGridRow3
        {
            get
            {
                double retVal = 1.0;
                if (_AQGridRow3 == null)
                {
                    // Defaults to 0.0578 both when the key is absent and when its text cannot be
                    // parsed.
                    _AQGridRow3 = m_INI.IniReadValue("Aquarium", "GridRow3", "0.0578");
                }
                try
                {
                    retVal = Convert.ToDouble(_AQGridRow3, CultureInfo.InvariantCulture);
                }
                catch (System.Exception exc)
                {
                    System.Console.WriteLine(exc.Message);
                    _AQGridRow3 = "0.0578";
                    retVal = 0.0578;
                }
                return retVal;
            }
            set
            {
                _AQGridRow3 = value.ToString(CultureInfo.InvariantCulture);
                m_INI.IniWriteValue("Aquarium", "GridRow3", _AQGridRow3, false);
            }
        }

        static string _AQGridColmn0 = null;
        public static double AQGridColmn0
        {
            get
            {
                double retVal = 1.0;
                if (_AQGridColmn0 == null)
                {
                    // Column settings follow the same read-once, parse-each-time pattern as the
                    // row settings, here with a default of 0.02.
                    _AQGridColmn0 = m_INI.IniReadValue("Aquarium", "GridColmn0", "0.02");
                }
                try
                {
                    retVal = Convert.ToDouble(_AQGridColmn0, CultureInfo.InvariantCulture);
                }
                catch (System.Exception exc)
                {
                    System.Console.WriteLine(exc.Message);
                    _AQGridColmn0 = "0.02";
                    retVal = 0.02;
                }
                return retVal;
            }
            set
            {
                _AQGridColmn0 = value.ToString(CultureInfo.InvariantCulture);
                m_INI.IniWriteValue("Aquarium", "GridColmn0", _AQGridColmn0, false);
            }
        }

        static string _AQGridColmn1 = null;
        public static double AQGridColmn1
        {
            get
            {
                double retVal = 1.0;
                if (_AQGridColmn1 == null)
                {
                    // Columns 1 and 2 share the default 0.04, but each is stored under its own key
                    // and cached in its own field.
                    _AQGridColmn1 = m_INI.IniReadValue("Aquarium", "GridColmn1", "0.04");
                }
                try
                {
                    retVal = Convert.ToDouble(_AQGridColmn1, CultureInfo.InvariantCulture);
                }
                catch (System.Exception exc)
                {
                    System.Console.WriteLine(exc.Message);
                    _AQGridColmn1 = "0.04";
                    retVal = 0.04;
                }
                return retVal;
            }
            set
            {
                _AQGridColmn1 = value.ToString(CultureInfo.InvariantCulture);
                m_INI.IniWriteValue("Aquarium", "GridColmn1", _AQGridColmn1, false);
            }
        }

        static string _AQGridColmn2 = null;
        public static double AQGridColmn2
        {
            get
            {
                double retVal = 1.0;
                if (_AQGridColmn2 == null)
                {
                    // An unparsable GridColmn2 resets only this field to "0.04"; the other grid
                    // fields are unaffected.
                    _AQGridColmn2 = m_INI.IniReadValue("Aquarium", "GridColmn2", "0.04");
                }
                try
                {
                    retVal = Convert.ToDouble(_AQGridColmn2, CultureInfo.InvariantCulture);
                }
                catch (System.Exception exc)
                {
                    System.Console.WriteLine(exc.Message);
                    _AQGridColmn2 = "0.04";
                    retVal = 0.04;
                }
                return retVal;
            }
            set
            {
                _AQGridColmn2 = value.ToString(CultureInfo.InvariantCulture);
                m_INI.IniWriteValue("Aquarium", "GridColmn2", _AQGridColmn2, false);
            }
        }

        static string _AQStillsTimeout = null;
        public static double AQStillsTimeout
        {
            get
            {
                double retVal = 1.0;
                if (_AQStillsTimeout == null)
                {
                    // Defaults to 5.0 both when the key is absent and when its text cannot be
                    // parsed.
                    _AQStillsTimeout = m_INI.IniReadValue("Aquarium", "StillsTimeout", "5.0");
                }
                try
                {
                    retVal = Convert.ToDouble(_AQStillsTimeout, CultureInfo.InvariantCulture);
                }
                catch (System.Exception exc)
                {
                    System.Console.WriteLine(exc.Message);
                    _AQStillsTimeout = "5.0";
                    retVal = 5.0;
                }
                return retVal;
            }
            set
            {
                _AQStillsTimeout = value.ToString(CultureInfo.InvariantCulture);
                m_INI.IniWriteValue("Aquarium", "StillsTimeout", _AQStillsTimeout, false);
            }
        }

        static string _AQEndMovieDelay = null;
        public static double AQEndMovieDelay
        {
            get
            {
                double retVal = 1.0;
                if (_AQEndMovieDelay == null)
                {
                    // The default for a missing key is 2.0.
                    _AQEndMovieDelay = m_INI.IniReadValue("Aquarium", "EndMovieDelay", "2.0");
                }
                try
                {
                    retVal = Convert.ToDouble(_AQEndMovieDelay, CultureInfo.InvariantCulture);
                }
                catch (System.Exception exc)
                {
                    System.Console.WriteLine(exc.Message);
                    // The fallback matches the INI default so that a missing key and a malformed
                    // one behave the same.
                    _AQEndMovieDelay = "2.0";
                    retVal = 2.0;
                }
                return retVal;
            }
            set
            {
                _AQEndMovieDelay = value.ToString(CultureInfo.InvariantCulture);
                m_INI.IniWriteValue("Aquarium", "EndMovieDelay", _AQEndMovieDelay, false);
            }
        }

        static string _AQSkin = null;
        public static string AQSkin
        {
            get
            {
                if (_AQSkin == null)
                {
                    // Falls back to "Material" when the key is absent. Setting null leaves the
                    // field null, so the next get reads the INI again.
                    _AQSkin = m_INI.IniReadValue("Aquarium", "Skin", "Material");
                }
                return _AQSkin;
            }
            set
            {
                _AQSkin = value;
                m_INI.IniWriteValue("Aquarium", "Skin", _AQSkin, false);
            }
        }


        static bool _AQDisplayImageControl;
        static bool _AQDisplayImageControlread = false;
        public static bool AQDisplayImageControl
        {
            // Get the setting from dolphin.ini if it has not been read first
            // else subsequent reads will not be overridden by ini file settings
            get
            {
                if (!_AQDisplayImageControlread)
                {
                    _AQDisplayImageControlread = true;
                    // This flag defaults to false when the key is absent, unlike AutoPlay and
                    // LoopMedia, which default to true.
                    string dispimgctrl = m_INI.IniReadValue("Aquarium", "DisplayImageControl", "false");
                    if (dispimgctrl == "true")
                        _AQDisplayImageControl = true;
                    else
                        _AQDisplayImageControl = false;
                }
                return _AQDisplayImageControl;
            }
            // This gets set the first time it is read and every time it gets changed
            set
            {
                _AQDisplayImageControl = value;
                _AQDisplayImageControlread = true;
                String bDispImageControl;
                if (_AQDisplayImageControl)
                {
                    bDispImageControl = "true";
                }
                else
                {
                    bDispImageControl = "false";
                }
                m_INI.IniWriteValue("Aquarium", "DisplayImageControl", bDispImageControl, false);
            }
        }


        static bool _AQAutoPlay;
        static bool _AQAutoPlayread = false;
        public static bool AQAutoPlay
        {
            // Get the setting from dolphin.ini if it has not been read first
            // else subsequent reads will not be overridden by ini file settings
            get
            {
                if (!_AQAutoPlayread)
                {
                    _AQAutoPlayread = true;
                    // Defaults to true, so only a stored value other than the exact "true" turns
                    // auto-play off.
                    string autoplay = m_INI.IniReadValue("Aquarium", "AutoPlay", "true");
                    if (autoplay == "true")
                        _AQAutoPlay = true;
                    else
                        _AQAutoPlay = false;
                }
                return _AQAutoPlay;
            }
            // This gets set the first time it is read and every time it gets changed
            set
            {
                _AQAutoPlay = value;
                _AQAutoPlayread = true;
                String bAutoPlay;
                if (_AQAutoPlay)
                {
                    bAutoPlay = "true";
                }
                else
                {
                    bAutoPlay = "false";
                }
                m_INI.IniWriteValue("Aquarium", "AutoPlay", bAutoPlay, false);
            }
        }


        static bool _AQAlphabetizePlaylists;
        static bool _AQAlphabetizePlaylistsRead = false;
        public static bool AQAlphabetizePlaylists
        {
            // get the setting if not read
            get
            {
                if (!_AQAlphabetizePlaylistsRead)
                {
                    _AQAlphabetizePlaylistsRead = true;
                    // Defaults to false, so playlists are alphabetized only when the key holds the
                    // exact "true".
                    string alphabetize = m_INI.IniReadValue("Aquarium", "AlphabetizePlaylists", "false");
                    if (alphabetize == "true")
                        _AQAlphabetizePlaylists = true;
                    else
                        _AQAlphabetizePlaylists = false;
                }
                return _AQAlphabetizePlaylists;
            }
            // this gets set the first time it is read
            set
            {
                _AQAlphabetizePlaylists = value;
                _AQAlphabetizePlaylistsRead = true;
                String bAlphaBetizePlaylists;
                if (_AQAlphabetizePlaylists)
                {
                    bAlphaBetizePlaylists = "true";
                }
                else
                {
                    bAlphaBetizePlaylists = "false";
                }
                m_INI.IniWriteValue("Aquarium", "AlphabetizePlaylists", bAlphaBetizePlaylists, false);


            }
        }


        static string _SQLServer = null;
        public static string SQLServer
        {
            get
            {
                if (_SQLServer == null)
                {
                    // Read once and cached; there is no setter, so a change to DolDBServer takes
                    // effect only after a restart.
                    _SQLServer = m_INI.IniReadValue("Environment", "DolDBServer", "(local)");
                }
                return _SQLServer;
            }
        }

        static string _SQLInitialCatalog;
        public static string SQLInitialCatalog
        {
            get
            {
                if (_SQLInitialCatalog == null)
                {
                    // This value is kept unless the override connection string names a database.
                    _SQLInitialCatalog = m_INI.IniReadValue("Environment", "DolInitialCatalog", "DolphinPlatform");
                                        
                    string tempConnStr = m_INI.IniReadValue("Environment", "OverrideConnectionString", "");
                    if (tempConnStr != "")
                    {
                        // The string is split on ';' into settings and each setting on '=' into a
                        // keyword and a value. The keyword is compared after trimming and
                        // lower-casing, but the value is used as written, so "Database= Imaging"
                        // yields " Imaging".
                        String[] words = tempConnStr.Split(';');
                        String[] keywords;
                        foreach (String word in words)
                        {
                            keywords = word.Split('=');
                            if (keywords[0].Trim().ToLower().Equals("database") || keywords[0].Trim().ToLower().Equals("initial catalog"))
                            {
                                // A "{database}" placeholder in any letter case keeps the
                                // DolInitialCatalog value. For example,
                                // Server=x;Database=Imaging;Initial Catalog=Other gives "Imaging",
                                // and Database={DATABASE} keeps "DolphinPlatform".
                                if (keywords[1].ToLower() != "{database}")
                                {
                                    _SQLInitialCatalog = keywords[1];
                                }                                
                                // found the first keyword we are looking for now exit
                                // if multiple ones are defined we want the first one to be effective (mimicing what ADO.NET does)
                                return _SQLInitialCatalog;
                            }
                        }                        
                    }
                }                    
                return _SQLInitialCatalog;
            }
        }

        static bool _AQExpandPlaylistsVisible;
        static bool _AQExpandPlaylistsVisibleread = false;
        public static bool AQExpandPlaylistsVisible
        {
            // get the setting if nor read
            get
            {
                if (!_AQExpandPlaylistsVisibleread)
                {
                    _AQExpandPlaylistsVisibleread = true;
                    // Defaults to true, so the playlists panel starts expanded unless the INI
                    // holds another value.
                    string expandPlaylists = m_INI.IniReadValue("Aquarium", "ExpandPlaylistsVisible", "true");
                    if (expandPlaylists == "true")
                        _AQExpandPlaylistsVisible = true;
                    else
                        _AQExpandPlaylistsVisible = false;
                }
                return _AQExpandPlaylistsVisible;
            }
            // this gets set the first time it is read
            set
            {
                _AQExpandPlaylistsVisible = value;
                _AQExpandPlaylistsVisibleread = true;
                String bExpandPlaylists;
                if (_AQExpandPlaylistsVisible)
                {
                    bExpandPlaylists = "true";
                }
                else
                {
                    bExpandPlaylists = "false";
                }
                m_INI.IniWriteValue("Aquarium", "ExpandPlaylistsVisible", bExpandPlaylists, false);


            }
        }

        static bool _AQExpandDiagVisible;
        static bool _AQExpandDiagVisibleread = false;
        public static bool AQExpandDiagVisible
        {
            // get the setting if nor read
            get
            {
                if (!_AQExpandDiagVisibleread)
                {
                    _AQExpandDiagVisibleread = true;
                    // Defaults to true, like the other two expand settings in this class.
                    string expandDiag = m_INI.IniReadValue("Aquarium", "ExpandDiagVisible", "true");
                    if (expandDiag == "true")
                        _AQExpandDiagVisible = true;
                    else
                        _AQExpandDiagVisible = false;
                }
                return _AQExpandDiagVisible;
            }
            // this gets set the first time it is read
            set
            {
                _AQExpandDiagVisible = value;
                _AQExpandDiagVisibleread = true;
                String bExpandDiag;
                if (_AQExpandDiagVisible)
                {
                    bExpandDiag = "true";
                }
                else
                {
                    bExpandDiag = "false";
                }
                m_INI.IniWriteValue("Aquarium", "ExpandDiagVisible", bExpandDiag, false);


            }
        }

        static bool _AQExpandTreatVisible;
        static bool _AQExpandTreatVisibleread = false;
        public static bool AQExpandTreatVisible
        {
            // get the setting if nor read
            get
            {
                if (!_AQExpandTreatVisibleread)
                {
                    _AQExpandTreatVisibleread = true;
                    // Defaults to true, and a value other than the exact "true" collapses the
                    // panel.
                    string expandTreat = m_INI.IniReadValue("Aquarium", "ExpandTreatVisible", "true");
                    if (expandTreat == "true")
                        _AQExpandTreatVisible = true;
                    else
                        _AQExpandTreatVisible = false;
                }
                return _AQExpandTreatVisible;
            }
            // this gets set the first time it is read
            set
            {
                _AQExpandTreatVisible = value;
                _AQExpandTreatVisibleread = true;
                String bExpand;
                if (_AQExpandTreatVisible)
                {
                    bExpand = "true";
                }
                else
                {
                    bExpand = "false";
                }
                m_INI.IniWriteValue("Aquarium", "ExpandTreatVisible", bExpand, false);


            }
        }
        #endregion

        /// <summary>
        /// These members take implicit values from 0 in declaration order, and that order must
        /// match the native WTS_INFO_CLASS ordinals. WTSClientName is 10, so inserting or
        /// reordering a member would make ComputerName query a different session detail.
        /// </summary>
        public enum WtsInfoClass
        {
            WTSInitialProgram,
            WTSApplicationName,
            WTSWorkingDirectory,
            WTSOEMId,
            WTSSessionId,
            WTSUserName,
            WTSWinStationName,
            WTSDomainName,
            WTSConnectState,
            WTSClientBuildNumber,
            WTSClientName,
            WTSClientDirectory,
            WTSClientProductId,
            WTSClientHardwareId,
            WTSClientAddress,
            WTSClientDisplay,
            WTSClientProtocolType,
            WTSIdleTime,
            WTSLogonTime,
            WTSIncomingBytes,
            WTSOutgoingBytes,
            WTSIncomingFrames,
            WTSOutgoingFrames,
            WTSClientInfo,
            WTSSessionInfo,
        }
    }
}
