/*
 * Holds ASCII byte patterns for scanning raw HTTP request bytes: the Content-Type header name, the
 * blank line that ends the headers, and the line breaks and dashes found around multipart form
 * values.
 */
using System;
 
namespace EasyHttpServer.Server
{
    public class HttpServerUtility
    {
        /// <summary>
        /// Bytes are case-sensitive, so this matches only the exact casing "Content-Type".
        /// </summary>
        public static byte[] pattern = {
        Convert.ToByte('C'),
        Convert.ToByte('o'),
        Convert.ToByte('n'),
        Convert.ToByte('t'),
        Convert.ToByte('e'),
        Convert.ToByte('n'),
        Convert.ToByte('t'),
        Convert.ToByte('-'),
        Convert.ToByte('T'),
        Convert.ToByte('y'),
        Convert.ToByte('p'),
        Convert.ToByte('e')};

        /// <summary>
        /// CR LF CR LF: the empty line between the HTTP headers and the body.
        /// </summary>
        public static byte[] headerEndPattern = 
        {
        Convert.ToByte('\r'),
        Convert.ToByte('\n'),
        Convert.ToByte('\r'),
        Convert.ToByte('\n')
        };

        /// <summary>
        /// Three CR LF pairs followed by dashes: a part whose value is empty, directly followed by
        /// the next boundary line.
        /// </summary>
        public static byte[] emptyValuePattern = {
        Convert.ToByte('\r'),
        Convert.ToByte('\n'),
        Convert.ToByte('\r'),
        Convert.ToByte('\n'),
        Convert.ToByte('\r'),
        Convert.ToByte('\n'),
        Convert.ToByte('-'),
        Convert.ToByte('-'),
        Convert.ToByte('-')
        };

        /// <summary>
        /// Six dashes, for matching the run of dashes that starts a multipart boundary line (a
        /// browser's boundary line starts with "------WebKitFormBoundary" or longer runs).
        /// </summary>
        public static byte[] boundaryDashesPattern = {
        Convert.ToByte('-'),
        Convert.ToByte('-'),
        Convert.ToByte('-'),
        Convert.ToByte('-'),
        Convert.ToByte('-'),
        Convert.ToByte('-')
        };
    }
}
