/*
 * Declares six parameterless handlers, one each for A, X, up, down and both shoulders.
 */
namespace Interfaces
{
    public interface IGamepadInput
    {
        public void OnAButton();
        public void OnXButton();
        public void OnUpButton();
        public void OnDownButton();
        public void OnLeftShoulder();
        public void OnRightShoulder();
    }
}
