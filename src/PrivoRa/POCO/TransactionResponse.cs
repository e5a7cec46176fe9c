/*
 * Holds the reply to a transaction request as mutable string properties, each backed by its own
 * private field, plus a list of TransactionList rows. Nothing here reads, parses or checks values,
 * and no property depends on another, so whoever fills the object decides which fields are set.
 * The collections namespace is imported only for the List used by transactionList.
 */
using System.Collections.Generic;

namespace PrivoRa.POCO
{
    public class TransactionResponse
    {
        /// <summary>
        /// These fields start as null because the class has no constructor and no initializer
        /// except the one on transactionList, so unset properties read as null.
        /// </summary>
        private string statusCode;
        private string statusMessage;
        private string responseCode;
        private string dealerId;
        private string cardHolderName;
        private string invoiceNumber;
        private string dealerSubId;
        private string mid;
        private string pinEncryptKey;
        private string txnId;
        private string transactionDateTime;
        private string message;
        /// <summary>
        /// The field rrefno and its property Rrefno use different casing from RrefNo in
        /// CardTransactionResponse and TransactionList, so name-based mapping must match each class
        /// separately.
        /// </summary>
        private string rrefno;
        private string authCode;
        private string signatureRequired;
        private string originatedTransactionId;
        private string pinBlock;
        private string issuerData;
        private string newToken;
        private string newActivationCode;
        private string request;
        private string response;
        private string dongleId;

        private string messageCode;
        private string providerName;
        private string providerCode;
        /// <summary>
        /// PageOffset is a string like every other value here, so the caller must parse it before
        /// any paging arithmetic, and a null or non-numeric value is kept without error.
        /// </summary>
        private string pageOffset;
        private string status;
        private string remarks;
        private string responseMessage;
        private string transactionId;
        private string acquirerName;
        private string printData;
        public string PrintData { get => printData; set => printData = value; }
        public string AcquirerName { get => acquirerName; set => acquirerName = value; }
        public string StatusCode { get => statusCode; set => statusCode = value; }
        public string StatusMessage { get => statusMessage; set => statusMessage = value; }
        public string ResponseCode { get => responseCode; set => responseCode = value; }
        public string DealerId { get => dealerId; set => dealerId = value; }
        public string CardHolderName { get => cardHolderName; set => cardHolderName = value; }
        public string InvoiceNumber { get => invoiceNumber; set => invoiceNumber = value; }
        public string DealerSubId { get => dealerSubId; set => dealerSubId = value; }
        public string Mid { get => mid; set => mid = value; }
        public string PinEncryptKey { get => pinEncryptKey; set => pinEncryptKey = value; }
        /// <summary>
        /// TxnId and TransactionId are separate properties with separate fields, so setting one
        /// leaves the other untouched.
        /// </summary>
        public string TxnId { get => txnId; set => txnId = value; }
        public string TransactionDateTime { get => transactionDateTime; set => transactionDateTime = value; }
        public string Message { get => message; set => message = value; }
        public string Rrefno { get => rrefno; set => rrefno = value; }
        public string AuthCode { get => authCode; set => authCode = value; }
        public string SignatureRequired { get => signatureRequired; set => signatureRequired = value; }
        public string OriginatedTransactionId { get => originatedTransactionId; set => originatedTransactionId = value; }
        public string PinBlock { get => pinBlock; set => pinBlock = value; }
        public string IssuerData { get => issuerData; set => issuerData = value; }
        public string NewToken { get => newToken; set => newToken = value; }
        public string NewActivationCode { get => newActivationCode; set => newActivationCode = value; }
        public string Request { get => request; set => request = value; }
        public string Response { get => response; set => response = value; }
        public string DongleId { get => dongleId; set => dongleId = value; }
        public string ProviderName { get => providerName; set => providerName = value; }
        public string ProviderCode { get => providerCode; set => providerCode = value; }
        public string PageOffset { get => pageOffset; set => pageOffset = value; }

        public string MessageCode { get => messageCode; set => messageCode = value; }
        public string Status { get => status; set => status = value; }
        public string Remarks { get => remarks; set => remarks = value; }
        public string TransactionId { get => transactionId; set => transactionId = value; }
        public string ResponseMessage { get => responseMessage; set => responseMessage = value; }

        /// <summary>
        /// Unlike the properties, this is a public field created as an empty list, so it reads as
        /// an empty list rather than null until it is replaced. Assigning a new list or null to it
        /// is allowed, and rows are added straight to this shared instance.
        /// </summary>
        public List<TransactionList> transactionList = new List<TransactionList>();
    }
}
