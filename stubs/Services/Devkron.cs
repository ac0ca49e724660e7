// Sustituto (stand-in) de las utilerías JSON y HTTP (Devkron.Serialize.JSON y Devkron.WebClient.HTTP):
// pasan el trabajo a JavaScriptSerializer y a HttpWebRequest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace Devkron.Serialize
{
    public static class JSON
    {
        public static string To(object obj)
        {
            return new JavaScriptSerializer().Serialize(obj);
        }
        /// <summary>
        /// Un objeto JSON se regresa como Dictionary&lt;string, object&gt;.
        /// </summary>
        public static object From(string json)
        {
            return new JavaScriptSerializer().DeserializeObject(json);
        }
    }
}

namespace Devkron.WebClient
{
    public static class HTTP
    {
        /// <summary>
        /// Envía la petición y regresa el texto de la respuesta. Una respuesta que no es 2xx
        /// lanza una excepción con el texto de la respuesta.
        /// </summary>
        public static string Request(string url, string method, IDictionary<string, object> headers, string body)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = method;
            if (headers != null)
                foreach (KeyValuePair<string, object> h in headers)
                {
                    // Content-Type solo se puede asignar por su propiedad
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                        req.ContentType = Convert.ToString(h.Value);
                    else
                        req.Headers[h.Key] = Convert.ToString(h.Value);
                }
            if (body != null)
            {
                byte[] b = Encoding.UTF8.GetBytes(body);
                req.ContentLength = b.Length;
                using (Stream s = req.GetRequestStream()) s.Write(b, 0, b.Length);
            }
            try
            {
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                    return Leer(resp);
            }
            catch (WebException ex)
            {
                HttpWebResponse resp = ex.Response as HttpWebResponse;
                if (resp == null) throw;
                using (resp)
                    throw new WebException("El servicio respondió " + (int)resp.StatusCode + ": " + Leer(resp), ex, ex.Status, null);
            }
        }
        private static string Leer(HttpWebResponse resp)
        {
            using (StreamReader sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                return sr.ReadToEnd();
        }
    }
}
