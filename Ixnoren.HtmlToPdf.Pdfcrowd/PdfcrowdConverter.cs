using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Ixnoren.HtmlToPdf.Abstractions;

namespace Ixnoren.HtmlToPdf.Pdfcrowd
{
    /// <summary>
    /// Sends every conversion as a form POST to BaseUrl, with ApiKey as a field.
    /// </summary>
    public class PdfcrowdConverter : IPdfConverter
    {
        /// <summary>
        /// The base URI for the html2pdfrocket cloud API.
        /// </summary>
        protected string BaseUrl = "https://api.html2pdfrocket.com/pdf";

        /// <summary>
        /// An API key which is required to use the API.
        /// </summary>
        protected readonly string ApiKey;

        public PdfcrowdConverter(PdfConverterOptions options)
        {
            // The key is read only once, here, so later changes to options do not reach this
            // instance. A null options throws here.
            ApiKey = options.ApiKey;
        }

        /// <summary>
        /// Converts an HTML string to a PDF and saves it to a file.
        /// </summary>
        /// <param name="html">The HTML code to convert.</param>
        /// <param name="savedPath">The path of the file to write the PDF to.</param>
        public async Task ConvertHtmlToFile(string html, string savedPath)
        {
            // The file is opened only after the conversion returns, so a failed request leaves any
            // existing file at savedPath untouched.
            var bytes = await ConvertHtml(html);
            await SaveFile(bytes, savedPath);
        }

        /// <summary>
        /// Converts an HTML string to a PDF.
        /// </summary>
        /// <param name="html">The HTML code to convert.</param>
        /// <returns>The PDF as bytes</returns>
        public Task<byte[]> ConvertHtml(string html)
        {
            // An empty string is rejected just like null, and both throw ArgumentNullException.
            if (string.IsNullOrEmpty(html))
            {
                throw new ArgumentNullException("html");
            }

            using (WebClient client = new WebClient())
            {
                NameValueCollection data = new NameValueCollection
                {
                {"apikey", ApiKey},
                {"value", html}
                };


                // The markup goes in the same "value" form field as the address in ConvertUrl, and
                // nothing else in the request says which kind it is. The task's result is the raw
                // response body, returned as the PDF bytes.
                return client.UploadValuesTaskAsync(BaseUrl, data);
            }
        }

        /// <summary>
        /// Converts an HTML file to a PDF and saves it to a file.
        /// </summary>
        /// <param name="url">The URI to an HTML file to convert.</param>
        /// <param name="savedPath">The path of the file to write the PDF to.</param>
        public async Task ConvertUrlToFile(string url, string savedPath)
        {
            var bytes = await ConvertUrl(url);
            await SaveFile(bytes, savedPath);
        }

        /// <summary>
        /// Converts an HTML file to a PDF.
        /// </summary>
        /// <param name="url">The URI to an HTML file to convert.</param>
        /// <returns>The PDF as bytes</returns>
        public Task<byte[]> ConvertUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }

            using (WebClient client = new WebClient())
            {
                NameValueCollection data = new NameValueCollection
                {
                {"apikey", ApiKey},
                {"value", url}
                };


                // This request has the same shape as the one in ConvertHtml; only the contents of
                // "value" differ.
                return client.UploadValuesTaskAsync(BaseUrl, data);
            }
        }

        protected async Task SaveFile(byte[] pdfData, string savedPath)
        {
            // FileMode.Create replaces an existing file, so earlier contents never remain past the
            // new PDF's length.
            using (FileStream stream = new FileStream(savedPath, FileMode.Create))
            {
                await stream.WriteAsync(pdfData, 0, pdfData.Length);
            }
        }
    }
}
