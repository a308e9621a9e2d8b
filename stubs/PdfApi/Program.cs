// Stand-in for the cloud HTML-to-PDF API, for local runs and tests: answers each form POST
// (apikey, value) with a one-page PDF of the text of the HTML in value, or of the page it addresses.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace PdfApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Start(args[0], args[1]);
            Console.WriteLine("Listening at " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(string prefix, string apiKey)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    var context = await listener.GetContextAsync();
                    try
                    {
                        Answer(context, apiKey);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                        context.Response.StatusCode = 500;
                    }
                    context.Response.Close();
                }
            });
        }

        static void Answer(HttpListenerContext context, string apiKey)
        {
            var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
            string key = form["apikey"], value = form["value"];
            if (string.IsNullOrEmpty(key) || key != apiKey)
            {
                context.Response.StatusCode = 401;
                return;
            }
            if (Uri.TryCreate(value, UriKind.Absolute, out Uri uri))
            {
                value = new WebClient().DownloadString(uri);
            }
            // Only the tag-stripped text is kept, and it is printed as one unwrapped line of
            // Helvetica on a single page, unlike the real service, which renders the HTML with its
            // layout, styles and images.
            var text = Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(value, "<[^>]*>", " ")), @"\s+", " ").Trim();
            var pdf = Pdf(text);
            context.Response.ContentType = "application/pdf";
            context.Response.OutputStream.Write(pdf, 0, pdf.Length);
        }

        static byte[] Pdf(string text)
        {
            var content = "BT /F1 12 Tf 40 750 Td (" + Regex.Replace(text, @"[\\()]", @"\$0") + ") Tj ET";
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var xref = new StringBuilder("xref\n0 6\n0000000000 65535 f \n");
            for (int i = 0; i < objects.Length; i++)
            {
                xref.Append(pdf.Length.ToString("D10") + " 00000 n \n");
                pdf.Append(i + 1 + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            var start = pdf.Length;
            pdf.Append(xref + "trailer\n<< /Size 6 /Root 1 0 R >>\nstartxref\n" + start + "\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }
    }
}
