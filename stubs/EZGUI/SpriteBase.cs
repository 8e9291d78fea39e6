// Stand-in for EZ GUI's SpriteBase: base of the animated sprites.
public class SpriteBase : SpriteRoot
{
}
