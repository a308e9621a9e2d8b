/*
 * Declares async operations that render HTML text or a URL to PDF, either returning the PDF bytes
 * or writing them to a given path.
 */
using System;
using System.Threading.Tasks;

namespace Ixnoren.HtmlToPdf.Abstractions
{
    public interface IPdfConverter
    {
        Task<byte[]> ConvertHtml(string html);
        Task ConvertHtmlToFile(string html, String savedPath);
        Task<byte[]> ConvertUrl(String url);
        Task ConvertUrlToFile(String url, String savedPath);
    }
}
