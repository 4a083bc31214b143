// Plain stand-in for Office's ribbon extensibility interface (Microsoft.Office.Core, office.dll):
// kept with the VSTO stand-in because only the VSTO side (AddInBase, RibbonFactory) and the host
// use it. Office calls GetCustomUI to get the ribbon XML of a ribbon type.
namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }
}
