/// <summary>
/// Where an equipment effect is placed: on the head or the body.
/// </summary>
public enum EquipFXPos {
	Head,
	Body
}
