/*
 * Reports whether a phone number starts with an international prefix, "+" or "00", and treats
 * null, empty and strings of two characters or fewer as having none.
 */
using cz.ZentaVia.Core;

namespace cz.ZentaVia.Core
{
    public static class PhoneNumber
    {
        public static bool ContainsCountryCode(string phoneNumber)
        {
            if (string.IsNullOrEmpty(phoneNumber))
                return false;
            
            if (phoneNumber.Length <= 2)
                return false;

            if (phoneNumber[0] == '+')
                return true;

            if (phoneNumber[0] == '0' && phoneNumber[1] == '0')
                return true;

            return false;
        }
    }
}
