using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Standard name for the rubber stamp annotation.
	/// </summary>
    public class PdfRubberStampAnnotationName
    { /// <summary>
        /// Stamp.
        /// </summary>
        public const string Approved = "Approved";
        /// <summary>
        /// Stamp.
        /// </summary>
        public const string AsIs = "AsIs";
        /// <summary>
        /// Stamp.
        /// </summary>
        public const string Confidential = "Confidential";
        /// <summary>
        /// Stamp.
        /// </summary>
        public const string Departmental = "Departmental";
        /// <summary>
        /// Stamp.
        /// </summary>
        public const string Draft = "Draft";
        /// <summary>
        /// Stamp.
        /// </summary>
        public const string Experimental = "Experimental";
        /// <summary>
        /// Stamp.
        /// </summary>
        public const string Expired = "Expired";
        /// <summary>
        /// Stamp.
        /// </summary>
        public const string Final = "Final";
        /// <summary>
        /// Stamp.
        /// </summary>
        public const string ForComment = "ForComment";
        /// <summary>
        /// Stamp.
        /// </summary>
        public const string ForPublicRelease = "ForPublicRelease";
        /// <summary>
        /// Stamp.
        /// </summary>
        public const string NotApproved = "NotApproved";
        /// <summary>
        /// Stamp.
        /// </summary>
        public const string NotForPublicRelease = "NotForPublicRelease";
        /// <summary>
        /// Stamp.
        /// </summary>
        public const string Sold = "Sold";
        /// <summary>
        /// Stamp.
        /// </summary>
        public const string TopSecret = "TopSecret";
        /// <summary>
        /// Private constructor to prevent creation of instance of PdfRubberStampAnnotationName class.
        /// </summary>
        private PdfRubberStampAnnotationName()
        {
        }

        /// <summary>
        /// Returns true only for the fourteen standard names listed above. The comparison is
        /// ordinal and case-sensitive, and null returns false.
        /// </summary>
        internal static bool IsStandardStampName(string frame)
        {
            // A switch on a string compares ordinally and case-sensitively, so "draft" or "DRAFT"
            // is not standard. Those names are then stored in encoded form and never redrawn.
            switch (frame)
            {
                case Approved:
                case AsIs:
                case Confidential:
                case Departmental:
                case Draft:
                case Experimental:
                case Expired:
                case Final:
                case ForComment:
                case ForPublicRelease:
                case NotApproved:
                case NotForPublicRelease:
                case Sold:
                case TopSecret:
                    {
                        return true;
                    }
            }

            return false;
        }
    }
}
