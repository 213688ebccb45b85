namespace Mivoza.Pdf.NetStandard
{
    internal class ReferenceAttribute
    {
        internal ReferenceAttribute()
        {
        }

        internal BitmapScope SaveIcon { get; set; }
        internal ComponentAttribute ReduceTemplate { get; set; }
        internal uint UpdateDockingPane { get; set; }

        internal double ReplaceDeployment { get; set; }

        internal int PrintBitmap { get; set; }
    }
}
