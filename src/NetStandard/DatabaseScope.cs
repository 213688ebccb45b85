/*
 * Extends ResourceProvider over a COS dictionary and adds two boolean flags that are kept only in
 * fields of this object.
 */
namespace Mivoza.Pdf.NetStandard
{
  internal class DatabaseScope : ResourceProvider
  {
    private bool currentColor;
    private bool previousMessage;

    internal DatabaseScope(Core.Cos.PdfCosDictionary currentUrl) : base( currentUrl )
    {
    }

    internal bool InsertContext
    {
      get => currentColor;
      set => currentColor = value;
    }

    internal bool TestFile
    {
      get => previousMessage;
      set => previousMessage = value;
    }
  }
}
