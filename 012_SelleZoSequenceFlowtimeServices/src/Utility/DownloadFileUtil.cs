/*
 * Turns a stream into a file download on the current WCF web response.
 */
using System.IO;
using System.ServiceModel.Web;
using System;
namespace SelleZo.Sequence.Flowtime.Services.Utility
{
    internal static class DownloadFileUtil
    {
        internal static Stream DownloadExcelFile(String fileName, Stream stream)
        {
            string contentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" ;
            // For fileName Report, the client receives Report.xlsx with the spreadsheet content
            // type.
            return DownloadFile(fileName + ".xlsx", stream, contentType);
        }

        internal static Stream DownloadFile(String fileName, Stream stream, String contentType)
        {
            // Needs a current WebOperationContext; the headers are set before the stream is
            // returned as the body.
            WebOperationContext.Current.OutgoingResponse.ContentType = contentType;
            WebOperationContext.Current.OutgoingResponse.Headers.Add("Content-Disposition",
                                                                     String.Format("attachment; filename={0}", fileName));
            // Rewinding makes the body start at the first byte, so the stream must be seekable.
            stream.Position = 0;
            return stream;         
        }
    }
}
