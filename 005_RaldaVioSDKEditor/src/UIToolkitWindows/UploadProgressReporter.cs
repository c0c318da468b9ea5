/*
 * Keeps the Unity editor's background progress task and a popup window in step for one long build
 * and upload run. Start opens the task and the window and listens for editor focus changes.
 * StartStage, Report and SetStatus then update both views, and Finish removes the task and stops
 * listening. The fields keep the last title, status and progress so the window can be rebuilt
 * after it was closed. Every public call except Start and Finish does nothing unless a task is
 * running.
 */
using UnityEditor;

namespace RaldaVio.SDK.Editor.UIToolkitWindows
{
    /// <summary>
    /// Shows one progress bar and upload window for the whole build and upload pipeline.
    /// </summary>
    public class UploadProgressReporter
    {
        private const string PROGRESS_NAME = "Dorranix SDK Build & Upload";
        /// <summary>
        /// Report drops updates that come less than 0.1 seconds apart, unless progress has reached
        /// 1.
        /// </summary>
        private const double MIN_REPORT_INTERVAL_SECONDS = 0.1;
        private const int NO_PROGRESS_ID = -1;

        private string _title;
        private string _statusText;
        private bool _isStageInProgress;
        private float _lastProgress;
        private string _lastProgressText;
        private double _lastReportTime;
        /// <summary>
        /// Minus one marks that no task is running, and Progress.Start also takes it as the parent
        /// id meaning no parent.
        /// </summary>
        private int _progressId = NO_PROGRESS_ID;

        public void Start(string title, string text)
        {
            // Calling Finish first removes any earlier task and keeps the focus handler from being
            // added twice.
            Finish();
            _progressId = Progress.Start(PROGRESS_NAME, text, Progress.Options.None, NO_PROGRESS_ID);
            SetDisplayedStatus(title, text);
            WindowPopUpInfo.ShowStartUploadingProgress(title, text);
            EditorApplication.focusChanged += ReopenHiddenWindowOnEditorFocus;
        }

        private void ReopenHiddenWindowOnEditorFocus(bool hasFocus)
        {
            if (!hasFocus)
                return;

            if (WindowPopUpInfo.IsOpen)
                return;

            if (!IsStarted())
                return;

            ReopenWindow();
        }

        private void ReopenWindow()
        {
            // Outside a stage the window shows the saved status text, and inside a stage it is
            // rebuilt with the last reported progress.
            if (!_isStageInProgress)
            {
                WindowPopUpInfo.ShowStartUploadingProgress(_title, _statusText);
                return;
            }

            WindowPopUpInfo.ShowStartUploadingProgress(_title, "Restoring upload window...");
            WindowPopUpInfo.ShowUpdateUploadingProgress(_lastProgress, FormatProgress(_lastProgress), _title);
        }

        public bool TryShowWindow(string notice)
        {
            if (!IsStarted())
                return false;

            ReopenWindow();
            WindowPopUpInfo.ShowUploadingNotice(notice);
            return true;
        }

        public void Report(float progress)
        {
            if (!IsStarted())
                return;

            var progressText = FormatProgress(progress);
            var now = EditorApplication.timeSinceStartup;
            var intervalElapsed = now - _lastReportTime >= MIN_REPORT_INTERVAL_SECONDS;

            // Values that format the same, for example 0.501 and 0.504 both giving 50 percent, are
            // dropped however much time has passed.
            if (progressText == _lastProgressText)
                return;

            // A value of 1 or more skips the time limit, so the final value is always shown.
            if (!intervalElapsed && progress < 1f)
                return;

            _lastProgress = progress;
            _lastProgressText = progressText;
            _lastReportTime = now;
            Progress.Report(_progressId, progress, _title);
            WindowPopUpInfo.ShowUpdateUploadingProgress(progress, progressText, _title);
        }

        public void Finish()
        {
            if (IsStarted())
                Progress.Remove(_progressId);

            EditorApplication.focusChanged -= ReopenHiddenWindowOnEditorFocus;
            _progressId = NO_PROGRESS_ID;
            _title = null;
            _statusText = null;
            _isStageInProgress = false;
            _lastProgressText = null;
        }

        public void StartStage(string title)
        {
            if (!IsStarted())
                return;

            _title = title;
            _statusText = null;
            _isStageInProgress = true;
            _lastProgress = 0f;
            _lastProgressText = null;
            // Setting the time here means the stage's first Report is measured from the start of
            // the stage.
            _lastReportTime = EditorApplication.timeSinceStartup;
            Progress.Report(_progressId, 0f, title);
            WindowPopUpInfo.ShowResetUploadingProgress(title);
        }

        public void SetStatus(string title, string text)
        {
            if (!IsStarted())
                return;

            SetDisplayedStatus(title, text);
            // Status updates reset the task to zero and use the text as its description.
            Progress.Report(_progressId, 0f, text);
            WindowPopUpInfo.ShowUploadingStatus(title, text);
        }

        private void SetDisplayedStatus(string title, string text)
        {
            _title = title;
            _statusText = text;
            _isStageInProgress = false;
        }

        private bool IsStarted()
        {
            // The Exists check treats a task removed by something other than this class as not
            // started.
            return _progressId != NO_PROGRESS_ID && Progress.Exists(_progressId);
        }

        private string FormatProgress(float progress)
        {
            return $"Progress: {progress:P0}";
        }
    }
}
