// Stand-in for the document portal's server: the web API that Utils, the pages and
// Download_Android call, kept in memory, with the catalogue read from a folder.
// Billing is not rebuilt: nothing the app does marks a document paid; only RecordPurchase does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Forensic.Common;
using Newtonsoft.Json;

namespace Forensic.Server
{
    public class PortalServer
    {
        class Account
        {
            public Customer Customer;
            public string Code;
            public string Token;
            public HashSet<Guid> Bought = new HashSet<Guid>();
        }

        readonly string folder;
        readonly List<DocumentoXAccount> catalogue;
        readonly List<Account> accounts = new List<Account>();
        readonly HttpListener listener = new HttpListener();

        /// <summary>For a test's own call: replies go in chunks with no length, as a server may send them.</summary>
        public bool Chunked { get; set; }

        /// <summary>The devices' push registration ids.</summary>
        public HashSet<string> Registrations { get; } = new HashSet<string>();

        public PortalServer(string catalogueFolder)
        {
            folder = catalogueFolder;
            catalogue = JsonConvert.DeserializeObject<List<DocumentoXAccount>>(File.ReadAllText(Path.Combine(folder, "catalogue.json")));
            foreach (var doc in catalogue)
                doc.DocGUID = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(doc.Nome)));
        }

        public IReadOnlyList<DocumentoXAccount> Catalogue => catalogue;

        /// <summary>Listens on 127.0.0.1 and returns the API's base address.</summary>
        public string Start(int port)
        {
            listener.Prefixes.Add($"http://127.0.0.1:{port}/api/");
            listener.Start();
            listener.BeginGetContext(OnContext, null);
            return $"http://127.0.0.1:{port}/api";
        }

        public void Stop() => listener.Close();

        /// <summary>The checkout's part, for a test's own call: the account of this token owns the document.</summary>
        public void RecordPurchase(string token, Guid docId)
        {
            lock (accounts)
                accounts.First(a => a.Token == token).Bought.Add(docId);
        }

        /// <summary>The code sent to this address, as the confirmation e-mail would carry it.</summary>
        public string CodeSentTo(string email)
        {
            lock (accounts)
                return accounts.Last(a => a.Customer.IndirizzoEmail == email).Code;
        }

        void OnContext(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(ar);
                listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return; // stopped
            }
            try
            {
                lock (accounts)
                    Handle(context.Request, context.Response);
            }
            catch (Exception ex)
            {
                Reply(context.Response, new ApiResult(ApiMessageType.ERROR, ex.Message));
            }
        }

        void Handle(HttpListenerRequest req, HttpListenerResponse resp)
        {
            string route = req.Url.AbsolutePath.Substring("/api/".Length).Trim('/') + " " + req.HttpMethod;
            string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
            string id = req.QueryString["id"];
            Account account = accounts.FirstOrDefault(a => a.Token != null && a.Token == req.QueryString["token"]);
            switch (route)
            {
                case "customer POST":
                    Reply(resp, Register(JsonConvert.DeserializeObject<Customer>(body)));
                    return;
                case "confirm POST":
                    Reply(resp, Confirm(JsonConvert.DeserializeObject<Customer>(body)));
                    return;
                case "notification POST":
                    var info = JsonConvert.DeserializeObject<NotificationInfo>(body);
                    if (info.UnRegister)
                        Registrations.Remove(info.RegistrationId);
                    else
                        Registrations.Add(info.RegistrationId);
                    Console.WriteLine($"Device {(info.UnRegister ? "unregistered" : "registered")}: {info.RegistrationId}");
                    Reply(resp, new ApiResult(ApiMessageType.INFO));
                    return;
            }
            if (account == null)
            {
                Reply(resp, new ApiResult(ApiMessageType.ERROR, "Invalid token"));
                return;
            }
            DocumentoXAccount doc = id == null ? null : catalogue.FirstOrDefault(d => d.DocGUID.ToString() == id);
            if (id != null && doc == null)
            {
                Reply(resp, new ApiResult(ApiMessageType.ERROR, "Document not found"), HttpStatusCode.NotFound);
                return;
            }
            switch (route)
            {
                case "docs GET" when doc == null:
                    int page = int.Parse(req.QueryString["page"]), limit = int.Parse(req.QueryString["limit"]);
                    var list = catalogue.Skip((page - 1) * limit).Take(limit).Select(d => ForAccount(d, account)).ToList();
                    Reply(resp, new ApiResult<List<DocumentoXAccount>>(ApiMessageType.INFO, list));
                    return;
                case "docs GET":
                    if (ForAccount(doc, account).Id_Account == 0 && doc.Importo > 0)
                    {
                        Reply(resp, new ApiResult(ApiMessageType.ERROR, "Document not bought"), HttpStatusCode.Forbidden);
                        return;
                    }
                    Send(resp, File.ReadAllBytes(Path.Combine(folder, doc.Nome)), "application/pdf", HttpStatusCode.OK);
                    return;
                case "confirm GET":
                    Reply(resp, new ApiResult<DocumentoXAccount>(ApiMessageType.INFO, ForAccount(doc, account)));
                    return;
                case "customer GET":
                    Reply(resp, new ApiResult<string>(ApiMessageType.INFO, "EC-" + Guid.NewGuid().ToString("N")));
                    return;
            }
            Reply(resp, new ApiResult(ApiMessageType.ERROR, "Unknown call"), HttpStatusCode.NotFound);
        }

        ApiResult Register(Customer c)
        {
            if (string.IsNullOrWhiteSpace(c.Nome) || string.IsNullOrWhiteSpace(c.Cognome) || string.IsNullOrWhiteSpace(c.IndirizzoEmail))
                return new ApiResult(ApiMessageType.ERROR, "All fields are required");
            var account = new Account { Customer = c, Code = PasswordProvider.GeneraPassword() };
            c.Id_Account = accounts.Count + 1;
            c.Password = string.Empty;
            accounts.Add(account);
            Console.WriteLine($"Confirmation code for {c.IndirizzoEmail}: {account.Code}");
            return new ApiResult<Customer>(ApiMessageType.INFO, c);
        }

        ApiResult Confirm(Customer c)
        {
            string code;
            try { code = PasswordProvider.Decrypt(c.Password); }
            catch (Exception) { code = null; }
            var account = accounts.FirstOrDefault(a => a.Token == null && a.Code == code);
            if (account == null)
                return new ApiResult(ApiMessageType.ERROR, "Invalid confirmation code");
            account.Token = Guid.NewGuid().ToString("N");
            return new ApiResult<string>(ApiMessageType.INFO, account.Token);
        }

        static DocumentoXAccount ForAccount(DocumentoXAccount d, Account account)
        {
            bool owns = account.Bought.Contains(d.DocGUID);
            return new DocumentoXAccount
            {
                DocGUID = d.DocGUID, Titolo = d.Titolo, Descrizione = d.Descrizione, Nome = d.Nome, Importo = d.Importo,
                Id_Account = owns ? account.Customer.Id_Account : 0,
                DataAcquisto = owns ? DateTime.Today : (DateTime?)null
            };
        }

        void Reply(HttpListenerResponse resp, ApiResult result, HttpStatusCode status = HttpStatusCode.OK)
        {
            Send(resp, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result)), "application/json", status);
        }

        void Send(HttpListenerResponse resp, byte[] data, string contentType, HttpStatusCode status)
        {
            resp.StatusCode = (int)status;
            resp.ContentType = contentType;
            if (Chunked)
                resp.SendChunked = true;
            else
                resp.ContentLength64 = data.Length;
            resp.OutputStream.Write(data, 0, data.Length);
            resp.Close();
        }
    }
}
