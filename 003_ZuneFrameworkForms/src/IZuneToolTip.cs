namespace ZuneFramework.Forms
{
    /// <summary>
    /// A control that carries the text of its own tooltip.
    /// </summary>
    public interface IZuneToolTip
    {
        string ToolTip { get; set; }
    }
}
