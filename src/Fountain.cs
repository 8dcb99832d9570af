/*
 * Draws an arcing stream with a 15-point LineRenderer, extending it by one point each physics step
 * and leaving decals where it strikes a surface. The field i is the point being placed: it walks
 * from 1 to the last point, then wraps back to 1 and the arc restarts from the current position.
 * When a step's segment hits a collider a decal is spawned, and on the next step the rest of the
 * line collapses onto it. After fLifetime seconds the object destroys itself.
 */
using UnityEngine;

public class Fountain : MonoBehaviour
{

    LineRenderer line;


    [SerializeField]
    float curve=0.2f;
    [SerializeField]
    float Strength = 0.5f;
    [SerializeField]
    float speed = 5.0f;
    [SerializeField]
    float fLifetime = 5;



    [SerializeField]
    GameObject pr_Decal;
    [SerializeField]
    GameObject pr_DecalTerrain;

    GameObject rLastSpawnedDecal;
    GameObject rLastBloodPool;

    /// <summary>
    /// Point 0 is always the emitter position; the rest follow the curve.
    /// </summary>
    Vector3[] Positions = new Vector3[15];

    float width = 0;

    bool bDecalSpawned = false;
    int i = 1;

    // Use this for initialization
    void Start()
    {
       
        line = GetComponent<LineRenderer>();


        // From here fLifetime holds the absolute time at which the stream ends.
        fLifetime += Time.time;



       
        
            for (int i = 0; i < Positions.Length; i++)
            {
                line.SetPosition(i, transform.position);
            }
   

        line.SetWidth(0, 0);
        // Keeps between 10% and 100% of the set Strength, chosen at random.
        Strength -= (Strength* 0.9f* Random.value);
    }

    void FixedUpdate()
    {
        if (fLifetime > Time.time)
        {

            if (width < 1)
            {
                // Width ramps from 0 to 1 over about one second of physics steps, with the start
                // of the line ten times thinner than the end.
                width += Time.fixedDeltaTime;
                line.startWidth = width * 0.1f;
                line.endWidth = width;
            }


            Positions[0] = transform.position;
            line.SetPosition(0, Positions[0]);

           
            // Point i lies i²·curve down, i·Strength forward and i·0.7 right, times the x scale;
            // with i 3, curve 0.2 and Strength 0.5 that is 1.8 down, 1.5 forward and 2.1 right.
            Positions[i] = Positions[0] + (( -Vector3.up * Mathf.Pow(i, 2) * curve) + (transform.forward * i * Strength) + (transform.right * i * 0.7f))* transform.localScale.x;
            line.SetPosition(i, Positions[i]);


            if (bDecalSpawned)
            {
                // After a hit, every later point is moved to the last decal, so the stream ends
                // there.
                while (i < Positions.Length - 1)
                {
                    i++;

                    Positions[i] = rLastSpawnedDecal.transform.position;
                    line.SetPosition(i, Positions[i]);
                }
            }
            else if (pr_Decal)
            {
                RaycastHit hit;
                Ray _ray = new Ray(Positions[i - 1], Positions[i] - Positions[i - 1]);
                if (Physics.Raycast(_ray, out hit, Vector3.Distance(Positions[i - 1], Positions[i])))
                {
                    Debug.DrawLine(Positions[i - 1], Positions[i - 1] + _ray.direction * Vector3.Distance(Positions[i - 1], Positions[i]), Color.green, 0.1f);

                    GameObject _decal = pr_Decal;

                    // A terrain decal is used only when a terrain prefab is set and the hit
                    // collider's material has the terrain name.
                    if (pr_DecalTerrain!=null&&(hit.collider.material).name== "Terrain (Instance)")
                    {
                        _decal = pr_DecalTerrain;
                    }

                    // A new decal is spawned when none exists yet, or when the hit is more than
                    // 0.5 from the last one and not on the flesh material; otherwise the previous
                    // decal is kept.
                    if (rLastSpawnedDecal == null || (Vector3.Distance(rLastSpawnedDecal.transform.position, hit.point) > 0.5f&&(hit.collider.material).name!= "Flesh (Instance)"))
                    {
                        rLastSpawnedDecal = Instantiate(_decal, hit.point, Quaternion.LookRotation(-hit.normal));
                    }



                    bDecalSpawned = true;
                    Positions[i] = hit.point;

                }
            }

            i++;

            if (i >= Positions.Length)
            {
                i = 1;
                bDecalSpawned = false;
            }
        }



        GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(-  Time.time * speed, 0));

        if (fLifetime + 0 < Time.time)
        {
            Destroy(gameObject);
        }
    }
}
