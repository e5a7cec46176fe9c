// Stand-in for the payment provider's SDK (see README): the listener through which answers
// that come later, from the card reader, reach the caller.
namespace JioMoneyWinSDK
{
    public interface IMPOS
    {
        void onResponse(string response);
    }
}
