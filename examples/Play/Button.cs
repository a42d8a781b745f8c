/*
 * Button calls its target's public method by name through reflection. EventSystem runs queued
 * clicks in its Update, swapping in a new list first so that clicks added meanwhile wait a frame.
 */
using System.Collections.Generic;
using UnityEngine;

//按钮：像 Button.onClick 那样把场景物体绑定到处理方法；预制体里的绑定随复制品改指复制品的脚本
public class Button : MonoBehaviour
{
    public MonoBehaviour target;
    public string method;
    public object[] args;

    public void Press(object[] callArgs)
    {
        target.GetType().GetMethod(method).Invoke(target, callArgs);
    }
}

//事件系统：在自己的 Update 中处理点击，如同 Unity 的 EventSystem
public class EventSystem : MonoBehaviour
{
    internal List<System.Action> clicks = new List<System.Action>();

    void Update()
    {
        List<System.Action> now = clicks;
        clicks = new List<System.Action>();
        foreach (System.Action click in now) click();
    }
}
