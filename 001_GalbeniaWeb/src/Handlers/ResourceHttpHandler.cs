/*
 * Answers one request for an embedded file: it opens the stream through
 * ResourceHandler.GetResourceStream and sends 404 with the HTML-encoded path when there is none.
 * Otherwise it sets the content type from the file extension, then public caching and optional
 * gzip, and only then writes the bytes. The headers are all set before any body byte is written.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Web;
using Galbenia.Web.Configuration;

namespace Galbenia.Web.Handlers
{
    /// <summary>
    /// Serves /{assembly}/{path}: the file embedded in that assembly (GalbeniaModule sends such
    /// requests here), 404 when there is none. Text is gzipped when the client takes it and
    /// resourceHandler enableCompression is on.
    /// </summary>
    public class ResourceHttpHandler : IHttpHandler
    {
        /// <summary>
        /// These are set once per request by the constructor, which is why IsReusable returns
        /// false: a reused instance would serve another request's file.
        /// </summary>
        private readonly string assemblyName;
        private readonly string path;

        public ResourceHttpHandler(string assemblyName, string path)
        {
            this.assemblyName = assemblyName;
            this.path = path;
        }

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            HttpResponse response = context.Response;
            using (Stream stream = ResourceHandler.GetResourceStream(assemblyName, path))
            {
                if (stream == null)
                {
                    response.StatusCode = 404;
                    response.Write("Not found: " + HttpUtility.HtmlEncode(path));
                    return;
                }
                string contentType = GetContentType(Path.GetExtension(path));
                response.ContentType = contentType;
                response.Cache.SetCacheability(HttpCacheability.Public);
                // A request carrying a v query value counts as versioned and expires in 365 days;
                // without it, the file expires in one day.
                response.Cache.SetExpires(DateTime.Now.AddDays(context.Request.QueryString["v"] != null ? 365 : 1));
                string acceptEncoding = context.Request.Headers["Accept-Encoding"];
                // Images are never compressed, and svg counts as one because its type is
                // image/svg+xml; octet-stream files are compressed when the other conditions hold.
                if (GalbeniaWebSection.ApplicationSettings.EnableCompression && !contentType.StartsWith("image/")
                    && acceptEncoding != null && acceptEncoding.Contains("gzip"))
                {
                    response.AppendHeader("Content-Encoding", "gzip");
                    // Wrapping the filter makes every later write to OutputStream pass through
                    // gzip.
                    response.Filter = new GZipStream(response.Filter, CompressionMode.Compress);
                }
                byte[] buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                response.OutputStream.Write(buffer, 0, buffer.Length);
            }
        }

        internal static string GetContentType(string extension)
        {
            // The extension is matched without regard to case, so ".PNG" becomes ".png" and gives
            // image/png; a null or empty extension gives application/octet-stream.
            switch ((extension ?? string.Empty).ToLowerInvariant())
            {
                case ".js": return "application/javascript";
                case ".css": return "text/css";
                case ".gif": return "image/gif";
                case ".png": return "image/png";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".ico": return "image/x-icon";
                case ".svg": return "image/svg+xml";
                case ".htm":
                case ".html": return "text/html";
                default: return "application/octet-stream";
            }
        }
    }
}
