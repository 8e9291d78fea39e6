// Stand-in for EZ GUI's AutoSpriteBase: keeps the sprite's current state (animation) index.
public class AutoSpriteBase : SpriteBase
{
    private int state;

    public void SetState(int index) { state = index; }
    public int GetState() { return state; }
}
