/*
 * Client of the company's web service. Each method calls one service method synchronously and
 * returns the JSON text the service answers (a JSON array, except PostUserDetails). Requests go
 * out through .NET's default proxy, so a run reaches the service through HTTP_PROXY.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace QuariRix.WEBAPIMETHOD
{
    /// <summary>
    /// Each public method maps to one service method name. Get and Send block the calling thread
    /// until the whole reply is read, so the fragments call them inside Task.Run.
    /// </summary>
    public class KisanappWebMethod
    {
        const string ServiceUrl = "http://app.kisanservice.example/KisanService/";
        /// <summary>
        /// A single static HttpClient is shared by all instances, so each KisanappWebMethod a
        /// fragment creates reuses the same client.
        /// </summary>
        static readonly HttpClient Client = new HttpClient();

        public string GetState() => Get("GetState");
        public string GetDistrict(string state) => Get("GetDistrict", "state", state);
        public string GetTaluka(string district) => Get("GetTaluka", "district", district);
        public string GetProfession() => Get("GetProfession");
        public string GetNews_Event() => Get("GetNews_Event");
        /// <summary>
        /// Arguments go to Get as name, value, name, value; every method here passes an even count,
        /// as Get reads args[i + 1] for each name.
        /// </summary>
        public string GetDistributor(string state, string district) => Get("GetDistributor", "state", state, "district", district);
        public string GetProductCategory() => Get("GetProductCategory");
        public string GetProductDetails(string categoryId) => Get("GetProductDetails", "categoryId", categoryId);
        public string GetProductDescription(string productId) => Get("GetProductDescription", "productId", productId);
        public string GetDiseaseName(string cropId) => Get("GetDiseaseName", "cropId", cropId);
        public string GetCropDiseaseDetails(string cropId, string disease) => Get("GetCropDiseaseDetails", "cropId", cropId, "disease", disease);
        public string GetProductCropDisease(string cropDiseaseId) => Get("GetProductCropDisease", "cropDiseaseId", cropDiseaseId);
        public string GetVideos_Event() => Get("GetVideos_Event");

        /// <summary>
        /// Sends the registration as a form post; returns the service's answer, {"Result":"Success"}.
        /// </summary>
        public string PostUserDetails(string UserName, string UserFullName, string UserMobile, string UserState, string UserDistrict,
            string UserProfession, string UserCropName, string UserTaluka, string UserEmail, string UserDOB, string UserGender, string UserPincode)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["UserName"] = UserName, ["UserFullName"] = UserFullName, ["UserMobile"] = UserMobile,
                ["UserState"] = UserState, ["UserDistrict"] = UserDistrict, ["UserProfession"] = UserProfession,
                ["UserCropName"] = UserCropName, ["UserTaluka"] = UserTaluka, ["UserEmail"] = UserEmail,
                ["UserDOB"] = UserDOB, ["UserGender"] = UserGender, ["UserPincode"] = UserPincode
            });
            return Send(new HttpRequestMessage(HttpMethod.Post, ServiceUrl + "PostUserDetails") { Content = form });
        }

        /// <summary>
        /// Builds ServiceUrl + method + ?name=value&amp;... from name/value pairs.
        /// </summary>
        string Get(string method, params string[] args)
        {
            string url = ServiceUrl + method;
            for (int i = 0; i < args.Length; i += 2)
            {
                // For example, Get("GetDistributor", "state", "Goa", "district", "North Goa")
                // builds ServiceUrl + "GetDistributor?state=Goa&district=North%20Goa". Values are
                // escaped and names are not, and a null value becomes empty.
                url += (i == 0 ? "?" : "&") + args[i] + "=" + Uri.EscapeDataString(args[i + 1] ?? "");
            }
            return Send(new HttpRequestMessage(HttpMethod.Get, url));
        }

        string Send(HttpRequestMessage request)
        {
            // This is HttpClient's synchronous send, and the response is disposed once its body
            // has been read.
            using (var response = Client.Send(request))
            {
                // A status outside 2xx throws HttpRequestException, which the fragments' catch
                // blocks swallow.
                response.EnsureSuccessStatusCode();
                using (var reader = new StreamReader(response.Content.ReadAsStream()))
                {
                    // The whole body is read as text in the reader's default encoding, UTF-8
                    // unless a byte order mark says otherwise.
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
