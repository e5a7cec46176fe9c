/*
 * Carries the outcome of a refund as plain string properties, each backed by its own private
 * field, with no checks or derived values. Many of its property names match those of
 * CardTransactionResponse and TransactionResponse.
 */
namespace PrivoRa.POCO
{
    public class RefundTransactionResponse
    {
        /// <summary>
        /// All fields default to null until set, and no field depends on another, so a partly
        /// filled response is an ordinary object.
        /// </summary>
        private string statusCode;
        private string statusMessage;
        private string message;
        private string dealerId;
        private string responseCode;
        private string cardHolderName;
        private string transactionId;
        private string dealerSubId;
        private string newToken;
        private string newActivationCode;
        private string request;
        private string response;

        public string StatusCode { get => statusCode; set => statusCode = value; }
        public string StatusMessage { get => statusMessage; set => statusMessage = value; }
        public string Message { get => message; set => message = value; }
        public string DealerId { get => dealerId; set => dealerId = value; }
        public string ResponseCode { get => responseCode; set => responseCode = value; }
        public string CardHolderName { get => cardHolderName; set => cardHolderName = value; }
        /// <summary>
        /// CardTransactionResponse exposes its identifier as Transid, while this class calls it
        /// TransactionId, so mapping code cannot treat the two classes alike by property name.
        /// </summary>
        public string TransactionId { get => transactionId; set => transactionId = value; }
        public string DealerSubId { get => dealerSubId; set => dealerSubId = value; }
        public string NewToken { get => newToken; set => newToken = value; }
        public string NewActivationCode { get => newActivationCode; set => newActivationCode = value; }
        public string Request { get => request; set => request = value; }
        public string Response { get => response; set => response = value; }
    }
}
