/*
 * Static helpers: log folder paths and log file names under the per-user application data folder,
 * account lookups in the user preferences singleton, integer array statistics, a random number
 * source, embedded template loading, external command execution, window placement and directory
 * creation. shellCmdContext carries a command into runShellCommand and brings its captured output
 * and exit code back. The path getters build on pathExecuting. The log listing properties call
 * getLogsFromPath on those paths, so each read scans the folder again.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;

namespace vApp2
{
    // execute external command context
    public class shellCmdContext
    {
        /// <summary>
        /// runShellCommand reads command and parameter and overwrites standardOutput, standardError
        /// and exitCode; an empty parameter runs the command with no arguments.
        /// </summary>
        public string command         = "";
        public string parameter       = "";
        public string standardOutput  = "";
        public string standardError   = "";
        public int    exitCode;
        public shellCmdContext() { }
        public shellCmdContext(string command)
        {
            this.command = command;
        }
        public shellCmdContext(string command, string parameter)
        {
            this.command   = command;
            this.parameter = parameter;
        }
    }

    class clsVappUtils
    {
        /// <summary>
        /// Appends a backslash only when the path lacks one, so "C:\data" becomes "C:\data\" and
        /// "C:\data\" is returned unchanged; the relative preference paths are then joined straight
        /// after it.
        /// </summary>
        private static string IsPathSplit(string path)
        {
            if( path.EndsWith("\\") != true ) {
                path += "\\";
            }
            return path;
        }

        private const string STR_PLATFORM = "windowOS";
        public static string systemPlatformString { get { return STR_PLATFORM; } }


        public static string pathExecuting
        {
            get {
                return IsPathSplit( Application.UserAppDataPath );
            }
        }
        public static string pathCurrntLog
        {
            get { return IsPathSplit( pathExecuting + clsVappPreferences.logRootDirectoryRelativePath); }
        }
        public static string pathCommunicationLog
        {
            // Unlike the other log paths this one does not go through IsPathSplit, so its trailing
            // separator depends on the configured relative path.
            get { return    pathExecuting + clsVappPreferences.communicationLogDirectoryRelativePath; }
        }
        public static string pathNetworkLog
        {
            get { return IsPathSplit( pathExecuting + clsVappPreferences.networkLogDirectoryRelativePath); }
        }
        public static string pathMainteLog
        {
            get { return IsPathSplit( pathExecuting + clsVappPreferences.maintenanceLogDirectoryRelativePath); }
        }
        public static List<String> listNetworkLogs
        {
            get { return getLogsFromPath( pathNetworkLog ); }
        }
        public static List<String> listCommunicationLogs
        {
            get { return getLogsFromPath( pathCommunicationLog ); }
        }
        public static List<String> listMainteLogs
        {
            get { return getLogsFromPath( pathMainteLog ); }
        }


        // make mainte-log filename with date
        public static string mainteLogFileNameWithDate(DateTime date)
        {
            return logFileNameWithDateFormat( "yyMMdd_HHmmss", date, "TestLog" );
        }
        // make network-log filename with date
        public static string networkLogFileNameWithDate(DateTime date)
        {
            return logFileNameWithDateFormat( "yyMMdd", date, "NWLog" );
        }
        // make communication-log filename with date
        public static string communicationLogFileNameWithDate(DateTime date)
        {
            return logFileNameWithDateFormat( "yyMMdd", date, "AppLog" );
        }
        private static string logFileNameWithDateFormat(string dateFormat, DateTime date, string type)
        {
            // Joins the formatted date, the type and the platform string with underscores: a
            // network log name is six date digits followed by "_NWLog_windowOS.txt", and a
            // maintenance log has six date digits, an underscore and six time digits before
            // "_TestLog_windowOS.txt".
            return string.Format("{0}_{1}_{2}.txt", date.ToString( dateFormat ), type, systemPlatformString );
        }

        // get log file name list from 'dir' directory.
        public static List<String> getLogsFromPath(string dir)
        {
            // Walks dir and all its subdirectories and keeps the full paths of files whose Archive
            // attribute is set; a missing dir makes Directory.EnumerateFiles throw rather than
            // return an empty list.
            List<String> log_arr = new List<String>();

            // search archive attribute file in 'dir'
            var files = Directory.EnumerateFiles( dir, "*", SearchOption.AllDirectories );
            foreach( var a in files ) {
                if( ( File.GetAttributes( a ) & FileAttributes.Archive ) == FileAttributes.Archive ) {
                    // add log file name.
                    log_arr.Add( a );
                }
            }

            return log_arr;
        }


        public static Dictionary<string,string> queryAsDictionary(string url)
        {
            // Expects the query part alone, because any leading path and "?" stay in the first
            // key. Empty pieces from "&&" or a trailing "&" are dropped, and only values are
            // URL-decoded. For "a=1&b=x%20y&c" the result is a→"1", b→"x y", c→"".
            string[] args       = url.Split( new[] { "&" }, StringSplitOptions.RemoveEmptyEntries );
            Dictionary<string, string> dic = new Dictionary<string, string>();

            foreach( String m in args ) {
                // Split at the first '=' only; a pair without '=' gets an empty value, and a
                // repeated key keeps its last value.
                string[] param_val   = m.Split( new[] { "=" }, 2, StringSplitOptions.None );

                string val  = ( param_val.Length > 1 ) ? clsVappTextUtils.decodeURL( param_val[1] ) : "";
                dic[param_val[0]] = val;
            }

            return dic;
        }

        // create 16characters random value. 
        public static string get16RandomString() {

            // Each of the 16 characters is a separate draw of 0–15 from random_int, so the result
            // is 16 lowercase hex digits.
            string hex = "0123456789abcdef";
            string str = "";

            for( int i = 0; i < 16; ++i ) {
                str += hex[ random_int( 16 ) ];
            }

            return str;
        }

        // setting's userid.
        public static string getSelectedUserID() {
            // usr_id
            var u  = clsVappUserPreferences.GetInstance;
            var a  = u.accounts;
            var id = u.defaultAccountIndex;

            // The index is checked against the account list, so a negative or out-of-range
            // defaultAccountIndex gives null instead of throwing; a null entry at a valid index
            // also gives null.
            clsVappUserAccount userAccount = ( ( id >= 0 ) && ( id < a.Count ) ? a[id] : null );
            if( userAccount == null ) {
                return null;
            }

            return userAccount.userID;
        }

        // setting's userid.
        public static string getSelectedUserIDName() {
            // usr_id
            var u  = clsVappUserPreferences.GetInstance;
            var a  = u.accounts;
            var id = u.defaultAccountIndex;

            // Same bounds check as getSelectedUserID, but returns the account's name instead of
            // its userID.
            clsVappUserAccount userAccount = ( ( id >= 0 ) && ( id < a.Count ) ? a[id] : null );
            if( userAccount == null ) {
                return null;
            }

            return userAccount.name;
        }

        // get index for userid.
        public static int getIndexForUserid(string userid)
        {
            var u = clsVappUserPreferences.GetInstance;
            // Returns the position of the first account whose userID equals userid by ordinal
            // string comparison, or -1 when none matches or the list is empty.
            int  n = 0;
            foreach( var x in u.accounts ) {
                if( x.userID == userid ) {
                    return n;
                }
                n++;
            }
            return -1;
        }

        // get minimum value from array.
        public static int getMinFromArray(int[] array)
        {
            // Min, Max and Average throw InvalidOperationException on an empty array, so each
            // statistic here needs at least one element.
            return array.Min();
        }
        // get maximum value from array.      
        public static int getMaxFromArray(int[] array)
        {
            return array.Max();
        }
        public static int getAveFromArray(int[] array)
        {
            // The cast truncates toward zero: [1, 2] averages 1.5 and returns 1.
            return (int)array.Average();
        }
        public static int getStddevFromArray(int[] array)
        {
            double ave = array.Average();
            // Population standard deviation as the square root of the mean of squares minus the
            // squared mean, truncated to int. For [2, 4]: the mean is 3, the squares sum to 20, 20
            // / 2 − 9 = 1, and the result is 1.
            return (int)(Math.Sqrt( (double)array.Select( a => a * a ).Sum() / (double)array.Count() - ave * ave ));
        }

        // 現在のOS
        public static string systemVersionString
        {
            get { return Environment.OSVersion.ToString(); }
        }

        // 現在のアプリケーションバージョン（AssemblyInfo.cs）
        public static string applicationVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        // アプリケーションファイルバージョン
        public static string applicationFileVersion
        {
            get { return FileVersionInfo.GetVersionInfo( Assembly.GetExecutingAssembly().Location ).FileVersion.ToString(); }
        }


        // random value in 'max' range.
        public static int random_int(int max)
        {
            // mx is the largest multiple of max not above Int32.MaxValue; for max 16 it is
            // 2147483632. Values at or above it, or at or below -mx, are drawn again.
            int   mx = Int32.MaxValue - Int32.MaxValue % max;
            int   rnd;      // random value from RandomNumGen
            byte[] byteArray = new byte[4];

            // Four random bytes are read as a signed Int32. Keeping |rnd| below mx makes |rnd| /
            // mx × max stay below max, so the result lies in 0..max-1. A max of 0 throws
            // DivideByZeroException when mx is computed, so max must be positive.
            do {
                using( var rand = new RNGCryptoServiceProvider() ) {
                    rand.GetBytes( byteArray );
                    rnd = BitConverter.ToInt32( byteArray, 0 );
                }
            } while( rnd >= mx || rnd <= -mx );

            // With max 16, rnd = 1073741816 (half of mx) gives 0.5 × 16 = 8. rnd = −1073741816
            // also gives 8, because the sign is dropped.
            return (int)( Math.Abs( (double)rnd / (double)mx * max ));
        }

        // read template from filename.
        public static string loadTemplateWithFilename(string filename)
        {
            Assembly myAssembly    = Assembly.GetExecutingAssembly();
            // filename is appended as given, extension included: "x.txt" is looked up as
            // "vApp2.Resources.x.txt", and the text is decoded as UTF-8.
            string   resourceName  = string.Format( "vApp2.Resources.{0}", filename );
            string   text          = "";

            // load templateText from filename; an unknown filename gives "".
            Stream stream = myAssembly.GetManifestResourceStream( resourceName );
            if( stream != null ) {
                using( StreamReader sr = new StreamReader( stream, Encoding.UTF8 ) ) {
                    text = sr.ReadToEnd();
                }
            }

            return text;
        }


        /////////////////////////////////////////////////
        // shell operation

        public static void runShellCommand(shellCmdContext ctx)
        {
            // process start info
            ProcessStartInfo psi;

            // create Process.StartInfo
            if( ctx.parameter != "" ) {
                // A non-empty parameter is passed as the argument string; otherwise the overload
                // without arguments is used.
                psi = new ProcessStartInfo( ctx.command, ctx.parameter );
            }
            else {
                psi = new ProcessStartInfo( ctx.command );
            }
            psi.CreateNoWindow          = true;
            // Redirecting output and error requires UseShellExecute to be false; the command is
            // then started as an executable rather than through file associations.
            psi.UseShellExecute         = false;
            psi.RedirectStandardOutput  = true;
            psi.RedirectStandardError   = true;

            // execute main process.
            Process p = Process.Start( psi );

            // receive output and exit code; standard error is read meanwhile, so a child that
            // fills it does not block.
            var standardError  = p.StandardError.ReadToEndAsync();
            // Standard output is read to its end before WaitForExit, so a child writing more than
            // the pipe buffer is not left blocked while this thread waits for it to exit.
            ctx.standardOutput = p.StandardOutput.ReadToEnd();
            ctx.standardError  = standardError.Result;
            p.WaitForExit();
            // ExitCode can only be read once the process has exited, so WaitForExit must come
            // first.
            ctx.exitCode       = p.ExitCode;

            p.Close();
        }




        // set form-location that is adapted for screen. if form isn't fit in screen then remove that.
        public static void setWindowLocation(Form frm, Point pos)
        {
            // A value of −1 on either axis means there is no saved position, and the form stays
            // where it is.
            if( pos.X != -1 && pos.Y != -1 ) {
                // keep location to roleback

                var orgloc = frm.Location;
                // A Manual start position makes Windows Forms use Location when the form is shown
                // instead of its default placement.
                frm.StartPosition = FormStartPosition.Manual;
                frm.Location      = pos;

                // If the form at the new position does not overlap the working area of the screen
                // returned for it, the previous location is restored, so the form is not placed
                // outside that area.
                if( Screen.GetWorkingArea( frm ).IntersectsWith( frm.Bounds ) == false ) {
                    frm.Location = orgloc;
                }
            }
        }

        // get form-location
        public static Point getWindowLocation(Form frm)
        {
            Point loc;

            // When the form is minimized or maximized, RestoreBounds gives its normal-state
            // position, which is the value setWindowLocation expects.
            if( frm.WindowState == FormWindowState.Normal ) {
                loc = frm.Location;
            }
            else {
                loc = frm.RestoreBounds.Location;
            }

            return loc;
        }


        // check directory existent.
        public static bool IsDirectory(string directory)
        {
            // もしフォルダc:\newfolderがないなら、新たに作成し、フォルダがあるなら何もしない
            if( Directory.Exists( directory ) == false ) {
                // Returns true when the directory already exists or was just created, and false
                // only when CreateDirectory throws; the log line is written before the attempt.
                try {
                    clsVappLog.VappLog( String.Format("{0} Create Directory:{1}", clsVappLog.__func(), directory) );
                    Directory.CreateDirectory( directory );
                }
                catch( Exception ) {
                    return false;
                }
            }
            return true;
        }
    }
}
