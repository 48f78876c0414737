/*
 * Instance lazily returns an existing T from the scene, or creates one on a new GameObject when
 * none is found.
 */
using UnityEngine;

namespace TalveTro{
	public abstract class YvMonoSingleton<T> : MonoBehaviour where T : YvMonoSingleton<T>
	{
		private static T m_Instance;
		public static T Instance
		{
			get
			{
				if (m_Instance == null)
				{
					m_Instance = FindObjectOfType(typeof(T)) as T;
					if (m_Instance == null)
					{
						m_Instance = new GameObject("YvSingleton of " + typeof(T).ToString(), typeof(T)).GetComponent<T>();
						// Init runs only on instances created here, not on ones found in the
						// scene.
						m_Instance.Init();
					}
				}
				return m_Instance;
			}
		}
		public virtual void Init() { }
		void OnApplicationQuit()
		{
		}
	}
}
