/*
 * Holds the action, title, URL, target frame, post data and headers that describe one web dialog
 * request, as plain settable properties.
 */
namespace Core.WebDialog
{
    /// <summary>
    /// Helper class
    /// </summary>
    public class WebDialogSpec
    {
        public WebDialogSpec()
        {

        }

        public WebDialogActions Action { get; set; }
        public string Title { get; set; }
        public string URL { get; set; }
        public string TargetFrame { get; set; }
        public string PostData { get; set; }
        public string Headers { get; set; }
    }
}
