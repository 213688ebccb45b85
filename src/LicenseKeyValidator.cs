/// <summary>
/// Accepts a key only when gqn accepts the reader built from it, and the bytes read by gss(8) after
/// setting hxw to 80 and then to 104 each equal what jm.gpu derives from the long given by gsy(2,
/// 64).grt(); the reader is disposed on every path.
/// </summary>
internal class LicenseKeyValidator : jo
{
    public override bool gou(string a)
    {
        using (jq jq2 = jo.gqm(a))
        {
            if (!jo.gqn(jq2))
            {
                return false;
            }

            long num = jq2.gsy(2, 64).grt();
            jq2.hxw = 80L;
            byte b = (byte)jq2.gss(8);
            if (jm.gpu(num, 26, 189, 2) != b)
            {
                return false;
            }

            jq2.hxw = 104L;
            byte b2 = (byte)jq2.gss(8);
            if (jm.gpu(num, 222, 111, 131) != b2)
            {
                return false;
            }

            return true;
        }
    }
}
