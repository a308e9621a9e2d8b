// The library's example: writes html.pdf from an HTML string and url.pdf from a page, through the API at a given URL.
using System;
using System.Threading.Tasks;
using Ixnoren.HtmlToPdf.Abstractions;
using Ixnoren.HtmlToPdf.Pdfcrowd;

namespace Ixnoren.HtmlToPdf.Example
{
    public class ExampleConverter : PdfcrowdConverter
    {
        public ExampleConverter(string baseUrl, PdfConverterOptions options) : base(options)
        {
            BaseUrl = baseUrl;
        }
    }

    public static class Program
    {
        public static async Task Main(string[] args)
        {
            IPdfConverter converter = new ExampleConverter(args[0], new PdfConverterOptions { ApiKey = args[1] });
            await converter.ConvertHtmlToFile(args[2], "html.pdf");
            Console.WriteLine("Wrote html.pdf");
            await converter.ConvertUrlToFile(args[3], "url.pdf");
            Console.WriteLine("Wrote url.pdf");
        }
    }
}
