using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the commands by name and the managers by name. Component managers live on the
/// "GameManager" object that GlobalGenerator creates.
/// </summary>
public class Facade
{
    private readonly Dictionary<string, Type> commands = new Dictionary<string, Type>();
    private readonly Dictionary<string, object> managers = new Dictionary<string, object>();
    private GameObject gameManager;

    protected Facade()
    {
        InitFramework();
    }

    protected virtual void InitFramework()
    {
    }

    private GameObject AppGameManager
    {
        get
        {
            if (gameManager == null)
            {
                gameManager = GameObject.Find("GameManager");
            }
            return gameManager;
        }
    }

    public void RegisterCommand(string commandName, Type commandType)
    {
        commands[commandName] = commandType;
    }

    public void RemoveMultiCommand(params string[] commandNames)
    {
        foreach (string commandName in commandNames)
        {
            commands.Remove(commandName);
        }
    }

    /// <summary>
    /// Runs a new instance of the command registered under the name; a name with no command
    /// does nothing.
    /// </summary>
    public void SendMessageCommand(string message, object body = null)
    {
        Type commandType;
        if (commands.TryGetValue(message, out commandType))
        {
            ICommand command = (ICommand)Activator.CreateInstance(commandType);
            command.Execute(new Message(message, body));
        }
    }

    public void AddManager(string typeName, object obj)
    {
        if (!managers.ContainsKey(typeName))
        {
            managers.Add(typeName, obj);
        }
    }

    /// <summary>
    /// Adds the manager as a component of the GameManager object, once.
    /// </summary>
    public T AddManager<T>(string typeName) where T : Component
    {
        object existing;
        if (managers.TryGetValue(typeName, out existing) && existing as T != null)
        {
            return (T)existing;
        }
        T manager = AppGameManager.AddComponent<T>();
        managers[typeName] = manager;
        return manager;
    }

    public T GetManager<T>(string typeName) where T : class
    {
        object manager;
        if (!managers.TryGetValue(typeName, out manager))
        {
            return default(T);
        }
        return manager as T;
    }
}
