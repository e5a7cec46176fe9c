/*
 * Holds the result of a card transaction as a mutable set of strings. Each public property reads
 * and writes its own private field, with no validation, conversion or link between fields, so
 * callers can fill it in any order and read back exactly what they stored.
 */
namespace PrivoRa.POCO
{
   public class CardTransactionResponse
    {
        /// <summary>
        /// Every field starts as null because none has an initializer, so a property left unset
        /// reads back as null rather than an empty string.
        /// </summary>
        private string statusCode;
        private string statusMessage;
        private string responseCode;
        private string dealerId;
        private string message;
        private string rrefNo;
        private string printData;
        private string authCode;
        private string originatedTransactionId;
        private string dealerSubId;
        private string invoiceNumber;
        private string acquirerName;
        private string transid;
        private string newToken;
        private string newActivationCode;
        private string request;
        private string response;

        /// <summary>
        /// Setters store whatever they are given, including null, empty or whitespace values, so
        /// any check on content belongs to the code that reads these properties.
        /// </summary>
        public string DealerId
        { get => dealerId; set => dealerId = value; }
        public string InvoiceNumber { get => invoiceNumber; set => invoiceNumber = value; }
        public string DealerSubId { get => dealerSubId; set => dealerSubId = value; }
        public string OriginatedTransactionId { get => originatedTransactionId; set => originatedTransactionId = value; }
        public string StatusCode { get => statusCode; set => statusCode = value; }
        public string StatusMessage { get => statusMessage; set => statusMessage = value; }
        public string Message { get => message; set => message = value; }
        public string ResponseCode { get => responseCode; set => responseCode = value; }
        public string RrefNo { get => rrefNo; set => rrefNo = value; }
        public string PrintData { get => printData; set => printData = value; }
        public string AuthCode { get => authCode; set => authCode = value; }

        public string AcquirerName { get => acquirerName; set => acquirerName = value; }
        /// <summary>
        /// The identifier is spelled Transid here, so code that maps fields by name must use this
        /// exact spelling.
        /// </summary>
        public string Transid { get => transid; set => transid = value; }
        public string NewToken { get => newToken; set => newToken = value; }
        public string NewActivationCode { get => newActivationCode; set => newActivationCode = value; }
        public string Request { get => request; set => request = value; }
        public string Response { get => response; set => response = value; }
    }
}
