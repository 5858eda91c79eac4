/*
 * Holds a vehicle's plate, model, brand, color and image as strings, each bound by Newtonsoft.Json
 * to its JSON key; AccessControlEventData nests it as Vehicle.
 */
using Newtonsoft.Json;

namespace ValvoTec.Model.AccessControl
{
    public class VehicleAccessControl
    {
        [JsonProperty(PropertyName = "placa")]
        public string Plate { get; set; }
        [JsonProperty(PropertyName = "modelo")]
        public string Model { get; set; }
        [JsonProperty(PropertyName = "marca")]
        public string Brand { get; set; }
        [JsonProperty(PropertyName = "cor")]
        public string Color { get; set; }
        [JsonProperty(PropertyName = "imagem")]
        public string Image { get; set; }
    }
}
