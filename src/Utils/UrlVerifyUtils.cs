/*
 * Checks the parts of a server address as strings: a scheme prefix, a host that is either a dotted
 * IPv4 address or a domain name, and a port. Each method returns true or false, and the port check
 * runs IsNumberString first so that only plain digit strings reach integer parsing.
 */
using System.Text.RegularExpressions;

namespace PC8824.Utils
{
    public static class UrlVerifyUtils
    {
        public static bool IsLegalPrefix(string server)
        {
            if (!server.StartsWith("http://") && !server.StartsWith("https://"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 正则判断域名和ip是否可用
        /// </summary>
        /// <param name="ipOrDomain"></param>
        /// <returns></returns>
        public static bool IsLegalIpOrDomain(string ipOrDomain)
        {
            string ipPattern = @"^(1\d{2}|2[0-4]\d|25[0-5]|[1-9]\d|[1-9])\.(1\d{2}|2[0-4]\d|25[0-5]|[1-9]\d|\d)\.(1\d{2}|2[0-4]\d|25[0-5]|[1-9]\d|\d)\.(1\d{2}|2[0-4]\d|25[0-5]|[1-9]\d|\d)$";
            // The final label must be 2 to 6 letters, so a bare name like "localhost" fails.
            string domainPattern = @"^((?!-)[A-Za-z0-9-]{1,63}(?<!-)\.)+[A-Za-z]{2,6}$";
            Regex ipRegex = new Regex(ipPattern);
            Regex domainRegex = new Regex(domainPattern);

            if (ipRegex.IsMatch(ipOrDomain) || domainRegex.IsMatch(ipOrDomain))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool IsLegalPort(string suffix)
        {
            if (IsNumberString(suffix))
            {
                // Only 1 to 65535 is accepted, so "0", "65536" and digits past the int range all
                // return false.
                if (!int.TryParse(suffix, out int port) || port <= 0 || port > 65535)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        public static bool IsNumberString(string str)
        {
            // The "+" needs at least one digit, so an empty string returns false, and only ASCII 0
            // to 9 count as digits.
            Regex regex = new Regex("^[0-9]+$");
            return regex.IsMatch(str);
        }
    }
}
