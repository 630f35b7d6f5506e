// Replacement of the iOS Taptic-engine plugin's static Taptic class: records the feedback asked for instead of playing it.
/// <summary>Each call records its name in LastFeedback and counts it in Count.</summary>
public static class Taptic
{
    /// <summary>Name of the last feedback asked for ("Selection", "Success", "Warning", "Light", "Medium", "Heavy"), or null.</summary>
    public static string LastFeedback { get; private set; }

    /// <summary>Number of feedbacks asked for since start.</summary>
    public static int Count { get; private set; }

    private static void Record(string feedback)
    {
        LastFeedback = feedback;
        Count++;
    }

    public static void Selection() => Record(nameof(Selection));
    public static void Success() => Record(nameof(Success));
    public static void Warning() => Record(nameof(Warning));
    public static void Light() => Record(nameof(Light));
    public static void Medium() => Record(nameof(Medium));
    public static void Heavy() => Record(nameof(Heavy));
}
