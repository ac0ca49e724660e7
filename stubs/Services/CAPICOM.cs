// Sustituto (stand-in) del descifrado de contraseñas guardadas (r5.cnn.CAPICOM):
// AES-256-CBC/PKCS7 con IV al inicio y clave = SHA-256 del texto de la llave.
using System;
using System.Security.Cryptography;
using System.Text;

namespace r5.cnn
{
    public static class CAPICOM
    {
        /// <summary>
        /// Descifra "data": Base64 de los bytes UTF-16LE del texto guardado; el texto guardado es
        /// Base64( IV(16 bytes) || texto cifrado ). Regresa el texto plano (UTF-8).
        /// </summary>
        public static string DEncrypt(string key, string data)
        {
            string guardado = Encoding.Unicode.GetString(Convert.FromBase64String(data));
            byte[] bytes = Convert.FromBase64String(guardado);
            if (bytes.Length < 32) throw new CryptographicException("El texto cifrado no es válido.");
            using (SHA256 sha = SHA256.Create())
            using (Aes aes = Aes.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                byte[] iv = new byte[16];
                Array.Copy(bytes, iv, 16);
                aes.IV = iv;
                using (ICryptoTransform dec = aes.CreateDecryptor())
                {
                    byte[] plano = dec.TransformFinalBlock(bytes, 16, bytes.Length - 16);
                    return Encoding.UTF8.GetString(plano);
                }
            }
        }
    }
}
