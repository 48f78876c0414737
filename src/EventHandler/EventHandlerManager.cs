/*
 * Owns an array of event handlers, initializing each once in Start and calling HandleUpdate on
 * each every frame, from last to first.
 */
using UnityEngine;

namespace EventHandler
{
	/// <summary>
	/// Event handler manager.
	/// Manager all event handlers
	/// </summary>
	public class EventHandlerManager : MonoBehaviour
	{
		public GameObject eventHandlersGameObject;
		public EventHandlerHandler[] eventHandlers = new EventHandlerHandler[0];

		public int eventHandlerCount
		{
			get{
				return eventHandlers.Length;
			}
		}

		void Start()
		{
            for (int i = eventHandlers.Length - 1; i >= 0; i--)
            {
                EventHandlerHandler eventHandler = eventHandlers[i];
                eventHandler.InitEventHandler(this);
            }
		}

		void Update()
		{
			for (int i = eventHandlers.Length - 1; i >= 0; i--)
			{
				EventHandlerHandler eventHandler = eventHandlers[i];
				// The returned bool is ignored here.
				eventHandler.HandleUpdate(this);
			}
		}
			
		public EventHandlerHandler[] GetAllEventHandlers()
		{
			return eventHandlers;
		}


		public EventHandlerHandler GetEventHandlereByIndex(int eventHandlerIndex)
		{
			// Throws for an index outside the array.
			return eventHandlers[eventHandlerIndex];
		}

		/// <summary>
		/// Only swaps the array reference; this call does not run InitEventHandler on the new
		/// handlers, and only Start does that.
		/// </summary>
		public void ReplaceAllEventHandlers(EventHandlerHandler[] newEventHandlers)
		{
			eventHandlers = newEventHandlers;
		}


	}
}
