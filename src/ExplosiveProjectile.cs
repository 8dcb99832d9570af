/*
 * Names an explosive kind of Projectile and adds no members.
 */
using UnityEngine;

public class ExplosiveProjectile : Projectile
{
}
