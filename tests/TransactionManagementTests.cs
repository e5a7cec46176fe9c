/*
 * Drives each till operation end to end through the SDK stub. The stub's sales ledger and issued
 * codes live in static memory for the whole process, so each test that makes sales uses its own
 * terminal id to keep its rows apart. xUnit runs the constructor before every test: it resets the
 * activation code, unplugs the reader and clears Trace.log, so log checks see only the current
 * test's lines. Parallel runs are switched off because the tests share process environment
 * variables, and also Trace.log and env_var.txt in the working directory.
 */
using System;
using System.IO;
using System.Linq;
using PrivoRa.POCO;
using TellaRio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TellaRio.Tests
{
    // Each job as a till calls it, through the payment SDK stand-in in stubs/JioMoneyWinSDK.
    public class TransactionManagementTests
    {
        private const string Mid = "M100";
        /// <summary>
        /// These sixteen ASCII characters make a 16-byte key, a length AES accepts. The stub's Open
        /// tries to decrypt every request with the value of PLUGNPLAY_ACTIVATION_CODE, which the
        /// constructor sets to this code.
        /// </summary>
        private const string Code = "0123456789abcdef";

        public TransactionManagementTests()
        {
            Environment.SetEnvironmentVariable("PLUGNPLAY_ACTIVATION_CODE", Code);
            // Setting the variable to null removes it, so the reader counts as unplugged until a
            // test sets an id.
            Environment.SetEnvironmentVariable("PLUGNPLAY_DONGLE_ID", null);
            // File.Delete does not throw when the file is absent, so a first run needs no
            // Trace.log.
            File.Delete("Trace.log");
        }

        private static TransactionResponse Sale(TransactionManagement till, string tid, string amount, string scanData, string code = Code)
        {
            // INV7 fills the invoice slot, and the first test expects it back. The code defaults
            // to the constructor's activation code, but a mapped code can be passed in its place.
            return till.PaymentTransaction(Mid, tid, code, scanData, amount, "INV7", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "");
        }

        private static TransactionResponse History(TransactionManagement till, string tid)
        {
            // Empty filters: in the stub, empty date bounds fall back to DateTime.MinValue and
            // DateTime.MaxValue, and an empty reference matches every sale, so all rows of the
            // terminal come back.
            return till.HistoryTransaction(Mid, tid, Code, "", "", "", "", "", "", "", "");
        }

        private static TransactionResponse CardSale(string amount)
        {
            // The amount goes in two slots and INV9 in the invoice slot. The stub's reader answers
            // on a background thread about a second after doTransaction returns an empty string,
            // yet the tests expect this call's result to hold that answer.
            return new TransactionManagement().CardTransaction(Mid, "T2", Code, "", amount, "", "", "", amount, "", "", "", "", "", "", "", "", "INV9", "", "", "", "");
        }

        [Fact]
        public void SaleByScannedCodeCarriesTheServiceAnswer()
        {
            TransactionResponse sale = Sale(new TransactionManagement(), "T1", "150.00", "8901234567890");
            Assert.Equal("0", sale.StatusCode);
            Assert.Matches("^[0-9]{12}$", sale.Rrefno);
            Assert.Matches("^[0-9]{6}$", sale.AuthCode);
            Assert.Equal("INV7", sale.InvoiceNumber);

            // An empty scanned code makes the stub's Sell fail before anything is stored, so no
            // reference comes back.
            TransactionResponse declined = Sale(new TransactionManagement(), "T1", "150.00", "");
            Assert.Equal("FAILED", declined.StatusMessage);
            Assert.Null(declined.Rrefno);
        }

        [Fact]
        public void CardSaleAnswerComesFromTheReader()
        {
            // Any non-empty id counts as a connected reader. The stub's card sale then uses its
            // fixed test card and is recorded as CARD.
            Environment.SetEnvironmentVariable("PLUGNPLAY_DONGLE_ID", "123456789012345");
            TransactionResponse sale = CardSale("20.00");
            Assert.Equal("SUCCESS", sale.StatusMessage);
            Assert.Matches("^[0-9]{12}$", sale.Rrefno);
            Assert.StartsWith("TXN", sale.TxnId);
            // The stub builds printData from the date, the ids, the masked card, the amount and
            // the reference, so the amount text appears in it unchanged.
            Assert.Contains("20.00", sale.PrintData);

            Environment.SetEnvironmentVariable("PLUGNPLAY_DONGLE_ID", null);
            // Once the id is cleared, the reader's answer is a FAILED JSON and no sale is stored.
            Assert.Equal("FAILED", CardSale("20.00").StatusMessage);
        }

        [Fact]
        public void HistoryListsEachSaleOfTheTerminal()
        {
            TransactionManagement till = new TransactionManagement();
            string first = Sale(till, "T3", "10.00", "111122223333").Rrefno;
            string second = Sale(till, "T3", "25.50", "444455556666").Rrefno;
            // This sale must stay out of the T3 history, because the ledger filter matches mid and
            // tid exactly.
            Sale(till, "T3-other", "99.00", "777788889999");

            TransactionResponse history = History(till, "T3");
            // Rows come back in ledger order, oldest first. Masking keeps the last four digits and
            // puts X in place of the other eight of a twelve-digit code: 111122223333 gives
            // XXXXXXXX3333.
            Assert.Equal(new[] { first + " 10.00 XXXXXXXX3333", second + " 25.50 XXXXXXXX6666" },
                history.transactionList.Select(row => row.RrefNo + " " + row.TransactionAmount + " " + row.CardNumber));
            // The stub stamps sales with local DateTime.Now as dd-MM-yyyy, so the date is compared
            // with today in the same format.
            Assert.All(history.transactionList, row => Assert.Equal(DateTime.Now.ToString("dd-MM-yyyy"), row.Date));
        }

        [Fact]
        public void RefundOfAListedSale()
        {
            TransactionManagement till = new TransactionManagement();
            string reference = Sale(till, "T4", "40.00", "8901234567890").Rrefno;

            TransactionResponse refund = till.RefundTransaction(Mid, "T4", "40.00", reference, "", "", "clerk", Code, "", "", "");
            Assert.Equal("SUCCESS", refund.StatusMessage);
            // A refund marks the stored sale REFUNDED rather than adding a row, so the history
            // still holds a single row.
            Assert.Equal("REFUNDED", History(till, "T4").transactionList.Single().Status);
            // The first call fails because the sale is already REFUNDED. The second fails because
            // no sale carries that reference.
            Assert.Equal("FAILED", till.RefundTransaction(Mid, "T4", "40.00", reference, "", "", "clerk", Code, "", "", "").StatusMessage);
            Assert.Equal("FAILED", till.RefundTransaction(Mid, "T4", "1.00", "000000000000", "", "", "clerk", Code, "", "", "").StatusMessage);
        }

        [Fact]
        public void NotificationSendsTheReceipt()
        {
            TransactionManagement till = new TransactionManagement();
            string reference = Sale(till, "T5", "12.00", "8901234567890").Rrefno;

            // The reference must belong to a sale of this merchant and terminal, and the
            // destination must be non-empty; otherwise the stub answers FAILED.
            TransactionResponse sent = till.NotificationTransaction(Mid, "T5", Code, "buyer@example.com", "", reference);
            Assert.Equal("SUCCESS", sent.StatusMessage);
            Assert.Contains("buyer@example.com", sent.ResponseMessage);
            // The request text is expected in Trace.log even on success. This string pins its
            // field order: requestType first, then destination.
            Assert.Contains("Request Type :1007 Data :Request : requestType=1007&destination=buyer@example.com", File.ReadAllText("Trace.log"));
        }

        [Fact]
        public void MappedDeviceTokenServesLaterCalls()
        {
            TransactionManagement till = new TransactionManagement();
            // The stub makes a fresh 16-character code from letters and digits. It adds the code
            // to the keys it accepts and returns it as newToken, encrypted under the current code.
            // The test expects the till to hand the code back decrypted.
            TransactionResponse mapped = till.MapDeviceTransaction(Mid, "T6", Code, "DEVICE-1", "maker", "", "", "", "", "", "");
            Assert.Equal("SUCCESS", mapped.StatusMessage);
            Assert.Equal(16, mapped.NewActivationCode.Length);
            Assert.NotEqual(Code, mapped.NewActivationCode);

            // The new code now opens requests, because Open tries the environment code first and
            // then each issued code in turn.
            Assert.Equal("SUCCESS", Sale(till, "T6", "5.00", "8901234567890", mapped.NewActivationCode).StatusMessage);
            // A code that was never issued cannot open the request, so doTransaction answers
            // StatusCode 401 with UNAUTHORIZED.
            Assert.Equal("UNAUTHORIZED", Sale(till, "T6", "5.00", "8901234567890", "fedcba9876543210").StatusMessage);
        }

        [Fact]
        public void DongleIdComesFromTheReader()
        {
            Environment.SetEnvironmentVariable("PLUGNPLAY_DONGLE_ID", "123456789012345");
            // getDongleId answers only through the listener, about a second later. The test
            // expects GetDongleId to return that answer.
            Assert.Equal("123456789012345", new TransactionManagement().GetDongleId().DongleId);

            Environment.SetEnvironmentVariable("PLUGNPLAY_DONGLE_ID", null);
            TransactionResponse none = new TransactionManagement().GetDongleId();
            Assert.Null(none.DongleId);
            // With no reader, the listener receives a FAILED JSON. The test expects that JSON in
            // Response while DongleId stays null.
            Assert.Contains("FAILED", none.Response);
        }

        [Fact]
        public void UnknownEnvironmentGivesErrorAndTrace()
        {
            // env_var.txt in the working directory names the environment. Any name other than
            // PRE_PROD or PROD makes doTransaction throw ArgumentException, which the test expects
            // to surface as StatusMessage Error plus a Trace.log line.
            File.WriteAllText("env_var.txt", "NO_SUCH_ENV");
            try
            {
                Assert.Equal("Error", Sale(new TransactionManagement(), "T7", "1.00", "8901234567890").StatusMessage);
                Assert.Contains("No payment service for environment NO_SUCH_ENV", File.ReadAllText("Trace.log"));
            }
            finally
            {
                // This runs in finally so that a failed assertion cannot leave the bad environment
                // in place for later tests.
                File.Delete("env_var.txt");
            }
        }

        [Fact]
        public void OneInstanceServesSeveralCalls()
        {
            TransactionManagement till = new TransactionManagement();
            Sale(till, "T8", "30.00", "8901234567890");
            Assert.Single(History(till, "T8").transactionList);
            // A second History call on the same instance must again give the single row, and a
            // history answer leaves Rrefno null.
            TransactionResponse again = History(till, "T8");
            Assert.Single(again.transactionList);
            Assert.Null(again.Rrefno);

            Environment.SetEnvironmentVariable("PLUGNPLAY_DONGLE_ID", "123456789012345");
            // The same instance then serves a dongle request after its transaction calls.
            Assert.Equal("123456789012345", till.GetDongleId().DongleId);
        }
    }
}
