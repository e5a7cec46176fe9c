// Stand-in for the payment provider's SDK (see README): it hands each request to the payment
// service stand-in (PaymentService) and plays the card reader, whose answers reach the listener
// registered at that time about a second later. The reader is plugged in while the environment
// variable PLUGNPLAY_DONGLE_ID holds its id.
using System;
using System.Threading;

namespace JioMoneyWinSDK
{
    public class PlugNPlay
    {
        private const string TestCard = "4111111111111111";
        private static readonly PlugNPlay instance = new PlugNPlay();
        private static IMPOS listener;

        public static PlugNPlay getInstance()
        {
            return instance;
        }

        public void onResponse(IMPOS listener)
        {
            PlugNPlay.listener = listener;
        }

        public string doTransaction(string encryptedData, string mid, string tid, string amount, string requestType, string environment, object callback)
        {
            string name = (environment ?? "").Trim();
            if (name != "PRE_PROD" && name != "PROD")
            {
                throw new ArgumentException("No payment service for environment " + environment);
            }
            string code;
            var request = PaymentService.Open(encryptedData, requestType, out code);
            if (request == null)
            {
                return PaymentService.Json("StatusCode", "401", "StatusMessage", "UNAUTHORIZED");
            }
            if (requestType == "1001")
            {
                AnswerLater(() => ReaderId() == null ? PaymentService.Failed("message", "No card reader is connected")
                    : PaymentService.Sell(mid, tid, amount, TestCard, request, true));
                return "";
            }
            return PaymentService.Handle(mid, tid, amount, requestType, request, code);
        }

        public void getDongleId()
        {
            AnswerLater(() => ReaderId() ?? PaymentService.Failed("message", "No card reader is connected"));
        }

        private static string ReaderId()
        {
            string id = Environment.GetEnvironmentVariable("PLUGNPLAY_DONGLE_ID");
            return string.IsNullOrEmpty(id) ? null : id;
        }

        private static void AnswerLater(Func<string> answer)
        {
            new Thread(() =>
            {
                Thread.Sleep(1000);
                string response = answer();
                IMPOS current = listener;
                if (current != null)
                {
                    current.onResponse(response);
                }
            }) { IsBackground = true }.Start();
        }
    }
}
