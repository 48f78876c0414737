// Stand-in for Easy Touch Controls' ETCInput and ETCSingleton (HedgehogTeam): the input manager object; no touches arrive.
using UnityEngine;

public abstract class ETCSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T instance
    {
        get
        {
            if (!_instance)
            {
                _instance = (T)FindObjectOfType(typeof(T));
                if (!_instance)
                {
                    GameObject obj = new GameObject(typeof(T).Name);
                    _instance = obj.AddComponent<T>();
                }
            }
            return _instance;
        }
    }
}

public class ETCInput : ETCSingleton<ETCInput>
{
}
