/// <summary>
/// Panel with no members of its own; everything comes from BasePanel.
/// </summary>
public class MapStoryPanel : BasePanel
{
}
