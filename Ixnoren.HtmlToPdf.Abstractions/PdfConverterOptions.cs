/*
 * Holds converter settings, currently a single API key string.
 */
namespace Ixnoren.HtmlToPdf.Abstractions
{
    public class PdfConverterOptions
    {
        public string ApiKey { get; set; }
    }
}
