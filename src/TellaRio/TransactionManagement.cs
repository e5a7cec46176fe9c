/*
 * Builds the payment, card, refund, history, notification and device-mapping requests as
 * name=value query strings. It encrypts each one with the caller's activation code and sends it
 * through the PlugNPlay SDK via Transaction, which returns the raw reply text. Each request method
 * then flattens the JSON reply with UtilityManager.JsonToTable and copies the keys it recognises
 * onto a fresh TransactionResponse. When the reply carries newToken, it is decrypted into
 * NewActivationCode. The fields responseData, requestData, encryptedData, key and value are shared
 * by all calls, and onResponse writes responseData from outside, so calls on one instance must not
 * overlap.
 */
using PrivoRa.POCO;
using JioMoneyWinSDK;
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Threading;
using static SystemClass.MessageClass;

namespace TellaRio
{
    public class TransactionManagement : IMPOS
    {
        Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        /// <summary>
        /// Holds the latest reply. Transaction assigns it from doTransaction and onResponse
        /// overwrites it, while the polling loops in Transaction and GetDongleId wait for it to
        /// become non-empty.
        /// </summary>
        string responseData = "";
        /// <summary>
        /// Last plaintext request built by a request method; it is copied to
        /// TransactionResponse.Request once a reply arrives.
        /// </summary>
        string requestData = "";
        UtilityManager utility = new UtilityManager();
        string encryptedData = "";
        /// <summary>
        /// key and value are scratch fields reused by every parsing loop for the current row of the
        /// reply table.
        /// </summary>
        string key = "";
        string value = "";
        private string enviournment_var;
        /// <summary>
        /// Passed as the port argument of Transaction by every request method.
        /// </summary>
        private string port = "1505";
        /// <summary>
        /// Appended as the version= pair in payment, history, refund and card requests;
        /// notification and device-mapping requests do not send it.
        /// </summary>
        private string version = "V2";

        /// <summary>
        /// Every request method replaces this with a new TransactionResponse before filling it, so
        /// an object returned earlier is not modified by the next call; GetDongleId uses its own
        /// local instead.
        /// </summary>
        TransactionResponse objResponse = new TransactionResponse();
        /// <summary>
        /// Sends an already encrypted request and returns the reply text: an empty string on
        /// exception, or whatever doTransaction returned (possibly null) when no wait applies. The
        /// amount travels in clear next to the encrypted payload.
        /// </summary>
        public string Transaction(string encryptedData, string mid, string tid, string amount, string Requesttype, string port)
        {
            // The environment name comes from env_var.txt in the working directory when it exists;
            // its whole text becomes the environment argument of doTransaction.
            if (File.Exists(@"env_var.txt"))
            {
                enviournment_var = File.ReadAllText(Directory.GetCurrentDirectory() + @"\" + @"env_var.txt");
            }
            else
            {
                // Without the file the SDK is called with PRE_PROD.
                enviournment_var = @"PRE_PROD";
            }
            try
            {
                // A new PlugNPlay is created per call, while the response hand-off below goes to
                // the shared instance returned by getInstance.
                PlugNPlay pNp = new PlugNPlay();
                responseData = pNp.doTransaction(encryptedData, mid, tid, amount, Requesttype, enviournment_var, null);
                // Only request type 1001, sent by CardTransaction, waits for a later reply; every
                // other type returns what doTransaction returned straight away.
                if (Requesttype == "1001")
                {
                    int i = 0;
                    // Hands this instance to the SDK's shared PlugNPlay instance; the loop below
                    // ends early only once onResponse has set responseData to something non-empty.
                    JioMoneyWinSDK.PlugNPlay.getInstance().onResponse(this);
                    // Polls once a second and breaks when i reaches 66, so an empty reply is
                    // returned after about 66 seconds. If doTransaction already returned text or
                    // null, the loop body never runs.
                    while (responseData == "")
                    {
                        Thread.Sleep(1000);
                        i++;
                        if (i > 65)
                        {
                            break;
                        }
                    }
                }
                return responseData;
            }
            catch (Exception ex)
            {
                // Exceptions from the SDK are reported through ErrorHandling with code 100, and
                // the empty return makes the calling method report StatusMessage Error.
                ErrorHandling(100, ex, true, ex.InnerException + @"-" + ex.Message, @"JIO Money");
                return "";
            }
        }
        /// <summary>
        /// Sets the shared reply; the polling loops in Transaction and GetDongleId stop once it is
        /// non-empty.
        /// </summary>
        public void onResponse(string response)
        {
            responseData = response;
        }
        public TransactionResponse PaymentTransaction(string mid, string tid, string activationCode, string scanData, string amount, string invoiceno, string origtxnid,
            string tipperrmission, string tipPercent, string Merchantname, string merchantmobilenumber, string merchantbusinessname, string merinstid, string merchaddress, string merchcity,
            string merchstate, string merchpin, string mercategory, string dealerid, string dealersubid, string dealername, string imei, string longitude, string latitude, string mobileid)
        {
            objResponse = new TransactionResponse();
            string requesttype = "1004"; string transactiontype = "sale";
            // The device id, location, mobile id, merchant name, number and business name and the
            // tip values that are sent are these fixed strings; the matching arguments are
            // overwritten before use.
            imei = "111111111111111"; longitude = "122.084095"; latitude = "37.422005"; mobileid = "2222222222222222222222";
            Merchantname = "businessMerchant"; merchantmobilenumber = "1234567890"; merchantbusinessname = "business"; tipperrmission = "N"; tipPercent = "4";
            // Builds the plaintext as name=value pairs joined by &, with the values inserted
            // exactly as held, requestType 1004 and transactionType sale.
            requestData = "requestType=" + requesttype + "&mid=" + mid + "&tid=" + tid + "&imei=" + imei + "&scanData=" + scanData + "&longitude=" + longitude + "&latitude=" + latitude
                + "&transactionType=" + transactiontype + "&amount=" + amount + "&mobileId=" + mobileid + "&merchantName=" + Merchantname + "&merchantMobileNumber=" + merchantmobilenumber + "&tipPerrmission=" + tipperrmission + "&merchantBusinessName=" + merchantbusinessname + "&tipPercent=" + tipPercent;

            // Adds the version, merchant, invoice, original transaction and dealer fields after
            // the first group.
            requestData = requestData + "&version="+version+"&merchantInstitutionId=" + merinstid + "&merchantAddress=" + merchaddress + "&merchantCity=" + merchcity + "&merchantState=" + merchstate + "&merchantPincode=" + merchpin +
                "&merchantCategory=" + mercategory + "&invoiceNumber=" + invoiceno + "&originatedTransactionId=" + origtxnid + "&dealerId=" + dealerid + "&dealerSubId=" + dealersubid + "&dealerName=" + dealername;

            // The trace log receives the request before encryption, tagged BarCode and the request
            // type.
            utility.LogTrace("BarCode",requesttype, "Request : " + requestData);
            // activationCode is the AES key. EnCrypt throws unless it is 16, 24 or 32 UTF-8 bytes
            // long, and this method does not catch that.
            encryptedData = utility.EnCrypt(requestData, activationCode);
            // Request type 1004 is not the polled type, so the reply comes straight from
            // doTransaction.
            responseData = Transaction(encryptedData, mid, tid, amount, requesttype, port);
            // A null, empty or whitespace reply yields StatusMessage Error with an empty
            // StatusCode, and Request, Response and NewActivationCode stay unset.
            if (string.IsNullOrWhiteSpace(responseData))
            {
                objResponse.StatusMessage = "Error";
                objResponse.StatusCode = "";

            }
            else
            {
                // Flattens the JSON reply into Key/Value rows. A reply that fails to parse gives a
                // table with no rows, so every field stays unset instead of an exception being
                // thrown.
                var resp = utility.JsonToTable(responseData);
                foreach (DataRow dr in resp.Rows)
                {
                    key = dr["Key"].ToString();
                    value = dr["Value"].ToString();
                    // Keys match case-sensitively and unknown keys are ignored. If a key appears
                    // more than once in the flattened reply, the last row wins. AuthCode is
                    // capitalised here, unlike authCode in the history reply.
                    switch (key)
                    {
                        case "StatusCode":
                            objResponse.StatusCode = value;
                            break;
                        case "StatusMessage":
                            objResponse.StatusMessage = value;
                            break;
                        case "responseCode":
                            objResponse.ResponseCode = value;
                            break;
                        case "dealerId":
                            objResponse.DealerId = value;
                            break;
                        case "cardHolderName":
                            objResponse.CardHolderName = value;
                            break;
                        case "invoiceNumber":
                            objResponse.InvoiceNumber = value;
                            break;
                        case "dealerSubId":
                            objResponse.DealerSubId = value;
                            break;
                        case "MID":
                            objResponse.Mid = value;
                            break;
                        case "pinEncryptKey":
                            objResponse.PinEncryptKey = value;
                            break;
                        case "txnId":
                            objResponse.TxnId = value;
                            break;
                        case "transactionDateTime":
                            objResponse.TransactionDateTime = value;
                            break;
                        case "message":
                            objResponse.Message = value;
                            break;
                        case "rrefNo":
                            objResponse.Rrefno = value;
                            break;
                        case "AuthCode":
                            objResponse.AuthCode = value;
                            break;
                        case "signatureRequired":
                            objResponse.SignatureRequired = value;
                            break;
                        case "originatedTransactionId":
                            objResponse.OriginatedTransactionId = value;
                            break;
                        case "pinBlock":
                            objResponse.PinBlock = value;
                            break;
                        case "issuerData":
                            objResponse.IssuerData = value;
                            break;
                        case "newToken":
                            objResponse.NewToken = value;
                            break;
                    }
                }
                // Request and Response are recorded only when a reply was received.
                objResponse.Request = requestData;
                objResponse.Response = responseData;

                // A newToken in the reply is decrypted with the same activationCode used for this
                // request, and the result, stripped of NUL characters, becomes NewActivationCode.
                if (!String.IsNullOrWhiteSpace(objResponse.NewToken))
                {
                    objResponse.NewActivationCode = utility.gettoken(objResponse.NewToken, activationCode);
                }

            }
            return objResponse;
        }

        /// <summary>
        /// Queries past transactions. Besides the top-level status fields, it rebuilds a list of
        /// transaction entries from the flattened rows.
        /// </summary>
        public TransactionResponse HistoryTransaction(string mid, string tid, string activationCode, string fromdate, string todate, string pageoffset, string txnrefnum, string transType, string cardNumber, string transStatus, string origtxnid)
        {
            objResponse = new TransactionResponse();

            string requesttype = "1003";
            // Per-entry accumulators: each row belonging to a listed transaction fills one of
            // these until the entry is emitted.
            string CustomerName = "", CustId = "", AuthCode = "", TransactionAmount = "", TransClass = ""
              , Status = "", InvoiceNumber = "", IssuerInstitution = "", Date = "", CardType = "", MasBatchId = "", Time = "", RrefNo = "", TransType = "", PrimaryKey = "", TransactionDisposition = ""
              , Transid = "", TransCardNumber = "";
            // Filter fields (date range, page offset, reference number, type, card number, status)
            // are sent as given, including empty ones.
            requestData = "requestType=" + requesttype + "&mid=" + mid + "&tid=" + tid + "&fromDate=" + fromdate + "&toDate=" + todate
                + "&pageOffset=" + pageoffset + "&rrno=" + txnrefnum + "&transType=" + transType + "&cardNumber=" + cardNumber + "&transStatus=" + transStatus;

            requestData = requestData + "&version="+version+"&originatedTransactionId=" + origtxnid;

            utility.LogTrace("Transaction History",requesttype, "Request : " + requestData);
            encryptedData = utility.EnCrypt(requestData, activationCode);
            // History carries no amount, so 0.00 is passed to the SDK; request type 1003 returns
            // without polling.
            responseData = Transaction(encryptedData, mid, tid, "0.00", requesttype, port);
            if (string.IsNullOrWhiteSpace(responseData))
            {
                objResponse.StatusMessage = "Error";
                objResponse.StatusCode = "";
            }
            else
            {
                var resp = utility.JsonToTable(responseData);
                // The rows of all listed transactions arrive in one flat sequence, so entry
                // boundaries are inferred from the cardNumber key below.
                foreach (DataRow dr in resp.Rows)
                {
                    key = dr["Key"].ToString();
                    value = dr["Value"].ToString();
                    switch (key)
                    {
                        case "StatusCode":
                            objResponse.StatusCode = value;
                            break;
                        case "StatusMessage":
                            objResponse.StatusMessage = value;
                            break;
                        case "message":
                            objResponse.Message = value;
                            break;
                        case "messageCode":
                            objResponse.MessageCode = value;
                            break;
                        case "providerName":
                            objResponse.ProviderName = value;
                            break;
                        case "providerCode":
                            objResponse.ProviderCode = value;
                            break;
                        case "pageOffset":
                            objResponse.PageOffset = value;
                            break;
                        case "newToken":
                            objResponse.NewToken = value;
                            break;
                        case "customerName":
                            CustomerName = value;
                            break;
                        case "custId":
                            CustId = value;
                            break;
                        case "authCode":
                            AuthCode = value;
                            break;
                        case "transactionAmount":
                            TransactionAmount = value;
                            break;
                        case "transClass":
                            TransClass = value;
                            break;
                        case "status":
                            Status = value;
                            break;
                        case "invoiceNumber":
                            InvoiceNumber = value;
                            break;
                        case "issuerInstitution":
                            IssuerInstitution = value;
                            break;
                        case "date":
                            Date = value;
                            break;
                        case "cardType":
                            CardType = value;
                            break;
                        case "masBatchId":
                            MasBatchId = value;
                            break;
                        case "time":
                            Time = value;
                            break;
                        case "rrefNo":
                            RrefNo = value;
                            break;
                        case "transType":
                            TransType = value;
                            break;
                        case "primaryKey":
                            PrimaryKey = value;
                            break;
                        case "transactionDisposition":
                            TransactionDisposition = value;
                            break;
                        // mid and tid rows are skipped; every entry gets the request's mid and tid
                        // instead.
                        case "mid":
                            break;
                        case "tid":
                            break;
                        case "transid":
                            Transid = value;
                            break;
                        case "cardNumber":
                            TransCardNumber = value;
                            break;
                    }
                    // An entry is emitted as soon as a non-blank cardNumber row is seen, so
                    // cardNumber must be the last key of each transaction in row order. Example:
                    // rows customerName=A, status=S, cardNumber=X, customerName=B, cardNumber=Y
                    // give two entries, (A, S, X) and (B, empty, Y). A key arriving after
                    // cardNumber would be attributed to the next entry.
                    if (!string.IsNullOrWhiteSpace(TransCardNumber))
                    {
                        objResponse.transactionList.Add(new TransactionList()
                        {
                            CustomerName = CustomerName,
                            CustId = CustId,
                            AuthCode = AuthCode,
                            TransactionAmount = TransactionAmount,
                            TransClass = TransClass
                            ,
                            Status = Status,
                            InvoiceNumber = InvoiceNumber,
                            IssuerInstitution = IssuerInstitution,
                            Date = Date,
                            CardType = CardType,
                            MasBatchId = MasBatchId,
                            Time = Time,
                            RrefNo = RrefNo,
                            TransType = TransType,
                            PrimaryKey = PrimaryKey,
                            TransactionDisposition = TransactionDisposition
                            ,
                            Mid = mid,
                            Tid = tid,
                            Transid = Transid,
                            CardNumber = TransCardNumber
                        });
                        // Clears every accumulator so that fields from one entry cannot leak into
                        // the next; trailing rows with no cardNumber after them are dropped.
                        CustomerName = CustId = AuthCode = TransactionAmount = TransClass = Status = InvoiceNumber = IssuerInstitution = Date = CardType = MasBatchId = Time = RrefNo = TransType = PrimaryKey = TransactionDisposition = Transid = TransCardNumber = "";
                    }
                }

                objResponse.Request = requestData;
                objResponse.Response = responseData;

                if (!String.IsNullOrWhiteSpace(objResponse.NewToken))
                {
                    objResponse.NewActivationCode = utility.gettoken(objResponse.NewToken, activationCode);
                }
            }
            return objResponse;
        }

        /// <summary>
        /// Sends request type 1007 with a destination, a fixed device id and the transaction
        /// reference as rrn. mid and tid go to the SDK call but not into the encrypted text.
        /// </summary>
        public TransactionResponse NotificationTransaction(string mid, string tid, string activationCode, string destination, string imei, string txnnum)
        {
            objResponse = new TransactionResponse();
            string requesttype = "1007";

            imei = "111111111111111";
            requestData = "requestType=" + requesttype + "&destination=" + destination + "&imei=" + imei + "&rrn=" + txnnum;
            utility.LogTrace("Notification", requesttype, "Request : " + requestData);
            encryptedData = utility.EnCrypt(requestData, activationCode);
            responseData = Transaction(encryptedData, mid, tid, "0.00", requesttype, port);

            if (string.IsNullOrWhiteSpace(responseData))
            {
                objResponse.StatusMessage = "Error";
                objResponse.StatusCode = "";
            }
            else
            {
                var resp = utility.JsonToTable(responseData);
                foreach (DataRow dr in resp.Rows)
                {
                    key = dr["Key"].ToString();
                    value = dr["Value"].ToString();
                    switch (key)
                    {
                        case "StatusCode":
                            objResponse.StatusCode = value;
                            break;
                        case "StatusMessage":
                            objResponse.StatusMessage = value;
                            break;
                        // Besides the status fields, the reply's responseMessage, status and
                        // remarks are copied.
                        case "responseMessage":
                            objResponse.ResponseMessage = value;
                            break;
                        case "responseCode":
                            objResponse.ResponseCode = value;
                            break;
                        case "status":
                            objResponse.Status = value;
                            break;
                        case "remarks":
                            objResponse.Remarks = value;
                            break;
                        case "newToken":
                            objResponse.NewToken = value;
                            break;
                    }
                }
                objResponse.Request = requestData;
                objResponse.Response = responseData;

                if (!String.IsNullOrWhiteSpace(objResponse.NewToken))
                {
                    objResponse.NewActivationCode = utility.gettoken(objResponse.NewToken, activationCode);
                }

            }
            return objResponse;
        }

        /// <summary>
        /// Refund, request type 1002, of amount against the reference txnrefnum, which is sent as
        /// rrno.
        /// </summary>
        public TransactionResponse RefundTransaction(string mid, string tid, string amount, string txnrefnum, string imei, string issuerefund, string username, string activationCode,
            string mobileId, string dealerID, string dealersubID)
        {
            objResponse = new TransactionResponse();
            string requesttype = "1002";

            // The device id, mobile id, dealer ids and issueRefund flag that are sent are these
            // fixed values; the passed arguments are replaced.
            imei = "111111111111111"; mobileId = "2222222222222222222222"; dealerID = "<DEALER_ID>"; dealersubID = "<DEALER_SUB_ID>"; issuerefund = "y";
            requestData = "requestType=" + requesttype + "&mid=" + mid + "&amount=" + amount + "&tid=" + tid + "&rrno=" + txnrefnum + "&imei=" + imei + "&issueRefund=" + issuerefund + "&userName=" + username + "&mobileId=" + mobileId;

            // Uses the names dealerID and dealersubID, spelled differently from the dealerId and
            // dealerSubId pairs of payment and card requests.
            requestData = requestData + "&version="+version+"&dealerID=" + dealerID + "&dealersubID=" + dealersubID;

            utility.LogTrace("Refund",requesttype, "Request : " + requestData);
            encryptedData = utility.EnCrypt(requestData, activationCode);
            responseData = Transaction(encryptedData, mid, tid, amount, requesttype, port);

            if (string.IsNullOrWhiteSpace(responseData))
            {
                objResponse.StatusMessage = "Error";
                objResponse.StatusCode = "";
            }
            else
            {
                var resp = utility.JsonToTable(responseData);
                foreach (DataRow dr in resp.Rows)
                {
                    key = dr["Key"].ToString();
                    value = dr["Value"].ToString();
                    switch (key)
                    {
                        case "StatusCode":
                            objResponse.StatusCode = value;
                            break;
                        case "StatusMessage":
                            objResponse.StatusMessage = value;
                            break;
                        case "message":
                            objResponse.Message = value;
                            break;
                        case "dealerId":
                            objResponse.DealerId = value;
                            break;
                        case "responseCode":
                            objResponse.ResponseCode = value;
                            break;
                        case "cardHolderName":
                            objResponse.CardHolderName = value;
                            break;
                        // The refund's id arrives as transactionId and is kept in TransactionId,
                        // not TxnId.
                        case "transactionId":
                            objResponse.TransactionId = value;
                            break;
                        case "dealerSubId":
                            objResponse.DealerSubId = value;
                            break;
                        case "newToken":
                            objResponse.NewToken = value;
                            break;
                    }
                }
                objResponse.Request = requestData;
                objResponse.Response = responseData;

                if (!String.IsNullOrWhiteSpace(objResponse.NewToken))
                {
                    objResponse.NewActivationCode = utility.gettoken(objResponse.NewToken, activationCode);
                }
            }
            return objResponse;
        }

        /// <summary>
        /// Card payment, request type 1001: the only request for which Transaction waits for
        /// onResponse, up to about 66 seconds.
        /// </summary>
        public TransactionResponse CardTransaction(string mid, string tid, string activationCode,string imei, string amount, string longitude, string latitude,
            string transactiontype, string totalamt, string ChannelName, string mobileid, string merchantinstid, string merchantaddress, string merchcity, string merchstate, string merchpin,
            string mercategory, string invoiceno, string origtxnid, string dealerid, string dealersubid, string dealername)
        {
            objResponse = new TransactionResponse();
            string requesttype = "1001";
            imei = "111111111111111";
            longitude = "122.084095";
            latitude = "37.422005";
            // Fixed device, location, transaction type sale and dibUsername values are sent
            // whatever the caller passed.
            transactiontype = "sale"; ChannelName = "mPOSSDK/SDK";
            // amount and totalAmount are sent as separate fields; amount is also passed
            // unencrypted to the SDK call.
            requestData = "requestType=" + requesttype + "&imei=" + imei + "&amount=" + amount + "&longitude=" + longitude + "&latitude=" + latitude + "&transactionType=" + transactiontype
                + "&totalAmount=" + totalamt + "&mid=" + mid + "&tid=" + tid + "&dibUsername=" + ChannelName + "&mobileId=" + mobileid;

            requestData = requestData + "&version="+version+"&merchantInstitutionId=" + merchantinstid + "&merchantAddress=" + merchantaddress + "&merchantCity=" + merchcity + "&merchantState=" + merchstate + "&merchantPincode=" + merchpin +
                "&merchantCategory=" + mercategory + "&invoiceNumber=" + invoiceno + "&originatedTransactionId=" + origtxnid + "&dealerId=" + dealerid + "&dealerSubId=" + dealersubid + "&dealerName=" + dealername;

            utility.LogTrace("Card Payment",requesttype, "Request : " + requestData);
            encryptedData = utility.EnCrypt(requestData, activationCode);
            responseData = Transaction(encryptedData, mid, tid, amount, requesttype, port);
            if (string.IsNullOrWhiteSpace(responseData))
            {
                objResponse.StatusMessage = "Error";
                objResponse.StatusCode = "";
            }
            else
            {
                var resp = utility.JsonToTable(responseData);
                foreach (DataRow dr in resp.Rows)
                {
                    key = dr["Key"].ToString();
                    value = dr["Value"].ToString();
                    switch (key)
                    {
                        case "StatusCode":
                            objResponse.StatusCode = value;
                            break;
                        case "StatusMessage":
                            objResponse.StatusMessage = value;
                            break;
                        case "responseCode":
                            objResponse.ResponseCode = value;
                            break;
                        case "dealerId":
                            objResponse.DealerId = value;
                            break;
                        case "invoiceNumber":
                            objResponse.InvoiceNumber = value;
                            break;
                        case "dealerSubId":
                            objResponse.DealerSubId = value;
                            break;
                        case "message":
                            objResponse.Message = value;
                            break;
                        case "rrefNo":
                            objResponse.Rrefno = value;
                            break;
                        case "printData":
                            objResponse.PrintData = value;
                            break;
                        case "AuthCode":
                            objResponse.AuthCode = value;
                            break;
                        case "originatedTransactionId":
                            objResponse.OriginatedTransactionId = value;
                            break;
                        case "acquirerName":
                            objResponse.AcquirerName = value;
                            break;
                        // Here the transaction id comes as lowercase transid and fills TxnId,
                        // whereas the payment reply uses txnId.
                        case "transid":
                            objResponse.TxnId = value;
                            break;
                        case "newToken":
                            objResponse.NewToken = value;
                            break;
                    }
                }
                objResponse.Request = requestData;
                objResponse.Response = responseData;

                if (!String.IsNullOrWhiteSpace(objResponse.NewToken))
                {
                    objResponse.NewActivationCode = utility.gettoken(objResponse.NewToken, activationCode);
                }
            }
            return objResponse;
        }

        /// <summary>
        /// Links a device id to the merchant with request type 1008 and reports the status fields
        /// of the reply.
        /// </summary>
        public TransactionResponse MapDeviceTransaction(string mid, string tid, string activationCode, string deviceid, string manufacturer, string deviceStatus, string linkdate, string dlinkdate
          , string superMID, string username, string businesslegalname)
        {
            objResponse = new TransactionResponse();
            // The link date is today and the delink date is fifty years later, both sent as
            // dd-MM-yyyy.
            DateTime today = DateTime.Today;
            DateTime fiftyYears = today.AddYears(50);
            string requesttype = "1008";

            // Super merchant id, user name, business name and device status A are fixed values
            // that override the arguments.
            superMID = "<SUPER_MERCHANT_ID>"; username = "9999999999"; businesslegalname = "Business"; deviceStatus = "A";
            linkdate = today.ToString("dd-MM-yyyy");
            dlinkdate = fiftyYears.ToString("dd-MM-yyyy");
            requestData = "requestType=" + requesttype + "&mid=" + mid + "&deviceId=" + deviceid + "&manufacturer=" + manufacturer +
                "&deviceStatus=" + deviceStatus + "&linkDate=" + linkdate + "&deLinkDate=" + dlinkdate + "&superMerchantId=" + superMID + "&userName=" + username + "&businessLegalName=" + businesslegalname + "&tid=" + tid;

            utility.LogTrace("Add MPOS", requesttype, "Request : " + requestData);
            encryptedData = utility.EnCrypt(requestData, activationCode);
            responseData = Transaction(encryptedData, mid, tid, "0.00", requesttype, port);
            // Unlike the other requests there is no empty-reply branch. Error and an empty code
            // are set first and replaced only if the reply carries StatusCode or StatusMessage.
            objResponse.StatusMessage = "Error";
            objResponse.StatusCode = "";
            // An empty or null reply parses to an empty table, so the loop does nothing while
            // Request and Response are still recorded.
            var resp = utility.JsonToTable(responseData);
            foreach (DataRow dr in resp.Rows)
            {
                key = dr["Key"].ToString();
                value = dr["Value"].ToString();
                switch (key)
                {
                    case "StatusCode":
                        objResponse.StatusCode = value;
                        break;
                    case "StatusMessage":
                        objResponse.StatusMessage = value;
                        break;
                    case "message":
                        objResponse.Message = value;
                        break;
                    case "messageCode":
                        objResponse.MessageCode = value;
                        break;
                    case "providerName":
                        objResponse.ProviderName = value;
                        break;
                    case "providerCode":
                        objResponse.ProviderCode = value;
                        break;
                    case "newToken":
                        objResponse.NewToken = value;
                        break;
                }
            }
            objResponse.Request = requestData;
            objResponse.Response = responseData;

            if (!String.IsNullOrWhiteSpace(objResponse.NewToken))
            {
                objResponse.NewActivationCode = utility.gettoken(objResponse.NewToken, activationCode);
            }
            return objResponse;
        }

        /// <summary>
        /// Asks the SDK for the dongle id and takes the id from onResponse; getDongleId's own
        /// return value is not used.
        /// </summary>
        public TransactionResponse GetDongleId()
        {
            int i = 0;
            PlugNPlay pNp = new PlugNPlay();
            // Clearing the shared reply first makes the wait below meaningful, because a leftover
            // reply from an earlier request would end it at once.
            responseData = "";
            pNp.getDongleId();
            JioMoneyWinSDK.PlugNPlay.getInstance().onResponse(this);
            // Polls once a second and gives up when i reaches 301, about five minutes;
            // responseData then stays empty.
            while (responseData == "")
            {
                Thread.Sleep(1000);
                i++;
                if (i > 300)
                {
                    break;
                }
            }
            // A local of the same name shadows the field, so this result is separate from the last
            // request's response object.
            TransactionResponse objResponse = new TransactionResponse();
            // A reply without { that is at least 15 characters long is taken as the id and cut to
            // its first 15 characters. Anything else, such as a JSON message or the empty string
            // left after a timeout, goes to Response with DongleId unset. Example: a 20-character
            // plain reply keeps only characters 0 to 14.
            if (!responseData.Contains("{") && responseData.Length >= 15)
            {
                objResponse.DongleId = responseData.Substring(0, 15);
            }
            else
            {
                objResponse.Response = responseData;
            }

            return objResponse;
        }

    }
}
