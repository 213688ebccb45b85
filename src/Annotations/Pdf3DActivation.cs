/*
 * Maps the entries of a 3D activation dictionary to enums and booleans, reading and writing the
 * dictionary inherited from Pdf3DEntity on every access instead of caching values. The public
 * constructor writes a full default set of entries through the property setters. The internal
 * constructor wraps an existing dictionary and writes nothing. Each enum getter turns a PDF name
 * into an enum value and falls back to a default when the name is missing or unknown. Each setter
 * writes the matching name.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    public class Pdf3DActivation : Pdf3DEntity
  {
    public Pdf3DActivation()
    {
      this.ActivationMode = Pdf3DActivationMode.ExplicitActivation;
      this.ActivationState = Pdf3DActivationState.Live;
      this.DeactivationMode = Pdf3DDeactivationMode.PageInvisible;
      this.DeactivationState = Pdf3DDeactivationState.Uninstantiated;
      this.ShowToolbar = true;
      this.ShowUserInterface = false;
    }

    internal Pdf3DActivation(PdfCosDictionary currentUrl)
      : base( currentUrl )
    {
    }

    public Pdf3DActivationMode ActivationMode
    {
      get
      {
        // This default covers a missing /A and any unrecognized name, so "/XYZ" also reads as
        // ExplicitActivation.
        var activationMode = Pdf3DActivationMode.ExplicitActivation;
        string str = EntityCosDictionary.GetKeyValueAsString("/A", "" );
        switch(str)
        {
        case "/PO":
          activationMode = Pdf3DActivationMode.PageOpen;
          break;
        case "/PV":
          activationMode = Pdf3DActivationMode.PageVisible;
          break;
        case "/XA":
          activationMode = Pdf3DActivationMode.ExplicitActivation;
          break;
        }
        return activationMode;
      }
      set
      {
        // Any value other than PageOpen or PageVisible is written as "/XA".
        var str = "/XA";
        switch (value)
        {
          case Pdf3DActivationMode.PageOpen:
            str = "/PO";
            break;
          case Pdf3DActivationMode.PageVisible:
            str = "/PV";
            break;
        }
        EntityCosDictionary[PdfNames.A] = PdfNames.GetMatchingName( str );
      }
    }

    public Pdf3DActivationState ActivationState
    {
      get
      {
        // A missing /AIS reads as "/L" and so as Live.
        var str = EntityCosDictionary.GetKeyValueAsString("/AIS", "/L" );
        // Any name other than "/L" reads as Instantiated, including unknown ones.
        return str != "/L" ? Pdf3DActivationState.Instantiated : Pdf3DActivationState.Live;
      }
      set
      {
        // Every value except Live is written as "/I".
        var str = value == Pdf3DActivationState.Live ? "/L" : "/I";
        EntityCosDictionary[PdfNames.AIS] = PdfNames.GetMatchingName( str );
      }
    }

    public Pdf3DDeactivationMode DeactivationMode
    {
      get
      {
        // "/XD", a missing /D and unknown names all fall through to ExplicitDeactivation, because
        // no case tests for "/XD".
        var deactivationMode = Pdf3DDeactivationMode.ExplicitDeactivation;
        var str = EntityCosDictionary.GetKeyValueAsString("/D", "" );
        switch(str)
        {
        case "/PC":
          deactivationMode = Pdf3DDeactivationMode.PageClose;
          break;
        case "/PI":
          deactivationMode = Pdf3DDeactivationMode.PageInvisible;
          break;
        }
        return deactivationMode;
      }
      set
      {
        var str = "/XD";
        switch (value)
        {
          case Pdf3DDeactivationMode.PageClose:
            str = "/PC";
            break;
          case Pdf3DDeactivationMode.PageInvisible:
            str = "/PI";
            break;
        }
        EntityCosDictionary[PdfNames.D] = PdfNames.GetMatchingName( str );
      }
    }

    public Pdf3DDeactivationState DeactivationState
    {
      get
      {
        // A missing /DIS, "/U" and unknown names all read as Uninstantiated.
        var deactivationState = Pdf3DDeactivationState.Uninstantiated;
        string str = EntityCosDictionary.GetKeyValueAsString("/DIS", "" );
        switch(str)
        {
        case "/L":
          deactivationState = Pdf3DDeactivationState.Live;
          break;
        case "/I":
          deactivationState = Pdf3DDeactivationState.Instantiated;
          break;
        }
        return deactivationState;
      }
      set
      {
        // Any value other than Instantiated or Live is written as "/U".
        var str = "/U";
        switch (value)
        {
          case Pdf3DDeactivationState.Instantiated:
            str = "/I";
            break;
          case Pdf3DDeactivationState.Live:
            str = "/L";
            break;
        }
        EntityCosDictionary[PdfNames.DIS] = PdfNames.GetMatchingName( str );
      }
    }

    public bool ShowToolbar
    {
      // A missing /TB reads as true, which is the same value the public constructor writes.
      get => EntityCosDictionary.GetKeyValueAsBool("/TB", true );
      set => EntityCosDictionary[PdfNames.TB] = new PdfCosBoolean( value );
    }

    public bool ShowUserInterface
    {
      // A missing /NP reads as false, the PDF default, which the constructor also writes.
      get => EntityCosDictionary.GetKeyValueAsBool("/NP", false );
      set => EntityCosDictionary[PdfNames.NP] = new PdfCosBoolean( value );
    }
  }
}
