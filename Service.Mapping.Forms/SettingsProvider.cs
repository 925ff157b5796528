/*
 * Declares a settings contract: two read-only values, a web proxy and an application name, beside
 * read-write toggles, numbers and colors for labels, window placement and markup, plus a
 * parameterless Save.
 */
using System.Net;
using System.Drawing;

namespace Service.Mapping.Forms
{
    public interface SettingsProvider
    {
        /// <summary>
        /// Only getters here, so code holding this interface cannot replace the proxy or
        /// application name.
        /// </summary>
        IWebProxy Proxy { get; }
        string ApplicationName { get; }

        bool ScrubAddresses { get; set; }

        bool ShowGuidanceForNonGeocodedLabels { get; set; }
        bool UseCompForSalesCaptions { get; set; }

        bool ShowPriceOnLabels { get; set; }
        bool ShowApnOnLabels { get; set; }
        bool ShowProximityOnLabels { get; set; }
        bool ShowThumbnailOnLabels { get; set; }
        bool UseArrowLabels { get; set; }
        int LabelScale { get; set; }

        /// <summary>
        /// Window geometry is four independent integers; nothing ties them together.
        /// </summary>
        int LastWindowWidth { get; set; }
        int LastWindowHeight { get; set; }
        int LastWindowX { get; set; }
        int LastWindowY { get; set; }

        Color SubjectLabelBorderColor { get; set; }
        Color SubjectLabelTextColor { get; set; }
        Color SubjectLabelBackColor { get; set; }
        Color ComparableLabelBorderColor { get; set; }
        Color ComparableLabelTextColor { get; set; }
        Color ComparableLabelBackColor { get; set; }
        Color ListingLabelBorderColor { get; set; }
        Color ListingLabelTextColor { get; set; }
        Color ListingLabelBackColor { get; set; }
        Color RentalLabelBorderColor { get; set; }
        Color RentalLabelTextColor { get; set; }
        Color RentalLabelBackColor { get; set; }

        Color MarkupBorderColor { get; set; }
        Color MarkupBackColor { get; set; }
        /// <summary>
        /// The interface sets no range on this size, on opacity or on label scale.
        /// </summary>
        double MarkupBorderSize { get; set; }
        double MarkupOpacity { get; set; }

        /// <summary>
        /// The interface itself defines no link between assigning a property and calling Save.
        /// </summary>
        void Save();


        bool TransferProximities { get; set; }
    }
}
