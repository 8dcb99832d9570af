/*
 * Records which rectangle of its wall's grid one tile covers, for the wall's Blocked check, and
 * passes projectile hits up to that wall, which clears the hit cell and rebuilds every segment.
 */
using UnityEngine;

public class DestructibleWallSegment : MonoBehaviour, IDamageable<int>
{
    public int PivotX;
    public int PivotY;
    public int Width;
    public int Height;

    public Renderer reference;
    public DestructibleWall parent;


    public void Init(int _pivotX, int _pivotY, int _width, int _height, Renderer _reference, DestructibleWall _parent)
    {
        PivotX = _pivotX;
        PivotY = _pivotY;
        Width = _width;
        Height = _height;
        reference = _reference;
        parent = _parent;

    }
    public void TakeDamage(int _damage, int _force = 0)
    {
    }

    public void TakeDamage(ProjectileHit _hit)
    {
        // Init must have run first, or parent is unset here.
        parent.TakeDamage(_hit);
    }

    public Character GetParentCharacter()
    {
        return null;
    }

    public Transform GetTransform()
    {
        return transform;
    }
}
