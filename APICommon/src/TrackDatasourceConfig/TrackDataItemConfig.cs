using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace APICommon.TrackDatasourceConfig
{
    /// <summary>
    /// Describes how to locate, read and shape one value from a store page or document.
    /// </summary>
    [Serializable()]
    public class TrackDataItemConfig
    {
        public string DataType { get; set; }

        public string Type { get; set; }

        public string Mask { get; set; }

        //used for finding the element in the source document
        public string ElementPath { get; set; }

        //used for 'attribute' types to pull from the element's properties, like 'title'
        public string AttributeName { get; set; }

        //placed in front of the track data item when created
        public string Prefix { get; set; }

        //placed at the end of the track data item when created
        public string Suffix { get; set; }

        //used if the item is not found
        public string FallbackValue { get; set; }

        //post process steps applied in order to change the value of this config object
        public List<PostProcess> PostProcessing { get; set; }

        public bool CompleteAsUrl { get; set; }

        public bool CompleteAsPerRequestUrl { get; set; }

        public bool CompleteAsCurrentPageUrl { get; set; }

        public bool AddAffiliateTag { get; set; }

        public bool DecodeHtmlEntities { get; set; }

        public bool SwitchCommaSeparatedNameParts { get; set; }

        public bool MultiValue { get; set; }

        public bool MultiValueInput { get; set; }

        //the separator to use when stitching multi-values together
        public string MultiValueSeparator { get; set; }

        /// <summary>
        /// Nested config of the same type, so item configs can form chains of any depth.
        /// </summary>
        public TrackDataItemConfig PostScrapeAction { get; set; }

        public bool UseParentAlbumItemSource { get; set; }

        public bool UseRewrittenParentAlbumItemSource { get; set; }

        public string DateFormat { get; set; }

        /// <summary>
        /// Also self-referencing; a cycle here would recurse in any code that walks these configs.
        /// </summary>
        public TrackDataItemConfig DelayedScrape { get; set; }

        public string StopMatch { get; set; }

        public bool UseFullDocumentSource { get; set; }

        //True if this TrackDataItem gets a value from another URL request.
        public bool GetsValueFromUrlRequest()
        {
            if (PostProcessing != null)
            {
                foreach (PostProcess postProcess in PostProcessing)
                {
                    // Comparison is exact and case-sensitive; "Get-From-Url" would not match.
                    if (postProcess.Type.Equals("get-from-url"))
                    {
                        return true;
                    }
                }
            }
            // A null or empty PostProcessing list means no extra request is needed.
            return false;
        }
    }
}
