/*
 * A panel type whose open and close overrides leave both hooks empty.
 */
namespace UI.UIPanels
{
    public class BasicPanel : UIPanel
    {
        public override void OnOpen()
        {
        }

        public override void OnClose()
        {
        }
    }
}
