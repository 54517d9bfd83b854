// Stands in for the app store's in-app billing on the desktop: no purchase is ever paid unless a
// test itself says so with SetPaid(true).
namespace Services
{
    public static class Billing
    {
        static volatile bool paid;

        /// <summary>Whether the store took payment for the product; false unless a test set it.</summary>
        public static bool Purchase(string sku)
        {
            System.Console.WriteLine("[Billing] purchase of " + sku + ": " + (paid ? "paid" : "not paid"));
            return paid;
        }

        /// <summary>For tests only: makes every later Purchase paid (true) or unpaid (false).</summary>
        public static void SetPaid(bool isPaid)
        {
            paid = isPaid;
        }
    }
}
