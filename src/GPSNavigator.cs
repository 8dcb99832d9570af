/*
 * Gun subclass whose trigger changes map zoom instead of shooting. Firing plays the click and
 * steps through ZoomStages, wrapping to the first stage, then pushes the new scale to
 * NavigatorMapManager. Selecting opens the map camera at the current stage, and holstering or
 * dropping closes it. Ammo is never consumed.
 */
using UnityEngine;

public enum TOOLTYPE
{
    SHOVEL,
    HACKINGTOOL,
    GPS,
    GPSCOMPASS,
    CUTTER
}

public class GPSNavigator : Gun
{
    public TOOLTYPE ToolType;

    [SerializeField]
    Transform forwardPointer;

    [SerializeField]
    float[] ZoomStages;
    int currZoomStage = 0;

    public override void Fire()
    {
        PlaySound(EmptyClick);
        CycleZoomStage();
    }

    /// <summary>
    /// Always succeeds, so Gun.Update goes straight to Fire whenever the delay allows.
    /// </summary>
    protected override bool UseAmmo(int amount = 1)
    {
        //gps has no ammo
        return true;
    }

    public override void OnSelect()
    {
        base.OnSelect();

        //open HUD
        NavigatorMapManager.ActivateCamera(transform, ZoomStages[currZoomStage]);
    }

    public override void OnHolster()
    {
        base.OnHolster();

        NavigatorMapManager.DeactivateCamera();
    }

    public override void OnDrop()
    {
        base.OnDrop();
        NavigatorMapManager.DeactivateCamera();
    }

    public void CycleZoomStage()
    {
        // With three stages the index goes 0, 1, 2, then wraps back to 0.
        currZoomStage++;
        if (currZoomStage >= ZoomStages.Length)
        {
            currZoomStage = 0;
        }

        NavigatorMapManager.SetScale(ZoomStages[currZoomStage]);
    }
}
