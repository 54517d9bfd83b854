// Stands in for the app store's in-app billing on the desktop: no purchase is ever paid unless a
// test itself says so with SetPaid(true).
namespace Services
{
    public static class Billing
    {
        static volatile bool paid;

        public static bool Purchase(string sku)
        {
            System.Console.WriteLine("[Billing] purchase of " + sku + ": " + (paid ? "paid" : "not paid"));
            return paid;
        }

        public static void SetPaid(bool isPaid)
        {
            paid = isPaid;
        }
    }
}
