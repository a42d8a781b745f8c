// 替身：Together 广告 SDK（Together.TGSDK）的替身。不连网络，不播放真实广告：
// PreloadAd 备好一条广告，ShowAd 用掉它，并在之后的一帧以“看完”回调 AdCloseCallback。
using System;
using UnityEngine;

namespace Together
{
    public static class TGSDK
    {
        static bool adReady;

        public static Action<string, string, bool> AdCloseCallback;

        public static void Initialize(string appId)
        {
            adReady = false;
        }

        public static void PreloadAd()
        {
            adReady = true;
        }

        public static bool CouldShowAd(string scene)
        {
            return adReady;
        }

        public static void ShowAd(string scene)
        {
            adReady = false;
            SceneLoop.Later(delegate
            {
                if (AdCloseCallback != null) AdCloseCallback(scene, "ad", true);
            });
        }
    }
}
