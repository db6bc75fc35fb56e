/*
 * Holds the labels of one page's 24 speed-dial keys as separate string properties. SavaDataModel
 * nests it as its DssContent object, and there is one such page in each of appsettings1.json to
 * appsettings4.json.
 */
namespace PC8824.Model
{
    /// <summary>
    /// The labels of the 24 speed-dial keys of one page.
    /// </summary>
    public class DssContent
    {
        /// <summary>
        /// Every label is null until assigned, as no property has an initializer, so code that
        /// reads a page must allow for null as well as text.
        /// </summary>
        public string Dss_1 { get; set; }
        public string Dss_2 { get; set; }
        public string Dss_3 { get; set; }
        public string Dss_4 { get; set; }
        public string Dss_5 { get; set; }
        public string Dss_6 { get; set; }
        public string Dss_7 { get; set; }
        public string Dss_8 { get; set; }
        public string Dss_9 { get; set; }
        public string Dss_10 { get; set; }
        public string Dss_11 { get; set; }
        public string Dss_12 { get; set; }
        public string Dss_13 { get; set; }
        public string Dss_14 { get; set; }
        public string Dss_15 { get; set; }
        public string Dss_16 { get; set; }
        public string Dss_17 { get; set; }
        public string Dss_18 { get; set; }
        public string Dss_19 { get; set; }
        public string Dss_20 { get; set; }
        public string Dss_21 { get; set; }
        public string Dss_22 { get; set; }
        public string Dss_23 { get; set; }
        public string Dss_24 { get; set; }
    }
}
