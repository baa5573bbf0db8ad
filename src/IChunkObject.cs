/// <summary>
/// Something a chunk can activate, deactivate, load or unload.
/// </summary>
public interface IChunkObject
{
    void SetActive(bool active);
    void Load();
    void Unload();
}
