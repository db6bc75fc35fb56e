/*
 * Carries the login window's address, port, status text and status color.
 */
using System.Windows.Media;

namespace PC8824.Model
{
    public class LoginModel
    {
        public string Ip { get; set; }
        public string Port { get; set; }
        public string ConnectStatus { get; set; }
        public Brush Color { get; set; }
    }
}
