/*
 * Tests sending a stamped CFDI by mail with SenMailCfdi, using an SMTP receiver that runs inside
 * the test and records what arrives. Each test stamps a sale and downloads its XML, then checks
 * the recipients, the message text and the login that the receiver recorded. One test uses the
 * customer's stored address. The other uses a customer without one and types two addresses into
 * the dlgMails dialog. The receiver starts in the constructor and its listener stops in Dispose,
 * which xUnit calls after each test, so port 2525 is free for the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using talnoza.genCFDI33;
using Xunit;

namespace tests
{
    /// <summary>
    /// Envío de un CFDI por correo (SenMailCfdi) al SMTP de la demostración, 127.0.0.1:2525.
    /// </summary>
    [Collection("bd")]
    public class CorreoTests : IDisposable
    {
        /// <summary>
        /// One receiver per test instance; its fields are read only after SenMailCfdi returns.
        /// </summary>
        private readonly ReceptorSmtp smtp;

        public CorreoTests()
        {
            Entorno.Recargar();
            smtp = new ReceptorSmtp();
        }

        public void Dispose() { smtp.Dispose(); }

        /// <summary>
        /// Timbra la venta y deja su XML en PathCfdiExplorer como lo hace el anfitrión.
        /// </summary>
        private static string TimbrarYDescargar(GenCFDI gen, int venta)
        {
            // Stamping sets UUIdSat; DownloadCfdi then leaves <UUID>.xml in PathCfdiExplorer, and
            // the message is checked to name that file.
            gen.GetDoctoVenta(venta);
            Assert.False(gen.IsError, gen.GetMsgLastError());
            string uuid = gen.UUIdSat;
            gen.DownloadCfdi(uuid);
            Assert.False(gen.IsError, gen.GetMsgLastError());
            return uuid;
        }

        [Fact]
        public void CorreoAlClienteConSusArchivos()
        {
            GenCFDI gen = Entorno.Nuevo();
            string uuid = TimbrarYDescargar(gen, 1);
            var textos = Dialogos.Responder(() => gen.SenMailCfdi(uuid), Dialogos.Cerrar);
            Assert.False(gen.IsError, gen.GetMsgLastError());
            Assert.Empty(textos);
            // The stored address of sale 1's customer must be the only RCPT recorded.
            Assert.Equal(new[] { "compras@comercializadora.example" }, smtp.Destinatarios);
            Assert.Contains("Subject: CFDI A-1001 de EMPRESA DEMO SA DE CV", smtp.Mensaje);
            Assert.Contains(uuid + ".xml", smtp.Mensaje);
            // The user and password sent in AUTH, decoded by the receiver and joined with ":".
            Assert.Equal("demo:demo", smtp.Cuenta);
        }

        [Fact]
        public void SinCorreoGuardadoUsaLosCapturados()
        {
            // El cliente 3 (venta 2) no tiene correo: se piden en el diálogo
            GenCFDI gen = Entorno.Nuevo();
            string uuid = TimbrarYDescargar(gen, 2);
            string previo = null;
            Dialogos.Responder(() => gen.SenMailCfdi(uuid), f =>
            {
                // In the mail dialog, the pre-filled text is saved so the test can check that it
                // starts empty, and then it is replaced.
                if (!(f is dlgMails)) { Dialogos.Cerrar(f); return; }
                TextBox t = Dialogos.Control<TextBox>(f, "txtMails");
                previo = t.Text;
                // Two addresses separated by ";" with a trailing ";"; the assertion below expects
                // exactly two recipients, trimmed, with no empty entry.
                t.Text = "cxp@global.example; pagos@global.example;";
                Dialogos.Control<Button>(f, "btnAceptar").PerformClick();
            });
            Assert.False(gen.IsError, gen.GetMsgLastError());
            Assert.Equal("", previo);
            Assert.Equal(new[] { "cxp@global.example", "pagos@global.example" }, smtp.Destinatarios);
            Assert.Contains(uuid + ".xml", smtp.Mensaje);
        }
    }

    /// <summary>
    /// Receptor SMTP mínimo en 127.0.0.1:2525: contesta EHLO/HELO, AUTH (LOGIN o PLAIN, sin revisar
    /// la cuenta, que guarda), MAIL, RCPT, DATA y QUIT, y guarda los destinatarios y el texto del mensaje.
    /// </summary>
    internal class ReceptorSmtp : IDisposable
    {
        /// <summary>
        /// Listens only on the loopback address, on a fixed port.
        /// </summary>
        private readonly TcpListener escucha = new TcpListener(IPAddress.Loopback, 2525);
        public readonly List<string> Destinatarios = new List<string>();
        /// <summary>
        /// The accept thread writes Mensaje and Cuenta while the test thread reads them, hence
        /// volatile.
        /// </summary>
        public volatile string Mensaje = "";
        /// <summary> "usuario:contraseña" que mandó el cliente en AUTH </summary>
        public volatile string Cuenta = "";

        public ReceptorSmtp()
        {
            // Set before Start so a new listener can bind the port again right after the previous
            // test's listener was stopped.
            escucha.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            escucha.Start();
            // A background thread, so a blocked AcceptTcpClient never keeps the test process
            // alive.
            new Thread(Atender) { IsBackground = true }.Start();
        }

        private void Atender()
        {
            // The catches at the end end the thread quietly when Dispose stops the listener during
            // a blocked accept.
            try
            {
                // Clients are served one at a time; each connection lasts until QUIT or until the
                // client closes it.
                while (true)
                {
                    using (TcpClient c = escucha.AcceptTcpClient())
                    using (NetworkStream s = c.GetStream())
                    {
                        var r = new StreamReader(s, Encoding.UTF8);
                        // SMTP replies need CRLF; AutoFlush sends each reply at once so the client
                        // never waits on a buffered answer.
                        var w = new StreamWriter(s, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                        w.WriteLine("220 localhost ESMTP");
                        string l;
                        while ((l = r.ReadLine()) != null)
                        {
                            string cmd = l.ToUpperInvariant();
                            // A multi-line reply: "250-" continues it and "250 " ends it, offering
                            // LOGIN and PLAIN.
                            if (cmd.StartsWith("EHLO")) { w.WriteLine("250-localhost"); w.WriteLine("250 AUTH LOGIN PLAIN"); }
                            else if (cmd.StartsWith("AUTH LOGIN"))
                            {
                                // Substring(10) drops "AUTH LOGIN". If the user came on the same
                                // line, only the password is asked for; otherwise a 334 prompt is
                                // sent and the user is read from the next line.
                                string u = l.Substring(10).Trim();
                                if (u == "") { w.WriteLine("334 VXNlcm5hbWU6"); u = r.ReadLine(); }
                                w.WriteLine("334 UGFzc3dvcmQ6");
                                // Both values arrive in Base64; a user demo with password demo is
                                // stored as "demo:demo".
                                Cuenta = Base64(u) + ":" + Base64(r.ReadLine());
                                w.WriteLine("235 Autenticado");
                            }
                            else if (cmd.StartsWith("AUTH PLAIN"))
                            {
                                string a = l.Substring(10).Trim();
                                if (a == "") { w.WriteLine("334 "); a = r.ReadLine(); }
                                // PLAIN sends authzid, user and password separated by NUL;
                                // "\0demo\0demo" loses its leading NUL to "demo\0demo", and the
                                // remaining NUL becomes ":", giving "demo:demo".
                                Cuenta = Base64(a).TrimStart('\0').Replace('\0', ':');
                                w.WriteLine("235 Autenticado");
                            }
                            else if (cmd.StartsWith("RCPT TO:"))
                            {
                                // Substring(8) drops "RCPT TO:", and the brackets are trimmed, so
                                // "<x>" is stored as "x"; the lock guards the list while the
                                // accept thread adds to it.
                                lock (Destinatarios) Destinatarios.Add(l.Substring(8).Trim().Trim('<', '>'));
                                w.WriteLine("250 OK");
                            }
                            else if (cmd == "DATA")
                            {
                                w.WriteLine("354 Termine con <CRLF>.<CRLF>");
                                // Lines up to the lone "." are joined with line breaks; the
                                // terminator itself is not stored.
                                var m = new StringBuilder();
                                while ((l = r.ReadLine()) != null && l != ".") m.AppendLine(l);
                                Mensaje = m.ToString();
                                w.WriteLine("250 OK");
                            }
                            else if (cmd == "QUIT") { w.WriteLine("221 Adiós"); break; }
                            else w.WriteLine("250 OK");
                        }
                    }
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        private static string Base64(string s) { return Encoding.UTF8.GetString(Convert.FromBase64String(s)); }

        /// <summary>
        /// Stopping the listener makes the blocked accept throw, which ends Atender through its
        /// catches.
        /// </summary>
        public void Dispose() { escucha.Stop(); }
    }
}
