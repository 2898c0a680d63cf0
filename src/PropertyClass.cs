namespace DorveVex
{
    /// <summary>
    /// Addresses of the weather service, read by HomeFragment.GetrWeatherInfo.
    /// </summary>
    public static class PropertyClass
    {
        public static string APIRequest(string lat, string lng)
        {
            return "http://api.openweathermap.org/data/2.5/weather?lat=" + lat + "&lon=" + lng + "&appid=YOUR_OPENWEATHERMAP_APP_ID";
        }
    }
}
