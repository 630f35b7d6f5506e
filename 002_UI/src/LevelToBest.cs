/// <summary>
/// Saved form of one BestLookup entry: a level id and its best percentage.
/// </summary>
[System.Serializable]
public class LevelToBest
{
    public string Id;
    public float Best;
}
