/*
 * Runs the stub PDF API on a free loopback port, once for the whole class, and checks
 * ExampleConverter against it. The tests cover the text the stub pulls from HTML and from a file
 * URL, file writes that replace what was there, argument checks on null or empty input, and that a
 * rejected API key throws without changing an existing file.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Ixnoren.HtmlToPdf.Abstractions;
using Ixnoren.HtmlToPdf.Example;
using Xunit;

namespace Ixnoren.HtmlToPdf.Tests
{
    public class PdfcrowdConverterTests
    {
        static readonly string ApiUrl = StartApi();
        readonly IPdfConverter converter = Converter("key");

        static string StartApi()
        {
            // Port 0 makes the OS choose a free port, and the listener is stopped at once so the
            // stub can bind it; because ApiUrl is static, this happens only once.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            PdfApi.Program.Start(url, "key");
            return url;
        }

        static IPdfConverter Converter(string apiKey) => new ExampleConverter(ApiUrl, new PdfConverterOptions { ApiKey = apiKey });

        static string Text(byte[] pdf) => Encoding.Latin1.GetString(pdf);

        static string Page()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "<html><body><h1>Page</h1> text</body></html>");
            // A file URI is absolute, so the stub downloads it instead of treating it as markup;
            // the tags become spaces and the whitespace collapses, which leaves "Page text".
            return new Uri(path).AbsoluteUri;
        }

        [Fact]
        public async Task ConvertHtmlReturnsPdfOfMarkupText()
        {
            var pdf = Text(await converter.ConvertHtml("<p>Hello <b>PDF</b></p>"));
            Assert.StartsWith("%PDF-1.4", pdf);
            // Each tag turns into a space and each run of spaces shrinks to one, so " Hello  PDF
            // " trims to "Hello PDF".
            Assert.Contains("(Hello PDF) Tj", pdf);
        }

        [Fact]
        public async Task ConvertUrlReturnsPdfOfPageText()
        {
            Assert.Contains("(Page text) Tj", Text(await converter.ConvertUrl(Page())));
        }

        [Fact]
        public async Task ConvertHtmlToFileReplacesLongerFile()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, new string('x', 5000));
            await converter.ConvertHtmlToFile("<p>Short</p>", path);
            // The stub's PDF is far shorter than 5000 bytes, so if the file were not truncated,
            // leftover x bytes would make the arrays differ.
            Assert.Equal(await converter.ConvertHtml("<p>Short</p>"), File.ReadAllBytes(path));
        }

        [Fact]
        public async Task ConvertUrlToFileWritesPdf()
        {
            var path = Path.GetTempFileName();
            await converter.ConvertUrlToFile(Page(), path);
            Assert.Contains("(Page text) Tj", Text(File.ReadAllBytes(path)));
        }

        [Fact]
        public async Task NullOrEmptyInputThrows()
        {
            foreach (var input in new[] { null, "" })
            {
                await Assert.ThrowsAsync<ArgumentNullException>(() => converter.ConvertHtml(input));
                await Assert.ThrowsAsync<ArgumentNullException>(() => converter.ConvertUrl(input));
            }
        }

        [Fact]
        public async Task WrongApiKeyFailsAndKeepsExistingFile()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "old");
            // The stub answers a wrong key with status 401, which must surface as a WebException
            // and leave the old content in place.
            await Assert.ThrowsAsync<WebException>(() => Converter("wrong").ConvertHtmlToFile("<p>New</p>", path));
            Assert.Equal("old", File.ReadAllText(path));
        }
    }
}
