// Stand-in for EZ GUI's PackedSprite: a plain sprite.
public class PackedSprite : AutoSpriteBase
{
}
