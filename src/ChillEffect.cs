/// <summary>
/// Slows its unit: while it holds a Chill, its speed is lowered by the "chill speed reduction"
/// property (Character's stat adjustments), so it acts later in the round.
/// </summary>
public class ChillEffect : Effect
{
}
