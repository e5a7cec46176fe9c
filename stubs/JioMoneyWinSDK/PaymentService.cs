// Stand-in for the provider's payment service (see README): it knows the terminal's activation
// code from the environment variable PLUGNPLAY_ACTIVATION_CODE and every code it has issued since,
// and keeps its ledger of sales in memory for the life of the process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace JioMoneyWinSDK
{
    internal static class PaymentService
    {
        private class Sale
        {
            public string Mid, Tid, Amount, InvoiceNumber, RrefNo, TransId, AuthCode, Date, Time, CardNumber, TransType, Status;
        }

        private static readonly object sync = new object();
        private static readonly List<Sale> ledger = new List<Sale>();
        private static readonly List<string> issuedCodes = new List<string>();
        private static readonly Dictionary<string, string> devices = new Dictionary<string, string>();
        private static readonly Random random = new Random();

        internal static Dictionary<string, string> Open(string encryptedData, string requestType, out string code)
        {
            List<string> codes;
            lock (sync)
            {
                codes = new List<string> { Environment.GetEnvironmentVariable("PLUGNPLAY_ACTIVATION_CODE") ?? "" };
                codes.AddRange(issuedCodes);
            }
            foreach (string candidate in codes)
            {
                try
                {
                    var request = new Dictionary<string, string>();
                    foreach (string pair in Encoding.UTF8.GetString(Crypt(candidate, false, Convert.FromBase64String(encryptedData))).Split('&'))
                    {
                        int equals = pair.IndexOf('=');
                        if (equals > 0)
                        {
                            request[pair.Substring(0, equals)] = pair.Substring(equals + 1);
                        }
                    }
                    if (Value(request, "requestType") == requestType)
                    {
                        code = candidate;
                        return request;
                    }
                }
                catch (Exception)
                {
                    // not this code: wrong key size, bad padding or no Base64 at all
                }
            }
            code = null;
            return null;
        }

        internal static string Handle(string mid, string tid, string amount, string requestType, Dictionary<string, string> request, string code)
        {
            switch (requestType)
            {
                case "1004":
                    return Sell(mid, tid, amount, Value(request, "scanData"), request, false);
                case "1003":
                    return History(mid, tid, request);
                case "1002":
                    return Refund(mid, tid, amount, Value(request, "rrno"));
                case "1007":
                    return Notify(mid, tid, Value(request, "rrn"), Value(request, "destination"));
                case "1008":
                    return MapDevice(mid, tid, Value(request, "deviceId"), code);
            }
            return Failed("message", "Unknown request type " + requestType);
        }

        internal static string Sell(string mid, string tid, string amount, string number, Dictionary<string, string> request, bool card)
        {
            decimal value;
            if (string.IsNullOrEmpty(number))
            {
                return Failed("message", "No scanned code");
            }
            if (!decimal.TryParse(amount, NumberStyles.Number, CultureInfo.InvariantCulture, out value) || value <= 0)
            {
                return Failed("message", "Amount must be a number above zero");
            }
            DateTime now = DateTime.Now;
            Sale sale;
            lock (sync)
            {
                string invoice = Value(request, "invoiceNumber");
                sale = new Sale
                {
                    Mid = mid, Tid = tid, Amount = amount,
                    InvoiceNumber = invoice == "" ? (ledger.Count + 1).ToString("D6") : invoice,
                    RrefNo = Digits(12), TransId = "TXN" + Digits(10), AuthCode = Digits(6),
                    Date = now.ToString("dd-MM-yyyy"), Time = now.ToString("HH:mm:ss"),
                    CardNumber = new string('X', Math.Max(0, number.Length - 4)) + number.Substring(Math.Max(0, number.Length - 4)),
                    TransType = card ? "CARD" : "SCAN", Status = "SUCCESS"
                };
                ledger.Add(sale);
            }
            if (card)
            {
                return Json("StatusCode", "0", "StatusMessage", "SUCCESS", "responseCode", "00", "invoiceNumber", sale.InvoiceNumber,
                    "message", "Approved", "rrefNo", sale.RrefNo, "AuthCode", sale.AuthCode, "acquirerName", "Stand-in Bank", "transid", sale.TransId,
                    "printData", "SALE " + sale.Date + " " + sale.Time + " MID " + mid + " TID " + tid + " CARD " + sale.CardNumber + " AMOUNT " + amount + " RRN " + sale.RrefNo + " AUTH " + sale.AuthCode);
            }
            return Json("StatusCode", "0", "StatusMessage", "SUCCESS", "responseCode", "00", "invoiceNumber", sale.InvoiceNumber, "MID", mid,
                "txnId", sale.TransId, "transactionDateTime", sale.Date + " " + sale.Time, "message", "Approved", "rrefNo", sale.RrefNo, "AuthCode", sale.AuthCode);
        }

        private static string History(string mid, string tid, Dictionary<string, string> request)
        {
            DateTime from, to;
            if (!Day(Value(request, "fromDate"), DateTime.MinValue, out from) || !Day(Value(request, "toDate"), DateTime.MaxValue, out to))
            {
                return Failed("message", "Dates are read as dd-MM-yyyy");
            }
            string rrno = Value(request, "rrno");
            var rows = new List<string>();
            lock (sync)
            {
                foreach (Sale sale in ledger.Where(s => s.Mid == mid && s.Tid == tid && (rrno == "" || s.RrefNo == rrno)))
                {
                    DateTime day = DateTime.ParseExact(sale.Date, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    if (day >= from && day <= to)
                    {
                        rows.Add(Json("authCode", sale.AuthCode, "transactionAmount", sale.Amount, "status", sale.Status, "invoiceNumber", sale.InvoiceNumber,
                            "date", sale.Date, "time", sale.Time, "rrefNo", sale.RrefNo, "transType", sale.TransType, "mid", mid, "tid", tid,
                            "transid", sale.TransId, "cardNumber", sale.CardNumber));
                    }
                }
            }
            string head = Json("StatusCode", "0", "StatusMessage", "SUCCESS", "message", rows.Count + " transactions");
            return head.Substring(0, head.Length - 1) + ",\"transactionList\":[" + string.Join(",", rows) + "]}";
        }

        private static string Refund(string mid, string tid, string amount, string rrno)
        {
            decimal value;
            lock (sync)
            {
                Sale sale = ledger.FirstOrDefault(s => s.Mid == mid && s.Tid == tid && s.RrefNo == rrno);
                if (sale == null)
                {
                    return Failed("message", "No sale with reference " + rrno);
                }
                if (sale.Status == "REFUNDED")
                {
                    return Failed("message", "Sale " + rrno + " is refunded already");
                }
                if (!decimal.TryParse(amount, NumberStyles.Number, CultureInfo.InvariantCulture, out value) || value > decimal.Parse(sale.Amount, CultureInfo.InvariantCulture))
                {
                    return Failed("message", "Refund amount is above the sale's " + sale.Amount);
                }
                sale.Status = "REFUNDED";
            }
            return Json("StatusCode", "0", "StatusMessage", "SUCCESS", "responseCode", "00", "message", "Refunded", "transactionId", "TXN" + Digits(10));
        }

        private static string Notify(string mid, string tid, string rrn, string destination)
        {
            bool known;
            lock (sync)
            {
                known = ledger.Any(s => s.Mid == mid && s.Tid == tid && s.RrefNo == rrn);
            }
            if (!known || destination == "")
            {
                return Failed("responseMessage", known ? "No destination" : "No sale with reference " + rrn);
            }
            return Json("StatusCode", "0", "StatusMessage", "SUCCESS", "responseCode", "00", "status", "SENT", "responseMessage", "Receipt of " + rrn + " sent to " + destination);
        }

        private static string MapDevice(string mid, string tid, string deviceId, string code)
        {
            if (deviceId == "")
            {
                return Failed("message", "No device id");
            }
            const string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            var newCode = new StringBuilder();
            lock (sync)
            {
                while (newCode.Length < 16)
                {
                    newCode.Append(letters[random.Next(letters.Length)]);
                }
                issuedCodes.Add(newCode.ToString());
                devices[deviceId] = mid + "/" + tid;
            }
            return Json("StatusCode", "0", "StatusMessage", "SUCCESS", "message", "Device " + deviceId + " linked",
                "newToken", Convert.ToBase64String(Crypt(code, true, Encoding.UTF8.GetBytes(newCode.ToString()))));
        }

        internal static string Failed(string messageKey, string reason)
        {
            return Json("StatusCode", "1", "StatusMessage", "FAILED", messageKey, reason);
        }

        internal static string Json(params string[] pairs)
        {
            var json = new StringBuilder("{");
            for (int i = 0; i < pairs.Length; i += 2)
            {
                json.Append(i == 0 ? "\"" : ",\"").Append(pairs[i]).Append("\":\"").Append(pairs[i + 1].Replace("\\", "\\\\").Replace("\"", "\\\"")).Append('"');
            }
            return json.Append('}').ToString();
        }

        private static byte[] Crypt(string code, bool encrypt, byte[] data)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = Encoding.UTF8.GetBytes(code);
                ICryptoTransform transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor();
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }

        private static bool Day(string text, DateTime absent, out DateTime day)
        {
            day = absent;
            return text == "" || DateTime.TryParseExact(text, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out day);
        }

        private static string Value(Dictionary<string, string> request, string name)
        {
            string value;
            return request.TryGetValue(name, out value) ? value : "";
        }

        private static string Digits(int count)
        {
            var digits = new StringBuilder();
            lock (sync)
            {
                while (digits.Length < count)
                {
                    digits.Append(random.Next(10));
                }
            }
            return digits.ToString();
        }
    }
}
