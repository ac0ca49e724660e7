// Sustituto (stand-in) del servicio web de cancelación de CFDI: escucha con HttpListener
// (por omisión en http://127.0.0.1:18089/) y atiende POST /comprobantes/cancelaciones/solicitar/.
// Solo cancela UUID timbrados por el sustituto de timbrado (<UUID>.xml en la carpeta TIMBRADO33_DIR
// o "timbrado33" en la carpeta temporal) y marca la cancelación escribiendo <UUID>.cancelado.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

/// <summary>
/// Requests are handled one at a time in an endless loop. Atender checks the method and path, reads
/// the body as a JSON object, and then checks in order that cti and pwd are non-empty, that the
/// UUID parses, and that the motivo is 01 to 04 (01 also needs frel). It then checks the XML file
/// and the cancel marker. Any exception from Atender becomes a 500 with a JSON error, and each
/// response is logged to the console.
/// </summary>
class CancelService
{
    const string Ruta = "/comprobantes/cancelaciones/solicitar/";

    static int Main(string[] args)
    {
        string prefijo = args.Length > 0 ? args[0] : "http://127.0.0.1:18089/";
        HttpListener http = new HttpListener();
        http.Prefixes.Add(prefijo);
        http.Start();
        Console.WriteLine("Servicio de cancelación escuchando en " + prefijo + "; carpeta: " + Carpeta());
        while (true)
        {
            HttpListenerContext ctx = http.GetContext();
            int estado;
            string resp;
            try
            {
                estado = Atender(ctx.Request, out resp);
            }
            catch (Exception ex)
            {
                estado = 500;
                resp = Error(ex.Message);
            }
            Console.WriteLine(DateTime.Now.ToString("s") + " " + ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " -> " + estado + " " + resp);
            byte[] b = Encoding.UTF8.GetBytes(resp);
            ctx.Response.StatusCode = estado;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = b.Length;
            ctx.Response.OutputStream.Write(b, 0, b.Length);
            ctx.Response.Close();
        }
    }

    // Carpeta del sustituto de timbrado (misma regla que talnoza.Timbrado33)
    static string Carpeta()
    {
        string d = Environment.GetEnvironmentVariable("TIMBRADO33_DIR");
        return string.IsNullOrEmpty(d) ? Path.Combine(Path.GetTempPath(), "timbrado33") : d;
    }

    static string Error(string msg)
    {
        return new JavaScriptSerializer().Serialize(new Dictionary<string, object> { { "error", msg } });
    }

    static int Atender(HttpListenerRequest req, out string resp)
    {
        if (req.HttpMethod != "POST" || !req.Url.AbsolutePath.TrimEnd('/').Equals(Ruta.TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
        {
            resp = Error("Recurso no encontrado.");
            return 404;
        }
        string cuerpo;
        using (StreamReader sr = new StreamReader(req.InputStream, Encoding.UTF8)) cuerpo = sr.ReadToEnd();
        JavaScriptSerializer js = new JavaScriptSerializer();
        Dictionary<string, object> d;
        try { d = js.DeserializeObject(cuerpo) as Dictionary<string, object>; }
        catch { d = null; }
        if (d == null) { resp = Error("La solicitud no es un objeto JSON válido."); return 400; }
        Func<string, string> v = k => d.ContainsKey(k) ? Convert.ToString(d[k]) : "";

        string uuid = v("uuid").Trim().ToUpper(), motivo = v("motivo"), frel = v("frel");
        Guid g;
        if (v("cti") == "" || v("pwd") == "") { resp = Error("No se indicó la cuenta o la contraseña de timbrado."); return 400; }
        if (!Guid.TryParseExact(uuid, "D", out g)) { resp = Error("El UUID no es válido."); return 400; }
        if (Array.IndexOf(new[] { "01", "02", "03", "04" }, motivo) < 0) { resp = Error("El motivo de cancelación no es válido."); return 400; }
        if (motivo == "01" && frel == "") { resp = Error("El motivo 01 requiere el UUID que lo sustituye (frel)."); return 400; }
        string xml = Path.Combine(Carpeta(), uuid + ".xml");
        string cancelado = Path.Combine(Carpeta(), uuid + ".cancelado");
        if (!File.Exists(xml)) { resp = Error("El UUID " + uuid + " no fue timbrado por este servicio."); return 404; }
        if (File.Exists(cancelado)) { resp = Error("El UUID " + uuid + " ya está cancelado."); return 400; }

        Dictionary<string, object> r = new Dictionary<string, object>();
        r["uuid"] = uuid;
        r["motivo"] = motivo;
        if (frel != "") r["frel"] = frel;
        r["estatus"] = "Cancelado";
        r["fecha"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
        resp = js.Serialize(r);
        File.WriteAllText(cancelado, resp, new UTF8Encoding(false));
        return 200;
    }
}
