using Newtonsoft.Json;

namespace ZENRERO.Models.DataObjects.OpenDataResponse
{
    /// <summary>
    /// One company of the open-data company register search. The field names are the register's.
    /// </summary>
    public class Record
    {
        public Fields fields { get; set; }

        /// <summary>
        /// The company name
        /// </summary>
        [JsonIgnore]
        public string Name => fields?.l1_normalisee;
    }

    public class Fields
    {
        /// <summary>
        /// Name
        /// </summary>
        public string l1_normalisee { get; set; }
        /// <summary>
        /// Street
        /// </summary>
        public string l4_normalisee { get; set; }
        /// <summary>
        /// City
        /// </summary>
        public string libcom { get; set; }
        /// <summary>
        /// Country
        /// </summary>
        public string l7_normalisee { get; set; }
        /// <summary>
        /// Postal code
        /// </summary>
        public string codpos { get; set; }
        public string siret { get; set; }
        /// <summary>
        /// Legal status
        /// </summary>
        public string libnj { get; set; }
        /// <summary>
        /// APE code
        /// </summary>
        public string apet700 { get; set; }
        /// <summary>
        /// APE label
        /// </summary>
        public string libapen { get; set; }
        public string sous_classe { get; set; }
        /// <summary>
        /// Headcount
        /// </summary>
        public string libtefen { get; set; }
    }
}
