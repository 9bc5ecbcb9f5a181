using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewBottom : MonoBehaviour
{
    /// <summary>
    /// 这是滚动窗口的滚动条组件
    /// </summary>
    public Scrollbar chatScrollBar;
  
    // Update is called once per frame
    void Update()
    {
       
    }
    /// <summary>
    /// 此函数用于聊天窗口Inputfiled事件的OnValueChanged逐一监听 当其值变化时 直接触发此函数
    /// 此函数协程开启执行了滚动条更新的 InsSrollBar协程，作用是当Inputfiled文本输入发生变化时  让滚动窗口回归底部
    /// </summary>
    public void OnSVBottom()
    {
        // The coroutine is started by name, so renaming InsSrollBar stops this without a compile
        // error.
        StartCoroutine("InsSrollBar");
    }
    /// <summary>
    /// 此方法用于更新滚动条的 作用是让滚动条永远是 底部 也就是文本变化后 不管多长 让滚动条一直处于滚动窗口的最底部
    /// </summary>
    /// <returns></returns>
    IEnumerator InsSrollBar() 
    {
        // Waiting lets the layout resize the content first; 0 is the bottom for the default
        // bottom-to-top scrollbar.
        yield return new WaitForEndOfFrame(); //当前帧结束等待
        chatScrollBar.value = 0;
    }
}
