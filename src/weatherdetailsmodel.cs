/*
 * Plain data classes that mirror the JSON of an OpenWeatherMap current-weather reply, so a
 * serializer can fill OpenWeatherMap and its nested objects by matching property names.
 */
using System.Collections.Generic;

namespace QuariRix
{
    public class Coord
    {
        public double lon { get; set; }
        public double lat { get; set; }
    }

    public class Weather
    {
        public int id { get; set; }
        public string main { get; set; }
        public string description { get; set; }
        public string icon { get; set; }
    }

    public class Main
    {
        public double temp { get; set; }
        public double pressure { get; set; }
        public int humidity { get; set; }
        public double temp_min { get; set; }
        public double temp_max { get; set; }
        public double sea_level { get; set; }
        public double grnd_level { get; set; }
    }

    public class Wind
    {
        public double speed { get; set; }
        public double deg { get; set; }
    }

    public class Clouds
    {
        public int all { get; set; }
    }

    public class Sys
    {
        public double message { get; set; }
        public string country { get; set; }
        public int sunrise { get; set; }
        public int sunset { get; set; }
    }

    /// <summary>
    /// Root object: weather is a list with one Weather per condition entry, and coord, main, wind,
    /// clouds and sys map to nested JSON objects.
    /// </summary>
    public class OpenWeatherMap
    {
        public Coord coord { get; set; }
        public List<Weather> weather { get; set; }
        /// <summary>
        /// The @ prefix lets the C# keyword base serve as the property name, matching a JSON key of
        /// the same name.
        /// </summary>
        public string @base { get; set; }
        public Main main { get; set; }
        public Wind wind { get; set; }
        public Clouds clouds { get; set; }
        public int dt { get; set; }
        public Sys sys { get; set; }
        public int id { get; set; }
        public string name { get; set; }
        public int cod { get; set; }
    }



}
