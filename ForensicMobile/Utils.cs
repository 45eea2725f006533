/*
 * Static helpers shared by the pages: choosing the start page from the stored user state, the menu
 * items, and building token-carrying HttpWebRequests against a cached API base URL. Instance
 * methods send a customer or notification object as a JSON body asynchronously. Once the body is
 * written they raise RequestCompleted with the request, so the subscriber fetches the response
 * itself. The user token is read from the IDbManager service on every call.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

using Xamarin.Forms;

using Forensic.Common;

using Newtonsoft.Json;
using System.IO;

namespace ForensicMobile
{
    public class Utils
    {
        #region pages
        public Utils ()
        {
        }

        private static string _apiBaseUrl = null;
        /// <summary>
        /// NuovoAccount goes to registration and Registrato to confirmation; any other state opens
        /// the main menu shell with the user data.
        /// </summary>
        static public Page GetStartPage()
        {
            Page page;
            var db = DependencyService.Get<IDbManager>();
            UserData data = db.GetUserData();
            switch (data.Stato)
            {
                case (int)UserStato.NuovoAccount: page = new RegistrationPage();
                    break;
                case (int)UserStato.Registrato: page = new ConfirmPage();
                    break;
                default: page = new AppMasterPage(data);
                    break;
            }
            return page;
        }

        //define the menu for the customer
        static public List<MenuItem> GetMenuItems()
        {
            // The texts matter: AppMasterPage routes on whether the selected text contains "All".
            List<MenuItem> list = new List<MenuItem>();

            list.Add(new MenuItem() {Text = "All Documents"});

            list.Add(new MenuItem() { Text = "My Documents" });

            return list;
        }

        #endregion

        #region API async Ms Function

        public delegate void RequestEventHandler(object sender, RequestEventsArgs e);
        

        /// <summary>
        /// Raised from the request-stream callback, after the body is written but before any
        /// response is read.
        /// </summary>
        public event RequestEventHandler RequestCompleted;

        protected virtual void OnRequestCompleted(RequestEventsArgs e)
        {
            RequestEventHandler handler = RequestCompleted;
            if (handler != null)
                handler(this, e);
        }


        public void BeginCustomerApiRequest(string baseCall, string httpMethod, Customer customer)
        {
            string url = string.Format("{0}/{1}",GetApiBaseUrl(),baseCall);
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Method = httpMethod;
            request.ContentType = "application/json";
            // The callback unpacks this array by position: index 0 is the request, index 1 the
            // body object.
            object[] state = new object[2];
            state[0] = request;
            state[1] = customer;
            request.BeginGetRequestStream(new AsyncCallback(onGetRequestStreamCompleted),state );
        }

        //utility
        protected void onGetRequestStreamCompleted(IAsyncResult result)
        {
            object[] objs = (object[])result.AsyncState;
            Customer customer = objs[1] as Customer;
            HttpWebRequest myReq = objs[0] as HttpWebRequest;
                // Serialized with Json.NET defaults and sent as UTF-8, matching the JSON content
                // type set on the request.
                string jsonStr = JsonConvert.SerializeObject(customer);
                byte[] jsonEncoded = Encoding.UTF8.GetBytes(jsonStr);
                Stream myreqstream = myReq.EndGetRequestStream(result);
                myreqstream.Write(jsonEncoded, 0, jsonEncoded.Length);
                myreqstream.Flush();
                // The body stream must be closed before the event's subscriber can fetch the
                // request's response.
                myreqstream.Close();
            OnRequestCompleted(new RequestEventsArgs(myReq));
        }

        public static string GetApiBaseUrl()
        {
            // The base URL is resolved once and kept in the static field; the FORENSIC_API_URL
            // environment variable wins over the built-in default.
            if(string.IsNullOrEmpty(_apiBaseUrl))
            {
                _apiBaseUrl = Environment.GetEnvironmentVariable("FORENSIC_API_URL") ?? "https://www.docs-portal.example/api";
            }
            return _apiBaseUrl;
        }

        public static string Token()
        {
            // Read from the local store on each call, so a new token is picked up without
            // restarting.
            var db = DependencyService.Get<IDbManager>();
            UserData user = db.GetUserData();
            return user.Token;
        }

        

        /// <summary>
        /// use to link the xamarin device with gcm /apn using the gcm ids
        /// </summary>
        public void UpdateDeviceRegistration(NotificationInfo nInfo)
        {
            // Same pattern as BeginCustomerApiRequest, but always a POST to the notification call.
            string url = string.Format("{0}/{1}", GetApiBaseUrl(), ApiBaseCall.NOTIFICATION);
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Method = ApiMethod.POST;
            request.ContentType = "application/json";
            object[] state = new object[2];
            state[0] = request;
            state[1] = nInfo;
            request.BeginGetRequestStream(new AsyncCallback(onGetRegistrationStreamCompleted), state);
        }

        protected void onGetRegistrationStreamCompleted(IAsyncResult result)
        {
            object[] objs = (object[])result.AsyncState;
            NotificationInfo nInfo = objs[1] as NotificationInfo;
            HttpWebRequest myReq = objs[0] as HttpWebRequest;
            
            string jsonStr = JsonConvert.SerializeObject(nInfo);
            byte[] jsonEncoded = Encoding.UTF8.GetBytes(jsonStr);
            Stream myreqstream = myReq.EndGetRequestStream(result);
            myreqstream.Write(jsonEncoded, 0, jsonEncoded.Length);
            myreqstream.Flush();
            myreqstream.Close();
            OnRequestCompleted(new RequestEventsArgs(myReq));
        }

        #endregion

        #region new API base
        ///<summary>
        ///Create HttpWebRequest with token
        ///</summary>
        public static HttpWebRequest GetApiRequest(string baseCall, string httpMethod, string id)
        {
            // Example: baseCall "docs", token "a b" and id "7" give "{base}/docs?token=a+b&id=7";
            // the token is URL-encoded, and the id is appended as given.
            string tok = Token();
            string url = string.Format("{0}/{1}?token={2}", GetApiBaseUrl(), baseCall, WebUtility.UrlEncode(tok));
            if (!string.IsNullOrEmpty(id))
            {
                url = string.Format("{0}&id={1}", url, id);
            }
            HttpWebRequest request = WebRequest.CreateHttp(url);
            request.Method = httpMethod;
            return request;
        }
        #endregion

        /// <summary>
        /// Create the requst object to get docs list
        /// </summary>
        /// <param name="page">page number</param>
        /// <param name="limit">items per page</param>
        /// <returns></returns>
        public static HttpWebRequest GetApiDocumentsRequest(int page, int limit)
        {
            string tok = Token();
            // Example: page 2 and limit 5 give "...?token=...&page=2&limit=5"; the list view model
            // passes pageCurrent + 1, so pages start at 1.
            string url = string.Format("{0}/{1}?token={2}&page={3}&limit={4}", GetApiBaseUrl(),ApiBaseCall.DOCUMENTS, WebUtility.UrlEncode(tok),page,limit);
            
            HttpWebRequest request = WebRequest.CreateHttp(url);
            request.Method = ApiMethod.GET;
            return request;
        }
    }

    /// <summary>
    /// Passes the request whose body was written, so the handler can ask for its response.
    /// </summary>
    public  class RequestEventsArgs : EventArgs
    {
        public HttpWebRequest HttpRequest { get; set; }

        public RequestEventsArgs(HttpWebRequest request)
        {
            HttpRequest = request;
        }
    }
}
