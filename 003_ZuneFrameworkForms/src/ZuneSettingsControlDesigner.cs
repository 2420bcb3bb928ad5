using System.ComponentModel.Design;
using System.Drawing.Design;

namespace ZuneFramework.Forms
{
    /// <summary>
    /// Lets controls be dropped onto the settings page's WorkingArea at design time rather than
    /// onto the page itself.
    /// </summary>
    public class ZuneSettingPageDesigner : System.Windows.Forms.Design.ParentControlDesigner
    {
        public override void Initialize(System.ComponentModel.IComponent component)
        {
            base.Initialize(component);

            if (Control is ZuneSettingPage)
                EnableDesignMode(((ZuneSettingPage)Control).WorkingArea, "WorkingArea");
        }
    }

    /// <summary>
    /// Exposes the settings control's WorkingArea to the designer and passes clicks through to its
    /// labels.
    /// </summary>
    public class ZuneSettingsControlDesigner : System.Windows.Forms.Design.ParentControlDesigner
    {
        public override void Initialize(System.ComponentModel.IComponent component)
        {
            base.Initialize(component);

            if (Control is ZuneSettingsControl)
                EnableDesignMode(((ZuneSettingsControl)Control).WorkingArea, "WorkingArea");
        }

        /// <summary>
        /// Hittest to see if a specified point is contained within the control.
        /// </summary>
        /// <param name="point">The test point.</param>
        /// <returns>True if the the point is contain, False else wise.</returns>
        protected override bool GetHitTest(System.Drawing.Point point)
        {
            if (Control is ZuneSettingsControl)
            {
                // Screen point from the designer converted to client coordinates before the label
                // test.
                System.Drawing.Point p = (Control as ZuneSettingsControl).PointToClient(point);

                // A hit on the labels goes to the control so the settings page can be switched
                // while designing.
                return (Control as ZuneSettingsControl).IsPointOnLabels(p);
            }

            return base.GetHitTest(point);
        }
    }

}
