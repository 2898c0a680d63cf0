/*
 * Fetches a URL with a blocking Java HttpURLConnection. On an HTTP 200 reply it returns the body
 * as one string; on any other status, or on any exception, it returns null. The call is
 * synchronous, so callers run it off the UI thread.
 */
using System;
using Java.Net;

namespace QuariRix
{
    public class Helper
    {
        /// <summary>
        /// Static, so it is shared by every Helper instance. Each call resets it to null first, so
        /// a failure never returns an older body.
        /// </summary>
        static string stream = null;
        public Helper()
        {

        }
        public string GetHTTPData(string urlString)
        {
            stream = null;
            try
            {
                URL url = new URL(urlString);
                using (var urlConnection = (HttpURLConnection)url.OpenConnection())
                {
                    Java.IO.BufferedReader reader = null;
                    try
                    {
                        if (urlConnection.ResponseCode == Java.Net.HttpStatus.Ok)
                        {
                            reader = new Java.IO.BufferedReader(new Java.IO.InputStreamReader(urlConnection.InputStream));
                            System.Text.StringBuilder sb = new System.Text.StringBuilder();

                            String inputLine;
                            // ReadLine strips line endings, so a body of "a\nb" comes back as
                            // "ab".
                            while ((inputLine = reader.ReadLine()) != null)
                            {
                                sb.Append(inputLine);
                            }

                            stream = sb.ToString();
                        }
                    }
                    finally
                    {
                        // The reader is still null when the status was not OK, hence the null
                        // check. Disconnect runs on both paths.
                        reader?.Close();
                        urlConnection.Disconnect();
                    }
                }
            }
            catch (Exception ex)
            { }

            return stream;
        }

    }
}
