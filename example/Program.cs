// A sale by scanned code, then the terminal's transaction list.
// Arguments: merchant id, terminal id, activation code, amount, scanned code.
using System;
using PrivoRa.POCO;
using TellaRio;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            string mid = args[0], tid = args[1], activationCode = args[2], amount = args[3], scanData = args[4];
            TransactionManagement till = new TransactionManagement();
            // The argument after the amount is the invoice number: the tests pass INV7 there and
            // expect it back. All later fields are left empty.
            TransactionResponse sale = till.PaymentTransaction(mid, tid, activationCode, scanData, amount,
                "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "");
            // In the tests a failed sale leaves Rrefno null, and string concatenation prints null
            // as nothing.
            Console.WriteLine("Sale: " + sale.StatusMessage + " | " + sale.Message + " | reference " + sale.Rrefno);
            TransactionResponse history = till.HistoryTransaction(mid, tid, activationCode, "", "", "", "", "", "", "", "");
            foreach (TransactionList row in history.transactionList)
            {
                // Card numbers come back masked to their last four digits, for example
                // XXXXXXXX3333 in the tests.
                Console.WriteLine(row.Date + " " + row.Time + " | " + row.RrefNo + " | " + row.TransactionAmount + " | " + row.CardNumber + " | " + row.Status);
            }
        }
    }
}
