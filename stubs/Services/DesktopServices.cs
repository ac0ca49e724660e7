// Sustituto (stand-in) de los servicios de escritorio del ERP (talnoza.winShellAPI.DesktopServices):
// solo el cálculo del código que se manda al servicio de timbrado.
using System.Security.Cryptography;
using System.Text;

namespace talnoza.winShellAPI
{
    public static class DesktopServices
    {
        /// <summary>
        /// Código calculado a partir del texto: SHA-256 de sus bytes UTF-8 en hexadecimal (mayúsculas).
        /// </summary>
        public static string genSCode(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] h = sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                StringBuilder sb = new StringBuilder();
                foreach (byte x in h) sb.Append(x.ToString("X2"));
                return sb.ToString();
            }
        }
    }
}
