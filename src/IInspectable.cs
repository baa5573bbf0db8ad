/// <summary>
/// Receives paired begin and end calls around a player interaction.
/// </summary>
public interface IInspectable
{
	void BeginInteract(PlayerInteract playerInteract);
	void EndInteract(PlayerInteract playerInteract);
}
