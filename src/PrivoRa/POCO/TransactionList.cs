/*
 * Describes one row of a transaction listing, and TransactionResponse keeps these rows in its
 * transactionList. Each value, including amount, date and time, is held as text in a private field
 * behind a plain get/set property. No parsing, formatting or range check happens here.
 */
namespace PrivoRa.POCO
{
    public class TransactionList
    {

        /// <summary>
        /// No field has an initializer, so every property reads as null until it is assigned.
        /// </summary>
        private string customerName;
        private string custId;
        private string authCode;
        private string transactionAmount;
        private string transClass;
        private string status;
        private string invoiceNumber;
        private string issuerInstitution;
        private string date;
        private string cardType;
        private string masBatchId;
        private string time;
        private string rrefNo;
        private string transType;
        private string primaryKey;
        private string transactionDisposition;
        private string mid;
        private string tid;
        private string transid;
        private string cardNumber;

        public string CustomerName { get => customerName; set => customerName = value; }
        public string CustId { get => custId; set => custId = value; }
        public string AuthCode { get => authCode; set => authCode = value; }
        /// <summary>
        /// TransactionAmount is a string, so the caller must convert it before sorting or summing
        /// rows, and a null or empty value is stored as it is.
        /// </summary>
        public string TransactionAmount { get => transactionAmount; set => transactionAmount = value; }
        public string TransClass { get => transClass; set => transClass = value; }
        public string Status { get => status; set => status = value; }
        public string InvoiceNumber { get => invoiceNumber; set => invoiceNumber = value; }
        public string IssuerInstitution { get => issuerInstitution; set => issuerInstitution = value; }
        /// <summary>
        /// Date and Time are separate strings with no combined value, so a caller that needs a
        /// point in time has to join and parse both itself.
        /// </summary>
        public string Date { get => date; set => date = value; }
        public string CardType { get => cardType; set => cardType = value; }
        public string MasBatchId { get => masBatchId; set => masBatchId = value; }
        public string Time { get => time; set => time = value; }
        public string RrefNo { get => rrefNo; set => rrefNo = value; }
        public string TransType { get => transType; set => transType = value; }
        public string PrimaryKey { get => primaryKey; set => primaryKey = value; }
        public string TransactionDisposition { get => transactionDisposition; set => transactionDisposition = value; }
        public string Mid { get => mid; set => mid = value; }
        public string Tid { get => tid; set => tid = value; }
        public string Transid { get => transid; set => transid = value; }
        public string CardNumber { get => cardNumber; set => cardNumber = value; }
    }
}
