/*
 * Runs one background job at a time on a new thread. State is kept in static fields: a processing
 * flag, a stop-request flag, the job name and a queue. A StartJob call marks the manager busy,
 * pushes the job's text to the GUI through UpdateGUIEvent and starts the thread. StartOrQueueJob
 * queues the job instead while one is running. A job must end with FinishJob or CleanupJob,
 * because only CleanupJob clears the busy flag and starts the next queued job. Cancelling works by
 * request: MarkToStop sets a flag that a job can poll through StopIsPending.
 */
using System.Collections.Generic;
using System.Threading;
using APICommon;

namespace Core
{
    /// <summary>
    /// Holds what a StartJob call needs, so a queued job can be started later with the same name,
    /// message and cancel setting.
    /// </summary>
    class QueuedBackgroundJob
    {
        public string Name;
        public string Message;
        public bool ShowCancelButton;
        public ThreadStart JobThread;
    }

    public class BackgroundJobManager
    {
        /// <summary>
        /// Default length of Pause, which gives a finish message time to be read before cleanup
        /// clears it.
        /// </summary>
        private const int FinishMessagePauseMilliseconds = 2000;

        private const int MaxWaitSecondsForJobToFinish = 60;

        /// <summary>
        /// The single busy marker behind every IsProcessing check. StartJob sets it and only the
        /// cleanup methods clear it.
        /// </summary>
        private static bool _jobProcessing; //flag to track state


        public delegate MessageResult ShowMessageEventHandler(string title, string message, MessageType messageType, MessageButtons messageButtons);
        public static event ShowMessageEventHandler ShowMessageEvent; 

        public delegate void UpdateGUIEventHandler(string jobMessage, int progressAmount, bool showCancelButton);
        public static event UpdateGUIEventHandler UpdateGUIEvent;
        
        public static Thread ActiveJob;

        private static bool _stopThread;

        public static string BusyMessage = "Sollavan is busy, please wait for the current job to finish or cancel it";

        public static string JobName = "";

        private static Queue<QueuedBackgroundJob> JobQueue = new Queue<QueuedBackgroundJob>();

        /// <summary>
        /// Unlike the other named overload, this one always shows the cancel button.
        /// </summary>
        public static Thread StartJob(ThreadStart oJob, string sJobName)
        {
            _jobProcessing = true;
            _stopThread = false;
            JobName = sJobName;

            UpdateGUIForJobState(sJobName, 0, true);

            ActiveJob = new Thread(oJob);
            ActiveJob.Start();

            return ActiveJob;
        }

        /// <summary>
        /// An unnamed job with no cancel button, which sends an empty message to the GUI.
        /// </summary>
        public static Thread StartJob(ThreadStart oJob)
        {
            return StartJob(oJob, "", false);
        }

        /// <summary>
        /// Returns null when the job is queued. That job starts only when CleanupJob runs for the
        /// current one.
        /// </summary>
        public static Thread StartOrQueueJob(ThreadStart oJob, string sJobName, string jobMessage, bool bShowCancelButton)
        {
            if (IsProcessing(false))
            {
                //create a queued job
                var qj = new QueuedBackgroundJob();
                qj.Name = sJobName;
                qj.Message = jobMessage;
                qj.ShowCancelButton = bShowCancelButton;
                qj.JobThread = oJob;

                //queue it
                JobQueue.Enqueue(qj);

                //up to the caller to know that the job hasnt been created yet
                return null;
            }

            return StartJob(oJob, sJobName, jobMessage, bShowCancelButton);
        }

        public static Thread StartJob(ThreadStart oJob, string sJobName, bool bShowCancelButton)
        {
            _jobProcessing = true;
            _stopThread = false;
            JobName = sJobName;

            UpdateGUIForJobState(sJobName, 0, bShowCancelButton);

            ActiveJob = new Thread(oJob);
            ActiveJob.Start();

            return ActiveJob;
        }

        /// <summary>
        /// The GUI shows jobMessage while JobName keeps sJobName, so the name and the displayed
        /// text can differ.
        /// </summary>
        public static Thread StartJob(ThreadStart oJob, string sJobName, string jobMessage, bool bShowCancelButton)
        {
            _jobProcessing = true;
            _stopThread = false;
            JobName = sJobName;

            //show the jobs message not the jobname
            UpdateGUIForJobState(jobMessage, 0, bShowCancelButton);

            ActiveJob = new Thread(oJob);
            ActiveJob.Start();
            
            return ActiveJob;
        }

        public static bool StopIsPending()
        {
            return _stopThread;
        }

        public static void ShowJobFinished()
        {
            // Nothing is shown once the busy flag is cleared, so this must come before cleanup.
            if (_jobProcessing)
            {
                UpdateGUIForJobState("Done", 100, false);
            }
        }

        public static void UpdateGUIForJobState(string sMessage, int iProgressAmount, bool bShowCancelJobButton) 
        {
            if (UpdateGUIEvent != null)
            {
                UpdateGUIEvent(sMessage, iProgressAmount, bShowCancelJobButton);
            }

        }

        public static void UpdateGUIForJobState(string sMessage, int iProgressAmount)
        {
            UpdateGUIForJobState(sMessage, iProgressAmount, false);
        }

        public static void Pause()
        {
            Pause(FinishMessagePauseMilliseconds);
        }

        public static void Pause(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        public static bool IsProcessing(bool showIsBusyMessage)
        {
            // Both operands are plain bools, so the message is shown only when a job is running
            // and the caller asked for it.
            if (_jobProcessing & showIsBusyMessage)
            {
                //job is already running, so display the message
                ShowBusyMessageBox();

                return true;
            }

            return (_jobProcessing); 
        }

        public static bool IsProcessing()
        {
            return IsProcessing(false);
        }

        public static bool IsProcessing(string busyMessage)
        {
            // Unlike the bool overload, this one always shows the given message when a job is
            // running.
            if (_jobProcessing)
            {
                //job is already running, so display the message
                ShowBusyMessage(busyMessage);

                return true;
            }

            return (_jobProcessing);
        }

        public static void ShowBusyMessageBox()
        {
            ShowBusyMessage(BusyMessage);
        }

        public static void ShowBusyMessage(string message)
        {
            if(ShowMessageEvent != null)
                ShowMessageEvent("Sollavan", message, MessageType.Exclamation, MessageButtons.Ok);
        }

        public static void MarkToStop()
        {
            // This only sets a flag. The job thread keeps running until it checks StopIsPending
            // and returns.
            _stopThread = true;
        }

        public static void CleanupJob()
        {
            CleanupJobNoMessage();

            // Clears the GUI text and progress, so any earlier Done message disappears here unless
            // the job paused first.
            UpdateGUIForJobState("", 0, false);

            //try to start next thread up
            TakeJobFromQueue();
        }

        /// <summary>
        /// Clears the busy state without touching the GUI or the queue. A job queued behind this
        /// one is not started by this call.
        /// </summary>
        public static void CleanupJobNoMessage()
        {
            _jobProcessing = false;
            _stopThread = false;

            ActiveJob = null;

            JobName = "";
        }

        private static void TakeJobFromQueue()
        {
            // Starts at most one queued job. Later ones wait for that job's own cleanup.
            if (JobQueue.Count > 0)
            {
                var job = JobQueue.Dequeue();

                if (job != null)
                {
                    StartJob(job.JobThread, job.Name, job.Message, job.ShowCancelButton); 
                } 
            }
        }

        public static void FinishJob()
        {
            // Done is shown and then cleared at once by CleanupJob, because nothing pauses in
            // between.
            ShowJobFinished();
            CleanupJob();
        }
    }
}
