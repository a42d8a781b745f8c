// 替身：Unity 引擎 UI 组件（UnityEngine.UI 的 Text、Image、Scrollbar）的替身，只保存显示的值，不绘制。
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Scrollbar : Component
    {
        /// <summary>
        /// Unity clamps size to 0–1; this stub doesn't.
        /// </summary>
        public float size = 1;
    }
}
