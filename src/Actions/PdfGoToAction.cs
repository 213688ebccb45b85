/*
 * Models a go-to action whose /D entry holds the destination. Loading turns an array /D into a
 * page-number destination when its first element is a number and into a direct page destination
 * otherwise, and turns a string /D into a named destination. The Destination setter writes back
 * the matching form: a string for named destinations, the destination's array for the rest.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
    public class PdfGoToAction : PdfAction
    {
        private Destinations.PdfDestination destination;

        public PdfGoToAction()
        {
            this.CosAction[PdfNames.S] = PdfNames.GoTo;
        }

        internal PdfGoToAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
            var destinationArray = cosAction[PdfNames.D] as PdfCosArray;
            if (destinationArray != null)
            {
                // A number first, as in [0 /Fit], means a page index; anything else, such as a
                // page reference, means a direct page destination.
                if (destinationArray[0] is PdfCosNumber)
                {
                    destination = new Destinations.PdfPageNumberDestination(destinationArray);
                }
                else
                {
                    destination = new Destinations.PdfPageDirectDestination(destinationArray);
                }
            }
            else
            {
                var destinationName = cosAction[PdfNames.D] as PdfCosString;
                if (destinationName != null)
                {
                    // A /D of any other type leaves destination null.
                    this.destination = new Destinations.PdfNamedDestination();
                    (destination as Destinations.PdfNamedDestination).NameCosString = destinationName;
                }
            }
        }

        public Destinations.PdfDestination Destination
        {
            get { return destination; }
            set
            {
                // Assigning the same object again does nothing, so /D is not rewritten.
                if (destination != value)
                {
                    destination = value;
                    if (destination == null)
                    {
                        CosAction[PdfNames.D] = null;
                    }
                    else
                    {
                        var namedDestination = destination as Destinations.PdfNamedDestination;
                        if (namedDestination != null)
                        {
                            CosAction[PdfNames.D] = namedDestination.NameCosString;
                        }
                        else
                        {
                            CosAction[PdfNames.D] = destination.CosArray;
                        }
                    }
                }
            }
        }
    }
}
