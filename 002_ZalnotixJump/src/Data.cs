// Data: the base of the per-platform data a platform controller keeps on its PlatformBase.

public class Data
{
}
