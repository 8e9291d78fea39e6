// Stand-in for EZ GUI's UIProgressBar: keeps its fill Value.
public class UIProgressBar : AutoSpriteControlBase
{
    public float Value { get; set; }
}
