/*
 * Declares a settable Number and calls that take an untyped save context, mostly with an object
 * number, two with NoCheck variants.
 */
namespace Mivoza.Pdf.NetStandard
{
    interface PartitionSite
    {
        long Number { get; set; }
        bool ProcessObject(object saveContext);
        long AssignObjectNumber(object saveContext, long objectNumber);
        long AssignObjectNumberNoCheck(object saveContext, long objectNumber);
        void Write(object saveContext, long objectNumber);
        void WriteNoCheck(object saveContext, long objectNumber);
    }
}
