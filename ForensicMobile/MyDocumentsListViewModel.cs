using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Linq;
using System.Net;
using System.IO;
using System.Resources;
using Forensic.Common;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ForensicMobile
{
    /// <summary>
    /// View model for the documents list, filled either from the local store or from the paged web
    /// service.
    /// </summary>
    public class MyDocumentsListViewModel : BaseViewModel
    {
        int pageCurrent;
        /// <summary>
        /// Page size for the service; a page shorter than this ends the paging.
        /// </summary>
        const int itemsPerPage = 5;

        public MyDocumentsListViewModel()
        {
            this.Title = "My Documents";
            this.Documents = new ObservableCollection<UIUserFile>();
            this.pageCurrent = 0;
        }
        /// <summary>
        /// Propiedad de binding para los Documentos.
        /// </summary>
        public ObservableCollection<UIUserFile> Documents { get; set; }

        #region Fetch Documents Command

        Command loadDocsCommand;
        /// <summary>
        /// Comando de carga de los documentos
        /// </summary>
        public Command LoadDocsCommand
        {
            get
            {
                // Created once, so ChangeCanExecute always acts on the same command instance.
                return loadDocsCommand ??
                        (loadDocsCommand = new Command(() => ExecuteLoadDocsCommand(), () => { return !IsBusy; }));
            }
        }

        /// <summary>
        /// Ejecuta el comando, obteniendo la información de los documentos paginados
        /// </summary>
        public void ExecuteLoadDocsCommand()
        {
            if (this.IsBusy)
                return;

            this.IsBusy = true;
            this.LoadDocsCommand.ChangeCanExecute();

            try
            {
                // Pages are 1-based: after SetFirstPage sets 0, the first request asks for page 1.
                var request = Utils.GetApiDocumentsRequest(this.pageCurrent + 1, MyDocumentsListViewModel.itemsPerPage);
                // Only starts the request. The response arrives later in onEndGetData, so IsBusy
                // stays set until the page or the error is handled on the main thread.
                request.BeginGetResponse(new AsyncCallback(this.onEndGetData), request);
            }
            catch
            {
                this.OnErrorOccurred("Unable to load documents.");
                this.IsBusy = false;
                this.LoadDocsCommand.ChangeCanExecute();
            }
        }


        /// <summary>
        /// Runs when the request completes. An "ERROR" result or a missing response is turned into
        /// an exception, so every failure reaches OnErrorOccurred.
        /// </summary>
        private void onEndGetData(IAsyncResult result)
        {
            try
            {
                HttpWebRequest request = result.AsyncState as HttpWebRequest;

                HttpWebResponse response = request.EndGetResponse(result) as HttpWebResponse;
                if (response != null)
                {
                    string strJson;
                    using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        strJson = reader.ReadToEnd();
                    }
                    var apiResult = JsonConvert.DeserializeObject<ApiResult<List<DocumentoXAccount>>>(strJson);

                    if (apiResult.ApiMessageType != ApiMessageType.ERROR)
                    {
                        var list = apiResult.Object;
                        Device.BeginInvokeOnMainThread(() => this.HideLoadingAndDataBind(list));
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
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.IsBusy = false;
                    this.LoadDocsCommand.ChangeCanExecute();
                    this.OnErrorOccurred(ex.Message);
                });
            }
        }


        /// <summary>
        /// Toma los datos de la lista recibida y los agranda en la grilla
        /// </summary>
        /// <param name="list">Lista de documentos.</param>
        private void HideLoadingAndDataBind(List<DocumentoXAccount> list)
        {
            // Runs on the main thread once the page is in, so the next one may be asked for.
            this.pageCurrent += 1;
            this.IsBusy = false;
            this.LoadDocsCommand.ChangeCanExecute();

            if (list != null)
            {
                foreach (var doc in list)
                {
                    // Entries with no positive Id_Account are skipped, but they still count toward
                    // the page size check below.
                    if (doc.Id_Account > 0)
                    {
                        Documents.Add(new UIUserFile(doc));
                    }
                }

                // For example, 3 items on a 5-item page mean this was the last page; a full page
                // of 5 leaves CanLoadMore set.
                if (list.Count < MyDocumentsListViewModel.itemsPerPage)
                {
                    this.CanLoadMore = false;
                }
            }
            else
            {
                this.CanLoadMore = false;
            }

            this.OnDocumentsLoaded(new EventArgs());

            // Requests the next page, chaining one request per page until a short or null page
            // arrives.
            if (this.CanLoadMore)
            {
                // Intenta volver a cargar en caso de que aun tenga resultados
                this.LoadDocsCommand.Execute(null);
            }
        }
        #endregion

        /// <summary>
        /// Eventhandler para saber cuando termina la carga de docs
        /// </summary>
        public event EventHandler DocumentsLoaded;

        /// <summary>
        /// Invocador del eventhandler DocumentsLoaded
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnDocumentsLoaded(EventArgs e)
        {
            EventHandler handler = DocumentsLoaded;
            if (handler != null)
            {
                handler(this, e);
            }
        }


        /// <summary>
        /// Must run before a fresh load so paging restarts at page 1 and further pages are allowed
        /// again.
        /// </summary>
        public void SetFirstPage()
        {
            this.pageCurrent = 0;
            this.CanLoadMore = true;
        }

        /// <summary>
        /// Replaces the list with the files from the device database; called each time the page
        /// appears.
        /// </summary>
        public void LoadLocalData ()
        {
            Documents.Clear();
            IDbManager instance = DependencyService.Get<IDbManager>();
            try
            {
                var files = instance.GetFiles();
                this.HideLoadingAndShowList(files.ToList());
            }
            catch (Exception ex)
            {
                this.OnErrorOccurred(ex.Message);
            }
        }

        private void HideLoadingAndShowList(List<UIUserFile> list)
        {
            if (list != null)
            {
                foreach (var doc in list)
                {
                    Documents.Add(doc);
                }
            }
        }
    }
}
