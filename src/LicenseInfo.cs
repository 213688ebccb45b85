/// <summary>
/// Carries one check's outcome; a fresh instance reports failure, with IsValid false and a default
/// request for a valid key.
/// </summary>
internal class LicenseInfo
{
    private bool isValid;

    private string message = "Please provide a valid license key.\nVisit https://vendor.example/jpeg2000/ for more info.";

    public bool IsValid
    {
        get { return isValid; }
        set { isValid = value; }
    }

    public string Message
    {
        get { return message; }
        set { message = value; }
    }
}
