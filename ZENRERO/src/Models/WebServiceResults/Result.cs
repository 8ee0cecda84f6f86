using System.Collections.Generic;

namespace ZENRERO.Models.WebServiceResults
{
    /// <summary>
    /// Answer of the address autocomplete: the places whose description matches the text typed.
    /// </summary>
    public class Result
    {
        public List<Prediction> predictions { get; set; }
    }

    public class Prediction
    {
        public string id { get; set; }

        public string place_id { get; set; }

        public string description { get; set; }
    }
}
