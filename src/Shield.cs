/*
 * Gun whose Fire does nothing, so a trigger pull only spends ammo through the base UseAmmo and
 * restarts the fire delay.
 */
using UnityEngine;

public class Shield : Gun
{
    public override void Fire()
    {

    }
}
