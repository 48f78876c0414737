/*
 * Starts the application facade only when no active GameObject named GameManager exists yet.
 */
using UnityEngine;

namespace SimpleFramework
{
    public class GlobalGenerator : MonoBehaviour
    {
        void Awake()
        {
            InitGameMangager();
        }

        /// <summary>
        /// 初始化管理器
        /// </summary>
        public void InitGameMangager()
        {
            string objName = "GameManager";
            GameObject manager = GameObject.Find(objName);
            if (manager == null)
            {
                // Creating the object makes later Awake calls find it and skip StartUp.
                manager = new GameObject(objName);
                manager.name = objName;
                AppFacade.Instance.StartUp();
            }
        }
    }
}
