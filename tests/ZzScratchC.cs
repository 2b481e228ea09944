using Managers;
using Xunit;

namespace Tests
{
    public class ZzScratchC
    {
        [Fact]
        public void Scratch()
        {
            var o = PlayerHarness.Play("click Play", "click ButtonsParent/ModeButton(Clone)#2",
                "type TextField Town", "click PlayButton", "wait 3");
            for (var i = 0; i < 3; i++) RunManager.Instance.OnEndGameCardPlayed();
            o = PlayerHarness.Continue(new[] { "wait 8", "screen" });
            System.IO.File.WriteAllText("/tmp/c/win.txt", o + "\nlimit " + AlertManager.Instance.RedAlertLimit + " panel " + UIManager.Instance.activePanel?.name);
        }
    }
}
