/*
 * Plain classes mirroring a place-autocomplete JSON reply: RootObject holds a status and a list of
 * predictions, and each prediction has its description, identifiers, matched spans, split main and
 * secondary text, and terms. Property names equal the JSON keys, so Json.NET can fill them without
 * attributes.
 */
using System.Collections.Generic;

namespace BrilaVan.Utils.DataContracts.GeocodingPlacesResponse
{

    public class MatchedSubstring
    {
        /// <summary>
        /// length and offset mark a span of the text that matched the input: offset 3, length 4
        /// covers characters 3 to 6.
        /// </summary>
        public int length { get; set; }
        public int offset { get; set; }
    }

    public class MainTextMatchedSubstring
    {
        public int length { get; set; }
        public int offset { get; set; }
    }

    public class StructuredFormatting
    {
        public string main_text { get; set; }
        public List<MainTextMatchedSubstring> main_text_matched_substrings { get; set; }
        public string secondary_text { get; set; }
    }

    public class Term
    {
        public int offset { get; set; }
        public string value { get; set; }
    }

    public class Prediction
    {
        public string description { get; set; }
        public string id { get; set; }
        public List<MatchedSubstring> matched_substrings { get; set; }
        public string place_id { get; set; }
        public string reference { get; set; }
        public StructuredFormatting structured_formatting { get; set; }
        public List<Term> terms { get; set; }
        public List<string> types { get; set; }
    }

    public class RootObject
    {
        public List<Prediction> predictions { get; set; }
        public string status { get; set; }
    }

}
