// Sustituto (stand-in) de la biblioteca de documentos CFDI 3.3: certificado de sello digital (.cer DER)
// con su llave privada (.key PKCS#8 DER cifrada, al estilo del SAT).
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace talnoza.cfdi.v33
{
    /// <summary>
    /// Información del certificado de sello digital y su llave privada
    /// </summary>
    public class infoCer
    {
        internal AsymmetricKeyParameter LlavePrivada;
        private RsaKeyParameters LlavePublica;

        /// <summary>
        /// Contraseña de la llave privada
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// Bytes (DER) del certificado
        /// </summary>
        public byte[] Certificado { get; private set; }
        /// <summary>
        /// Número del certificado: los bytes del número de serie leídos como caracteres ASCII
        /// </summary>
        public string NumeroCertificado { get; private set; }
        public string EmitidoPara { get; private set; }
        public string EmitidoPor { get; private set; }
        public DateTime InicioVigencia { get; private set; }
        public DateTime FinVigencia { get; private set; }

        /// <summary>
        /// Carga el certificado y abre la llave privada con Password (una contraseña errónea lanza excepción)
        /// </summary>
        public void Load(string ArchivoCer, string ArchivoKey)
        {
            byte[] Cer = File.ReadAllBytes(ArchivoCer);
            byte[] Key = File.ReadAllBytes(ArchivoKey);
            X509Certificate2 x = new X509Certificate2(Cer);
            AsymmetricKeyParameter Llave;
            try
            {
                Llave = PrivateKeyFactory.DecryptKey((Password ?? "").ToCharArray(), Key);
            }
            catch (Exception ex)
            {
                throw new Exception("No se pudo abrir la llave privada: la contraseña es incorrecta o el archivo no es válido.", ex);
            }
            StringBuilder Num = new StringBuilder();
            string Serie = x.SerialNumber;
            for (int i = 0; i + 1 < Serie.Length; i += 2)
                Num.Append((char)Convert.ToByte(Serie.Substring(i, 2), 16));
            Certificado = Cer;
            NumeroCertificado = Num.ToString();
            EmitidoPara = x.Subject;
            EmitidoPor = x.Issuer;
            InicioVigencia = x.NotBefore;
            FinVigencia = x.NotAfter;
            LlavePrivada = Llave;
            LlavePublica = new X509CertificateParser().ReadCertificate(Cer).GetPublicKey() as RsaKeyParameters;
        }

        /// <summary>
        /// Verdadero si hoy está dentro de la vigencia y la llave privada corresponde al certificado
        /// </summary>
        public bool IsValid()
        {
            RsaKeyParameters Privada = LlavePrivada as RsaKeyParameters;
            if (Privada == null || LlavePublica == null) return false;
            DateTime Hoy = DateTime.Now;
            return Hoy >= InicioVigencia && Hoy <= FinVigencia && Privada.Modulus.Equals(LlavePublica.Modulus);
        }
    }
}
