/// <summary>
/// How an agent crosses an off-mesh link.
/// </summary>
public enum OffMeshLinkMoveMethod
{
    PARABOLA,
    LINEAR,
    ROOTTRANSFORM
}
