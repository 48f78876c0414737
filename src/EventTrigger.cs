/*
 * Turns collider entry and exit into messages. When a matching character enters or leaves, it
 * broadcasts "OnTriggerEnter" or "OnTriggerExit" with triggerID. triggerCharacterType chooses
 * whether non-NPC Players or Monsters count. In the editor, a box or sphere collider is drawn as a
 * yellow wireframe.
 */
using UnityEngine;

public class EventTrigger : MonoBehaviour 
{
	public enum TriggerCharacterType
	{
		Player,
		Monster,
	}

	public int triggerID;
	public TriggerCharacterType triggerCharacterType;

	void Awake ()
	{
	}
	
	void OnTriggerEnter(Collider other)
	{
		switch (triggerCharacterType)
		{
		case TriggerCharacterType.Player:
			Player player = other.GetComponent<Player>();
			if (player == null || player.playerData.isNPC)
                return;
            // Only player entry is also reported to LobbyManager, together with the player's ID;
            // exits and monsters reach only the broadcast.
            LobbyManager.EnterTrigger(triggerID, player.playerID);
			break;
		case TriggerCharacterType.Monster:
			Monster monster = other.GetComponent<Monster>();
			if (monster == null)
				return;
			break;
		default:
			return;
		}
		
		Messenger.Broadcast<int>("OnTriggerEnter", triggerID);
	}
	void OnTriggerExit(Collider other)
	{
		switch (triggerCharacterType)
		{
		case TriggerCharacterType.Player:
			Player player = other.GetComponent<Player>();
			if (player == null || player.playerData.isNPC)
				return;
			break;
		case TriggerCharacterType.Monster:
			Monster monster = other.GetComponent<Monster>();
			if (monster == null)
				return;
			break;
		default:
			return;
		}
		
		Messenger.Broadcast<int>("OnTriggerExit", triggerID);
	}

	void OnDrawGizmos()
	{
		OnDrawGizmosCollider();
	}


	void OnDrawGizmosCollider()
	{
		Gizmos.color = Color.yellow;
		// Drawing in the object's local space lets the collider's local center and size be used as
		// given, with the object's scale and rotation applied.
		Gizmos.matrix = transform.localToWorldMatrix;

		BoxCollider boxCollider = collider as BoxCollider;
		if (boxCollider != null)
			Gizmos.DrawWireCube(boxCollider.center, boxCollider.size);

		SphereCollider sphereCollider = collider as SphereCollider;
		if (sphereCollider != null)
			Gizmos.DrawWireSphere(sphereCollider.center, sphereCollider.radius);
	}
}
