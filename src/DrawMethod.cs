/// <summary>
/// Three named drawing modes: standard cube, flattened and special.
/// </summary>
public enum DrawMethod
{
    StandardCube,
    Flattened,
    Special
}
