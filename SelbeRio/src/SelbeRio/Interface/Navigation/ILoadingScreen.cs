using UnityEngine;
using UnityEngine.Events;

namespace SelbeRio.Interface.Navigation
{
    /// <summary>
    /// A screen shown while Navigator changes scenes; FadeDone reports 1 after the fade-in and 0 after the fade-out.
    /// </summary>
    public interface ILoadingScreen
    {
        event UnityAction<ILoadingScreen, int> FadeDone;
        float getDuration();
        void startFadeIn();
        void startFadeOut(AsyncOperation op);
        void forceVisible(bool visible);
        void ShowLoadingText();
    }
}
