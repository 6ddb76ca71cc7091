using Ixdalin.VideoSDK.Live;

namespace Ixdalin.VideoEngine.VSDKControls
{
    /// <summary>
    /// Provides easy accessor to native layout info.
    /// </summary>
    internal struct LayoutInfo
    {
        internal LayoutInfo(DisplayLayout layout)
            : this()  // For compiler checking.
        {
            // A null layout gives all-zero counts and only a description.
            if (layout == null)
            {
                this.Description = "Not connected";
                return;
            }
            // LayoutID packs four nibbles: rows (bits 0-3), thumbnails (4-7), orientation (8-11),
            // extra columns (12-15).
            int iThumbnails = (layout.LayoutID >> 4) & 0x0f;

            this.LayoutID = layout.LayoutID;
            this.Description = layout.Description;
            this.Rows = layout.LayoutID & 0x0f;     // Low nibble.
            this.Thumbnails = iThumbnails;
            try
            {
                this.Orientation = (ThumbnailsOrientation)((layout.LayoutID >> 8) & 0x0f);
            }
            catch (System.Exception)
            {   // invalid cast is ignored
            }
            this.ExtraColumns = (layout.LayoutID >> 12) & 0x0f;

            // default
            this.Columns = Rows;

            // 1 big cameo
            if (Thumbnails == 0)
            {
                this.Columns += ExtraColumns;
            }
            else
            {   // Calc parameters of helper regions
                // Every thumbnail row pair gains ExtraColumns cells, e.g. 5 thumbnails and 1 extra
                // column gives 5 + 3 * 1 = 8.
                Thumbnails += ((Thumbnails + 1) / 2) * ExtraColumns;
            }

            // Counted after the thumbnail adjustment, e.g. 1 row, 1 column, 8 thumbnails gives 9.
            this.CameoCount = Rows * Columns + Thumbnails;

            // indicate big cameo region
            switch (this.Orientation)
            {
                case ThumbnailsOrientation.BottomRight:
                    // Uses the raw nibble value, not the adjusted Thumbnails count.
                    RowsTotal = (iThumbnails + 1) / 2;   // needed for GUI but not for VSDK, must always be equal or larger than Rows
                    ColumnsTotal = (iThumbnails + 1) / 2 + ExtraColumns;   // needed by GUI but not for VSDK, must always be equal or larger than Columns
                    break;
                default: // 0 - top left
                    RowsTotal = Rows;   // needed for GUI but not for VSDK
                    ColumnsTotal = Columns;   // needed by GUI but not for VSDK
                    break;
            }
        }

        /// <summary>
        /// Layout ID
        /// </summary>
        internal int LayoutID { get; private set; }

        /// <summary>
        /// Layout description as provided by DeviceProxy.
        /// </summary>
        internal string Description { get; private set; }

        /// <summary>
        /// Vertical equal-sized image areas.
        /// </summary>
        internal int Rows { get; private set; }

        /// <summary>
        /// needed for GUI but not for VSDK, must always be equal or larger than Rows
        /// </summary>
        internal int RowsTotal { get; private set; }

        /// <summary>
        /// Horizontal equal-sized image areas. Number of columns if no thumbnails. 
        /// </summary>
        internal int Columns { get; private set; }

        /// <summary>
        /// needed by GUI but not for VSDK, must always be equal or larger than Columns
        /// </summary>
        internal int ColumnsTotal { get; private set; }

        /// <summary>
        /// Number of thumbnails.
        /// </summary>
        internal int Thumbnails { get; private set; }

        /// <summary>
        /// Orientation of thumbnail area relative to event image.
        /// </summary>
        internal ThumbnailsOrientation Orientation { get; private set; }

        /// <summary>
        /// Kind of regional extension, 0 = none, 1 = extra column in centre, 
        /// 2.....N determines size of widened region, e.g. 2x1 (2X1) or 3x2 (3X2)
        /// </summary>
        internal int ExtraColumns { get; private set; }

        /// <summary>
        /// Total number of regions in this layout, including mixed stream.
        /// </summary>
        internal int CameoCount { get; private set; }        
    }
}
