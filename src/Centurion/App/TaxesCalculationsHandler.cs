/*
 * Two helpers for percentage tax, each the inverse of the other.
 */
namespace Centurion_v1._0.Centurion.App
{
    public class TaxesCalculationsHandler
    {
        public static double CalculateTaxedPrice(double untaxedPrice, double tax)
        {
            // Example: an untaxed price of 100 with a tax of 21 gives 100 * 0.21 + 100 = 121.
            return untaxedPrice * (tax / 100) + untaxedPrice;
        }
        public static double CalculateTaxValue(double taxedPrice, double untaxedPrice)
        {
            // Example: (121 - 100) / 100 * 100 = 21. An untaxed price of 0 gives Infinity or NaN
            // from double division, not an exception.
            return ((taxedPrice - untaxedPrice) / untaxedPrice) * 100;
        }
    }
}
