/*
 * Fetches an application fix by code and, for fix type 1, swaps the local database file for a
 * downloaded one. The active file is moved to a timestamped backup, the new file is moved into its
 * place, and then the backup is either restored if that move fails or deleted if it succeeds.
 * Progress is reported as lines through FixActionEvent with Started, Action and Finished codes.
 * Because it ends by finishing and cleaning up the current BackgroundJobManager job, it expects to
 * run as that job.
 */
using System.IO;
using APICommon;
using APICommon.Common;
using log4net;

namespace Core
{
    class FixManager
    {
        /// <summary>
        /// Uses the ApplicationLogic logger, so fix entries appear under that logger name.
        /// </summary>
        private static readonly ILog LogWriter = LogManager.GetLogger(typeof(ApplicationLogic));

        public static event ApplicationLogic.FixActionEventHandler FixActionEvent;
        internal static void PerformApplyFix(string code, ApplicationLogic sollavanApp)
        {
            LogWriter.Info(
                $"Applying Application Fix Code[{code}]");

            RaiseFixActionEvent(FixActionCode.Started, $"Getting fix..{System.Environment.NewLine}");
            
            // A failed request and an unrecognised fix type both end with a message and skip the
            // file work, but still reach the Finished event.
            var response = Utils.SendApplicationFixRequest(code);

            if (response.Successful)
            {
                if (response.FixCode == 1)
                {
                    //write progress
                    WriteActionProgressLine("Starting fix..");

                    WriteActionProgressLine("Downloading fix data..");

                    //response.Data is a url
                    var url = (string)response.Data;

                    var path = Path.Combine(sollavanApp.EnvironmentSettings.SynchPackageTempLocation,
                        "sollavan.s3db");
                
                    // The file must also exist after a reported successful download before
                    // anything is moved.
                    if (ContentFetcher.DownloadFile(url, path) && File.Exists(path))
                    {
                        WriteActionProgressLine("Replacing database..");

                        var originalMoved = false;

                        var activeDbPath = Path.Combine(sollavanApp.EnvironmentSettings.ApplicationDataPath, "sollavan.s3db");

                        // The timestamped name keeps the backup apart from the active path, so the
                        // first move does not collide with an existing file.
                        var originalBackupPath = StringHelper.AppendTimeStampToFileName(activeDbPath);

                        //move original database into new location so that its unaffected
                        try
                        {
                            File.Move(activeDbPath, originalBackupPath);
                            WriteActionProgressLine("Active database moved.");
                            originalMoved = true;
                        }
                        catch (System.Exception ex)
                        {
                            LogWriter.Error(ErrorHandling.ExtractExceptionInfo(ex, $"Failed moving ORIGINAL database file Source[{activeDbPath}] Target [{originalBackupPath}]"));
                            WriteActionProgressLine("Failed replacing database.");
                        }
                        
                        // If the original could not be moved, the new database stays in the temp
                        // folder and the active file is left as it was.
                        if (originalMoved)
                        {
                            var newDBMoved = false;

                            //move the new data into the original database path
                            try
                            {
                                // This move works only because the active path was freed by the
                                // move above.
                                File.Move(path, activeDbPath);
                                WriteActionProgressLine("Database replaced, please restart Sollavan.");
                                newDBMoved = true;
                            }
                            catch (System.Exception ex)
                            {
                                LogWriter.Error(ErrorHandling.ExtractExceptionInfo(ex,$"Failed moving database file Source[{path}] Target [{activeDbPath}]"));

                                WriteActionProgressLine("Failed replacing database.");
                            }

                            if (!newDBMoved)
                            {
                                //put the original database back
                                try
                                {
                                    // Anything left at the active path is deleted before
                                    // restoring, because File.Move does not overwrite.
                                    if (File.Exists(activeDbPath))
                                    {
                                        File.Delete(activeDbPath);
                                    }
                                    File.Move(originalBackupPath, activeDbPath);
                                    WriteActionProgressLine("Original database moved back.");
                                }
                                catch (System.Exception ex)
                                {
                                    LogWriter.Error(ErrorHandling.ExtractExceptionInfo(ex, $"Failed moving ORIGINAL database file BACK Source[{originalBackupPath}] Target [{activeDbPath}]"));

                                    WriteActionProgressLine("Failed putting original database back.");
                                }
                            }
                            else
                            {
                                //delete the ORIGINAL database from its backup location
                                try
                                {
                                    if (File.Exists(originalBackupPath))
                                    {
                                        File.Delete(originalBackupPath);
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    LogWriter.Error(ErrorHandling.ExtractExceptionInfo(ex,$"Failed cleaning up old corrupt database file [{originalBackupPath}]"));
                                }
                            }
                        }                                               
                    }
                    else
                    {
                        WriteActionProgressLine("Failed getting fix data.");
                    }
                }
                else
                {
                    WriteActionProgressLine("Unrecognised fix type.");
                }
            }
            else
            {
				WriteActionProgressLine("Fix not available.");
            }

            // Reached on every path, so listeners always get a Finished line.
            RaiseFixActionEvent(FixActionCode.Finished, $"Finished.{System.Environment.NewLine}");

            //show done gui update
            BackgroundJobManager.ShowJobFinished();
            //pause for a little bit so the message has a chance to be read
            BackgroundJobManager.Pause();

            // Frees the busy flag and starts the next queued job, if there is one.
            BackgroundJobManager.CleanupJob();
        }

        private static void WriteActionProgressLine(string message)
        {
            // Each progress line ends with a newline, so listeners can append lines directly.
            RaiseFixActionEvent(FixActionCode.Action, $"{message}{System.Environment.NewLine}");
        }

        private static void RaiseFixActionEvent(FixActionCode code, string message)
        {
            if (FixActionEvent != null)
            {
                FixActionEvent.Invoke(code, message);
            }
        }
    }
}
