/// <summary>
/// Empty class with no members, holding no state and offering no calls.
/// </summary>
public class MapStoryService
{
}
