/*
 * Checks whether a piece of text parses as JSON, using Json.NET.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ValvoTec.Core.Helpers
{
    public static class JsonHelper
    {
        /// <summary>
        /// Any JSON value counts, including a bare number or a quoted string. Every exception,
        /// including the one raised for a null input, gives false.
        /// </summary>
        public static bool IsValidJson(string jsonString)
        {
            try
            {
                JToken.Parse(jsonString);
                return true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

    }
}
