namespace Vizier_XML
{
    /// <summary>
    /// The detail page's map: the map control with the frames' pushpins.
    /// </summary>
    public class CustomMap : DevExpress.XtraMap.MapControl
    {
    }
}
