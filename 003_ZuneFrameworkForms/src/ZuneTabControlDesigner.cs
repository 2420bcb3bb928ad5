using System.ComponentModel.Design;
using System.Drawing.Design;

namespace ZuneFramework.Forms
{
    /// <summary>
    /// Lets controls be dropped onto the page's WorkingArea at design time rather than onto the
    /// page itself.
    /// </summary>
    public class ZuneTabPageDesigner : System.Windows.Forms.Design.ParentControlDesigner
    {
        public override void Initialize(System.ComponentModel.IComponent component)
        {
            base.Initialize(component);

            if (Control is ZuneTabPage)
                EnableDesignMode(((ZuneTabPage)Control).WorkingArea, "WorkingArea");
        }
    }

    /// <summary>
    /// Exposes the tab control's WorkingArea to the designer and passes clicks through to the tab
    /// labels.
    /// </summary>
    public class ZuneTabControlDesigner : System.Windows.Forms.Design.ParentControlDesigner
    {
        public override void Initialize(System.ComponentModel.IComponent component)
        {
            base.Initialize(component);

            if (Control is ZuneTabControl)
                EnableDesignMode(((ZuneTabControl)Control).WorkingArea, "WorkingArea");
        }

        /// <summary>
        /// Hittest to see if a specified point is contained within the control.
        /// </summary>
        /// <param name="point">The test point.</param>
        /// <returns>True if the the point is contain, False else wise.</returns>
        protected override bool GetHitTest(System.Drawing.Point point)
        {
            if (Control is ZuneTabControl)
            {
                // The designer gives screen coordinates; they are converted to client coordinates
                // before the label test.
                System.Drawing.Point p = (Control as ZuneTabControl).PointToClient(point);

                // Returning true sends the click to the control, so tabs can be switched in the
                // designer.
                return (Control as ZuneTabControl).IsPointOnLabels(p);
            }

            return base.GetHitTest(point);
        }
    }

}
