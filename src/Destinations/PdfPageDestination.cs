using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// A destination held in an array: the page, the zoom mode name and its position values.
    /// </summary>
    public abstract class PdfPageDestination : PdfDestination
    {
        private PdfCosArray array;

        internal PdfPageDestination(PdfCosArray array)
        {
            this.array = array;
            if (this.array.Length == 0)
            {
                this.array.Add(new PdfCosNull());
            }
            if (this.array.Length == 1)
            {
                this.array.Add(new PdfCosName("/Fit"));
            }
        }

        /// <summary>
        /// Gets the destination array.
        /// </summary>
        public override PdfCosArray CosArray
        {
            get { return array; }
        }

        /// <summary>
        /// Gets or sets how the page is displayed. Setting it keeps the position values that the
        /// new mode takes and fills the missing ones with null.
        /// </summary>
        public PdfDestinationZoomMode ZoomMode
        {
            get
            {
                PdfDestinationZoomMode mode;
                PdfCosName name = array[1] as PdfCosName;
                if (name == null || !Enum.TryParse(name.Value.Substring(1), out mode))
                {
                    mode = PdfDestinationZoomMode.Fit;
                }
                return mode;
            }
            set
            {
                double? left = Left, top = Top, right = Right, bottom = Bottom, zoom = Zoom;
                while (array.Length > 2)
                {
                    array.RemoveAt(array.Length - 1);
                }
                array[1] = new PdfCosName("/" + value.ToString());
                switch (value)
                {
                    case PdfDestinationZoomMode.XYZ:
                        AddValue(left);
                        AddValue(top);
                        AddValue(zoom);
                        break;
                    case PdfDestinationZoomMode.FitH:
                    case PdfDestinationZoomMode.FitBH:
                        AddValue(top);
                        break;
                    case PdfDestinationZoomMode.FitV:
                    case PdfDestinationZoomMode.FitBV:
                        AddValue(left);
                        break;
                    case PdfDestinationZoomMode.FitR:
                        AddValue(left);
                        AddValue(bottom);
                        AddValue(right);
                        AddValue(top);
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the left position (XYZ, FitV, FitBV, FitR), null when not given.
        /// </summary>
        public double? Left
        {
            get { return GetValue(LeftIndex); }
            set { SetValue(LeftIndex, value); }
        }

        /// <summary>
        /// Gets or sets the top position (XYZ, FitH, FitBH, FitR), null when not given.
        /// </summary>
        public double? Top
        {
            get { return GetValue(TopIndex); }
            set { SetValue(TopIndex, value); }
        }

        /// <summary>
        /// Gets or sets the right position (FitR), null when not given.
        /// </summary>
        public double? Right
        {
            get { return GetValue(ZoomMode == PdfDestinationZoomMode.FitR ? 4 : -1); }
            set { SetValue(ZoomMode == PdfDestinationZoomMode.FitR ? 4 : -1, value); }
        }

        /// <summary>
        /// Gets or sets the bottom position (FitR), null when not given.
        /// </summary>
        public double? Bottom
        {
            get { return GetValue(ZoomMode == PdfDestinationZoomMode.FitR ? 3 : -1); }
            set { SetValue(ZoomMode == PdfDestinationZoomMode.FitR ? 3 : -1, value); }
        }

        /// <summary>
        /// Gets or sets the zoom factor (XYZ); null or 0 keeps the current zoom.
        /// </summary>
        public double? Zoom
        {
            get { return GetValue(ZoomMode == PdfDestinationZoomMode.XYZ ? 4 : -1); }
            set { SetValue(ZoomMode == PdfDestinationZoomMode.XYZ ? 4 : -1, value); }
        }

        private int LeftIndex
        {
            get
            {
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.XYZ:
                    case PdfDestinationZoomMode.FitV:
                    case PdfDestinationZoomMode.FitBV:
                    case PdfDestinationZoomMode.FitR:
                        return 2;
                }
                return -1;
            }
        }

        private int TopIndex
        {
            get
            {
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.XYZ:
                        return 3;
                    case PdfDestinationZoomMode.FitH:
                    case PdfDestinationZoomMode.FitBH:
                        return 2;
                    case PdfDestinationZoomMode.FitR:
                        return 5;
                }
                return -1;
            }
        }

        private void AddValue(double? value)
        {
            array.Add(value.HasValue ? (PdfCosObject)new PdfCosNumber(value.Value) : new PdfCosNull());
        }

        private double? GetValue(int index)
        {
            if (index < 0 || index >= array.Length)
            {
                return null;
            }
            PdfCosNumber number = array[index] as PdfCosNumber;
            return number != null ? number.Value : (double?)null;
        }

        private void SetValue(int index, double? value)
        {
            // A value the current zoom mode has no place for is ignored.
            if (index < 0)
            {
                return;
            }
            while (array.Length <= index)
            {
                array.Add(new PdfCosNull());
            }
            array[index] = value.HasValue ? (PdfCosObject)new PdfCosNumber(value.Value) : new PdfCosNull();
        }
    }
}
