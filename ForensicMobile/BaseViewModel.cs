namespace ForensicMobile
{
    /// <summary>
    /// Base of the list view models: title, busy and paging state, and the error event the pages
    /// show as alerts.
    /// </summary>
    public class BaseViewModel
    {
        public delegate void ErrorEventHandler(object sender, ErrorEventArgs e);

        public event ErrorEventHandler ErrorOccurred;

        public string Title { get; set; }

        public bool IsBusy { get; set; }

        public bool CanLoadMore { get; set; }

        protected virtual void OnErrorOccurred(string errorMessage)
        {
            ErrorEventHandler handler = ErrorOccurred;
            if (handler != null)
                handler(this, new ErrorEventArgs(errorMessage));
        }
    }
}
