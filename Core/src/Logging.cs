using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using APICommon.Common;
using log4net;

namespace Core {
    public class Logging {
        /*
		 * This class creates log files and writes information to them.
		 */
        private string sVirtualLogfileLocation;
        private Encoding eCharacterEncoding = Encoding.UTF8;
        private Dictionary<string, string> dLogfileNameLevel = new Dictionary<string, string>();
        private string sLogfileName = "default";
        private int iMaxLogfileSizeKB = 10000; //10MB logfiles

        public Logging() {
            sVirtualLogfileLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
            InitialiseLogging();
            if (!Directory.Exists(sVirtualLogfileLocation))
                Directory.CreateDirectory(sVirtualLogfileLocation);
        }

        public Logging(string sNewLogfileName, string sAppPath) {
            sLogfileName = sNewLogfileName;
            sVirtualLogfileLocation = Path.Combine(sAppPath, "logs");
            InitialiseLogging();
            if (!Directory.Exists(sVirtualLogfileLocation))
                Directory.CreateDirectory(sVirtualLogfileLocation);

            //Delete the logfile if it has got to big
            if (File.Exists(BuildFullLogfilePath(sNewLogfileName))) {
                if (new FileInfo(BuildFullLogfilePath(sNewLogfileName)).Length > (iMaxLogfileSizeKB*1024)) {
                    try {
                        File.Delete(BuildFullLogfilePath(sNewLogfileName));
                    }
                    catch (Exception e) {}
                }
            }
        }

        private void InitialiseLogging() {
            dLogfileNameLevel.Add(sLogfileName, "anything");
        }

        /// <summary>
        /// Return the location of the logfile directory
        /// </summary>
        /// <returns></returns>
        private string GetLogfileLocation() {
            return sVirtualLogfileLocation;
        }

        /// <summary>
        /// Appends ".log" to a logfile name
        /// </summary>
        /// <param name="sLogfileName">Name of logfile</param>
        /// <returns>Logfile name with ".log" appended</returns>
        private string BuildLogfileName(string sLogfileName) {
            return sLogfileName + ".log";
        }

        private string BuildFullLogfilePath(string sLogfileName) {
            return Path.Combine(GetLogfileLocation(), BuildLogfileName(sLogfileName));
        }

        #region WriteLine() functions
        /*
		 * Writes a line of data to the end of the logfile
		 * Timestamps will be added to each line written
		 * 
		 */
        private void WriteLine(string sLogfileName, string sLogData) {
            if (LogfileIsActive(sLogfileName)) {
                string sLogfile = BuildFullLogfilePath(sLogfileName);

                WriteToFile(sLogfile, TreatLogData("", sLogData), true);
            }
        }

        private void WriteLine(string sLogfileName, string level, string sLogData) {
            if (LogfileIsActive(sLogfileName)) {
                string sLogfile = BuildFullLogfilePath(sLogfileName);

                WriteToFile(sLogfile, TreatLogData(level, sLogData), true);
            }
        }

        private void WriteLine(string sLogData) {
            WriteLine(sLogfileName, sLogData);
        }

        public void Debug(string message) {
            WriteLine(sLogfileName, "DEBUG", message);
        }

        public bool IsDebugEnabled() {
            return true;                        
        }

        public void Info(string message) {
            WriteLine(sLogfileName, "INFO", message);
        }

        public void Warn(string message) {
            WriteLine(sLogfileName, "WARN", message);
        }

        public void Error(string message) {
            WriteLine(sLogfileName, "ERROR", message);
        }
        #endregion

        #region Write() functions
        /*
		 * Writes data to the end of the logfile
		 * Timestamps will be added to the data written, except by RawWrite
		 * 
		 */
        private void Write(string sLogfileName, string sLogData) {
            if (LogfileIsActive(sLogfileName)) {
                string sLogfile = BuildFullLogfilePath(sLogfileName);

                WriteToFile(sLogfile, TreatLogData("", sLogData), false);
            }
        }

        private void Write(string sLogData) {
            Write(sLogfileName, sLogData);
        }

        public void RawWrite(string sLogfileName, string sLogData) {
            if (LogfileIsActive(sLogfileName)) {
                string sLogfile = BuildFullLogfilePath(sLogfileName);
                WriteToFile(sLogfile, sLogData, false);
            }
        }

        public void RawWrite(string sLogData) {
            RawWrite(sLogfileName, sLogData);
        }
        #endregion

        #region Other private functions (not to be used outside class)
        /*
		 * Timestamps all data lines being inserted into a logfile
		 * 
		 */
        private string TreatLogData(string level, string sLogDataToTreat) {

            if (level != null && !level.Equals(""))
                return DateTime.Now.ToString("yyyy'-'MM'-'dd HH':'mm':'ss") + ": " + level + ": " + sLogDataToTreat;
            else
                return DateTime.Now.ToString("yyyy'-'MM'-'dd HH':'mm':'ss") + ": " + sLogDataToTreat;
        }

        private bool LogfileIsActive(string sLogfileName) {
            if (dLogfileNameLevel.ContainsKey(sLogfileName))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Writes data to a file
        /// </summary>
        /// <remarks>If there is trouble opening the file, the function will retry up to 50 times</remarks>
        /// <param name="sFilePath">The path of the file to write to</param>
        /// <param name="sFileData">The data to write to the file</param>
        /// <param name="bWriteAsLine">If true, the data will be appended to the file as a new line</param>
        private void WriteToFile(string sFilePath, string sFileData, bool bWriteAsLine) {
            int iLoopMax = 50;
            int iCount = 0;
            bool bSuccess = false;

            while (iCount < iLoopMax && !bSuccess) {
                try {
                    using(FileStream fileStream = new FileStream(sFilePath, FileMode.Append)) {
                        using(StreamWriter streamWriter = new StreamWriter(fileStream, eCharacterEncoding)) {
                            streamWriter.WriteLine(sFileData);
                        }
                    }

                    bSuccess = true;
                }
                catch (Exception e) {
                    iCount++;
                }
            }
        }
        #endregion
    }
}
