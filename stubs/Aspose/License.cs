// Stand-in for the licence classes of Aspose.Imaging and Aspose.Svg: no licence key exists here, so setting one
// always fails, as the library fails on a licence it can't take.
using System;

namespace Aspose.Imaging
{
    public class License
    {
        public void SetLicense(string licenseName)
        {
            throw new InvalidOperationException("The licence " + licenseName + " can't be set: no licence key exists.");
        }
    }
}

namespace Aspose.Svg
{
    public class License
    {
        public void SetLicense(string licenseName)
        {
            new Aspose.Imaging.License().SetLicense(licenseName);
        }
    }
}
