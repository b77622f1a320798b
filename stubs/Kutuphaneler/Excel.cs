// Stand-in for Microsoft Excel's automation object (Microsoft.Office.Interop.Excel). Excel is a
// host program with no COM here; the transfers only create the object and call nothing on it.
namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
    }
}
