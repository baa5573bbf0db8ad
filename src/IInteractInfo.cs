/// <summary>
/// Supplies title, left and right texts and a line count.
/// </summary>
public interface IInteractInfo
{
    string GetTitleText();
    string GetTextLeft();
    string GetTextRight();
    int GetTextLines();
}
