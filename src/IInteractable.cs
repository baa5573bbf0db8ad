/// <summary>
/// Something that acts when a player interacts with it.
/// </summary>
public interface IInteractable
{
    void Interact(PlayerInteract playerInteract);
}
