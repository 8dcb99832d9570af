/*
 * Base weapon held by a character. Input only sets a trigger flag, which Update consumes once
 * fFireDelay has passed. If not reloading and UseAmmo succeeds, it calls the virtual Fire, which
 * spawns pellets with spread and runs FireEffects (muzzle flash, recoil on the linked
 * RecoilSpring, shot audio); otherwise it plays the empty click. Subclasses override Fire, UseAmmo
 * and the select, holster and drop hooks. A RecoilSpring must be linked through SetrRecoilSpring
 * before firing or reloading, and the magazine count is saved in and restored from the save data's
 * custom field.
 */
using UnityEngine;

public class Gun : PickUpable
{
    public string GunName = "Pistol";
    [SerializeField] public int WeaponType = 1;

    [SerializeField]
    GameObject Pr_Projectile;
    [SerializeField]
    GameObject MuzzleFlash;

    [SerializeField]
    protected RecoilSpring rRecoilSp;

    public string AmmoType = "Pistol";

    [SerializeField]
    bool Automatic;
    [SerializeField]
    float fFireDelay = 0.2f;
    /// <summary>
    /// Starts high so the first trigger pull fires without waiting for fFireDelay.
    /// </summary>
    float fFireDelayCounter = 99;
    [SerializeField]
    bool ZoomOutOnShoot;

    [SerializeField]
    public int MagazineSize = 30;
    /// <summary>
    /// -1 means unset; OnValidate fills it with MagazineSize.
    /// </summary>
    public int bulletsInMagazine = -1;
    public int ReloadAmount = 1;
    public bool requireCycle = false;
    bool reloading = false;

    bool TriggerDown = false;

    [SerializeField]
    float RecoilPush = 5;
    [SerializeField]
    float RecoilRotate = 5;
    [SerializeField]
    Vector2 ScreenShake = Vector2.one;

    [SerializeField]
    protected float fBulletSpread = 0;
    [SerializeField]
    protected int iPellets = 1;
    [SerializeField]
    public float AnimStability = 1.0f; //how unstable when shooting
    [SerializeField]
    public float length = 0.2f;

    [SerializeField]
    float fAI_AudioRange = 20.0f;

    [SerializeField]private SmartAudio[] Pr_ShotAudio;
    /// <summary>
    /// Distance to the laser's hit point, used by SpawnAudioEffect to pick a shot sound. It stays 0
    /// while the laser is off, which selects the first clip.
    /// </summary>
    float distance = 0f;

    [SerializeField]
    protected AudioClip EmptyClick;
    [SerializeField]
    AudioClip CycleAudio;
    [SerializeField]
    AudioClip ReloadAudio;
    [SerializeField] [HideInInspector] AudioSource audioSource;

    [SerializeField]
    public float ZoomScale = 1;

    [SerializeField]
    Vector3 vAimPosition = new Vector3(-0.055f, 0.072f, 0.000f);
    [SerializeField]
    Vector3 vIdlePosition = Vector3.zero;
    [SerializeField]
    Vector3 vIdleRotation = Vector3.zero;

    //Laser
    [SerializeField]
    bool laserActive = false;
    [SerializeField]
    GameObject pr_laserPoint;
    GameObject ref_laserPoint;

    [SerializeField]
    protected bool bUseAmmoDisplay = true;

    [SerializeField]
    GameObject[] ActiveWhenSelected;

    GameManager gm;

    [SerializeField]
    Animation animator;

    public bool EmptyFiredOnce = false;


    // Start is called before the first frame update
    protected virtual void Start()
    {
        LastPos = transform.position;
        gm = GameManager.getInstance();

        //Setup LaserObject
        if(pr_laserPoint != null)
        {
            ref_laserPoint = Instantiate(pr_laserPoint, transform.position, Quaternion.identity);
            ref_laserPoint.SetActive(false);
        }

        // A gun flagged usable is lying in the world, so its Update and FixedUpdate are switched
        // off until OnSelect enables it.
        toInventory = true; // stuff can always be used
        if (bIsUsable)
        {
            enabled = false;
        }
    }

    public override void OnValidate()
    {
        base.OnValidate();
        if(bulletsInMagazine == -1)
        {
            bulletsInMagazine = MagazineSize;
        }
        audioSource = GetComponent<AudioSource>();
        animator = GetComponent<Animation>();
    }
    // Update is called once per frame
    void Update()
    {
        fFireDelayCounter += Time.deltaTime;

        if(TriggerDown && fFireDelayCounter > fFireDelay)
        {
            if (!reloading && UseAmmo())
            {
                Fire();
                // A non-automatic gun clears the trigger after one shot and needs a new press; an
                // automatic one keeps firing every fFireDelay.
                TriggerDown = Automatic;
                fFireDelayCounter = 0;
            }
            else
            {
                PlaySound(EmptyClick);
                // Marks a dry fire outside a reload; SetReloading clears it.
                if (!reloading) { EmptyFiredOnce = true; }
            }
        }

        if(laserActive)
        {
            RaycastHit hit;
            // Layer mask 1 limits the 90 unit laser ray to the Default layer.
            if (Physics.Raycast(new Ray(transform.position, transform.forward), out  hit, 90.0f, 1))
            {
                distance = hit.distance;
                ref_laserPoint.SetActive(true);
                ref_laserPoint.transform.position = hit.point;
                ref_laserPoint.transform.rotation = Quaternion.LookRotation(-hit.normal);
            }
            else
            {
                ref_laserPoint.SetActive(false);
                distance = 999;
            }
        }
    }

    Vector3 Velocity = Vector3.zero;
    Vector3 LastPos = Vector3.zero;
    private void FixedUpdate()
    {
        Velocity = (LastPos - transform.position) / Time.deltaTime;
        LastPos = transform.position;
    }
    public void Cycle()
    {
        PlaySound(CycleAudio);
    }

    public void PlaySound(AudioClip sound)
    {
        // A sound already playing is never interrupted; the new clip is simply dropped.
        if (audioSource.isPlaying) {  }
        else
        {
            audioSource.clip = sound;
            audioSource.Play();
        }
        
    }

    public void PlaySound(AudioClip sound, float pitchvar)
    {
        if (audioSource.isPlaying) {  }
        else
        {
            // Pitch varies by up to half of pitchvar either way, so 0.2 gives 0.9 to 1.1. The
            // pitch stays set for later calls of the other overload.
            audioSource.pitch = 1.0f + (Random.value - 0.5f) * pitchvar;
            audioSource.clip = sound;
            audioSource.Play();
        }
    }
    //ButtonInput
    public void FireButtonDown()
    {
        TriggerDown = true;
    }

    public void FireButtonUp()
    {
        TriggerDown = false;
    }

    //Spawn Projectiles
    public virtual void Fire()
    {
        //No need to spawn projectiles
        if(!Pr_Projectile)
        {
            return;
        }

        AIManager.getInstance().CreateAISound(transform.position, fAI_AudioRange, SOUNDTYPE.INTEREST, -1);

        Vector3 shootDirection = transform.forward;
        // Each pellet gets its own random direction; with iPellets at 0 none spawn, but the
        // effects still run.
        for (int i = 0; i < iPellets; i++)
        {
            shootDirection = transform.forward + new Vector3(Random.value - 0.5f, Random.value - 0.5f, Random.value - 0.5f) * fBulletSpread;
            
            Instantiate(Pr_Projectile, transform.position, Quaternion.LookRotation(shootDirection));
        }

        FireEffects();
    }

    protected void FireEffects()
    {
        if(animator)
        {
            print("Anim Clip: " + animator.clip);
        }

        if (MuzzleFlash) { MuzzleFlash.SetActive(true); }
        if (rRecoilSp) 
        {
            // Random backward push of up to 0.1 per axis and an angular kick of up to 20 and 10 on
            // x and y, scaled by RecoilPush and RecoilRotate.
            rRecoilSp.Recoil(new Vector3(-0.1f * Random.value, -0.1f * Random.value, -0.1f * Random.value) * RecoilPush,
                             new Vector3(-20f * Random.value, -10f * Random.value, -0.1f * Random.value) * RecoilRotate, ScreenShake);

            if (ZoomOutOnShoot)
            {
                rRecoilSp.SetAiming(false);
            }
        }
        SpawnAudioEffect();
    }

    protected virtual bool UseAmmo(int amount = 1)
    {
        if(bulletsInMagazine < amount)
        {
            return false;
        }
        bulletsInMagazine -= amount;
        return true;
    }

    /// <summary>
    /// Adds amount and returns what did not fit. Example: MagazineSize 30, 28 loaded and amount 5
    /// gives 33, overflow 3, so 30 remain and 3 is returned. Reloading ends only on a
    /// non-overflowing call that fills the magazine or passes 0, so an overflowing call leaves it
    /// on.
    /// </summary>
    public int ReloadAmmo(int amount)
    {
        PlaySound(ReloadAudio, 0.2f);
        bulletsInMagazine += amount;
        int overflow = bulletsInMagazine - MagazineSize;
        if(overflow > 0)
        {
            bulletsInMagazine -= overflow;
            return overflow;
        }
        else
        {
            //finished reload
            if(bulletsInMagazine >= MagazineSize || amount == 0)
            {
                SetReloading(false);
            }
        }
        return 0;
    }

    public void SetReloading(bool val = true)
    {
        EmptyFiredOnce = false;
        reloading = val;
        // Needs rRecoilSp to be linked already.
        rRecoilSp.SetReloading(val);
    }

    protected void SpawnAudioEffect()
    {
        if(Pr_ShotAudio.Length == 0) { return; }

        // Clips are spread over 0 to 50 units of laser distance. With 4 clips, distance 30 gives
        // index 2, and the miss value 999 clamps to the last clip.
        int clipIdx = (int)((distance / 50) * (float)Pr_ShotAudio.Length);
        clipIdx = Mathf.Clamp(clipIdx, 0, Pr_ShotAudio.Length - 1);
        SmartAudio pr_shotAudio = Pr_ShotAudio[clipIdx];

        if (pr_shotAudio)
        {
            Instantiate(pr_shotAudio, transform.position, Quaternion.identity);
        }
    }

    public void SetrRecoilSpring(RecoilSpring _val)
    {
        rRecoilSp = _val;
        // Links both ways so the spring can read AnimStability and requireCycle when recoiling,
        // then copies the aim position and zoom from this gun.
        rRecoilSp.rGun = this;

        rRecoilSp.Configure(this);
    }

    public Vector3 GetAimPosition(Transform cam)
    {
        return vAimPosition;
    }

    //Fire Secondary gun function
    public virtual bool FireSecondary()
    {
        //Does not implement a secondary function
        return false;
    }

    /// <summary>
    /// Unlike OnDrop, leaves the laser point and the enabled state as they are.
    /// </summary>
    public virtual void OnHolster()
    {
        bIsUsable = false;
        for (int i = 0; i < ActiveWhenSelected.Length; i++)
        {
            ActiveWhenSelected[i].SetActive(false);
        }
    }

    public virtual void OnDrop()
    {
        bIsUsable = true;

        if (ref_laserPoint)
        {
            ref_laserPoint.SetActive(false);
        }

        for (int i = 0; i < ActiveWhenSelected.Length; i++)
        {
            ActiveWhenSelected[i].SetActive(false);
        }

        // Stops Update, so a dropped gun no longer fires or moves its laser point.
        enabled = false;
    }
    public virtual void OnSelect()
    {
        enabled = true;
        bIsUsable = false;
        // Snaps to the idle pose in the holder's local space.
        transform.localPosition = vIdlePosition;

        if (ref_laserPoint)
        {
            ref_laserPoint.SetActive(true);
        }

        for (int i = 0; i < ActiveWhenSelected.Length; i++)
        {
            ActiveWhenSelected[i].SetActive(true);
        }
        transform.localRotation = Quaternion.Euler(vIdleRotation);
    }

    /// <summary>
    /// Should PlayerSTatus UI Draw ammo display
    /// </summary>
    /// <returns></returns>
    public virtual bool isUsingAmmoDisplay()
    { return bUseAmmoDisplay; }

    private void OnDestroy()
    {
        if (ref_laserPoint) { Destroy(ref_laserPoint); }
    }

    //ignore weaponType
    public override string Serialize()
    {
        // Only the magazine count goes into CustomData, stored as text.
        SaveObjData saveObj = SerializeTransformAndRigidbody(PrefabIdx);
        saveObj.CustomData = bulletsInMagazine.ToString();
        return JsonUtility.ToJson(saveObj, false);
    }

    public override void Deserialize(SaveObjData saveData)
    {
        base.Deserialize(saveData);
        print("Parse Bulletsinmagaize: " + saveData.CustomData);
        // Null or empty custom data keeps the current count; non-numeric text makes int.Parse
        // throw.
        if (saveData.CustomData != null && saveData.CustomData != "")
        {
            bulletsInMagazine = int.Parse(saveData.CustomData);
        }
    }

}
