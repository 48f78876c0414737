/*
 * Hides this object and its children at start, then reactivates them after delayTime seconds.
 */
using UnityEngine;

//自动隐藏内容里面绕过进入游戏到初始界面的时候的闪烁。
public class Delay : MonoBehaviour
{
		public float delayTime = 1.0f;

		void Start ()
		{
				gameObject.SetActiveRecursively (false);
				Invoke ("DelayFunc", delayTime);
		}

		private void DelayFunc ()
		{
				gameObject.SetActiveRecursively (true);
		}
}
