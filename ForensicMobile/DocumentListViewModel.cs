/*
 * Loads documents from the API one page at a time into an observable collection that the list page
 * binds to. A load starts a background HTTP request. Its callback parses the JSON result and hands
 * the page to the main thread, which appends it and raises DocumentsLoaded; a failure goes to
 * OnErrorOccurred instead. IsBusy stops loads from overlapping and is cleared on the main thread
 * once a request ends. Calling SetFirstPage and then clearing Documents restarts from page one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.IO;
using System.Text;
using Forensic.Common;
using Newtonsoft.Json;

using Xamarin.Forms;

namespace ForensicMobile
{
    /// <summary>
    /// Carries the message shown to the user when a load fails.
    /// </summary>
    public class ErrorEventArgs
    {
        public ErrorEventArgs(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }
    public string ErrorMessage { get; set; }
    }

    public class DocumentListViewModel : BaseViewModel
    {
        public event EventHandler DocumentsLoaded;

        /// <summary>
        /// Count of pages already appended; the next request asks for pageCurrent + 1.
        /// </summary>
        private int pageCurrent;
        const int itemsPerPage = 5;

        public DocumentListViewModel()
        {
            Title = "Documents list";
            Documents = new ObservableCollection<DocumentoXAccount>();
            pageCurrent = 0;
        }

        public ObservableCollection<DocumentoXAccount> Documents { get; set; }


        Command loadDocsCommand;

        public Command LoadDocsCommand
        {
            get
            {
                // Created once and cached; its can-execute returns false while a load is running.
                return loadDocsCommand ?? (loadDocsCommand = new Command(() => ExecuteLoadDocsCommand(), () =>
                {
                    return !IsBusy;
                }));
            }
        }

        public void ExecuteLoadDocsCommand()
        {
            // Checked again here because the method is public and can be called directly, not only
            // through the command.
            if (IsBusy)
                return;
            IsBusy = true;
            // Lets bound controls query can-execute again, which now returns false.
            LoadDocsCommand.ChangeCanExecute();

            try
            {
                // API pages start at 1: with pageCurrent 0 the first call asks for page 1 with
                // limit 5.
                HttpWebRequest reqDocList = Utils.GetApiDocumentsRequest(pageCurrent + 1, itemsPerPage);
                reqDocList.BeginGetResponse(new AsyncCallback(onEndGetData), reqDocList);
            }
            catch
            {
                // Only errors raised while building or starting the request land here; the
                // response itself is handled in onEndGetData.
                OnErrorOccurred("Unable to load documents.");
                IsBusy = false;
                LoadDocsCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Completes the asynchronous documents request and binds the received page
        /// </summary>
        /// <param name="result"></param>
        void onEndGetData(IAsyncResult result)
        {
            try
            {
                // Runs on a background thread, so every change that reaches the UI below is
                // marshalled with Device.BeginInvokeOnMainThread.
                var response = (result.AsyncState as HttpWebRequest).EndGetResponse(result) as HttpWebResponse;
                if (response != null)
                {

                    string json;
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        json = reader.ReadToEnd();
                    }
                    // display results, need to deserialize JSON string & model
                    ApiResult<List<DocumentoXAccount>> apiResult = JsonConvert.DeserializeObject<ApiResult<List<DocumentoXAccount>>>(json);
                    // Any result other than ERROR is treated as success, and its Object holds the
                    // page.
                    if (apiResult.ApiMessageType != ApiMessageType.ERROR)
                    {
                        List<DocumentoXAccount> docList = apiResult.Object;
                        Device.BeginInvokeOnMainThread(() => HideLoadingAndDataBind(docList));
                    }
                    else
                    {
                        throw new Exception(apiResult.Message);
                    }
                }
                else
                {
                    throw new Exception("Connection error");
                }
                
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() => OnErrorOccurred(ex.Message));
            }
            finally
            {
                // After the page or the error, on the main thread, where the list is bound.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                    LoadDocsCommand.ChangeCanExecute();
                });
            }
        }
                
        private void HideLoadingAndDataBind(List<DocumentoXAccount> list)
        {
            // Counted even for a null list, so the next request moves on. Example: 3 items with
            // limit 5 append 3 rows and set CanLoadMore false, telling the page there is nothing
            // more to fetch.
            pageCurrent++;
            if (list != null)
            {
                foreach (DocumentoXAccount d in list)
                {
                    Documents.Add(d);
                }
                if (list.Count < itemsPerPage)
                {
                    CanLoadMore = false;
                }
            }
            else
            {
                CanLoadMore = false;
            }
            OnDocumentsLoaded(new EventArgs());
        }


        protected virtual void OnDocumentsLoaded(EventArgs e)
        {
            EventHandler handler = DocumentsLoaded;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Only resets paging; the caller clears Documents itself, as RefreshList does.
        /// </summary>
        public void SetFirstPage()
        {
            pageCurrent = 0;
            CanLoadMore = true;
        }
    }
}
